/*
 * A fixed-size dialog that lists the steps for connecting the QA-ESIII by Bluetooth or serial
 * cable, with a single OK button to close it.
 */
using System;
using System.Windows.Forms;

namespace BluetoothApplication
{
    /// <summary>
    /// The user guide that Form1's help link opens when no QA-ESIII is found.
    /// </summary>
    public class AboutBox1 : Form
    {
        #region Declarations
        private System.Windows.Forms.Label lblGuide;
        /// <summary>
        /// As the AcceptButton with a DialogResult of OK, this button closes the dialog when
        /// pressed or when Enter is hit, and the dialog returns OK.
        /// </summary>
        private System.Windows.Forms.Button okButton;
        #endregion

        #region Constructor
        public AboutBox1()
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
            this.lblGuide = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblGuide
            // 
            this.lblGuide.Location = new System.Drawing.Point(12, 12);
            this.lblGuide.Name = "lblGuide";
            this.lblGuide.Size = new System.Drawing.Size(410, 200);
            this.lblGuide.TabIndex = 0;
            this.lblGuide.Text = "To connect the QA-ESIII to this computer:\r\n\r\n" +
                "1. Switch the QA-ESIII on.\r\n\r\n" +
                "2. Bluetooth: pair the QA-ESIII with this computer in the Bluetooth settings " +
                "of Windows. Pairing adds a Bluetooth serial (COM) port for it.\r\n" +
                "    Serial cable: plug the serial cable into the QA-ESIII and this computer.\r\n\r\n" +
                "3. Press Discover in the main window. The Bluetooth or serial cable icon shows " +
                "the connection found, and Download is enabled.\r\n\r\n" +
                "If the QA-ESIII is still not found, switch it off and on again and press Discover.";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(347, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 257);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.lblGuide);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AboutBox1";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
