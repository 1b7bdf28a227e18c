/*
 * All tests share the process state set up once by the static constructor: the Work folder as
 * current directory, the fake Mono registry, and the static fields of Form1. They also share the
 * output folder under the user's Personal folder, so parallel runs are switched off. Each test
 * shows its own Form1, and the instance's Dispose disposes it. Answering clicks or closes every
 * modal dialog that an action opens. Private controls, fields and methods are reached through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BluetoothApplication.Tests
{
    /// <summary>
    /// Drives the program's own code under Mono: Form1 in this process, against the analyser
    /// stand-in (stubs/analyser), and the built exe for the single-instance check.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Made unique per run with a Guid. It is the working folder, the root of the fake
        /// registry, and the home of the analyser data files and the COM3 and COM4 files.
        /// </summary>
        static readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BluetoothApplication.Tests." + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Joined with a backslash so that it equals the path the form puts in txtSelPrintFileName
        /// after a download.
        /// </summary>
        static readonly string Output = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Fenmelix\QAESIII";
        /// <summary>
        /// Filled by ShowForm1 and emptied by Dispose, so each test disposes only the forms it
        /// showed.
        /// </summary>
        readonly List<Form> forms = new List<Form>();

        /// <summary>
        /// Runs before the first test, so the registry path and current directory are in place
        /// before any Form1 first reads the serial ports.
        /// </summary>
        static ProgramTests()
        {
            // Mono reads SERIALCOMM once a process, so it lists both ports that the stand-ins
            // serve, as on a machine with the serial cable and a paired analyser. The program
            // opens COMn in its working folder, where the stand-ins make them.
            string key = Directory.CreateDirectory(Path.Combine(Work, "registry/LocalMachine/hardware/devicemap/serialcomm")).FullName;
            // COM3 is listed as the serial device and COM4 as the Bluetooth modem, matching the
            // ports that Analyser picks for "cable" and for any other link.
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values>\n<value name=\"\\Device\\Serial0\" type=\"string\">COM3</value>\n<value name=\"\\Device\\BthModem0\" type=\"string\">COM4</value>\n</values>\n");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "registry"));
            Environment.CurrentDirectory = Work;
        }

        public void Dispose()
        {
            forms.ForEach(f => f.Dispose());
        }

        [Fact]
        public void SecondStartEndsWithoutAWindowWhileTheFirstRuns()
        {
            // Each copy gets its own HOME, so a Fenmelix folder under a home shows that its copy
            // got as far as its window.
            string firstHome = Directory.CreateDirectory(Path.Combine(Work, "first")).FullName;
            string secondHome = Directory.CreateDirectory(Path.Combine(Work, "second")).FullName;
            using (Process first = StartProgram(firstHome))
            {
                try
                {
                    // Form1_Shown writes PrintHeader.txt once the window is up.
                    string header = Path.Combine(firstHome, "Fenmelix/QAESIII/PrintHeader.txt");
                    // Polls for up to 300 × 100 ms, which is 30 seconds.
                    for (int i = 0; i < 300 && !File.Exists(header); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.True(File.Exists(header), "the first copy opened no window");
                    // Only HOME differs between the two copies, so both share the temp folder and
                    // its lock file, which the first copy holds.
                    using (Process second = StartProgram(secondHome))
                    {
                        Assert.True(second.WaitForExit(30000), "the second copy is still running");
                    }
                    Assert.False(Directory.Exists(Path.Combine(secondHome, "Fenmelix")), "the second copy opened its window");
                    // The first copy must still be running, so the second ended while the lock was
                    // held.
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // Killing the first copy here keeps a failed assert from leaving it running
                    // and holding the lock.
                    if (!first.HasExited)
                    {
                        first.Kill();
                    }
                }
            }
        }

        [Fact]
        public void DiscoveryPrefersTheCableThenFindsBluetoothThenReportsNotFound()
        {
            Form1 form;
            using (new Analyser("bluetooth"))
            {
                using (new Analyser("cable"))
                {
                    form = ShowForm1();
                    Assert.True(Field<PictureBox>(form, "pictureBox2").Visible);
                    Assert.False(Field<PictureBox>(form, "pictureBox1").Visible);
                }
                Assert.Empty(Answering(() => Click(form, "btnDiscover")));
                Assert.True(Field<PictureBox>(form, "pictureBox1").Visible);
                Assert.False(Field<PictureBox>(form, "pictureBox2").Visible);
            }
            Assert.Empty(Answering(() => Click(form, "btnDiscover")));
            Assert.True(Field<Label>(form, "lblConnectMsg").Visible);
            Assert.True(Field<LinkLabel>(form, "button1_help").Visible);
            Assert.False(Field<Button>(form, "btnStart").Enabled);
        }

        [Fact]
        public void DownloadWritesTheRecordsToCsvAndRejectsAnIllegalName()
        {
            // Each line gives record, date, time and type, then that type's fields. The H line's
            // 1.2 and 245.3 land under Delay Sec and Current mA. The unknown type X becomes N/A.
            using (new Analyser("cable", "1,01/02/2026,10:00:00,G,200,1.5,150.2,866.4,2450,1.41", "2,01/02/2026,10:05:00,H,1.2,245.3", "3,01/02/2026,10:10:00,C,300", "4,01/02/2026,10:15:00,X", "5,01/02/2026,10:20:00,P,100,2.0,75.8,870.1,1230"))
            {
                Form1 form = ShowForm1();
                Button download = Field<Button>(form, "btnStart");
                TextBox name = Field<TextBox>(form, "txtSelFileName");
                // The '?' makes the form refuse the name with one message box before any download.
                name.Text = "a?b.csv";
                Assert.Equal("File name is invalid", MessageText(Answering(download.PerformClick).Single()));

                // A new name each run keeps a leftover file from failing the test.
                name.Text = "test_" + Guid.NewGuid().ToString("N") + ".csv";
                Assert.Equal("Successfully imported Test Results", MessageText(Answering(download.PerformClick).Single()));
                string path = Output + "\\" + name.Text;
                Assert.Equal(path, Field<TextBox>(form, "txtSelPrintFileName").Text);
                string[] lines = File.ReadAllLines(path);
                // Deleted before the comparison, so a failed assert leaves no file behind.
                File.Delete(path);
                Assert.Equal(new[]
                {
                    "\"ModelName\",\"QA-ESIII\"",
                    "\"ModelVersion\",\"V1.00\"",
                    "\"SerialNumber\",\"QAE3-0001\"",
                    "\"Record\",\"Date\",\"Time\",\"Test Type\",\"Load Ω\",\"Delay Sec\",\"Power W\",\"Current mA\",\"Voltage V\",\"Crest Factor\"",
                    "\"1\",\"01/02/2026\",\"10:00:00\",\"G\",\"200\",\"1.5\",\"150.2\",\"866.4\",\"2450\",\"1.41\"",
                    "\"2\",\"01/02/2026\",\"10:05:00\",\"H\",\"\",\"1.2\",\"\",\"245.3\",\"\",\"\"",
                    "\"3\",\"01/02/2026\",\"10:10:00\",\"C\",\"300\",\"\",\"\",\"\",\"\",\"\"",
                    "\"4\",\"01/02/2026\",\"10:15:00\",\"N/A\",\"\",\"\",\"\",\"\",\"\",\"\"",
                    // A P line without its crest factor is too short for its type: its row keeps
                    // the fields of the line before it.
                    "\"4\",\"01/02/2026\",\"10:15:00\",\"N/A\",\"\",\"\",\"\",\"\",\"\",\"\"",
                }, lines);

                // Fewer lines than the count arrive: the missing one times out and the download ends.
                Form1.strInitialResponse = "1,01/02/2026,10:00:00,C,300";
                // sp_DataReceived rewrites the same file. The 3 header lines, the column row and
                // the one record that arrives make the 5 lines checked below.
                Form1.no_of_records = 2;
                List<Form> boxes = Answering(() => typeof(Form1).GetMethod("sp_DataReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));
                // The timeout comes first, and the download still ends with the success box.
                Assert.Equal(new[] { "The operation has timed out.", "Successfully imported Test Results" }, boxes.Select(MessageText));
                Assert.Equal(5, File.ReadAllLines(path).Length);
                File.Delete(path);
            }
        }

        [Fact]
        public void ViewPrintReportsTheCsvUnderTheDefaultTitleAndRefusesAnUnreadableFile()
        {
            Form1 form = ShowForm1();
            // This file lives in the real output folder, so its text is saved here and written
            // back in the finally block.
            string header = Output + "\\PrintHeader.txt";
            string savedHeader = File.ReadAllText(header);
            string csv = Path.Combine(Work, "records.csv");
            DataTable records = new DataTable();
            foreach (string column in new[] { "Record", "Date", "Time", "Test Type", "Load Ω", "Delay Sec", "Power W", "Current mA", "Voltage V", "Crest Factor" })
            {
                records.Columns.Add(column);
            }
            // This crest factor comes back as "-" in the report's first row.
            records.Rows.Add("1", "01/02/2026", "10:00:00", "G", "200", "1.5", "150.2", "866.4", "2450", "#1.41");
            // The empty fields come back as DBNull in the report's second row.
            records.Rows.Add("2", "01/02/2026", "10:10:00", "C", "300", "", "", "", "", "");
            // These three values appear as the last three columns of each report row.
            Form1.strModelName = "QA-ESIII";
            Form1.strModelVersion = "V1.00";
            Form1.strSerialNumber = "QAE3-0001";
            Form1.Rfc4180Writer.WriteDataTable(records, new StreamWriter(csv, false, Encoding.UTF8), true);
            Field<TextBox>(form, "txtSelPrintFileName").Text = csv;
            // With an empty title, the default title is what gets written to PrintHeader.txt.
            Field<TextBox>(form, "TxtPrintTitle").Text = "";
            Button print = Field<Button>(form, "btnPrint");
            try
            {
                // The click shows RptViewer modally. It has no accept button, so Answering closes
                // it and returns it.
                ReportViewer report = ((RptViewer)Answering(print.PerformClick).Single()).reportViewer1;
                Assert.Equal("Northwind Medical ", File.ReadAllText(header));
                // Application.StartupPath is the test host's folder here: the report is read again
                // from the program's. The stand-in shows an error instead of the grid when
                // Report1.rdlc does not declare the data set or a parameter.
                Assert.Equal(Application.StartupPath + "\\Report1.rdlc", report.LocalReport.ReportPath);
                report.LocalReport.ReportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report1.rdlc");
                report.RefreshReport();
                Assert.True(report.Controls[0] is DataGridView, report.Controls[0].Text);
                ReportDataSource source = report.LocalReport.DataSources.Single();
                Assert.Equal("DataSet1_DataTable1", source.Name);
                Assert.Equal(new object[] { "1", "01/02/2026", "10:00:00", "G", "200", "1.5", "150.2", "866.4", "2450", "-", "QA-ESIII", "V1.00", "QAE3-0001" }, source.Value.Rows[0].ItemArray);
                Assert.Equal(new object[] { "2", "01/02/2026", "10:10:00", "C", "300", DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, "QA-ESIII", "V1.00", "QAE3-0001" }, source.Value.Rows[1].ItemArray);
                // Only the two records become rows.
                Assert.Equal(2, source.Value.Rows.Count);

                // Globalclass is reached by name, and its static property is set and read back.
                PropertyInfo stored = typeof(Form1).Assembly.GetType("Globalclass").GetProperty("GlobalVar");
                stored.SetValue(null, "QAE3-0001");
                Assert.Equal("QAE3-0001", stored.GetValue(null));

                File.WriteAllText(csv, "");
                // An empty file brings up this message instead of the report viewer.
                Assert.Equal("File is Invalid or corrupted", MessageText(Answering(print.PerformClick).Single()));
            }
            finally
            {
                File.WriteAllText(header, savedHeader);
            }
        }

        [Fact]
        public void HelpLinkOpensTheUserGuideThatOkCloses()
        {
            Form1 form = ShowForm1();
            // The dialog is answered through its accept button, so DialogResult OK shows it closed
            // through OK.
            Form guide = Answering(() => Click(form, "button1_help")).Single();
            Assert.IsType<AboutBox1>(guide);
            Assert.Equal("Bluetooth User Guide", guide.Text);
            Assert.Equal(DialogResult.OK, guide.DialogResult);
        }

        /// <summary>
        /// Shows Form1 as Program.Main does and waits for Form1_Shown (discovery) to end.
        /// </summary>
        Form1 ShowForm1()
        {
            Form1 form = new Form1();
            forms.Add(form);
            TextBox name = Field<TextBox>(form, "txtSelFileName");
            form.Show();
            // Pumps messages until Form1_Shown fills in the file name, for at most 300 × 20 ms,
            // which is 6 seconds. It returns either way.
            for (int i = 0; i < 300 && name.Text == ""; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return form;
        }

        /// <summary>
        /// Runs act while answering each dialog it opens (its accept button, else Close), and
        /// returns those dialogs.
        /// </summary>
        static List<Form> Answering(Action act)
        {
            List<Form> dialogs = new List<Form>();
            // A WinForms timer ticks on the UI thread, including inside the message loop of a
            // modal dialog, so it can answer dialogs while act is blocked in one.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // A download that keeps failing is ended, so its test fails instead of hanging.
                    if (dialogs.Count > 10)
                    {
                        Form1.no_of_records = 0;
                    }
                    // Only modal forms not seen yet are taken. ToList copies them first, because
                    // answering closes forms and changes OpenForms.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !dialogs.Contains(f)).ToList())
                    {
                        dialogs.Add(dialog);
                        if (dialog.AcceptButton != null)
                        {
                            dialog.AcceptButton.PerformClick();
                        }
                        else
                        {
                            dialog.Close();
                        }
                    }
                };
                timer.Start();
                // Once act returns, the timer is disposed, so a dialog opened later is not
                // answered.
                act();
            }
            return dialogs;
        }

        static string MessageText(Form box)
        {
            // Reads a private field of the message box form as Mono builds it.
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Click(Form1 form, string link)
        {
            LinkLabel label = Field<LinkLabel>(form, link);
            // Raises LinkClicked on the first link directly, which runs the form's handler at
            // once.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
        }

        static Process StartProgram(string home)
        {
            // UseShellExecute must be false for the HOME set below to reach the child process.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BluetoothApplication.exe") + "\"") { UseShellExecute = false };
            // Under Mono, HOME sets the Personal folder, so each copy writes its Fenmelix folder
            // under its own home.
            start.EnvironmentVariables["HOME"] = home;
            return Process.Start(start);
        }

        /// <summary>
        /// The analyser stand-in on the cable (COM3) or Bluetooth (COM4), serving these records.
        /// </summary>
        sealed class Analyser : IDisposable
        {
            readonly Process process;

            public Analyser(string link, params string[] records)
            {
                // Five levels up from the test binaries reaches the folder that holds stubs.
                string script = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Parent.Parent.Parent.Parent.FullName + "/stubs/analyser/analyser.sh";
                string file = Path.Combine(Work, link + ".txt");
                File.WriteAllLines(file, records);
                // The script is given the link and the file of records, one per line.
                process = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + link + " \"" + file + "\"") { UseShellExecute = false });
                string port = Path.Combine(Work, link == "cable" ? "COM3" : "COM4");
                for (int i = 0; i < 100 && !File.Exists(port); i++)
                {
                    Thread.Sleep(100);
                }
            }

            public void Dispose()
            {
                // kill stops the bash process, and the wait that follows lets it end before the
                // next discovery runs.
                Process.Start("kill", process.Id.ToString()).WaitForExit();
                process.WaitForExit(10000);
            }
        }
    }
}
