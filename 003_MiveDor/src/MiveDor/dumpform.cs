/*
 * Main window that copies data from a connected device over SCP through TransferForm, turns the
 * device's SQLite database into an XML or Excel report, and offers device actions such as key
 * upload, firmware update and erasing all device data. On load it writes the localized report
 * stylesheets and layout assets to disk. It also starts a thread that asks the extranet service
 * for software updates and hands any UI work back to the form thread. A dump runs in a fixed
 * order: validate and ping the address, fetch device.xml, fetch static.db, check it (and, if it is
 * empty, the UAS database) for measurements, ask for a report file, then Import builds the XML,
 * downloads and clears wave files and writes the report. The working files static.db, predmain.db
 * and static.db.upload sit in the shared data dump folder, and several failure paths delete the
 * local static.db. The IPAddress property, driven by the USB/custom radio buttons and user
 * settings, decides which device every transfer talks to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses.Helpers;

using MiveDor.Base;
using MiveDor.Base_Classes.XML;
using MiveDor.Business;
using MiveDor.DAL;
using MiveDor.Device.Update;
using MiveDor.Properties;
using MiveDor.Reports;
using MiveDor.Tools;
using MiveDor.Update;

using WeldeTor.Synchronisation;

using GARRALIA2xxDAL;

using Persistency;
using Persistency.Model;

using SingletonLogger.Logger;
using GARRALIA2xxDriverInstallation.UIControls;

using WebserviceInterface;

namespace MiveDor
{
    public partial class DumpForm : Form
    {
        #region constructor and main

        /// <summary>
        /// Registers the debug log observer, points the driver check panel at the GARRALIA2xx
        /// device family, gives every measurement and device info type the current culture for XML
        /// formatting, and creates the two update-thread events and the extranet client.
        /// DumpForm_Load relies on the events and the client already existing when it starts the
        /// update thread.
        /// </summary>
        public DumpForm()
        {
            InitializeComponent();

            // Stays false until the finally block of DumpForm_Load. The address text handlers
            // check it, so filling the text box from settings during load does not write the
            // settings back.
            loadFormFinished = false;

            //register the debug logger to the logger
            Log.Instance.RegisterObserver(new DebugLogger());

            // Start listening for WinUSB device changes
            garraLia2xxDriverCheckPanel1.p_DeviceDetection.DeviceFamilyCheck = GARRALIA.SharedClasses.Enums.DeviceFamilyType.GARRALIA2xx;

            // Culture and language instancianiations
            USBasicMeas.p_xmlCulture = BLShared.CurrentCulture;
            USExtendedMeas.p_xmlCulture = BLShared.CurrentCulture;

            TemperatureMeas.p_xmlCulture = BLShared.CurrentCulture;
            RpmMeas.p_xmlCulture = BLShared.CurrentCulture;
            MFLMeas.p_xmlCulture = BLShared.CurrentCulture;

            AcceleroBasicMeas.p_xmlCulture = BLShared.CurrentCulture;
            AcceleroExtendedMeas.p_xmlCulture = BLShared.CurrentCulture;

            HumidityMeas.p_xmlCulture = BLShared.CurrentCulture;

            DeviceInformation.p_xmlCulture = BLShared.CurrentCulture;

            // Both events start unsignalled; DumpForm_Load resets them again just before each
            // start of the update thread.
            stopThread_StartupCheckUpdates = new ManualResetEvent(false);
            thread_StartupCheckUpdates_Stopped = new ManualResetEvent(false);

            // Created with two empty strings; CheckForSoftwareUpdate uses this client from the
            // background thread, not from the UI thread.
            m_Extranet = new Business.ExtranetProxyClient("", "");

            // clear the status message when the device is refreshed
            garraLia2xxDriverCheckPanel1.delegateClickRefreshDevice += new DelegateClickRefreshDevice(RefreshMessage);
        }

        #endregion

        #region members variable

        /// <summary>
        /// Static and initialized once, when the class is first used, so it holds the culture that
        /// BLShared reported at that moment.
        /// </summary>
        public static CultureInfo pcCulture = BLShared.CurrentCulture;

        /// <summary>
        /// Device address used by the transfers: the text box content when the custom option is
        /// checked, otherwise a fixed default for the USB option. The text is returned as typed;
        /// the dump and delete-all flows pass it through IsValidIP before using it.
        /// </summary>
        private string IPAddress
        {
            get
            {
                if (btn_Custom.Checked == true)
                {
                    return txtIPAddress.Text;
                }
                else
                {
                    return "192.168.200.1";
                }
            }
        }

        /// <summary>
        /// Last report folder from user settings; btn_DumpData_Click replaces it with
        /// BLShared.ReportFolder when it is empty or the folder no longer exists.
        /// </summary>
        private string folderName = Properties.Settings.Default.ReportFolderName;

        private string m_ReportPath = String.Empty;
        private string m_SubFolderName = String.Empty;
        private string m_WaveFileFolderName = String.Empty;
        private string m_ReportFolderName = BLShared.ReportFolder;
        /// <summary>
        /// Receives the per-language dumpFormatter.xsl copies and the shared style assets written
        /// in DumpForm_Load; Import points the XML stylesheet instruction into this folder.
        /// </summary>
        private string m_LayoutFolderName = Path.Combine(BLShared.DataDumpFolder, "Reports", "Layout");
        private string m_MyDocFolder = BLShared.GetAllUsersPublicFolder();

        // database local path
        private string m_RemoteDbFullPath = "/home/static.db";
        /// <summary>
        /// Local copy of the device database. DownloadDatabase deletes it and downloads it again,
        /// and the dump, delete-all and device update flows read, move or delete it.
        /// </summary>
        private string m_LocalDbFullPath = Path.Combine(BLShared.DataDumpFolder, "static.db");
        /// <summary>
        /// Local copy of the UAS database, fetched only when static.db has no measurements; the
        /// remote file it comes from depends on the PCB issue (see GetRemoteUASDbFullPath).
        /// </summary>
        private string m_LocalUASDbFullPath = Path.Combine(BLShared.DataDumpFolder, "predmain.db");

        // status strip
        private ToolStripStatusLabel status = new ToolStripStatusLabel("");
        private ComponentResourceManager resources = new ComponentResourceManager(typeof(DumpForm));

        // retrieve hardcoded strings messages from resources
        private System.Resources.ResourceManager hcMessages = new System.Resources.ResourceManager("MiveDor.Strings.HarcodedStrings", System.Reflection.Assembly.GetExecutingAssembly());

        // resource manager for device strings
        private ResourceManager _ResManager = new ResourceManager("MiveDor.Device.DeviceStrings", System.Reflection.Assembly.GetExecutingAssembly());

        // Private members
        private Thread m_StartupCheckUpdatesThread = null;

        private readonly ManualResetEvent stopThread_StartupCheckUpdates;
        private readonly ManualResetEvent thread_StartupCheckUpdates_Stopped;

        public DelegateMessage m_DelegateMessage;
        private Business.ExtranetProxyClient m_Extranet;

        private bool loadFormFinished;

        #endregion

        #region member functions

        /// <summary>
        /// This delegate enables asynchronous calls of the update checker.
        /// </summary>
        /// <param name="updateCheck">Result of the update check</param>
        /// <param name="updateResponse">Response of the update request</param>
        private delegate void UpdateCheckerDelegate(UpdateCheck updateCheck, UpdateRequestResponse updateResponse);

        /// <summary>
        /// Check to see if new updates are available
        /// </summary>
        private void CheckForSoftwareUpdate()
        {
            // Runs on m_StartupCheckUpdatesThread. It asks the extranet for update images, logs
            // the friendly message and only looks at the first image in the list. Any exception,
            // including a failed request, is swallowed, so the thread ends without reporting
            // anything to the user.
            try
            {
                //send request for updates
                UpdateRequestResponse updateResponse = m_Extranet.CreateSoftwareUpdateRequest();
                Log.Instance.LogMsg(updateResponse.friendlyMessage, Log.Level.Verbose);

                // An empty image list counts as no update; the one second pause that follows runs
                // on the background thread, so the form stays responsive.
                if (updateResponse.updateImages.Count == 0)
                {
                    //no files to download or no response
                    Log.Instance.LogMsg("No software update available.", Log.Level.Verbose);

                    //update frm with last update
                    System.Threading.Thread.Sleep(1000);
                    UpdateChecker(UpdateCheck.NoUpdates);
                }
                else
                {
                    // Only the first image decides whether the update is required or optional.
                    UpdateImage updateImage = updateResponse.updateImages[0];
                    string fileName = Path.Combine(General.GetSaveStorageFolder() + @"Update", updateImage.fileName);

                    //an update is available
                    if (updateImage.updateRequired)
                    {
                        //it's a required update
                        Log.Instance.LogMsg("A REQUIRED software update (version " + updateImage.version + ") is available.", Log.Level.Warning);

                        //update warning thhat requires updates
                        this.BeginInvoke(new DelegateMessage(SetUpdateStatusMessage), "A required update of GARRALIA Datadump is available.");
                        // The status label text above is queued with BeginInvoke and does not
                        // wait. UpdateChecker marshals with Invoke instead, so for a required
                        // update this thread waits until the user has closed the message box and
                        // the update dialog.
                        UpdateChecker(UpdateCheck.RequiredUpdate, updateResponse);
                    }
                    else
                    {
                        //it's an optional update
                        Log.Instance.LogMsg("An OPTIONAL software update (version " + updateImage.version + ") is available.", Log.Level.Warning);
                        //update warning that optional updates
                        this.BeginInvoke(new DelegateMessage(SetUpdateStatusMessage), "A new GARRALIA Datadump version is available. Check for updates.");
                        UpdateChecker(UpdateCheck.OptionalUpdate, updateResponse);
                    }
                }
            }
            catch
            {
                //do nothing
            }
        }

        /// <summary>
        /// Overload for the no-update case; it passes a null response to the full version.
        /// </summary>
        private void UpdateChecker(UpdateCheck updateCheck)
        {
            UpdateChecker(updateCheck, null);
        }

        /// <summary>
        /// Outcome of the startup update check, handed from the background thread to UpdateChecker.
        /// </summary>
        public enum UpdateCheck
        {
            NoUpdates,
            OptionalUpdate,
            RequiredUpdate
        }

        /// <summary>
        /// Help menu entry: shows the shared UpdateForm instance modally, centred on this form.
        /// </summary>
        private void checkForUpdateToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MiveDor.Update.UpdateForm oForm = UpdateForm.GetInstance();
            oForm.StartPosition = FormStartPosition.CenterParent;
            oForm.ShowDialog(this);
        }

        /// <summary>
        /// When called from the update thread, it re-enters itself on the UI thread through Invoke
        /// with the same two arguments. On the UI thread only RequiredUpdate produces UI, a message
        /// box followed by the update form as a modal dialog. NoUpdates and OptionalUpdate show
        /// nothing here; the optional case's status text was already queued by
        /// CheckForSoftwareUpdate.
        /// </summary>
        private void UpdateChecker(UpdateCheck updateCheck, UpdateRequestResponse updateResponse)
        {
            if (this.InvokeRequired)
            {
                UpdateCheckerDelegate d = new UpdateCheckerDelegate(UpdateChecker);
                this.Invoke(d, new object[] { updateCheck, updateResponse });
            }
            else
            {
                if (updateCheck == UpdateCheck.OptionalUpdate)
                {
                }
                else if (updateCheck == UpdateCheck.RequiredUpdate)
                {
                    UpdateForm oForm = UpdateForm.GetInstance();

                    MessageBox.Show(
                        "A required update of GARRALIA Datadump is available.",
                        "Software update available",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Question);

                    // Show update form as dialog
                    oForm.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// This implementation will update the update status message.
        /// </summary>
        /// <param name="message">Status message</param>
        private void SetUpdateStatusMessage(string message)
        {
            lblUpdaterInfo.Text = message;
        }


        /// <summary>
        /// Load handler. It creates the data dump, report, layout, per-language layout and update
        /// folders, writes the embedded report assets, starts the update check thread and then
        /// applies the saved settings to the controls. Any exception is shown in a message box.
        /// loadFormFinished is set in finally, so the address handlers start saving settings even
        /// after a failed load.
        /// </summary>
        private void DumpForm_Load(object sender, EventArgs e)
        {
            try
            {
                BLShared.CreateDataDumpFolder();
                BLShared.CreateReportFolder();
                BLShared.CreateLayoutFolder();
                BLShared.CreateLayoutLanguageFolder("nl");
                BLShared.CreateLayoutLanguageFolder("fr");
                BLShared.CreateLayoutLanguageFolder("en");
                BLShared.CreateLayoutLanguageFolder("de");
                BLShared.CreateUpdateFolder();

                //copies the resource files to disk
                CopyResourceToDisk("MiveDor.Reports.Layout.nl.dumpFormatter.xsl", Path.Combine(m_LayoutFolderName, "nl", "dumpFormatter.xsl"));
                // Each stylesheet is overwritten from the embedded resource first, then both
                // placeholders are replaced with absolute paths: the style token becomes a LINK
                // tag to Style.css and the logo token becomes the path of GARRALIA.bmp. Copying
                // first matters, because the replacement only finds the tokens in a fresh copy of
                // the template.
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "nl", "dumpFormatter.xsl"), "[GARRALIAStyle]", "<LINK href=\"" + Path.Combine(m_LayoutFolderName, "Style.css") + "\" rel=\"stylesheet\" type=\"text/css\" />");
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "nl", "dumpFormatter.xsl"), "[GARRALIALogo]", Path.Combine(m_LayoutFolderName, "GARRALIA.bmp"));

                CopyResourceToDisk("MiveDor.Reports.Layout.fr.dumpFormatter.xsl", Path.Combine(m_LayoutFolderName, "fr", "dumpFormatter.xsl"));
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "fr", "dumpFormatter.xsl"), "[GARRALIAStyle]", "<LINK href=\"" + Path.Combine(m_LayoutFolderName, "Style.css") + "\" rel=\"stylesheet\" type=\"text/css\" />");
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "fr", "dumpFormatter.xsl"), "[GARRALIALogo]", Path.Combine(m_LayoutFolderName, "GARRALIA.bmp"));

                CopyResourceToDisk("MiveDor.Reports.Layout.en.dumpFormatter.xsl", Path.Combine(m_LayoutFolderName, "en", "dumpFormatter.xsl"));
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "en", "dumpFormatter.xsl"), "[GARRALIAStyle]", "<LINK href=\"" + Path.Combine(m_LayoutFolderName, "Style.css") + "\" rel=\"stylesheet\" type=\"text/css\" />");
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "en", "dumpFormatter.xsl"), "[GARRALIALogo]", Path.Combine(m_LayoutFolderName, "GARRALIA.bmp"));

                CopyResourceToDisk("MiveDor.Reports.Layout.de.dumpFormatter.xsl", Path.Combine(m_LayoutFolderName, "de", "dumpFormatter.xsl"));
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "de", "dumpFormatter.xsl"), "[GARRALIAStyle]", "<LINK href=\"" + Path.Combine(m_LayoutFolderName, "Style.css") + "\" rel=\"stylesheet\" type=\"text/css\" />");
                ReplaceFileContent(Path.Combine(m_LayoutFolderName, "de", "dumpFormatter.xsl"), "[GARRALIALogo]", Path.Combine(m_LayoutFolderName, "GARRALIA.bmp"));

                //direct files
                CopyResourceToDisk("MiveDor.Reports.Layout.javascript.js", Path.Combine(m_LayoutFolderName, "javascript.js"));
                // These assets are copied unchanged; the stylesheets reference Style.css and
                // GARRALIA.bmp by their path in this same layout folder.
                CopyResourceToDisk("MiveDor.Reports.Layout.GARRALIA.bmp", Path.Combine(m_LayoutFolderName, "GARRALIA.bmp"));
                CopyResourceToDisk("MiveDor.Reports.Layout.Style.css", Path.Combine(m_LayoutFolderName, "Style.css"));
                CopyResourceToDisk("MiveDor.Reports.Layout.yourStyle.css", Path.Combine(m_LayoutFolderName, "yourStyle.css"));

                // If an earlier update thread is still running, the handler returns here, which
                // also skips SetVisibility and LoadUserSettings for this load.
                if (m_StartupCheckUpdatesThread != null && m_StartupCheckUpdatesThread.IsAlive == true)
                {
                    return;
                }
                // The check runs on its own thread, so Start returns at once and a slow extranet
                // request does not hold up the rest of the load handler.
                m_StartupCheckUpdatesThread = new Thread(new ThreadStart(CheckForSoftwareUpdate));
                stopThread_StartupCheckUpdates.Reset();
                thread_StartupCheckUpdates_Stopped.Reset();
                m_StartupCheckUpdatesThread.Start();

                // SetVisibility adds the status label to the strip and fills the connection
                // controls from settings; LoadUserSettings then applies the address and custom
                // flag again, marshalling to the UI thread if needed.
                SetVisibility();
                LoadUserSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                loadFormFinished = true;
            }
        }

        /// <summary>
        /// Method to disables all control before recovering device datas.
        /// </summary>
        private void EnableControls(bool enable)
        {
            // Switches the form between busy and idle. Disabling shows the progress bar reset to
            // zero, disables the dump button and driver panel and sets the wait cursor; enabling
            // hides the bar again. Application.DoEvents lets these changes paint before the long
            // synchronous work that follows on the UI thread.
            progressBar1.Visible = !enable;
            progressBar1.Value = 0;

            //device control
            btn_DumpData.Enabled = enable;
            garraLia2xxDriverCheckPanel1.Enabled = enable;

            //cursor control
            if (enable)
                Cursor.Current = Cursors.Default;
            else
                Cursor.Current = Cursors.WaitCursor;

            Application.DoEvents();
        }

        /// <summary>
        /// Builds the report XML as one string: the XML declaration, a stylesheet instruction for
        /// the current UI language, and an XmlDump root whose df attribute holds the culture's
        /// short date and time patterns. It then appends device information and the tree nodes,
        /// parses the result, handles wave files when there are measurements, and writes the report
        /// in the requested format. The progress bar moves to 70, 85 and 100, and the database is
        /// closed in finally whatever happens.
        /// </summary>
        private void Import(ReportType reportType, string fileName, string subFolder)
        {
            try
            {
                // For example, with an English UI culture the href ends in
                // Layout\en\dumpFormatter.xsl, and df is the short date pattern and the short time
                // pattern joined by a single space.
                string xmlDocument =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n"
                    + "<?xml-stylesheet type=\"text/xsl\" href=\"" + Path.Combine(m_LayoutFolderName, BLShared.CurrentUICulture.TwoLetterISOLanguageName, "dumpFormatter.xsl") + "\"?>\r\n"
                    + "<XmlDump df=\"" + BLShared.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + BLShared.CurrentCulture.DateTimeFormat.ShortTimePattern + "\">\r\n";

                //open database
                Business.Database.GetDatabaseLayer();
                // The facade is a singleton, so the open database and the lazyness level set below
                // are shared with DownloadWaveFiles, which uses the same instance later in this
                // method.
                DAL.PersistenceFacade persFacade = DAL.PersistenceFacade.GetInstance;

                //get device information
                XMLDeviceInfo xmlDeviceInfo = new XMLDeviceInfo();
                // Reads device.xml, which DownloadDeviceInformation must already have written to
                // the data dump folder; its p_eqNr becomes the instrument serial in the report.
                xmlDeviceInfo.OpenDocument();
                xmlDeviceInfo.LoadDeviceInfo();
                Log.Instance.LogMsg("Loaded device parameters " + xmlDeviceInfo.ToString(), Log.Level.Verbose);

                xmlDocument += string.Format("<DeviceInformation>", xmlDeviceInfo.p_eqNr);
                // The report date uses the fixed yyyy-MM-dd HH:mm:ss format, independent of the
                // culture patterns stored in df.
                xmlDocument += string.Format("<reportDate>{0}</reportDate>", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                xmlDocument += string.Format("<instrumentSerial>{0}</instrumentSerial>", xmlDeviceInfo.p_eqNr);
                xmlDocument += string.Format("</DeviceInformation>\r\n");

                //load all TreeNode from database
                persFacade.LazynessLevel = 3;

                // The level is 3 when the query runs and is set to 0 once the first SQLiteTreeNode
                // has been serialized; objects that are not SQLiteTreeNode are skipped.
                foreach (Object o in persFacade.Get(SQLiteTreeNode.className))
                {
                    SQLiteTreeNode t = o as SQLiteTreeNode;
                    if (t != null)
                    {
                        xmlDocument += t.ToXML();

                        //switch off lazyness
                        persFacade.LazynessLevel = 0;
                    }
                }

                // The whole body, still without its closing tag, goes to the verbose log.
                Log.Instance.LogMsg(xmlDocument, Log.Level.Verbose);

                xmlDocument += "</XmlDump>";

                //close database
                persFacade.CloseDatabase();

                // Parsing checks that the hand-built string is well formed and gives the XPath
                // test and the Excel writers a DOM; a parse error reaches btn_DumpData_Click,
                // which reports it.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlDocument);

                progressBar1.Value = 70;
                progressBar1.Update();
                try
                {
                    // Wave files are handled only when at least one TreeNode directly under
                    // XmlDump has a MeasurementNodes child. They are downloaded into subFolder
                    // first and deleted from the device by ClearWaveFile afterwards, so a failed
                    // download leaves them on the device.
                    if (doc.SelectNodes("XmlDump/TreeNode[MeasurementNodes]").Count > 0)
                    {
                        try
                        {
                            int filesTransfered = DownloadWaveFiles(subFolder);
                            ClearWaveFile();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(ex.Message);
                        }
                    }

                    progressBar1.Value = 85;
                    progressBar1.Update();
                    // XML and any type not listed go through FileWriter with the raw XML string;
                    // the two Excel types build the workbook from the parsed document and then
                    // open the file.
                    switch (reportType)
                    {
                        case ReportType.XML:
                            FileWriter fileWriter = new FileWriter();
                            if (fileWriter.CreateReportFile(fileName) == true)
                            {
                                fileWriter.DumpMsg(xmlDocument);
                                // The status text is set just before the written report is opened
                                // and is cleared again once the progress bar reaches 100.
                                status.Text = hcMessages.GetString("String27", BLShared.CurrentUICulture).Replace("\\n", "\n");
                                status.Invalidate();
                                fileWriter.ViewDump();
                                fileWriter.Terminate();
                            }
                            break;

                        case ReportType.ExcelMultiTab:
                            Excel.MultiTab(fileName, doc);
                            FileWriter.ViewDump(fileName);
                            break;

                        case ReportType.ExcelSingleTab:
                            Excel.SingleTab(fileName, doc);
                            FileWriter.ViewDump(fileName);
                            break;

                        default:
                            fileWriter = new FileWriter();
                            if (fileWriter.CreateReportFile(fileName) == true)
                            {
                                fileWriter.DumpMsg(xmlDocument);
                                status.Text = hcMessages.GetString("String27", BLShared.CurrentUICulture).Replace("\\n", "\n");
                                status.Invalidate();
                                fileWriter.ViewDump();
                                fileWriter.Terminate();
                            }
                            break;
                    }

                    progressBar1.Value = 100;
                    progressBar1.Update();
                    status.Text = string.Empty;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing here also covers exceptions thrown before the earlier CloseDatabase
                // call, and the wave-file step, which opened the database layer again.
                DAL.PersistenceFacade.GetInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Copies the device's application info file to device.xml in the data dump folder through
        /// a modal TransferForm. A failed transfer or any other exception is logged, shown to the
        /// user in a message box and rethrown, so callers receive an error that has already been
        /// displayed.
        /// </summary>
        private void DownloadDeviceInformation(string ipAddress)
        {
            TransferForm transferForm = new TransferForm(ipAddress, false, null, null, null);
            transferForm.Text = hcMessages.GetString("String45", BLShared.CurrentUICulture).Replace("\\n", "\n");

            Log.Instance.LogMsg("Downloading device information from device " + ipAddress, Log.Level.Verbose);
            try
            {
                transferForm.AddDownloadScpFile(Path.Combine(BLShared.DataDumpFolder, "device.xml"), "/var/lock/garralia270appInfo.xml");
                transferForm.ShowDialog();
                transferForm.Dispose();

                // p_result is read after the dialog has closed; false means the SCP transfer
                // failed and becomes an exception with a localized message.
                if (transferForm.p_result == false)
                {
                    transferForm.ClearFiles();
                    throw new Exception(_ResManager.GetString("String12", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                }
                transferForm.ClearFiles();
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error transferring identification file from device at address " + ipAddress + " exception: " + ex.Message, Log.Level.Error);

                string msg = hcMessages.GetString("String8", BLShared.CurrentUICulture).Replace("\\n", "\n");
                string title = hcMessages.GetString("String46", BLShared.CurrentUICulture).Replace("\\n", "\n");
                MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw ex;
            }
            Log.Instance.LogMsg("Downloaded device parameters", Log.Level.Verbose);
        }

        /// <summary>
        /// Chooses the UAS database on the device by PCB issue: issue 9 maps to the mk2 file, and
        /// every other value maps to predmain.db.
        /// </summary>
        private string GetRemoteUASDbFullPath(int pcbIssue)
        {
            if (pcbIssue == 9)
                return "/home/predmain_garralia270_mk2.db";

            return "/home/predmain.db";               // don't throw an exception as operation is asynchronous and would crash
        }

        /// <summary>
        /// Downloads static.db rather than the UAS database.
        /// </summary>
        private bool DownloadDatabase(string ipAddress, int pcbIssue)
        {
            return DownloadDatabase(ipAddress, pcbIssue, false);
        }

        /// <summary>
        /// Replaces the local copy with a fresh download. The local file is deleted first, so after
        /// a failure no older copy remains. For the UAS database it returns false without a
        /// transfer when the remote file is missing; otherwise it returns true on success and
        /// throws when the transfer fails.
        /// </summary>
        private bool DownloadDatabase(string ipAddress, int pcbIssue, bool uasDatabase)
        {
            string localFullPath = uasDatabase ? m_LocalUASDbFullPath : m_LocalDbFullPath;
            string remoteFullPath = uasDatabase ? GetRemoteUASDbFullPath(pcbIssue) : m_RemoteDbFullPath;

            if (File.Exists(localFullPath)) File.Delete(localFullPath);

            //connect to scp server and get database
            using (TransferForm transferForm = new TransferForm(ipAddress, false, null, null, null))
            {
                transferForm.Text = hcMessages.GetString("String6", BLShared.CurrentUICulture).Replace("\\n", "\n");
                Log.Instance.LogMsg("Loading database from device " + remoteFullPath, Log.Level.Verbose);

                // The existence check applies only to the UAS database; a missing static.db shows
                // up as a failed transfer instead.
                if (uasDatabase && !transferForm.FileExistsOnLinux(remoteFullPath)) return false;   //file doesn't exist try again another time

                // With pcbIssue 9 or higher, shared mode is enabled before the copy and disabled
                // in finally even when the transfer throws; for example, pcbIssue 1 skips both
                // calls.
                if (pcbIssue >= 9)
                    //for GARRALIA27x mk2 we enable write lock so we are sure the file is complete and can be copied
                    transferForm.EnableDbSharedMode();
                try
                {
                    transferForm.AddDownloadScpFile(localFullPath, remoteFullPath);
                    transferForm.ShowDialog();
                    transferForm.ClearFiles();

                    if (transferForm.p_result == false)
                    {
                        throw new Exception(hcMessages.GetString("String7", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                    }
                    Log.Instance.LogMsg("Loaded database " + localFullPath, Log.Level.Verbose);
                    return true;
                }
                finally
                {
                    if (pcbIssue >= 9) transferForm.DisableDbSharedMode();
                }
            }
        }

        /// <summary>
        /// Removes the .wav files under /home on the device by sending a shell command over the
        /// transfer connection. It derives the address the same way as the IPAddress property and
        /// throws a localized exception when the command fails. Import calls it only after the wave
        /// files have been downloaded.
        /// </summary>
        private void ClearWaveFile()
        {
            Log.Instance.LogMsg(String.Format("Start ClearWaveFile"), Log.Level.Verbose);

            string ipAddress;
            if (btn_Custom.Checked == true)
            {
                ipAddress = txtIPAddress.Text;
            }
            else
            {
                ipAddress = "192.168.200.1";
            }

            TransferForm transferForm = new TransferForm(ipAddress, false, null, null, null);
            transferForm.Text = hcMessages.GetString("String9", BLShared.CurrentUICulture).Replace("\\n", "\n");
            transferForm.AddSystemCommandScp("rm -rf /home/*.wav", false);
            transferForm.ShowDialog();
            transferForm.ClearFiles();
            transferForm.Dispose();
            if (transferForm.p_result == false)
            {
                throw new Exception(hcMessages.GetString("String10", BLShared.CurrentUICulture).Replace("\\n", "\n"));
            }

            Log.Instance.LogMsg(String.Format("End ClearWaveFile"), Log.Level.Verbose);
        }

        /// <summary>
        /// Replaces /home/static.db on the device with static.db.upload from the data dump folder.
        /// The device application is stopped first and the code waits one second before uploading;
        /// finally restarts the application whether or not the upload succeeded. The caller must
        /// have written static.db.upload beforehand and deletes it afterwards.
        /// </summary>
        private void Upload()
        {
            Log.Instance.LogMsg(String.Format("Start Upload Database"), Log.Level.Verbose);

            // Get Ip Addresss
            string ipAddress;
            if (btn_Custom.Checked == true)
            {
                ipAddress = txtIPAddress.Text;
            }
            else
            {
                ipAddress = "192.168.200.1";
            }

            // Get clean schema LocalFullPath
            TransferForm transferForm = new TransferForm(ipAddress, false, null, null, null);
            string cleanDbLocalFullPath = BLShared.DataDumpFolder + "\\static.db.upload";

            transferForm.Text = hcMessages.GetString("String11", BLShared.CurrentUICulture).Replace("\\n", "\n");
            // Stop the app on device to avoid open database lock
            transferForm.StopGARRALIA270app();
            System.Threading.Thread.Sleep(1000);
            try
            {
                transferForm.AddUploadScpFile(cleanDbLocalFullPath, "/home/static.db");
                transferForm.ShowDialog();
                transferForm.ClearFiles();

                if (transferForm.p_result == false)
                {
                    throw new Exception(hcMessages.GetString("String7", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                }
            }
            finally
            {
                // Restart the app on device
                transferForm.StartGARRALIA270app();
                transferForm.Dispose();
            }

            Log.Instance.LogMsg(String.Format("End Upload Database"), Log.Level.Verbose);
        }

        /// <summary>
        /// Main dump flow, run synchronously on the UI thread with controls disabled: device info,
        /// static.db, measurement check, save dialog, Import. Each early failure sets a status,
        /// deletes the local static.db and returns, and finally re-enables the controls.
        /// CheckForDeviceUpdates runs only when the try block completes without returning: after a
        /// report, after a cancelled save dialog, or for a device without measurements.
        /// </summary>
        private void btn_DumpData_Click(object sender, EventArgs e)
        {
            bool containsMeasurements = false;
            bool containsUASMeasurements = false;

            XMLDeviceInfo xmlDeviceInfo = null;

            // An invalid address has already been reported in a message box by IsValidIP; a failed
            // ping returns silently. The && skips the ping when the address is invalid.
            bool isValidIP = IsValidIP(IPAddress);
            bool isPinging = isValidIP && General.Ping(IPAddress).Status == System.Net.NetworkInformation.IPStatus.Success;

            if (isValidIP == false || isPinging == false) return;

            EnableControls(false);
            try
            {
                status.Text = hcMessages.GetString("String14", BLShared.CurrentUICulture).Replace("\\n", "\n");

                //get the device information
                xmlDeviceInfo = new XMLDeviceInfo();

                //Download Device Information
                try
                {
                    // Any failure here has already been shown by DownloadDeviceInformation; the
                    // catch only sets the status, drops the local static.db and stops the dump.
                    DownloadDeviceInformation(this.IPAddress);

                    Log.Instance.LogMsg("Loading device parameters", Log.Level.Verbose);
                    xmlDeviceInfo.LoadDeviceInfo();
                    Log.Instance.LogMsg("Loading device parameters" + xmlDeviceInfo.ToString(), Log.Level.Verbose);
                }
                catch
                {
                    status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    status.Invalidate();

                    //remove local database tbl_linux_files we don't want it
                    if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                    {
                        File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));
                    }

                    return;
                }

                progressBar1.Value = 10;
                progressBar1.Update();

                // First time => download standard database
                try
                {
                    status.Invalidate();
                    // The PCB issue string is converted with MyTryParse, with 1 as the second
                    // argument; DownloadDatabase enables shared mode only for results of 9 or
                    // more.
                    this.DownloadDatabase(this.IPAddress, General.MyTryParse(xmlDeviceInfo.p_PCBIssue, 1));
                }
                catch (Exception ex)
                {
                    status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    status.Invalidate();

                    MessageBox.Show(hcMessages.GetString("String16", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);

                    //remove local database tbl_linux_files we don't want it
                    if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                    {
                        File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));
                    }

                    return;
                }
                progressBar1.Value = 30;
                progressBar1.Update();

                // Search for measurements
                using (GARRALIA2xxDAL.GARRALIA2xxDAL dataAccessLayer = new GARRALIA2xxDAL.GARRALIA2xxDAL(m_LocalDbFullPath))
                {
                    // The DAL is opened on the local static.db copy and disposed straight after
                    // the check, before the next download.
                    containsMeasurements = dataAccessLayer.ContainsMeasurements();
                }

                // Current database doesn't contains measurements
                // => check again with UAS database
                if (containsMeasurements == false)
                {
                    // Fallback for a static.db without measurements: the UAS database is
                    // downloaded and checked, and any error there is ignored and treated as no UAS
                    // measurements. Either way the user only gets a message and no report is made,
                    // because containsMeasurements stays false.
                    try
                    {
                        if (this.DownloadDatabase(this.IPAddress, General.MyTryParse(xmlDeviceInfo.p_PCBIssue, 1), true) == true)
                        {
                            // Search back measurements into UAS database
                            using (GARRALIA2xxDAL.GARRALIA2xxDAL dataAccessLayer = new GARRALIA2xxDAL.GARRALIA2xxDAL(m_LocalUASDbFullPath))
                            {
                                containsUASMeasurements = dataAccessLayer.ContainsMeasurements();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (containsUASMeasurements == true)
                    {
                        MessageBox.Show(hcMessages.GetString("WarningProbablyShouldUseUAS", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                            hcMessages.GetString("Warning", BLShared.CurrentUICulture).Replace("\\n", "\n"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(hcMessages.GetString("NoteNoMeasurements", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                            hcMessages.GetString("Note", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                        status.Text = "";
                    }
                }

                progressBar1.Value = 50;
                progressBar1.Update();

                // From here on a report is produced. The format starts from the saved ReportType
                // and maps to a save dialog filter index: 1 XML, 2 single tab, 3 multi tab, 4 all
                // files.
                if (containsMeasurements == true)
                {
                    //create report file
                    int fileCounter = 0;
                    ReportType rt = Properties.Settings.Default.ReportType;
                    string ext = "";
                    int filterIndex = 0;
                    switch (rt)
                    {
                        case ReportType.XML:
                            filterIndex = 1;
                            ext = "xml";
                            break;

                        case ReportType.ExcelSingleTab:
                            filterIndex = 2;
                            ext = "xlsx";
                            break;

                        case ReportType.ExcelMultiTab:
                            filterIndex = 3;
                            ext = "xlsx";
                            break;

                        default:
                            filterIndex = 4;
                            ext = "xml";
                            break;
                    }

                    if (folderName == string.Empty || Directory.Exists(folderName) == false)
                    {
                        folderName = MiveDor.Tools.BLShared.ReportFolder;
                    }

                    // build file name (INITIAL)
                    string fileName = Path.Combine(folderName, string.Format("report_{0}_{1}.{2}", xmlDeviceInfo.p_eqNr, System.DateTime.Now.ToString("yyyy-MM-dd"), ext));
                    // Finds a free default name with a counter: if report_<eqNr>_<date>.xlsx
                    // exists, the next names tried are report_<eqNr>_<date> (1).xlsx, then (2),
                    // and so on.
                    while (File.Exists(fileName) == true)
                    {
                        fileCounter++;
                        fileName = Path.Combine(folderName, string.Format("report_{0}_{1} ({2}).{3}", xmlDeviceInfo.p_eqNr, System.DateTime.Now.ToString("yyyy-MM-dd"), fileCounter, ext));
                    }

                    //show save dialog
                    saveReportFileDialog.InitialDirectory = Path.GetDirectoryName(fileName);
                    saveReportFileDialog.FileName = Path.GetFileNameWithoutExtension(fileName);
                    // The filter order must match the filterIndex values chosen above and the
                    // mapping after the dialog closes; index 4, all files, gives an XML report.
                    saveReportFileDialog.Filter = "xml files (*.xml)|*.xml|Excel 2010 files - Single Tab (*.xlsx)|*.xlsx|Excel 2010 files - Multi Tab (*.xlsx)|*.xlsx|All files (*.*)|*.*";  // Include the non ep format (XML is first)
                    saveReportFileDialog.FilterIndex = filterIndex;

                    DialogResult result = saveReportFileDialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        fileName = saveReportFileDialog.FileName;
                        // The report type comes from the filter the user last chose, not from the
                        // extension typed into the file name.
                        switch (saveReportFileDialog.FilterIndex)
                        {
                            case 1:
                                rt = ReportType.XML;
                                break;

                            case 2:
                                rt = ReportType.ExcelSingleTab;
                                break;

                            case 3:
                                rt = ReportType.ExcelMultiTab;
                                break;

                            case 4:
                                rt = ReportType.XML;
                                break;

                            default:
                                rt = ReportType.XML;
                                break;
                        }

                        //save report type as user settings
                        Settings.Default.ReportType = rt;
                        // The chosen type and folder are saved right away, so the next dump
                        // proposes them even if this Import fails.
                        Settings.Default.ReportFolderName = Path.GetDirectoryName(fileName);
                        Settings.Default.Save();
                        Settings.Default.Reload();

                        //create directory to store wave files
                        string waveFileFolderName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + " files");

                        progressBar1.Value = 60;
                        progressBar1.Update();

                        try
                        {
                            status.Text = hcMessages.GetString("String17", BLShared.CurrentUICulture).Replace("\\n", "\n");
                            status.Invalidate();

                            // Wave files go into a folder beside the report named after it plus "
                            // files"; for example, report.xlsx in D:\Out gives D:\Out\report
                            // files. DownloadWaveFiles creates that folder only when it finds a
                            // wave file.
                            Import(rt, fileName, waveFileFolderName);

                        }
                        catch (Exception ex)
                        {
                            // A failed Import also deletes the local static.db and returns, which
                            // skips the device update check.
                            status.Text = hcMessages.GetString("String18", BLShared.CurrentUICulture).Replace("\\n", "\n");
                            status.Invalidate();

                            MessageBox.Show(hcMessages.GetString("String16", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);

                            //remove local database tbl_linux_files we don't want it
                            if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                            {
                                File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));

                            }

                            return;
                        }
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        // Cancelling keeps the downloaded static.db and still goes on to the
                        // device update check.
                        status.Text = hcMessages.GetString("String48", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    }
                }
            }
            finally
            {
                EnableControls(true);
            }
            // some measurements maybe or not donwloaded but check for device update anyway
            CheckForDeviceUpdates(xmlDeviceInfo);
        }


        /// <summary>
        /// Offers an offline device update after a dump. If frmUpdate reports one and the user
        /// confirms, static.db is downloaded again and moved to the log folder as static.fu.backup.
        /// A clean database is then created, moved into the Update folder and registered as the
        /// Database update image, and frmUpdate is shown with the device info. A null device info
        /// does nothing, and each failure shows a message and returns.
        /// </summary>
        private void CheckForDeviceUpdates(XMLDeviceInfo xmldev)
        {
            if (xmldev != null)
            {
                frmUpdate frmDatabaseUpdate = new frmUpdate();
                if (frmDatabaseUpdate.IsOfflineDeviceUpdateAvailable(xmldev))
                {
                    if (MessageBox.Show(hcMessages.GetString("String49", BLShared.CurrentUICulture).Replace("\\n", "\n"), "Device Update", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                    {

                        try
                        {
                            // The fallback passed to MyTryParse is 0 here, not 1 as in the dump
                            // flow; in both cases only values of 9 or more enable shared mode.
                            this.DownloadDatabase(this.IPAddress, General.MyTryParse(xmldev.p_PCBIssue, 0));
                            // An older backup is deleted first because File.Move throws when the
                            // destination already exists.
                            if (System.IO.File.Exists(Path.Combine(BLShared.p_LogFolder, "static.fu.backup"))) System.IO.File.Delete(Path.Combine(BLShared.p_LogFolder, "static.fu.backup"));
                            System.IO.File.Move(Path.Combine(BLShared.DataDumpFolder, "static.db"), Path.Combine(BLShared.p_LogFolder, "static.fu.backup"));
                        }
                        catch (Exception ex)
                        {
                            status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                            status.Invalidate();

                            MessageBox.Show(hcMessages.GetString("String16", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);

                            //remove local database tbl_linux_files we don't want it
                            if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                            {
                                File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));
                            }

                            return;
                        }

                        // Move dump database to the good place (update + rename => static.db)
                        string filename = "static.db";
                        // create update dump path
                        string updatepath = System.IO.Path.Combine(BLShared.DataDumpFolder, "Update");
                        string update_fullpath = System.IO.Path.Combine(updatepath, filename);
                        // in order to have an image updator mechanism seamless we have to have the same fullpath + filename with remote path
                        System.IO.Path.Combine("/home", filename);
                        // CreateCleanDatabase(true) must leave a static.db at this path, since the
                        // downloaded copy has already been moved to the backup and the Move below
                        // needs a source file.
                        string local_fullpath = System.IO.Path.Combine(BLShared.DataDumpFolder, filename);

                        try
                        {
                            // create or extend static dump (tbl_unit + tbl_linux_files)
                            Business.Database.CreateCleanDatabase(true);

                            // An existing Update folder may still hold a static.db from an earlier
                            // run; it is deleted so the Move below does not fail.
                            if (!System.IO.Directory.Exists(updatepath))
                            {
                                System.IO.Directory.CreateDirectory(updatepath);
                            }
                            else
                            {
                                if (System.IO.File.Exists(update_fullpath))
                                {
                                    System.IO.File.Delete(update_fullpath);
                                }
                            }
                            System.IO.File.Move(local_fullpath, update_fullpath);
                        }
                        catch (Exception ex)
                        {
                            status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                            status.Invalidate();

                            MessageBox.Show(hcMessages.GetString("String16", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);

                            //remove local database tbl_linux_files we don't want it
                            if (File.Exists(local_fullpath) == true)
                            {
                                File.Delete(local_fullpath);
                            }

                            return;
                        }

                        // Update firmware/configuration
                        frmDatabaseUpdate.USBChecked = btn_USB.Checked;
                        // ForceUpdate is set, and any Database images already queued on frmUpdate
                        // are removed, so the only database image sent is the new static.db tagged
                        // with Business.Database.CurrentDbVersion.
                        frmDatabaseUpdate.ForceUpdate = true;
                        // Prepare updateImage
                        frmDatabaseUpdate.RemoveUpdateImageFilesOfType(UpdateImageType.Database);
                        frmDatabaseUpdate.AddUpdateImageFile(new UpdateImage(null, UpdateImageType.Database, Business.Database.CurrentDbVersion, filename, updatepath));

                        frmDatabaseUpdate.DeviceInfo = xmldev;
                        frmDatabaseUpdate.ShowDialog();
                    }
                    else
                    {
                        status.Text = hcMessages.GetString("String48", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    }
                }
            }
        }


        /// <summary>
        /// Keeps the address box editable only while the custom option is selected.
        /// </summary>
        private void btn_Custom_CheckedChanged(object sender, EventArgs e)
        {
            if (btn_Custom.Checked)
            {
                txtIPAddress.Enabled = true;
            }
            else
            {
                txtIPAddress.Enabled = false;
            }
        }

        /// <summary>
        /// Saves the connection settings before exiting the application.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveUserSettings();
            Application.Exit();
        }

        /// <summary>
        /// A restart is offered only when the preferences dialog returns OK; an exception from the
        /// restart is shown in a message box.
        /// </summary>
        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PreferencesForm preferenceForm = new PreferencesForm();
            if (preferenceForm.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    //ask if need to relaunc the application
                    if (MessageBox.Show(hcMessages.GetString("String20", BLShared.CurrentUICulture).Replace("\\n", "\n"), hcMessages.GetString("String21", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Application.Restart();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Ctrl+U runs ClearWaveFile and Upload, then deletes static.db.upload in finally. Errors
        /// are shown in a message box, and every key is still passed on to the base class. This
        /// path does not create static.db.upload, so the upload only succeeds if that file is
        /// already in the data dump folder.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            try
            {
                if (keyData == (Keys.Control | Keys.U)) //convenience method to have just one Upload
                {
                    ClearWaveFile();

                    Upload();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (keyData == (Keys.Control | Keys.U) && File.Exists(BLShared.DataDumpFolder + "\\static.db.upload") == true)
                {
                    File.Delete(BLShared.DataDumpFolder + "\\static.db.upload");
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Loads all USExtendedMeas and AcceleroExtendedMeas objects and looks up each one's row in
        /// tbl_trans_wavefiles by node and measurement id. When the row has a wave name, that file
        /// is copied from the device into folderName as "Recording - &lt;timestamp&gt;.wav". The
        /// count returned is the number of table rows found, because missing remote files are only
        /// logged. Any error is logged and rethrown with a localized prefix, and the remaining
        /// measurements are not processed.
        /// </summary>
        private int DownloadWaveFiles(string folderName)
        {
            Database.GetDatabaseLayer();

            // Gets back all nodes from DB, in order to use native node type            
            PersistenceFacade.GetInstance.LazynessLevel = 0;

            // Loaded with lazyness 0 through the same facade instance that Import used.
            System.Collections.Generic.List<object> usExtendedMeasurements = PersistenceFacade.GetInstance.Get(USExtendedMeas.className);
            System.Collections.Generic.List<object> acceleroExtendedMeasurements = PersistenceFacade.GetInstance.Get(AcceleroExtendedMeas.className);
            System.Collections.Generic.List<object> measurementPermanentlyStored = new System.Collections.Generic.List<object>();
            System.Collections.Generic.List<object> measurements = usExtendedMeasurements.Concat(acceleroExtendedMeasurements).ToList();

            int nrOfWaveFilesTransfered = 0;
            foreach (object measurement in measurements)
            {
                MeasurementBase m = measurement as MeasurementBase;
                if (m != null)
                {
                    SQLiteDataReader dr = null;
                    WaveFiles wf = null;

                    SQLiteDAL db = new SQLiteDAL();
                    // Only the first matching row is read, so at most one wave file is taken per
                    // measurement.
                    string q = string.Format("select * from tbl_trans_wavefiles where node_id={0} and mes_id={1};", m.p_nodeId, m.p_id);

                    try
                    {
                        dr = db.ExecuteReader(q);
                        if (dr.Read())
                        {
                            wf = new WaveFiles();
                            wf.p_waveId = Convert.ToInt32(dr["wave_id"].ToString());
                            wf.p_mesId = Convert.ToInt32(dr["mes_id"].ToString());
                            wf.p_nodeId = Convert.ToInt32(dr["node_id"].ToString());
                            wf.p_waveName = dr["wave_name"].ToString();
                            wf.p_sampleRate = Convert.ToInt32(dr["sample_rate"].ToString());
                            wf.p_nbSamples = Convert.ToInt32(dr["noof_samples"].ToString());
                            wf.p_bitsPerSample = Convert.ToInt32(dr["bits_persample"].ToString());

                            nrOfWaveFilesTransfered++;
                        }
                        // The reader and database are closed here and again in finally; the
                        // finally calls cover the exception path.
                        dr.Close();
                        db.CloseDataBase();


                        // A row with an empty wave_name still counts toward the total, but nothing
                        // is downloaded for it.
                        if (wf != null && wf.p_waveName != String.Empty)
                        {
                            //step 2: create subfolder for storing wave files (first wave file we encounter)
                            BLShared.CreateFolder(folderName);

                            //step 3: checks if wave file actually exists on device and then begin the transfer
                            string waveFileTimestamp = m.p_timestamp.ToString("yyyy-MM-dd_HH.mm.ss");
                            // The name uses the timestamp as yyyy-MM-dd_HH.mm.ss, so it contains
                            // no colons, which Windows file names do not allow.
                            waveFileTimestamp = waveFileTimestamp.Replace(":", ".");
                            waveFileTimestamp = waveFileTimestamp.Replace("/", "-");
                            waveFileTimestamp = waveFileTimestamp.Replace("T", "_");
                            string waveFilename = Path.Combine(folderName, "Recording - " + waveFileTimestamp + ".wav");

                            using (TransferForm transferForm = new TransferForm(IPAddress, false, null, null, null))
                            {
                                // A wave file missing on the device is logged and skipped without
                                // failing the dump; a failed transfer of an existing file throws.
                                if (transferForm.FileExistsOnLinux(wf.p_waveName) == true)
                                {
                                    transferForm.AddDownloadScpFile(waveFilename, wf.p_waveName);
                                    transferForm.ShowDialog();
                                    transferForm.ClearFiles();

                                    if (transferForm.p_result == false)
                                    {
                                        throw new Exception(hcMessages.GetString("String7", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                                    }

                                    Log.Instance.LogMsg("Wave file downloaded sucessfully from GARRALIA270. Info - " + wf.ToString(), Log.Level.Verbose);
                                }
                                else
                                {
                                    Log.Instance.LogMsg("Wave file not downloaded from GARRALIA270 because it does not exist. Info - " + wf.ToString(), Log.Level.Verbose);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogMsg("Error during transfer WaveFiles process: " + ex, Log.Level.Error);
                        throw new Exception(hcMessages.GetString("String22", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex);
                    }
                    finally
                    {
                        // close data reader

                        if (dr != null)
                        {
                            dr.Close();
                        }

                        // close database

                        db.CloseDataBase();
                    }
                }
            }

            return nrOfWaveFilesTransfered;
        }

        /// <summary>
        /// Deletes every row of tbl_trans_wavefiles through SQLiteDAL; a failure is logged and
        /// rethrown with a localized prefix, and the database is closed in finally.
        /// </summary>
        private void CleanWaveFilesTable()
        {
            SQLiteDAL db = new SQLiteDAL();
            string q = string.Format("delete from tbl_trans_wavefiles;");
            try
            {
                db.ExecuteNonQueryQueue(q);
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error during cleaning WaveFiles table process: " + ex, Log.Level.Error);
                throw new Exception(hcMessages.GetString("String23", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex);
            }
            finally
            {
                db.CloseDataBase();
            }
        }

        /// <summary>
        /// Copies a resource file to disk
        /// </summary>
        /// <param name="resourceName">The resource that will be copied</param>
        /// <param name="fileName">The fully qualified path of the output file</param>
        private void CopyResourceToDisk(string resourceName, string fileName)
        {
            // Streams the embedded resource to fileName in 32 KB chunks, creating the file or
            // truncating an existing one, so each call restores the original content. Both streams
            // are closed in finally. GetManifestResourceStream returns null for an unknown
            // resource name, and that surfaces as an exception to the caller.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream reportStream = assembly.GetManifestResourceStream(resourceName);
            System.IO.FileStream outStream = null;

            try
            {
                outStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);

                //allocate buffer
                byte[] byteBuffer = new byte[32768];
                int loaded = 0;
                int total = 0;

                // Read returns 0 at the end of the stream, which ends the loop; only the bytes
                // actually read are written.
                while ((loaded = reportStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                {
                    outStream.Write(byteBuffer, 0, loaded);
                    total += loaded;
                }
                outStream.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                    outStream = null;
                }
                if (reportStream != null)
                {
                    reportStream.Close();
                }
            }
        }


        private void uploadKeyv2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            uploadKey();
        }

        /// <summary>
        /// Lets the user pick a .garralia270key file, reads it whole and, if it holds at least 120
        /// bytes, sends it through a TransferForm built with true as its second argument. A shorter
        /// file raises an error caught by the outer handler, which shows and logs it. Transfer
        /// errors are shown by the inner handler and are not logged. Controls stay disabled for the
        /// whole action and are re-enabled in finally.
        /// </summary>
        private void uploadKey()
        {
            try
            {
                EnableControls(false);

                byte[] keyData = new byte[0];
                string ipAddress = String.Empty;

                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.Title = _ResManager.GetString("String1", BLShared.CurrentUICulture).Replace("\\n", "\n");
                openFileDialog.Filter = "GARRALIA270 Key Files|*.garralia270key";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    using (var reader = new BinaryReader(
                        System.IO.File.Open(openFileDialog.FileName, FileMode.Open)))
                    {
                        var length = (int)reader.BaseStream.Length;
                        keyData = reader.ReadBytes(length);
                    }

                    // For example, a 100-byte file is rejected here before any connection is made.
                    if (keyData.Length < 120)
                    {
                        throw new Exception(_ResManager.GetString("String2", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                    }

                    try
                    {
                        //connect and transfer key data
                        TransferForm uploadKeyFrm = new TransferForm(IPAddress, true, null, null, null);

                        uploadKeyFrm.UploadKey(keyData);

                        uploadKeyFrm.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(_ResManager.GetString("String7", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(hcMessages.GetString("String24", BLShared.CurrentUICulture).Replace("\\n", "\n") + " " + ex.Message);
                Log.Instance.LogMsg("Error in GARRALIA270 Upload key form: " + ex.Message, Log.Level.Error);
            }
            finally
            {
                EnableControls(true);
            }
        }


        /// <summary>
        /// Opens frmUpdate, built with false, and passes the connection choice. The address is
        /// taken from the text box as typed, even when the USB option is selected.
        /// </summary>
        private void updateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                frmUpdate update = new frmUpdate(false);
                update.USBChecked = btn_USB.Checked;
                update.IPAddress = this.txtIPAddress.Text;

                update.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Unhandled firmware update exception: " + ex.Message, Log.Level.Error);
                MessageBox.Show(hcMessages.GetString("String25", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message, "Firmware update error");
            }
        }

        /// <summary>
        /// Erases device data. It validates the address without pinging, downloads device.xml and
        /// static.db, and asks for confirmation. It then prepares static.db.upload, clears the wave
        /// files and uploads the clean database. The progress bar steps through 10, 20, 30, 60 and
        /// 90. Whatever the outcome, finally re-enables the controls and deletes static.db.upload.
        /// </summary>
        private void deleteAllDeviceDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool isValidIP = IsValidIP(IPAddress);
            if (isValidIP == false) return;
            EnableControls(false);

            try
            {
                status.Text = hcMessages.GetString("String14", BLShared.CurrentUICulture).Replace("\\n", "\n");

                XMLDeviceInfo xmlDeviceInfo = new XMLDeviceInfo();

                //Download Device Information
                try
                {
                    this.DownloadDeviceInformation(this.IPAddress);

                    Log.Instance.LogMsg("Loading device parameters", Log.Level.Verbose);
                    xmlDeviceInfo.OpenDocument();
                    xmlDeviceInfo.LoadDeviceInfo();
                    Log.Instance.LogMsg("Loading device parameters" + xmlDeviceInfo.ToString(), Log.Level.Verbose);
                }
                catch
                {
                    status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    status.Invalidate();

                    //remove local database tbl_linux_files we don't want it
                    if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                    {
                        File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));
                    }

                    return;
                }
                progressBar1.Value = 10;
                progressBar1.Update();
                try
                {
                    status.Invalidate();

                    // A failed download stops the flow before the confirmation, so nothing is
                    // erased on the device.
                    DownloadDatabase(this.IPAddress, General.MyTryParse(xmlDeviceInfo.p_PCBIssue, 0));
                }
                catch (Exception ex)
                {
                    status.Text = hcMessages.GetString("String15", BLShared.CurrentUICulture).Replace("\\n", "\n");
                    status.Invalidate();

                    MessageBox.Show(hcMessages.GetString("String16", BLShared.CurrentUICulture).Replace("\\n", "\n") + ex.Message);

                    //remove local database tbl_linux_files we don't want it
                    if (File.Exists(Path.Combine(BLShared.DataDumpFolder, "static.db")) == true)
                    {
                        File.Delete(Path.Combine(BLShared.DataDumpFolder, "static.db"));
                    }

                    return;
                }

                progressBar1.Value = 20;
                progressBar1.Update();

                Log.Instance.LogMsg(String.Format("Start DeleteAllDeviceData"), Log.Level.Verbose);

                status.Text = String.Format("{0}",
                    hcMessages.GetString("String11", BLShared.CurrentUICulture).Replace("\\n", "\n"));

                //ask user confirmation
                string msg = hcMessages.GetString("String38", BLShared.CurrentUICulture).Replace("\\n", "\n");
                string msgTitle = hcMessages.GetString("String39", BLShared.CurrentUICulture).Replace("\\n", "\n");
                if (MessageBox.Show(msg, msgTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    status.Text = String.Format("{0}",
                        hcMessages.GetString("String11", BLShared.CurrentUICulture).Replace("\\n", "\n"));

                    try
                    {
                        // The kernel version must parse as an integer; otherwise Convert throws
                        // and the inner catch only sets a status. Below 922 the embedded static.db
                        // resource is written as static.db.upload; from 922 on,
                        // Business.Database.CreateCleanDatabase(false) is called instead before
                        // Upload sends static.db.upload.
                        if (Convert.ToInt32(xmlDeviceInfo.p_kernelVersion) < 922)
                        {
                            CopyResourceToDisk("MiveDor.Resources.static.db", BLShared.DataDumpFolder + "\\static.db.upload");
                        }
                        else
                        {
                            // create the clean database with default state
                            Business.Database.CreateCleanDatabase(false);
                        }

                        progressBar1.Value = 30;
                        progressBar1.Update();

                        // Wave files are removed before the upload, so a failed upload leaves the
                        // device without wave files but with its old database.
                        this.ClearWaveFile();

                        progressBar1.Value = 60;
                        progressBar1.Update();

                        this.Upload();

                        progressBar1.Value = 90;
                        progressBar1.Update();

                        MessageBox.Show(hcMessages.GetString("String12", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                            hcMessages.GetString("String13", BLShared.CurrentUICulture).Replace("\\n", "\n"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        status.Text = "";
                    }
                    catch (Exception)
                    {
                        status.Text = String.Format("{0}",
                            hcMessages.GetString("String7", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                    }
                }
                else
                {
                    status.Text = String.Format("{0} :  {1}", hcMessages.GetString("String39", BLShared.CurrentUICulture).Replace("\\n", "\n"), hcMessages.GetString("String48", BLShared.CurrentUICulture).Replace("\\n", "\n").ToLower());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                EnableControls(true);
                if (File.Exists(BLShared.DataDumpFolder + "\\static.db.upload") == true)
                {
                    File.Delete(BLShared.DataDumpFolder + "\\static.db.upload");
                }
                Log.Instance.LogMsg(String.Format("End DeleteAllDeviceData"), Log.Level.Verbose);
            }
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            try
            {
                AboutSystem aboutForm = new AboutSystem();
                aboutForm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same save as the TextChanged handler, run when the box loses focus after validation;
        /// both are ignored until loading has finished.
        /// </summary>
        private void txtIPAddress_Validated(object sender, EventArgs e)
        {
            if (loadFormFinished)
            {
                Settings.Default.CustomIp = txtIPAddress.Text;
                Settings.Default.UseCustomIp = true;
                Settings.Default.Save();
                Settings.Default.Reload();
            }
        }

        /// <summary>
        /// Once loading has finished, every edit stores the text as the custom address, unchecked,
        /// marks the custom address as in use and saves at once.
        /// </summary>
        private void txtIPAddress_TextChanged(object sender, EventArgs e)
        {
            if (loadFormFinished)
            {
                Settings.Default.CustomIp = txtIPAddress.Text;
                Settings.Default.UseCustomIp = true;
                Settings.Default.Save();
                Settings.Default.Reload();
            }
        }

        /// <summary>
        /// Wraps BLShared.isValidIP, which reports problems by throwing. Each of the three
        /// exception types gets its own localized message box and a false result, so callers only
        /// test the return value. The value exception's message is formatted with its Position.
        /// Exceptions of any other type pass through to the caller.
        /// </summary>
        private bool IsValidIP(string ipAddress)
        {
            try
            {
                BLShared.isValidIP(ipAddress);
            }
            catch (BLShared.InvalidIPValueException ex)
            {
                MessageBox.Show(String.Format(_ResManager.GetString("String3", BLShared.CurrentUICulture).Replace("\\n", "\n"), ex.Position));
                return false;
            }
            catch (BLShared.InvalidIPFormatException)
            {
                MessageBox.Show(_ResManager.GetString("String4", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                return false;
            }
            catch (BLShared.InvalidIPException ex)
            {
                MessageBox.Show(_ResManager.GetString("String5", BLShared.CurrentUICulture).Replace("\\n", "\n") + " " +
                    ex.InnerException.Message, _ResManager.GetString("String6", BLShared.CurrentUICulture).Replace("\\n", "\n"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switching to USB stores the current text as the custom address but turns UseCustomIp
        /// off. Unlike the text handlers it does not check loadFormFinished, so SetVisibility
        /// changing the radio buttons during load can trigger this save.
        /// </summary>
        private void btn_USB_CheckedChanged(object sender, EventArgs e)
        {
            if (btn_USB.Checked == true)
            {
                Settings.Default.CustomIp = txtIPAddress.Text;
                Settings.Default.UseCustomIp = false;
                Settings.Default.Save();
                Settings.Default.Reload();
            }
        }

        /// <summary>
        /// Adds the status label to the status strip and copies the connection settings to the
        /// controls; the text box is enabled only when a custom address is in use.
        /// </summary>
        private void SetVisibility()
        {
            //status strip
            statusStrip1.Items.Add(status);
            status.Text = "";

            //get settings
            btn_Custom.Checked = Settings.Default.UseCustomIp;
            btn_USB.Checked = !Settings.Default.UseCustomIp;
            txtIPAddress.Enabled = Settings.Default.UseCustomIp;
            txtIPAddress.Text = Settings.Default.CustomIp;

            // product message only if evaluation server
            lblNotReceivingProdUpdates.Visible = !General.GetAppSetting("Extranet.URL_BASE").Contains("extranet.vendor.example");
        }

        /// <summary>
        /// Reads the whole file, replaces every occurrence of oldValue and writes it back with
        /// File.WriteAllText's default UTF-8 encoding; a file without the token is rewritten
        /// unchanged.
        /// </summary>
        private void ReplaceFileContent(string filename, string oldValue, string newValue)
        {
            string text = File.ReadAllText(filename);
            text = text.Replace(oldValue, newValue);
            File.WriteAllText(filename, text);
        }

        /// <summary>
        /// Save user settings
        /// </summary>
        private void SaveUserSettings()
        {
            // Set custom IP whatever the checkbox (in case selection has changed since text has been filled before)
            if (txtIPAddress.Text != string.Empty && IsValidIP(txtIPAddress.Text))
            {
                Settings.Default.CustomIp = txtIPAddress.Text;
            }
            // UseCustomIp follows the radio button at the time of saving. IsValidIP shows its
            // message box for an invalid non-empty address, so leaving with a bad address shows
            // that message and keeps the previously stored address.
            Settings.Default.UseCustomIp = btn_Custom.Checked;
            Settings.Default.Save();
        }

        /// <summary>
        /// Load user settings
        /// </summary>
        private void LoadUserSettings()
        {
            // When called off the UI thread it calls itself again through Invoke. On the UI thread
            // it reapplies the stored address and custom flag, which can fire the text box and
            // radio button handlers.
            if (this.InvokeRequired == true)
            {
                this.Invoke(new MethodInvoker(() => LoadUserSettings()));
            }
            else
            {
                txtIPAddress.Text = Settings.Default.CustomIp;
                btn_Custom.Checked = Settings.Default.UseCustomIp;
            }
        }


        #endregion

        /// <summary>
        /// Saves the connection settings on every close, including one from the window's close
        /// button.
        /// </summary>
        private void DumpForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveUserSettings();
        }

        /// <summary>
        /// Attached to the driver panel's refresh delegate in the constructor; clears the status
        /// label only when it shows text.
        /// </summary>
        private void RefreshMessage()
        {
            // clear status
            if (status.Text != String.Empty)
            {
                status.Text = String.Empty;
            }
        }
    }
}
