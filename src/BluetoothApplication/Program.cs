/*
 * Starts the Windows Forms application with Form1 as its main window, but only when
 * SingleInstance.SingleApplication.Run() returns true; exceptions that reach Main are shown in an
 * error message box.
 */
using System;


using System.Windows.Forms;

namespace BluetoothApplication
{
    static class Program
    {
       

        [STAThread]
        static void Main()
        {
            try
            {
                if (SingleInstance.SingleApplication.Run()) //SingleInstance
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
            }
            catch (Exception err)
            {
                // Shows the message, source and stack trace together in one dialog.
                MessageBox.Show(err.Message + Environment.NewLine + err.Source + Environment.NewLine + err.StackTrace, "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
