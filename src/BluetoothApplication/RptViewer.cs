using System;
using System.Windows.Forms;

namespace BluetoothApplication
{
    /// <summary>
    /// Shows Report1.rdlc for the CSV chosen in Form1; btnPrint_Click sets up reportViewer1.
    /// </summary>
    public class RptViewer : Form
    {
        #region Declarations
        public Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        #endregion

        #region Constructor
        public RptViewer()
        {
            InitializeComponent();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(784, 561);
            this.reportViewer1.TabIndex = 0;
            // 
            // RptViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.reportViewer1);
            this.Name = "RptViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QA-ESIII Test Results";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
