/*
 * Drives MiveDor's main window and transfer window against a GARRALIA270 at STANDIN_IP, or
 * loopback when that is unset. Seed resets the device's files through a TCP request. Run shows
 * DumpForm, selects the custom IP and calls a private handler by reflection while a timer answers
 * every modal window. Download, OnDevice and DeviceCommand then check the device over SCP and SSH.
 * Tests assert the local reports, the messages shown, and the files and processes left on the
 * device. Settings.Default.ReportType is global and set by each test that needs it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses.Helpers;
using MiveDor;
using MiveDor.Properties;
using MiveDor.Reports;
using MiveDor.Tools;
using OfficeOpenXml;
using Renci.SshNet;
using WeldeTor.Synchronisation;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor's jobs with a GARRALIA270 through the main window: the device stand-in (stubs/device, stubs/start-standins.sh) on STANDIN_IP
    /// </summary>
    [Collection("PUBLIC folder")]
    public class MiveDorDeviceTests
    {
        private static readonly string m_Ip = System.Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";
        /// <summary>
        /// Expected messages come from the program's own resources, so assertions follow the
        /// localized texts.
        /// </summary>
        private static readonly ResourceManager m_Messages = new ResourceManager("MiveDor.Strings.HarcodedStrings", typeof(DumpForm).Assembly);
        private static readonly ResourceManager m_DeviceMessages = new ResourceManager("MiveDor.Device.DeviceStrings", typeof(DumpForm).Assembly);

        /// <summary>
        /// Lays the stand-in device out anew: device XML, database with measurements, wave files
        /// ("empty": an mk1 whose database holds no measurements; "old": kernel 900)
        /// </summary>
        private static void Seed(string how = "1")
        {
            // how is inserted unquoted, so "1" goes as a JSON number and "\"empty\"" as a string.
            // The Read blocks until the device answers, so seeding is done before the test goes
            // on.
            using (TcpClient client = new TcpClient(m_Ip, 3492))
            {
                byte[] request = Encoding.ASCII.GetBytes("{\"garralia270seed\": " + how + "}");
                client.GetStream().Write(request, 0, request.Length);
                client.GetStream().Read(new byte[100], 0, 100);
            }
        }

        private static string TempFolder()
        {
            // A new folder per call, so reports and downloads never meet files left by earlier
            // runs.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>
        /// Runs a handler of the main window with Custom IP ip as the user would, answering its windows: file dialogs get fileName,
        /// message boxes Yes, else Cancel, else OK. Returns the texts of the message boxes.
        /// </summary>
        private static List<string> Run(string ip, string fileName, string handler, params object[] args)
        {
            List<string> messages = new List<string>();
            using (DumpForm form = new DumpForm())
            using (Timer timer = new Timer { Interval = 300 })
            {
                // The form is shown first, so its controls exist and Application.OpenForms is live
                // when the handler opens dialogs.
                form.Show();
                ((RadioButton)Field(form, "btn_Custom")).Checked = true;
                ((TextBox)Field(form, "txtIPAddress")).Text = ip;
                // A WinForms timer ticks on the UI thread only while a message loop runs. Because
                // the handler runs synchronously, ticks arrive through the modal dialogs' own
                // loops, and those are exactly the windows to answer.
                timer.Tick += (s, e) =>
                {
                    // Snapshot of the modal windows, because clicking a button closes a window and
                    // changes OpenForms.
                    foreach (Form window in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // Message boxes are told apart by their private msgbox_text field; that
                        // text is recorded.
                        object text = Field(window, "msgbox_text");
                        if (text != null)
                        {
                            messages.Add((string)text);
                        }
                        else if (window.GetType().Name == "DialogForm")
                        {
                            // The file dialog's editable combo box (exact type, DropDown style)
                            // gets fileName.
                            window.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                        }
                        else
                        {
                            continue;
                        }
                        List<Button> buttons = window.Controls.OfType<Button>().ToList();
                        // Clicks the first of Yes, Save, Open, Cancel, OK that the window has. A
                        // Yes/No box gets Yes, a file dialog gets Save or Open, and an OK/Cancel
                        // box gets Cancel.
                        buttons.First(b => b.Text == new[] { "Yes", "Save", "Open", "Cancel", "OK" }.First(t => buttons.Any(c => c.Text == t))).PerformClick();
                    }
                };
                timer.Start();
                // The handler is called with the given arguments; the using blocks dispose the
                // timer and form once it returns.
                typeof(DumpForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            }
            return messages;
        }

        private static object Field(object o, string name)
        {
            // Null when the type has no such field, which Run uses to skip windows that are not
            // message boxes.
            FieldInfo field = o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? null : field.GetValue(o);
        }

        /// <summary>
        /// Copies a device file to a new local file and returns its path (null when the transfer failed)
        /// </summary>
        private static string Download(string remotePath)
        {
            string local = Path.Combine(TempFolder(), Path.GetFileName(remotePath));
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                transferForm.AddDownloadScpFile(local, remotePath);
                transferForm.ShowDialog();
                // p_result is read after ShowDialog has run the queued download.
                return transferForm.p_result ? local : null;
            }
        }

        private static bool OnDevice(string remotePath)
        {
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                return transferForm.FileExistsOnLinux(remotePath);
            }
        }

        private static string DeviceCommand(string command)
        {
            using (SshClient ssh = new SshClient(m_Ip, Utils.GetDeviceUser(DeviceFamilyType.GARRALIA2xx), Utils.GetDevicePwd(DeviceFamilyType.GARRALIA2xx)))
            {
                ssh.Connect();
                // Output trimmed, so pidof with no match gives an empty string.
                return ssh.RunCommand(command).Result.Trim();
            }
        }

        [Fact]
        public void DumpDataToXmlReportWithItsWaveFiles()
        {
            Seed();
            Settings.Default.ReportType = ReportType.XML;
            string report = Path.Combine(TempFolder(), "dump.xml");
            // Called as a click would be: null sender and EventArgs.Empty.
            Run(m_Ip, report, "btn_DumpData_Click", null, EventArgs.Empty);

            XmlDocument doc = new XmlDocument();
            doc.Load(report);
            Assert.Contains("dumpFormatter.xsl", doc.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            Assert.Equal("27012345", doc.SelectSingleNode("XmlDump/DeviceInformation/instrumentSerial").InnerText);
            // Two routes with measurement nodes, two recordings copied into "dump files" next to
            // the report, and none left on the device.
            Assert.Equal(2, doc.SelectNodes("XmlDump/TreeNode[MeasurementNodes]").Count);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Path.GetDirectoryName(report), "dump files"), "Recording - *.wav").Length);
            Assert.False(OnDevice("/home/rec_0001.wav"));
        }

        [Theory]
        [InlineData(ReportType.ExcelSingleTab)]
        [InlineData(ReportType.ExcelMultiTab)]
        public void DumpDataToExcelHoldsEveryMeasurement(ReportType reportType)
        {
            Seed();
            Settings.Default.ReportType = reportType;
            string report = Path.Combine(TempFolder(), "dump.xlsx");
            List<string> messages = Run(m_Ip, report, "btn_DumpData_Click", null, EventArgs.Empty);

            // no error after the report is written (Mono opens no workbook): the dump goes on to the device-update question
            Assert.Equal(new[] { m_Messages.GetString("String49").Replace("\\n", "\n") }, messages);

            using (ExcelPackage package = new ExcelPackage(new FileInfo(report)))
            {
                List<string> cells = package.Workbook.Worksheets.SelectMany(sheet => sheet.Cells.Select(cell => Convert.ToString(cell.Value))).ToList();
                // Each number must be some cell's value; Convert.ToString gives text for numeric
                // cells and an empty string for empty ones.
                Assert.All(new[] { 41, 42, 51, 52, 61, 62, 71, 72, 81, 82 }, serial => Assert.Contains(serial.ToString(), cells));
            }
        }

        [Fact]
        public void DumpDataWithoutMeasurementsPointsAtTheUasDatabaseOrTellsNone()
        {
            Seed("\"empty\"");
            Assert.Contains(m_Messages.GetString("WarningProbablyShouldUseUAS").Replace("\\n", "\n"), Run(m_Ip, null, "btn_DumpData_Click", null, EventArgs.Empty));
            // The first run warns about predmain.db; once it is removed, the same device gets the
            // no-measurements note.
            DeviceCommand("rm -f /home/predmain.db");
            Assert.Contains(m_Messages.GetString("NoteNoMeasurements"), Run(m_Ip, null, "btn_DumpData_Click", null, EventArgs.Empty));
        }

        [Fact]
        public void DumpDataWithAnInvalidIpTellsItsKindAndTransfersNothing()
        {
            string deviceXml = Path.Combine(BLShared.DataDumpFolder, "device.xml");
            File.Delete(deviceXml);
            Assert.Equal(new[] { string.Format(m_DeviceMessages.GetString("String3"), 2) }, Run("10.300.1.1", null, "btn_DumpData_Click", null, EventArgs.Empty));
            Assert.Equal(new[] { m_DeviceMessages.GetString("String4") }, Run("10.1.1", null, "btn_DumpData_Click", null, EventArgs.Empty));
            Assert.False(File.Exists(deviceXml));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("\"old\"")]
        public void DeleteAllDeviceDataLeavesTheCleanDatabase(string device)
        {
            Seed(device);
            // The pid is read before deleting, so a changed but non-empty pid afterwards shows the
            // app was restarted.
            string pid = DeviceCommand("pidof garralia270app");
            Assert.Contains(m_Messages.GetString("String12"), Run(m_Ip, null, "deleteAllDeviceDataToolStripMenuItem_Click", null, EventArgs.Empty));

            string database = Download("/home/static.db");
            using (GARRALIA2xxDAL.GARRALIA2xxDAL dal = new GARRALIA2xxDAL.GARRALIA2xxDAL(database))
            {
                Assert.False(dal.ContainsMeasurements());
            }
            using (Stream resource = typeof(DumpForm).Assembly.GetManifestResourceStream("MiveDor.Resources.static.db"))
            using (MemoryStream embedded = new MemoryStream())
            {
                resource.CopyTo(embedded);
                // The downloaded database equals the embedded static.db only for the kernel-900
                // device.
                Assert.Equal(device == "\"old\"", embedded.ToArray().SequenceEqual(File.ReadAllBytes(database)));
            }
            Assert.False(OnDevice("/home/rec_0002.wav"));
            Assert.NotEqual(pid, DeviceCommand("pidof garralia270app"));
            Assert.NotEmpty(DeviceCommand("pidof garralia270app"));
        }

        [Fact]
        public void UploadKeyReachesTheDeviceAndShortKeysAreRefused()
        {
            Seed();
            string keyFile = Path.Combine(TempFolder(), "device.garralia270key");
            // A 119-byte key is refused with a message and must not reach the device; the 120-byte
            // key below must arrive byte for byte.
            File.WriteAllBytes(keyFile, new byte[119]);
            Assert.Equal(new[] { m_Messages.GetString("String24") + " " + m_DeviceMessages.GetString("String2") }, Run(m_Ip, keyFile, "uploadKey"));
            Assert.False(OnDevice("/home/garralia270.key"));

            byte[] key = Enumerable.Range(0, 120).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(keyFile, key);
            Assert.Empty(Run(m_Ip, keyFile, "uploadKey"));
            Assert.Equal(key, File.ReadAllBytes(Download("/home/garralia270.key")));
        }

        [Fact]
        public void CtrlUClearsTheWaveFilesAndUploadsTheUploadDatabase()
        {
            Seed();
            BLShared.CreateDataDumpFolder();
            string upload = BLShared.DataDumpFolder + "\\static.db.upload";
            File.WriteAllText(upload, "upload");
            // Ctrl alone first, then Ctrl+U, each through a fresh main window.
            Run(m_Ip, null, "ProcessDialogKey", Keys.ControlKey | Keys.Control);
            Run(m_Ip, null, "ProcessDialogKey", Keys.Control | Keys.U);

            // The local upload file must be on the device as static.db, the recording removed and
            // the local file deleted.
            Assert.Equal("upload", File.ReadAllText(Download("/home/static.db")));
            Assert.False(OnDevice("/home/rec_0001.wav"));
            Assert.False(File.Exists(upload));
        }

        [Fact]
        public void DownloadOverALongerLocalFileLeavesExactlyTheRemoteFile()
        {
            Seed();
            string remote = Download("/var/lock/garralia270appInfo.xml");
            string local = Path.Combine(TempFolder(), "device.xml");
            // The local file is made longer than the remote one, so only a download that truncates
            // leaves identical bytes.
            File.WriteAllText(local, File.ReadAllText(remote) + "<!-- older and longer -->");
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                transferForm.AddDownloadScpFile(local, "/var/lock/garralia270appInfo.xml");
                transferForm.ShowDialog();
            }
            Assert.Equal(File.ReadAllBytes(remote), File.ReadAllBytes(local));
        }

        [Fact]
        public void TransferStopsAtTheFirstFailure()
        {
            Seed();
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                // The first command fails, so the second must not run and the recording stays.
                transferForm.AddSystemCommandScp("/sbin/none", false);
                transferForm.AddSystemCommandScp("rm -rf /home/*.wav", false);
                transferForm.ShowDialog();
                Assert.False(transferForm.p_result);
            }
            Assert.True(OnDevice("/home/rec_0001.wav"));
            // A missing remote file makes Download return null.
            Assert.Null(Download("/home/none.db"));
        }

        [Fact]
        public void StoppingAProcessThatIsNotRunningGoesOnWithTheQueue()
        {
            Seed();
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                // Stopping a process that is not running must not fail the queue; the app is then
                // stopped and the rm still runs.
                transferForm.AddProcessScp("notrunning");
                transferForm.AddProcessScp("garralia270app");
                transferForm.AddSystemCommandScp("rm -f /home/rec_0001.wav", false);
                transferForm.ShowDialog();
                Assert.True(transferForm.p_result);
            }
            Assert.Empty(DeviceCommand("pidof garralia270app"));
            Assert.False(OnDevice("/home/rec_0001.wav"));
        }

        [Fact]
        public void DumpWithoutReportFileTellsWhenTheLogFolderCannotBeMade()
        {
            string publicFolder = System.Environment.GetEnvironmentVariable("PUBLIC");
            // PUBLIC points at a file made by GetTempFileName, so no log folder can be made under
            // it. DumpMsg without CreateReportFile must throw IOException, and PUBLIC is restored
            // in finally.
            System.Environment.SetEnvironmentVariable("PUBLIC", Path.GetTempFileName());
            try
            {
                Assert.Throws<IOException>(() => new SingletonLogger.Logger.FileWriter().DumpMsg("<XmlDump/>"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PUBLIC", publicFolder);
            }
        }
    }
}
