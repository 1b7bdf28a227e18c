// Import the Namespaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Management;
using System.Threading;
using System.IO.Ports;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;

namespace BluetoothApplication
{
    /// <summary>
    /// Form1 finds a test device on a serial port (USB serial or Bluetooth), downloads its stored
    /// test records into a CSV file, and shows a saved CSV in a report viewer for printing. On
    /// Shown and on the discover link, FindRightComPort walks the registry's serial-port map and
    /// sends IDENT to each port through ValidateSerialPort. It keeps an answering port open in the
    /// static _globalSerialPort and prefers one whose registry name lacks BthModem. btnStart_Click
    /// then queries the serial number and model, sends REMOTE, reads the record count from QRECS
    /// and sends XRECS; sp_DataReceived takes that first reply and reads the remaining lines, and
    /// Rfc4180Writer writes the CSV. That CSV starts with three preamble rows that
    /// GetDataTableFromCSVFile reads back and appends to every data row for the report built in
    /// btnPrint_Click, so both sides must keep the same layout.
    /// </summary>
    public class Form1 : Form
    {
        #region Declarations

        /// <summary>
        /// This refers to the USB or Bluetooth port chosen by FindRightComPort. All commands after
        /// discovery go through it.
        /// </summary>
        public static SerialPort _globalSerialPort = null;
        /// <summary>
        /// Last port whose registry value name lacks BthModem and that answered IDENT in
        /// FindRightComPort; it stays open and becomes _globalSerialPort whenever such a port was
        /// found.
        /// </summary>
        public static SerialPort _globalUSBPort = null;
        /// <summary>
        /// Last BthModem port that answered IDENT; FindRightComPort uses it as _globalSerialPort
        /// only when no other port answered, and closes it when a USB port wins.
        /// </summary>
        public static SerialPort _globalBlueToothPort = null;
        string _strConnectedProSimSerial = string.Empty;
        StringReader myReader;

        private string _gb_ident = string.Empty;
        private string _gb_sn = string.Empty;

        // MFTModelDetails class variables
        private string MFTModelDetails = string.Empty;
        /// <summary>
        /// RecordID and the other record fields below keep their values from one device line to the
        /// next, because sp_DataReceived only overwrites them inside a matching branch; a line that
        /// fills none of them is added with the previous record's values.
        /// </summary>
        private string RecordID = string.Empty;
        private string SerialNumber = string.Empty;
        private string FWVersion = string.Empty;

        /// <summary>
        /// Record count parsed from the QRECS reply in btnStart_Click; it stays 0 when the reply is
        /// empty or not a number, and it alone decides how many lines sp_DataReceived reads.
        /// </summary>
        public static int no_of_records = 0;
        
        // MFTModelDetails class variables ends

        private string sFileContents = string.Empty;
        private string sCalVersion = string.Empty;
        private string sCalDate = string.Empty;
        /// <summary>
        /// sTestTime, sTestType and sTestData hold the Time, Test Type and Load columns of the
        /// record being parsed.
        /// </summary>
        private string sTestTime = string.Empty;
        private string sTestType = string.Empty;
        private string sTestData = string.Empty;
        private string Filepath = string.Empty;
        private string sHWVersion = string.Empty;
        private string PrintHeader = string.Empty;
        /// <summary>
        /// Set by sp_DataReceived; btnStart_Click reads it to decide whether the new CSV path goes
        /// into the print file box.
        /// </summary>
        bool isResultsDownloaded;

        /// <summary>
        /// del_sec, pow, curr, voltage_pkpk and crest_fact map to the Delay, Power, Current,
        /// Voltage and Crest Factor columns; a test type that lacks a value sets it to "".
        /// </summary>
        private string del_sec = String.Empty;
        private string pow = String.Empty;
        private string curr = String.Empty;
        private string voltage_pkpk = String.Empty;
        private string crest_fact = String.Empty;
    
        PrintDocument pd = new PrintDocument();

        private string strStatus = string.Empty;
        public DataTable dt = new DataTable();

        internal static int _intCounter = 0;
        System.Collections.ArrayList selectedTestIndex = new System.Collections.ArrayList();
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtSelFileName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.TextBox TxtPrintTitle;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnBrowsePrintFile;
        private System.Windows.Forms.TextBox txtSelPrintFileName;
        private System.Windows.Forms.LinkLabel btnDiscover;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Drawing.Printing.PrintDocument prnDoc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblConnectMsg;
        private System.Windows.Forms.LinkLabel button1_help;
        private System.Windows.Forms.Label lblStatus;

        /// <summary>
        /// True when the chosen port came from a registry name without BthModem; the discover and
        /// Shown handlers use it to pick which connection icon and tooltip to show.
        /// </summary>
        public static bool usbport = false;
        public static string _portName = string.Empty;

        public string[] data;

        internal static int countTID = 0;

        /// <summary>
        /// First line the device returns after XRECS; sp_DataReceived uses it as record 0 instead
        /// of reading from the port, because SendReceiveCmd has already consumed that line.
        /// </summary>
        public static string strInitialResponse = string.Empty;

        /// <summary>
        /// Reply to SN, written as the third preamble row of the CSV by
        /// Rfc4180Writer.WriteDataTable.
        /// </summary>
        public static string strSerialNumber = string.Empty;

        /// <summary>
        /// Reply to IDENT; btnStart_Click splits it at commas into strModelName and
        /// strModelVersion, which become the first two preamble rows.
        /// </summary>
        public static string strModel = string.Empty;
        public static string strModelName = string.Empty;
        public static string strModelVersion = string.Empty;

        /// <summary>
        /// Builds WMI connection settings and a connected scope for COMPortInfo.GetCOMPortsInfo.
        /// </summary>
        internal class ProcessConnection
        {
            /// <summary>
            /// Impersonate with privileges enabled lets the query run under the caller's own
            /// credentials.
            /// </summary>
            public static ConnectionOptions ProcessConnectionOptions()
            {
                ConnectionOptions options = new ConnectionOptions();
                options.Impersonation = ImpersonationLevel.Impersonate;
                options.Authentication = AuthenticationLevel.Default;
                options.EnablePrivileges = true;
                return options;
            }

            /// <summary>
            /// The path joins two backslashes, the machine name and the namespace, so machine PC1
            /// with \root\CIMV2 gives \\PC1\root\CIMV2; Connect is called here so a bad scope fails
            /// before any query is built on it.
            /// </summary>
            public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
            {
                ManagementScope connectScope = new ManagementScope();
                connectScope.Path = new ManagementPath("\\\\" + machineName + path);
                connectScope.Options = options;
                connectScope.Connect();
                return connectScope;
            }
        }

        public class COMPortInfo
        {
            public string Name { get; set; }
            public string Description { get; set; }

            public COMPortInfo()
            {
            }

            /// <summary>
            /// Lists working Plug and Play devices whose caption names a COM port. Name is cut from
            /// the last "(COM" in the caption with both brackets removed, so "USB Serial Device
            /// (COM5)" gives Name COM5, and Description keeps the whole caption.
            /// </summary>
            public static List<COMPortInfo> GetCOMPortsInfo()
            {
                List<COMPortInfo> comPortInfoList = new List<COMPortInfo>();

                ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
                ManagementScope connectionScope = ProcessConnection.ConnectionScope(Environment.MachineName, options, "\\root\\CIMV2");

                // ConfigManagerErrorCode 0 is the value WMI reports for a device that is working
                // properly, so disabled or faulty devices are left out.
                ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
                ManagementObjectSearcher comPortSearcher = new ManagementObjectSearcher(connectionScope, objectQuery);

                using (comPortSearcher)
                {
                    string caption = null;
                    foreach (ManagementObject obj in comPortSearcher.Get())
                    {
                        if (obj != null)
                        {
                            object captionObj = obj["Caption"];
                            if (captionObj != null)
                            {
                                caption = captionObj.ToString();
                                if (caption.Contains("(COM"))
                                {
                                    COMPortInfo comPortInfo = new COMPortInfo();
                                    comPortInfo.Name = caption.Substring(caption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
                                    comPortInfo.Description = caption;
                                    comPortInfoList.Add(comPortInfo);
                                }
                            }
                        }
                    }
                }
                return comPortInfoList;
            }
        }

        /// <summary>
        /// To center the message dialog over the main app dialog
        /// </summary>
        private class CenterWinDialog : IDisposable
        {
            /// <summary>
            /// Counts search attempts; Dispose sets it to -1 so any findDialog still queued returns
            /// at once.
            /// </summary>
            private int mTries = 0;
            private Form mOwner;
            [DllImport("user32.dll")]
            private static extern bool EnumThreadWindows(int tid, EnumThreadWndProc callback, IntPtr lp);
            [DllImport("kernel32.dll")]
            private static extern int GetCurrentThreadId(); delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lp);

            public CenterWinDialog(Form owner)
            {
                mOwner = owner;
                owner.BeginInvoke(new MethodInvoker(findDialog));
            }

            /// <summary>
            /// EnumThreadWindows returns true only when checkWindow never stopped it, meaning no
            /// dialog was found yet. The search is queued again until mTries reaches 10: the first
            /// miss raises it from 0 to 1, and the tenth miss raises it to 10 and stops, so at most
            /// ten passes run.
            /// </summary>
            private void findDialog()
            {
                // Enumerate windows to find the message box
                if (mTries < 0)
                {
                    return;
                }
                EnumThreadWndProc callback = new EnumThreadWndProc(checkWindow);
                if (EnumThreadWindows(GetCurrentThreadId(), callback, IntPtr.Zero))
                {
                    if (++mTries < 10)
                    {
                        mOwner.BeginInvoke(new MethodInvoker(findDialog));
                    }
                }
            }

            /// <summary>
            /// Callback for EnumThreadWindows: returning true moves on to the next window,
            /// returning false ends the enumeration after this dialog has been moved.
            /// </summary>
            private bool checkWindow(IntPtr hWnd, IntPtr lp)
            {
                // Checks if <hWnd> is a dialog
                StringBuilder sb = new StringBuilder(260);
                GetClassName(hWnd, sb, sb.Capacity);
                if (sb.ToString() != "#32770")
                {
                    return true;
                }

                // Got it
                Rectangle frmRect = new Rectangle(mOwner.Location, mOwner.Size);
                RECT dlgRect;
                GetWindowRect(hWnd, out dlgRect);
                // Each offset is half the size difference: an owner at x 100 and 600 wide with a
                // 200-wide dialog gives 100 + (600 - 200) / 2 = 300. Width and height are passed
                // back unchanged, so the dialog is only moved.
                MoveWindow(hWnd,
                    frmRect.Left + (frmRect.Width - dlgRect.Right + dlgRect.Left) / 2,
                    frmRect.Top + (frmRect.Height - dlgRect.Bottom + dlgRect.Top) / 2,
                    dlgRect.Right - dlgRect.Left,
                    dlgRect.Bottom - dlgRect.Top, true);
                return false;
            }
            public void Dispose()
            {
                mTries = -1;
            }
            [DllImport("user32.dll")]
            private static extern int GetClassName(IntPtr hWnd, StringBuilder buffer, int buflen);
            [DllImport("user32.dll")]
            private static extern bool GetWindowRect(IntPtr hWnd, out RECT rc);
            [DllImport("user32.dll")]
            private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int w, int h, bool repaint);
            /// <summary>
            /// The four ints follow the Win32 RECT order, which GetWindowRect fills by position.
            /// </summary>
            private struct RECT
            {
                public int Left, Top, Right, Bottom;
            }
        }

        public static class Rfc4180Writer
        {
            /// <summary>
            /// Writes three two-column preamble rows (ModelName, ModelVersion, SerialNumber) from
            /// the static model fields, then the column names when includeHeaders is true, then one
            /// line per row, with every value quoted. It flushes and closes the writer it is given,
            /// so the caller must not use it afterwards.
            /// </summary>
            public static void WriteDataTable(DataTable sourceTable, TextWriter writer, bool includeHeaders)
            {
                DataTable headersTable = new DataTable();
                headersTable.Columns.Add("Col1");
                headersTable.Columns.Add("Col2");
                headersTable.Rows.Add("ModelName", strModelName);
                headersTable.Rows.Add("ModelVersion", strModelVersion);
                headersTable.Rows.Add("SerialNumber", strSerialNumber);

                string[] headerStringArray = null;

                // The three preamble rows come before the column header. GetDataTableFromCSVFile
                // relies on this exact layout when it reads the file back.
                foreach (DataRow dr in headersTable.Rows)
                {
                    headerStringArray = dr.ItemArray.Select(o => QuoteValue(o.ToString())).ToArray();
                    writer.WriteLine(string.Join(",", headerStringArray));
                }

                if (includeHeaders)
                {
                    List<string> headerValues = new List<string>();
                    foreach (DataColumn column in sourceTable.Columns)
                    {
                        headerValues.Add(QuoteValue(column.ColumnName));
                    }

                    writer.WriteLine(String.Join(",", headerValues.ToArray()));
                }

                string[] items = null;

                foreach (DataRow row in sourceTable.Rows)
                {
                    items = row.ItemArray.Select(o => QuoteValue(o.ToString())).ToArray();
                    writer.WriteLine(String.Join(",", items));
                }


                writer.Flush();
                writer.Close();
            }

            /// <summary>
            /// Wraps the value in double quotes and doubles any quote inside it, so a"b becomes
            /// "a""b"; the commas inside quotes then survive a quote-aware reader such as
            /// TextFieldParser.
            /// </summary>
            private static string QuoteValue(string value)
            {
                return String.Concat("\"", value.Replace("\"", "\"\""), "\"");
            }
        }

        #endregion

        #region Constructor
        public Form1()
        {
            try
            {
                InitializeComponent();              
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Events

        #region Form1_Load
        private void Form1_Load(object sender, EventArgs e)
        {
        }
        #endregion
        
        #endregion

        #region Controls Events
        #region Button Events

        #region btnDiscover_LinkClicked
        /// <summary>
        /// Rescans for the device. The form is disabled during the blocking scan, and the current
        /// port is closed first because ValidateSerialPort opens each port anew and cannot open one
        /// this process still holds.
        /// </summary>
        private void btnDiscover_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            label1.Visible = true;
            pictureBox1.Visible = false;
            pictureBox2.Visible = false;
            lblConnectMsg.Visible = false;
            button1_help.Visible = false;
            txtSelFileName.Enabled = false;
            groupBox3.Enabled = false;

            txtSelPrintFileName.Clear();

            this.Enabled = false;
            btnDiscover.Enabled = true;
            if (_globalSerialPort != null && _globalSerialPort.IsOpen)
            {
                try
                {
                    _globalSerialPort.Close();
                    _globalSerialPort.Dispose();
                }
                catch (IOException ex)
                {
                    MessageBox.Show(ex.Message, "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

            // On failure, EnableControls(btnDiscover) enables the link and each parent up to the
            // form, which reverses the this.Enabled = false just above; start and the file name
            // box stay disabled so nothing can be sent to a missing port.
            if (!FindRightComPort())
            {
                label1.Visible = false;
                this.Enabled = false;
                groupBox3.Enabled = true;
                EnableControls(btnDiscover);
                button1_help.Visible = true;
                lblConnectMsg.Visible = true;
                btnStart.Enabled = false;
                txtSelFileName.Enabled = false;
                return;
            }
            button1_help.Visible = false;
            groupBox3.Enabled = true;
            this.Enabled = true;
            label1.Visible = false;
            btnStart.Enabled = true;
            txtSelFileName.Enabled = true;
            

            // Each success creates a new ToolTip for the icon of the connection type that was
            // chosen.
            if (usbport)
            {
                btnStart.Enabled = true;
                label1.Visible = false;
                pictureBox2.Show();
                ToolTip usbToolTip = new ToolTip();
                usbToolTip.SetToolTip(this.pictureBox2, "Connected through Serial Port");
            }

            else
            {
                btnStart.Enabled = true;
                label1.Visible = false;
                pictureBox1.Show();
                ToolTip usbToolTip = new ToolTip();
                usbToolTip.SetToolTip(this.pictureBox1, "Connected through Bluetooth");
            }
        }
        #endregion

        #region EnableControls
        /// <summary>
        /// Enables or disables the start, browse and print buttons together and shows the status
        /// label only while they are disabled; a Control argument picks the other overload instead.
        /// </summary>
        private void EnableControls(bool isEnable)
        {
            btnStart.Enabled = isEnable;
            btnBrowsePrintFile.Enabled = isEnable;
            btnPrint.Enabled = isEnable;
            lblStatus.Text = "Importing Test Results";
            lblStatus.Visible = !isEnable;
        }
        #endregion

        #region sp_DataReceived
        /// <summary>
        /// Needs no_of_records and strInitialResponse set and _globalSerialPort open, all done by
        /// btnStart_Click just before it runs. It reads no_of_records device lines into a
        /// ten-column table and writes the CSV under the export folder in Documents.
        /// </summary>
        private void sp_DataReceived()
        {
            string csvFilePath = string.Empty;
            isResultsDownloaded = false;
            if (txtSelFileName.Text.Length == 0)
            {
                MessageBox.Show("File name cannot be blank", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtSelFileName.Focus();
                return;
            }
            else
            {
                // The path is the Documents folder, the export subfolder and the typed name; a
                // name such as run1 gets .csv added, while btnStart_Click already rejects names
                // without that ending.
                csvFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\Fenmelix\QAESIII\" + txtSelFileName.Text;
                if (!csvFilePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    csvFilePath += ".csv";
                }
            }
            // Blocks the UI thread for half a second before the first line is parsed.
            System.Threading.Thread.Sleep(500);
            DataTable mfttestresult = new DataTable();

            // These ten columns match the ten fields of a full G, P or D record and the first ten
            // columns GetDataTableFromCSVFile expects before its three preamble values.
            mfttestresult.Columns.AddRange(new DataColumn[] { new DataColumn("Record", typeof(String)), 
                                    new DataColumn("Date", typeof(String)),
                                                        new DataColumn("Time", typeof(String)),
                                                        new DataColumn("Test Type", typeof(String)),
                                                        new DataColumn("Load Ω", typeof(String)),
                                                        new DataColumn("Delay Sec", typeof(String)),
                                                        new DataColumn("Power W", typeof(String)),
                                                        new DataColumn("Current mA", typeof(String)),
                                                        new DataColumn("Voltage V", typeof(String)),
                                                        new DataColumn("Crest Factor", typeof(String))});
            


            // reading mft records from the device into a data table
            int rec_count = 0;
            try
            {
                string[] result;
                string date = string.Empty;
                String testTypeCode = String.Empty;

                try
                {
                    EnableControls(false);

                    // Reads exactly no_of_records lines: with a count of 3 it uses
                    // strInitialResponse and then two ReadLine calls, each bound by the one-second
                    // ReadTimeout set in btnStart_Click.
                    while (no_of_records > rec_count)
                    {

                        try
                        {
                            string mftresults;
                            if(rec_count == 0)
                            {
                                mftresults = strInitialResponse;
                            }
                            else
                            {
                                mftresults = _globalSerialPort.ReadLine();
                            }

                            if (mftresults.Length > 0)
                            {
                                // Fields are split on commas only, and field 3 is the test type
                                // code that picks how the rest map to columns.
                                result = mftresults.Split(',');
                                if (result.Length >= 4)
                                {
                                    testTypeCode = result[3];
                                    // G, P and D records need ten fields, which map in order onto
                                    // all ten columns; with fewer fields nothing is updated.
                                    if (testTypeCode == "G")
                                    {
                                        if (result.Length >= 10)
                                        {
                                            RecordID = result[0];
                                            date = result[1];
                                            sTestTime = result[2];
                                            sTestType = result[3];
                                            sTestData = result[4];
                                            del_sec = result[5];
                                            pow = result[6];
                                            curr = result[7];
                                            voltage_pkpk = result[8];
                                            crest_fact = result[9];
                                        }
                                    }
                                    else if (testTypeCode == "H" || testTypeCode == "V")
                                    {
                                        if (result.Length >= 6)
                                        {
                                            RecordID = result[0];
                                            date = result[1];
                                            sTestTime = result[2];
                                            sTestType = result[3];
                                            sTestData = "";
                                            del_sec = result[4];
                                            pow = "";
                                            curr = result[5];
                                            voltage_pkpk = "";
                                            crest_fact = "";
                                        }
                                    }
                                    else if (testTypeCode == "C")
                                    {
                                        if (result.Length >= 5)
                                        {
                                            RecordID = result[0];
                                            date = result[1];
                                            sTestTime = result[2];
                                            sTestType = result[3];
                                            sTestData = result[4];
                                            del_sec = "";
                                            pow = "";
                                            curr = "";
                                            voltage_pkpk = "";
                                            crest_fact = "";
                                        }

                                    }
                                    else if (testTypeCode == "P" || testTypeCode == "D")
                                    {
                                        if (result.Length >= 10)
                                        {
                                            RecordID = result[0];
                                            date = result[1];
                                            sTestTime = result[2];
                                            sTestType = result[3];
                                            sTestData = result[4];
                                            del_sec = result[5];
                                            pow = result[6];
                                            curr = result[7];
                                            voltage_pkpk = result[8];
                                            crest_fact = result[9];
                                        }

                                    }
                                    else if (result.Length >= 3)
                                    {
                                        RecordID = result[0];
                                        date = result[1];
                                        sTestTime = result[2];
                                        sTestType = "N/A";
                                        sTestData = "";
                                        del_sec = "";
                                        pow = "";
                                        curr = "";
                                        voltage_pkpk = "";
                                        crest_fact = "";
                                    }
                                    
                                }
                            }

                            // The line counts toward no_of_records whether or not it matched a
                            // branch, so the loop always ends after the reported number of lines.
                            rec_count++;

                            #region DataFetch
                            mfttestresult.Rows.Add(RecordID, date, sTestTime, sTestType, sTestData, del_sec, pow, curr, voltage_pkpk, crest_fact);
                        }
                            #endregion
                        catch (Exception ex)
                        {
                            // A line that fails, such as a read that timed out, still counts, so
                            // the loop ends; it adds no row.
                            rec_count++;
                            MessageBox.Show(ex.Message);
                        }
                        
                }

                 
                    // The file is written only when the device reported records; it replaces any
                    // file of the same name, in UTF-8, and WriteDataTable closes the writer.
                    if (no_of_records > 0)
                    {
                        StreamWriter sw = new StreamWriter(csvFilePath, false, Encoding.UTF8);

                        Rfc4180Writer.WriteDataTable(mfttestresult, sw, true);
                    }
                    EnableControls(true);

                    // The message and isResultsDownloaded depend only on the reported count, not
                    // on how many rows were parsed.
                    if (no_of_records > 0)
                    {
                        MessageBox.Show("Successfully imported Test Results", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        isResultsDownloaded = true;
                    }
                    else
                    {
                        MessageBox.Show("QA-ESIII does not have any stored records", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        isResultsDownloaded = false;
                    }



                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                finally
                {
                }

            }
            finally
            {
                // Also runs after an exception, so the buttons are never left disabled; on success
                // EnableControls(true) has already run once.
                EnableControls(true);
                
            }
        }
        #endregion
        #region btnBrowseFile_Click
        /// <summary>
        /// Puts the chosen CSV path in the print box and enables the title box; any error while
        /// reading the file is caught, and the button is enabled again in finally.
        /// </summary>
        private void btnBrowsePrintFile_Click(object sender, EventArgs e)
        {
            
            try
            {
                btnBrowsePrintFile.Enabled = false;
                string csvPath = BrowseFile("*.csv");

                if (csvPath.Length > 0)
                {
                    txtSelPrintFileName.Clear();
                    txtSelPrintFileName.Text = csvPath;
                    txtSelPrintFileName.Select(txtSelPrintFileName.Text.Length, 0);
                    TxtPrintTitle.Enabled = true;

                    List<string> strIds = new List<string>();

                    using (StreamReader objStreamReader = new StreamReader(csvPath, Encoding.UTF8))
                    {
                        // Skips the first line, the ModelName preamble row; the other preamble
                        // rows have two fields and fail the length test below.
                        objStreamReader.ReadLine();
                        while (!objStreamReader.EndOfStream)
                        {
                            string strReadLineinCSV = objStreamReader.ReadLine();
                            string[] substring = strReadLineinCSV.Split(',');

                            if (substring.Length > 2)
                            {
                                // A field containing a quote has its quotes turned into spaces and
                                // the next index is skipped, so when every field is quoted only
                                // fields 0, 2, 4 and so on change.
                                for (int i = 0; i < substring.Length; i++)
                                {
                                    if (substring[i].Contains("\""))
                                    {
                                        substring[i] = substring[i].Replace('"', ' ');
                                        i = i + 1;
                                    }
                                }

                                strIds.Add(substring[0]);
                            }
                        }

                       

                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                btnBrowsePrintFile.Enabled = true;
            }
        }
        #endregion
        #region BrowseFile
        /// <summary>
        /// Browse for the files.
        /// </summary>
        /// <param name="sFileFormat"></param>
        /// <returns></returns>
        private string BrowseFile(string sFileFormat)
        {
            try
            {
                string[] browsedfiles;
                string[] sSafeFileNames = null;
                string sFilePath = string.Empty;
                OpenFileDialog openFileDialog1 = new OpenFileDialog();

                openFileDialog1.CheckFileExists = true;
                openFileDialog1.CheckPathExists = true;
                openFileDialog1.DefaultExt = sFileFormat;
                openFileDialog1.Multiselect = false;

                if (sFileFormat == "*.csv")
                {
                    openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII";
                    openFileDialog1.Filter = "QA-ESIII (*.csv) |" + sFileFormat;
                }
                DialogResult result = openFileDialog1.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {

                    // With Multiselect off there is one file, so the loop does not run; with
                    // several, later names would be added as bare file names after a ';'.
                    browsedfiles = openFileDialog1.FileNames;
                    sSafeFileNames = openFileDialog1.SafeFileNames;
                    sFilePath = browsedfiles[0];
                    if (sSafeFileNames.Length > 0)
                    {
                        for (int i = 1; i < sSafeFileNames.Length; i++)
                        {
                            sFilePath += ';' + sSafeFileNames[i];


                        }
                    }
                    return sFilePath;
                }
                else
                {
                    return string.Empty;
                }

            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        #endregion
        #region btnStart_Click
        /// <summary>
        /// Runs the download: SN and IDENT first, then file name checks, REMOTE, QRECS for the
        /// count, XRECS for the first record, and sp_DataReceived for the rest. Each SendReceiveCmd
        /// reads exactly one reply line, so the order of commands also keeps the replies lined up.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            txtSelPrintFileName.Text = "";
            strSerialNumber = string.Empty;
            string csvFilePath = string.Empty;
            btnStart.Enabled = false;

            // SendReceiveCmd adds "\r\n" again and WriteLine adds the port's NewLine, so the
            // device receives the command followed by more than one line ending.
            strSerialNumber = SendReceiveCmd("SN\r\n", _globalSerialPort);

            strModel = SendReceiveCmd("IDENT\r\n", _globalSerialPort);

            // An empty reply, which SendReceiveCmd returns on a timeout, takes the disconnected
            // branch; a reply such as X,1.2 gives model name X and version 1.2.
            if (!string.IsNullOrEmpty(strModel) && !strModel.Contains("QAES"))
            {
                var modelItems = strModel.Split(',');
                if (modelItems.Length >= 2)
                {
                    strModelName = modelItems[0];
                    strModelVersion = modelItems[1];
                }
                else
                {
                    strModelName = "";
                    strModelVersion = "";
                }

                try
                {
                    btnStart.Enabled = true;

                    if (txtSelFileName.Text.Length == 0)
                    {
                        MessageBox.Show("File name cannot be blank", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        txtSelFileName.Focus();
                        return;
                    }
                    // A name that starts with a dot, such as .csv, leaves an empty first part and
                    // is rejected.
                    string[] csvFileNameParts = txtSelFileName.Text.Trim().Split('.');
                    if (String.IsNullOrEmpty(csvFileNameParts[0]))
                    {
                        MessageBox.Show("File name is invalid", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        txtSelFileName.Focus();
                        return;
                    }
                    if (!IsLegalFilename(txtSelFileName.Text.Trim()))
                    {
                        MessageBox.Show("File name is invalid", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        txtSelFileName.Focus();
                        return;
                    }
                    csvFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII\" + txtSelFileName.Text;
                    if (!csvFilePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("File Format is invalid", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    
                    // The REMOTE reply is read and dropped so that the next ReadLine gets the
                    // QRECS answer rather than this one.
                    SendReceiveCmd("REMOTE", _globalSerialPort);

                    string results_count = SendReceiveCmd("QRECS", _globalSerialPort);
                    

                    // A reply of 12 gives 12 records; an empty or non-numeric reply leaves 0,
                    // which later shows the no-records message.
                    Int32.TryParse(results_count, out no_of_records);

                    // Applies the same ASCII encoding, one-second timeouts and RTS/DTR lines as
                    // ValidateSerialPort; sp_DataReceived's ReadLine calls rely on the timeout to
                    // end a wait.
                    _globalSerialPort.Encoding = new ASCIIEncoding();
                    _globalSerialPort.ReadTimeout = 1000;
                    _globalSerialPort.WriteTimeout = 1000;
                    _globalSerialPort.RtsEnable = true;
                    _globalSerialPort.DtrEnable = true;

                    // SendReceiveCmd waits two seconds before sending XRECS, and the line it reads
                    // becomes record 0 in sp_DataReceived.
                    strInitialResponse = SendReceiveCmd("XRECS\r\n", _globalSerialPort);

                    sp_DataReceived();
                    btnStart.Enabled = true;

                    // The print box receives the new path only when records were written, so a
                    // blank box means nothing was saved.
                    if (!isResultsDownloaded)
                    {
                        csvFilePath = string.Empty;
                    }
                    txtSelPrintFileName.Text = csvFilePath;
                }
                catch (IOException)
                {
                    MessageBox.Show("QA-ESIII device might be Disconnected!", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
            else
            {
                pictureBox1.Visible = false;
                pictureBox2.Visible = false;
                MessageBox.Show("QA-ESIII device might be Disconnected!", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnStart.Enabled = false;
              
                txtSelFileName.Enabled = false;
                
                label2.Visible = true;
                lblConnectMsg.Visible = true;
                button1_help.Visible = true;
            }
     
        }
        #endregion


        #region IsLegalFilename
        /// <summary>
        /// Rejects names containing \ / : * ? " &lt; &gt; |: a/b.csv returns false and run 1.csv
        /// returns true.
        /// </summary>
        public static bool IsLegalFilename(string name)
        {
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(@"\/:*?""<>|") + "]");
            if (containsABadCharacter.IsMatch(name))
            {
                return false;
            }
            return true;

        }
        #endregion

        #region btnPrint_Click
        /// <summary>
        /// Saves the print title, reads the selected CSV into a 13-column table and shows it in the
        /// report viewer with three parameters; any exception, including a missing report file,
        /// ends in the invalid file message, and finally enables the button again.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            btnPrint.Enabled = false;

            try
            {
                #region Data Processing and validations
                if (txtSelPrintFileName.Text.Length == 0)
                {
                    MessageBox.Show("Please select file to View/Print test results", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    txtSelPrintFileName.Focus();
                    return;
                }

                // The title is written to PrintHeader.txt in the export folder and read back, so
                // the next Shown handler starts from it; an empty title is first replaced by a
                // fixed default.
                if (TxtPrintTitle.Text != "")
                {
                    Globalclass.PrintTitle = TxtPrintTitle.Text;
                    Filepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII" + "\\PrintHeader.txt";
                    System.IO.File.WriteAllText(Filepath, Globalclass.PrintTitle);
                    PrintHeader = System.IO.File.ReadAllText(Filepath);
                    TxtPrintTitle.Text = PrintHeader;
                }
                else
                {
                    TxtPrintTitle.Text = "Northwind Medical ";
                    Globalclass.PrintTitle = TxtPrintTitle.Text;
                    Filepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII" + "\\PrintHeader.txt";
                    System.IO.File.WriteAllText(Filepath, Globalclass.PrintTitle);
                    PrintHeader = System.IO.File.ReadAllText(Filepath);
                    TxtPrintTitle.Text = PrintHeader;
                }
                string Report_Parameter_0 = PrintHeader;

                string Report_Parameter_1 = "QA-ESIII Test Results";

                DateTime printDate = DateTime.Now;
                // The date uses the full month name, a two-digit day and a four-digit year.
                string Report_Parameter_2 = "DATE: " + printDate.ToString("MMMM dd, yyyy");

                RptViewer rpt = new RptViewer();
                rpt.reportViewer1.LocalReport.DataSources.Clear();

                DataTable SummaryTable = new DataTable();
                SummaryTable.TableName = "DataTable1";

                SummaryTable.Columns.AddRange(new DataColumn[] { new DataColumn("Record", typeof(String)), 
                                    new DataColumn("Date", typeof(String)),
                                                        new DataColumn("Time", typeof(String)),
                                                        new DataColumn("Test Type", typeof(String)),
                                                        new DataColumn("Load Ω", typeof(String)),
                                                        new DataColumn("DelaySec", typeof(String)),
                                                        new DataColumn("Power W", typeof(String)),
                                                        new DataColumn("Current mA", typeof(String)),
                                                        new DataColumn("Voltage V", typeof(String)),
                                                        new DataColumn("Crest Factor", typeof(String)),
                                                        new DataColumn("ModelName",typeof(String)),
                                                        new DataColumn("ModelVersion",typeof(String)),
                                                        new DataColumn("SerialNumber",typeof(String))});

                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                FileStream csvStream = new FileStream(txtSelPrintFileName.Text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader csvStreamReader = new StreamReader(csvStream);

                myReader = new StringReader(csvStreamReader.ReadToEnd());
                csvStreamReader.Close();
               

                DataTable newTable = GetDataTableFromCSVFile(txtSelPrintFileName.Text);
                // The data source name has to match the dataset name inside Report1.rdlc, or the
                // report finds no rows.
                ReportDataSource reportDataSource = new ReportDataSource("DataSet1_DataTable1", newTable);


                // Report1.rdlc is loaded from the folder the application was started from, and the
                // three parameter names must match those the report defines.
                rpt.reportViewer1.LocalReport.ReportPath = Application.StartupPath + "\\Report1.rdlc";
                ReportParameter[] reportParam = new ReportParameter[3];
                reportParam[0] = new ReportParameter("Report_Parameter_0", Report_Parameter_0);
                reportParam[1] = new ReportParameter("Report_Parameter_1", Report_Parameter_1);
                reportParam[2] = new ReportParameter("Report_Parameter_2", Report_Parameter_2);
                rpt.reportViewer1.LocalReport.SetParameters(reportParam);
                rpt.reportViewer1.LocalReport.DataSources.Add(reportDataSource);
                rpt.reportViewer1.RefreshReport();

                rpt.ShowDialog();
                #endregion
            }
            catch (Exception)
            {
                MessageBox.Show("File is Invalid or corrupted", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                btnPrint.Enabled = true;
            }
        }
        #endregion btnPrint_Click


        #region FindRightComPort
        /// <summary>
        /// Finding the correct com port 
        /// </summary>
        private bool FindRightComPort()
        {
            try
            {
                // This key holds one value per serial device, such as a BthModem device name,
                // whose data is the port name; OpenSubKey returns null when the key is absent,
                // which makes GetValueNames throw into the outer catch.
                RegistryKey Key = Registry.LocalMachine.OpenSubKey("Hardware\\DEVICEMAP\\SERIALCOMM", false);
                string identResponse = string.Empty;
                bool comFound = false;
                bool usbFound = false;
                string usbportname = string.Empty;
                string bluetoothportname = string.Empty;
                SerialPort SerialPortConnect = null;
                string result;

                string[] deviceNameArray = Key.GetValueNames();
                string portNumber;

                foreach (string deviceName in deviceNameArray)
                {
                    portNumber = string.Empty;
                    try
                    {
                        result = Key.GetValue(deviceName).ToString();
                        // Keeps only digits from the port name, so COM12 becomes 12 and then COM12
                        // again.
                        foreach (char c in result)
                        {
                            if (char.IsDigit(c))
                            {
                                portNumber += c;
                            }
                        }

                        result = "COM" + portNumber;
                        #region validate every COM port

                        // Every port is probed; an exception for one port is caught below so the
                        // scan goes on with the next.
                        ValidateSerialPort("IDENT", result, out identResponse, out SerialPortConnect);

                        if(identResponse.Contains("QA-ESIII"))
                        {
                            // A value name containing BthModem marks a Bluetooth port; when
                            // several ports of one kind answer, the later one replaces the earlier
                            // in these fields.
                            if(deviceName.Contains("BthModem"))
                            {
                                comFound = true;
                                bluetoothportname = result;
                                _globalBlueToothPort = SerialPortConnect;
                            }
                            else
                            {
                                comFound = true;
                                usbFound = true;
                                usbportname = result;
                                _globalUSBPort = SerialPortConnect;
                            }
                        }
                        #endregion
                    }
                    catch (Exception)
                    {

                    }
                }
                // A USB port wins over Bluetooth when both answered.
                if (usbFound)
                {
                    _portName = usbportname;
                    usbport = true;
                    _globalSerialPort = _globalUSBPort;
                    // A Bluetooth port that also answered is closed, so a rescan can open it again.
                    if (_globalBlueToothPort != null && _globalBlueToothPort.IsOpen)
                    {
                        _globalBlueToothPort.Close();
                    }
                }

                else
                {
                    // Also runs when nothing answered, in which case _portName is empty and
                    // comFound stays false.
                    _portName = bluetoothportname;
                    usbport = false;
                    _globalSerialPort = _globalBlueToothPort;
                }

                return comFound;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }


        /// <summary>
        /// Opens the port at 115200 baud, 8 data bits, no parity and one stop bit, sends cmd and
        /// reads one line within one second. The port is handed back open only when the first
        /// comma-separated field equals the expected device name; otherwise it is closed, and on
        /// any exception response is empty and srPort null.
        /// </summary>
        private static void ValidateSerialPort(string cmd, string portName, out string response, out SerialPort srPort)
        {
            SerialPort SerialPortConnect = null;

            try
            {
                srPort = null;
                SerialPortConnect = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
                if (!SerialPortConnect.IsOpen)
                {
                    SerialPortConnect.Open();

                }
                // Handshake, encoding, timeouts and RTS/DTR are set after Open, and all of them
                // apply before the first write.
                SerialPortConnect.Handshake = Handshake.XOnXOff;
                SerialPortConnect.Encoding = new ASCIIEncoding();
                SerialPortConnect.ReadTimeout = 1000;
                SerialPortConnect.WriteTimeout = 1000;
                SerialPortConnect.RtsEnable = true;
                SerialPortConnect.DtrEnable = true;



                SerialPortConnect.WriteLine(cmd + "\r\n");
                response = SerialPortConnect.ReadLine();
                if (!string.IsNullOrEmpty(response))
                {
                    var result = response.Split(',');
                    if (result[0] == "QA-ESIII")
                    {
                        srPort = SerialPortConnect;
                    }
                }
                // A port that is not handed back is closed, so a rescan can open it again.
                if (srPort == null)
                {
                    SerialPortConnect.Close();
                }


            }
            catch (Exception)
            {
                if (SerialPortConnect != null)
                {
                    SerialPortConnect.Close();
                    SerialPortConnect.Dispose();
                }
                response = string.Empty;
                srPort = null;
            }
        }
        #endregion

        /// <summary>
        /// Sends serial port command and receives the data
        /// </summary>
        /// <param name="cmd">Serial commmand</param>
        /// <param name="srPort">Serial port name</param>
        /// <returns>Serial port receive data</returns>
        private static string SendReceiveCmd(string cmd, SerialPort srPort)
        {
            try
            {
                // Trim strips the line ending, so XRECS\r\n still matches and gets the two-second
                // pause before it is sent.
                if (cmd.Trim() == "XRECS")
                {
                    System.Threading.Thread.Sleep(2000);
                }
                srPort.WriteLine(cmd + "\r\n");
                return srPort.ReadLine();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #region  DisableControls
        /// <summary>
        /// Disables every child control before the control itself, going down the whole tree.
        /// </summary>
        private void DisableControls(Control con)
        {
           
                foreach (Control c in con.Controls)
                    DisableControls(c);

                con.Enabled = false;
            
        }
        #endregion
        #region EnableControls
        /// <summary>
        /// Enables the control and then each parent in turn until Parent is null, so btnDiscover,
        /// then Form1, then the walk stops.
        /// </summary>
        private void EnableControls(Control con)
        {
            if (con != null)
            {
                con.Enabled = true;
                EnableControls(con.Parent);

            }
        }
        #endregion

        /// <summary>
        /// Reads a CSV written by Rfc4180Writer into 13 columns: the first line gives the model
        /// name, the next two short rows give version and serial number, the column header row is
        /// skipped, and each data row gets the three preamble values appended. Only
        /// IndexOutOfRangeException is caught here; other errors, such as a missing file, reach the
        /// caller's handler.
        /// </summary>
        public static DataTable GetDataTableFromCSVFile(string csv_file_path)
        {
           
            DataTable csvData = new DataTable();
            csvData.Columns.AddRange(new DataColumn[] { new DataColumn("Record", typeof(String)), 
                                    new DataColumn("Date", typeof(String)),
                                                        new DataColumn("Time", typeof(String)),
                                                        new DataColumn("Test Type", typeof(String)),
                                                        new DataColumn("Load Ω", typeof(String)),
                                                        new DataColumn("DelaySec", typeof(String)),
                                                        new DataColumn("Power W", typeof(String)),
                                                        new DataColumn("Current mA", typeof(String)),
                                                        new DataColumn("Voltage V", typeof(String)),
                                                        new DataColumn("Crest Factor", typeof(String)),
                                                        new DataColumn("ModelName",typeof(String)),
                                                        new DataColumn("ModelVersion",typeof(String)),
                                                        new DataColumn("SerialNumber",typeof(String))});

            
            try
            {
                string[] preambleValues = new string[3];
                int preambleIndex = 0;
                int fieldIndex = 0;
                // TextFieldParser with quoted fields undoes QuoteValue, turning "a""b" back into
                // a"b and keeping commas inside quotes.
                using (Microsoft.VisualBasic.FileIO.TextFieldParser csvReader = new Microsoft.VisualBasic.FileIO.TextFieldParser(csv_file_path))
                {
                    csvReader.SetDelimiters(new string[] { "," });
                    csvReader.HasFieldsEnclosedInQuotes = true;
                    // The first row is the ModelName preamble, so field 1 is the model name; a
                    // file with no lines returns null here, and the index below throws.
                    string[] headers = csvReader.ReadFields();

                    preambleValues[preambleIndex] = headers[1];
                    preambleIndex++;


                    string[] fields = new string[12];
                    string[] rowValues = new string[13];

                    while (!csvReader.EndOfData)
                    {
                        fieldIndex = 0;
                        fields = csvReader.ReadFields();

                        // The row containing a field equal to Record is the column header row, and
                        // it adds nothing.
                        if (fields.Contains("Record"))
                        {

                        }
                        else
                        {
                            // Only the preamble rows have fewer than three fields, so they fill
                            // preambleValues[1] and preambleValues[2] with the model version and
                            // serial number. A fourth short row would index past the three slots of
                            // preambleValues. The IndexOutOfRangeException is caught below, and the
                            // rows read so far are returned.
                            if (fields.Length < 3)
                            {
                                preambleValues[preambleIndex] = fields[1];
                                preambleIndex++;
                            }
                            else
                            {
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    // Empty fields become null so the cell holds no value, and any
                                    // field containing # is shown as -.
                                    if (fields[i] == "")
                                    {
                                        fields[i] = null;
                                    }
                                    else if (fields[i].Contains("#"))
                                    {
                                        fields[i] = "-";
                                    }

                                }

                                foreach (var item in fields)
                                {
                                    rowValues[fieldIndex] = item;
                                    fieldIndex++;
                                }

                                // Each data row is the ten CSV fields followed by the three
                                // preamble values, filling all 13 columns. A line with more than
                                // ten fields runs past rowValues and ends in the same
                                // IndexOutOfRangeException handler.
                                foreach (var preambleValue in preambleValues)
                                {
                                    rowValues[fieldIndex] = preambleValue;
                                    fieldIndex++;
                                }

                                csvData.Rows.Add(rowValues);
                            }

                        }
                    }

                }
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("File is Invalid or corrupted", "QA-ESIII Mini Plug-In", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return csvData;
        }



        #region button1_help_LinkClicked
        /// <summary>
        /// Opens AboutBox1 as a modal window titled as the Bluetooth user guide.
        /// </summary>
        private void button1_help_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AboutBox1 frm = new AboutBox1();
            frm.Text = "Bluetooth User Guide";
            frm.ShowDialog();
        }
        #endregion
        #endregion
        #endregion

        #region Mouse Events
        #endregion

        #region Form1_Shown
        /// <summary>
        /// Application.DoEvents lets the form draw before the blocking port scan. After the scan it
        /// makes sure the export folders exist, loads or creates PrintHeader.txt for the print
        /// title, and fills in a default file name; any exception is caught and ignored.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            Application.DoEvents();

            try
            {

                lblConnectMsg.Visible = false;
                if (!FindRightComPort())
                {
                    btnStart.Enabled = false;

                    txtSelFileName.Enabled = false;
                    label1.Visible = false;
                    lblConnectMsg.Visible = true;
                    button1_help.Visible = true;
                    
                }
                else
                {
                    button1_help.Visible = false;
                    btnStart.Enabled = true;

                    txtSelFileName.Enabled = true;
                    if (usbport)
                    {
                        label1.Visible = false;
                        pictureBox2.Show();
                        ToolTip usbToolTip = new ToolTip();
                        usbToolTip.SetToolTip(this.pictureBox2, "Connected through Serial Port");
                    }
                    else
                    {
                        label1.Visible = false;
                        pictureBox1.Show();
                        ToolTip usbToolTip = new ToolTip();
                        usbToolTip.SetToolTip(this.pictureBox1, "Connected through Bluetooth");
                    }

                }

                #region Creating Folder to Export and Print Results downloaded from mft if Folders not existed

                // When the parent folder is missing, both folders are created; when only the
                // subfolder is missing, just that one is.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix");
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII");
                }
                else if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII");
                }

                #endregion Creating Folder to Export and Print Results downloaded from mft if Folders not existed

               

                #region PrintHeader

                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII" + "\\PrintHeader.txt"))
                {
                    Filepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII" + "\\PrintHeader.txt";
                    System.IO.File.WriteAllText(Filepath, "Northwind Medical");
                    PrintHeader = System.IO.File.ReadAllText(Filepath);
                    TxtPrintTitle.Text = PrintHeader;
                }
                else
                {
                    Filepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII" + "\\PrintHeader.txt";
                    PrintHeader = System.IO.File.ReadAllText(Filepath);
                    TxtPrintTitle.Text = PrintHeader;
                }

                // Every part is zero-padded, so day 5 gives 05 and hour 9 gives 09; the name ends
                // in .csv and therefore passes btnStart_Click's format check.
                txtSelFileName.Text = "QA_ES_III_" + DateTime.Now.Day.ToString("00") + "_" + DateTime.Now.Month.ToString("00") + "_" + DateTime.Now.Year.ToString("0000") + "_" + DateTime.Now.Hour.ToString("00") + "_" + DateTime.Now.Minute.ToString("00") + "_" + DateTime.Now.Second.ToString("00") + ".csv";
                #endregion PrintHeader

            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components and is disposed only on an explicit
            // Dispose, not from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion



        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.btnStart = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtSelFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button1_help = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnBrowsePrintFile = new System.Windows.Forms.Button();
            this.txtSelPrintFileName = new System.Windows.Forms.TextBox();
            this.btnPrint = new System.Windows.Forms.Button();
            this.TxtPrintTitle = new System.Windows.Forms.TextBox();
            this.lblConnectMsg = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.prnDoc = new System.Drawing.Printing.PrintDocument();
            this.btnDiscover = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtSelFileName);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.btnStart);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtSelFileName
            // 
            resources.ApplyResources(this.txtSelFileName, "txtSelFileName");
            this.txtSelFileName.Name = "txtSelFileName";
            this.txtSelFileName.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button1_help);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.btnBrowsePrintFile);
            this.groupBox3.Controls.Add(this.txtSelPrintFileName);
            this.groupBox3.Controls.Add(this.btnPrint);
            this.groupBox3.Controls.Add(this.TxtPrintTitle);
            this.groupBox3.Controls.Add(this.lblConnectMsg);
            this.groupBox3.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // button1_help
            // 
            resources.ApplyResources(this.button1_help, "button1_help");
            this.button1_help.BackColor = System.Drawing.Color.LemonChiffon;
            this.button1_help.Name = "button1_help";
            this.button1_help.TabStop = true;
            this.button1_help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.button1_help_LinkClicked);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.LemonChiffon;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnBrowsePrintFile
            // 
            resources.ApplyResources(this.btnBrowsePrintFile, "btnBrowsePrintFile");
            this.btnBrowsePrintFile.Name = "btnBrowsePrintFile";
            this.btnBrowsePrintFile.UseVisualStyleBackColor = true;
            this.btnBrowsePrintFile.Click += new System.EventHandler(this.btnBrowsePrintFile_Click);
            // 
            // txtSelPrintFileName
            // 
            resources.ApplyResources(this.txtSelPrintFileName, "txtSelPrintFileName");
            this.txtSelPrintFileName.Name = "txtSelPrintFileName";
            this.txtSelPrintFileName.TabStop = false;
            // 
            // btnPrint
            // 
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // TxtPrintTitle
            // 
            resources.ApplyResources(this.TxtPrintTitle, "TxtPrintTitle");
            this.TxtPrintTitle.Name = "TxtPrintTitle";
            this.TxtPrintTitle.TabStop = false;
            // 
            // lblConnectMsg
            // 
            this.lblConnectMsg.BackColor = System.Drawing.Color.LemonChiffon;
            resources.ApplyResources(this.lblConnectMsg, "lblConnectMsg");
            this.lblConnectMsg.Name = "lblConnectMsg";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnDiscover
            // 
            resources.ApplyResources(this.btnDiscover, "btnDiscover");
            this.btnDiscover.Name = "btnDiscover";
            this.btnDiscover.TabStop = true;
            this.btnDiscover.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnDiscover_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lblStatus.Name = "lblStatus";
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnDiscover);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// When called, this Win32 function stops Windows from replacing a window of this process
        /// that stops responding with a ghost window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void DisableProcessWindowsGhosting();
    }
}
