/*
 * Updates a connected device's software, either on demand from the check button or automatically
 * at load when a forced offline update is requested. The caller sets ForceUpdate, USBChecked and
 * DeviceInfo before the form loads. Load then arranges the controls and, for a forced update,
 * derives the hardware make from the PCB issue and hands the matching bundled image list to an
 * OnlineMode object taken from a device user control. Both update paths configure OnlineMode alike
 * and route its status text and progress back through ProcessInfo and UpdateProgressBar, which
 * marshal onto the UI thread. A Ctrl+T key handler runs a repeated FTP download timing test, and
 * private helpers drive modal transfer dialogs that stop processes or reboot the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using MiveDor.Base;
using MiveDor.Device.Update;
using MiveDor.License;
using MiveDor.Properties;
using MiveDor.Strings;
using WeldeTor.Synchronisation;
using GARRALIA270Updater.GARRALIA270;
using GARRALIA270Updater.GARRALIADevice;
using GARRALIA2xxDAL;
using GARRALIA2xxDriverInstallation;
using GARRALIA2xxDriverInstallation.UIControls;
using Starksoft.Net.Ftp;
using MiveDor.Base_Classes.XML;
using MiveDor.Tools;
using GARRALIA.SharedClasses.Helpers;
using SingletonLogger.Logger;
using System.Data;

namespace MiveDor.Device.Update
{
    public partial class frmUpdate : Form
    {
        /// <summary>
        /// FTP connection built in the constructor with this form's progress callbacks;
        /// TestFTPTransfer replaces it with a fresh instance on every test loop, so a later
        /// p_Connected check sees only the most recent connection.
        /// </summary>
        private FtpConnection ftp;
        private string m_MyDocFolder = BLShared.GetAllUsersPublicFolder();
        /// <summary>
        /// Looks up strings in the DeviceStrings resource set of this assembly.
        /// </summary>
        private ResourceManager _ResManager = new ResourceManager("MiveDor.Device.DeviceStrings", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Supplies the localized error texts "String26" and "String44" shown by
        /// restartGARRALIA270App.
        /// </summary>
        private ResourceManager hcMessages = new ResourceManager("MiveDor.Strings.HarcodedStrings", System.Reflection.Assembly.GetExecutingAssembly());
        public DelegateStatusBarText m_DelegateStatusBarText;
        /// <summary>
        /// Public delegate fields, each bound in the constructor to the matching method of this
        /// form so outside code can report progress and status into it.
        /// </summary>
        public DelegateThreadFinished m_DelegateThreadFinished;
        public DelegateUpdateProgressBar m_DelegateUpdateProgressBar;
        public DelegateSetupProgressBar m_DelegateSetupProgressBar;
        public DelegateProcessInfo m_DelegateProcessInfo;
        private bool m_forceUpdate;
        /// <summary>
        /// Root folder for bundled firmware images: the application's startup folder plus
        /// Resources\firmware, with one subfolder per hardware make.
        /// </summary>
        private String _imageBasePath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Resources", "firmware");
        /// <summary>
        /// Bundled offline image lists, one per hardware make; ForceDeviceUpdate hands the list
        /// that matches the detected make to OnlineMode.
        /// </summary>
        private List<UpdateImage> m_offlineUpdateImagesMK1;
        private List<UpdateImage> m_offlineUpdateImagesMK2;
        /// <summary>
        /// Chooses between USB and a custom IP; it is read only by SetVisibility at load, so the
        /// USBChecked setter must run before the form is shown.
        /// </summary>
        private bool m_checkUSB;
        /// <summary>
        /// Device details used by a forced update to work out the hardware make; without it a
        /// forced update is refused at load.
        /// </summary>
        private XMLDeviceInfo m_deviceInfo;

        /// <summary>
        /// Requests that every bundled UpdateImage of the same make is constructed with.
        /// </summary>
        private HardwareUpdateRequest dummyUpdateRequestMK1;
        private HardwareUpdateRequest dummyUpdateRequestMK2;

        #region Public Properties
        /// <summary>
        /// Write-only switch; when true before load, the form hides its action panel and starts an
        /// offline update by itself.
        /// </summary>
        public bool ForceUpdate
        {
            set { m_forceUpdate = value; }
        }
        /// <summary>
        /// Write-only; sets which connection radio button SetVisibility checks at load.
        /// </summary>
        public bool USBChecked
        {
            set { m_checkUSB = value; }
        }
        /// <summary>
        /// Write-only; needed whenever ForceUpdate is set, because Load reads the PCB issue from
        /// it.
        /// </summary>
        public XMLDeviceInfo DeviceInfo
        {
            set { m_deviceInfo = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default construction shows the connection controls.
        /// </summary>
        public frmUpdate() :this(true)
        {
           
        }

        /// <summary>
        /// showConnControls false hides both connection radio buttons and the IP box, leaving only
        /// the action and status parts.
        /// </summary>
        public frmUpdate(bool showConnControls)

        {
            InitializeComponent();
            m_forceUpdate = false;
            StartPosition = FormStartPosition.CenterParent;
            // Passes the progress methods so FTP transfers can drive the progress bar.
            ftp = new FtpConnection(this.UpdateProgressBar,this.SetupProgressBar);
            // The delegate fields are bound here, so they are never null once construction ends.
            m_DelegateSetupProgressBar = this.SetupProgressBar;
            m_DelegateUpdateProgressBar = this.UpdateProgressBar;
            m_DelegateThreadFinished = this.ThreadFinished;
            m_DelegateProcessInfo = this.ProcessInfo;
            // Limits the driver check panel's device detection to the 2xx device family.
            garraLia2xxDriverCheckPanel1.p_DeviceDetection.DeviceFamilyCheck = DeviceFamilyType.GARRALIA2xx;
            // m_checkUSB still holds its default false here, because the USBChecked setter can
            // only run after construction; SetVisibility applies the real value at load.
            btn_USB.Checked = m_checkUSB;
            txtIPAddress.Enabled = !m_checkUSB;
            // Any exception while reading the stored custom IP leaves the box holding the fixed
            // fallback address.
            try
            {
                txtIPAddress.Text = Settings.Default.CustomIp;
            }
            catch(Exception)
            {
                txtIPAddress.Text = "192.168.200.1";
            }
            btn_USB.Visible = showConnControls;
            btn_Custom.Visible = showConnControls;
            txtIPAddress.Visible = showConnControls;
            // The force-update checkbox shows only under an attached debugger; CheckForUpdates
            // also requires it to be visible, so a checked but hidden box has no effect.
            chkForceUpdate.Visible = Debugger.IsAttached;
            // Must run in the constructor: the Add and Remove methods and the forced update all
            // use these lists and would fail on null before this.
            initLastUpdateImagesInResources();
        }
        #endregion


        #region Private Methods and Event Handlers
        //get last update image versions/image data from local
        private void initLastUpdateImagesInResources()
        {
            // Each make reads its files from its own subfolder, for example
            // ...\Resources\firmware\MK2 for the MK2 list.
            string pathMK1 = Path.Combine(this._imageBasePath, "MK1");
            string pathMK2 = Path.Combine(this._imageBasePath, "MK2");
            // Every image in a list shares its make's request object, built by the factory from
            // the numbers given here.
            dummyUpdateRequestMK1 = Factory.getDummyHardwareUpdateRequest(6);
            dummyUpdateRequestMK2 = Factory.getDummyHardwareUpdateRequest(9);
            //these are the required minimum versions to get reliably from the very old versions to the new ones
            //after these images are installed the device will continue its update based on online checks.
            m_offlineUpdateImagesMK1 = new List<UpdateImage>();
            // Each entry gives an image type, a version number compared against the device's
            // reported version, a file name and its folder.
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.KERNEL, 1131, "uImage.r1131", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.FPGA, 378, "garralia270.bit.r378", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.FIRMWARE, 1130, "garralia270app.r1130", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.SERVER_IMAGE, 959, "calibserver.r959", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.SERVER_IMAGE, 906, "updateserver.r906", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.SO, 100, "libsqlite3-3.6.23.1.so.0", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.SO, 100, "libsqlite3-3.6.23.1.so.0.8.6", pathMK1));
            m_offlineUpdateImagesMK1.Add(new UpdateImage(dummyUpdateRequestMK1, UpdateImageType.STARTUPMOD, 180, "startupmod.r180", pathMK1));
            // The MK2 list has an UBOOT image and no SO libraries, while MK1 has the reverse, so
            // removing or checking a type can affect one make only.
            m_offlineUpdateImagesMK2 = new List<UpdateImage>();
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.KERNEL, 2006, "uImage.r2006", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.FPGA, 69, "garralia270mk2.bit.r69", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.FIRMWARE, 20258, "garralia270app.r20258", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.UBOOT, 15, "u-boot.bin.r15", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.SERVER_IMAGE, 1051, "calibserver.r1051", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.SERVER_IMAGE, 1051, "updateserver.r1051", pathMK2));
            m_offlineUpdateImagesMK2.Add(new UpdateImage(dummyUpdateRequestMK2, UpdateImageType.STARTUPMOD, 20179, "startupmod.r20179", pathMK2));
        }

        //remove all images of a specific type.
        public void RemoveUpdateImageFilesOfType(UpdateImageType typeToRemove)
        {
            // Removal applies to both makes at once; removing KERNEL, for example, drops
            // uImage.r1131 from MK1 and uImage.r2006 from MK2.
            m_offlineUpdateImagesMK1.RemoveAll(x => x.imageType == typeToRemove);
            m_offlineUpdateImagesMK2.RemoveAll(x => x.imageType == typeToRemove);

        }

        /// <summary>
        /// The same instance goes into both lists, whichever make its own request belongs to, so
        /// both makes offer it to OnlineMode.
        /// </summary>
        public void AddUpdateImageFile(UpdateImage updateImage)
        {
            m_offlineUpdateImagesMK1.Add(updateImage);
            m_offlineUpdateImagesMK2.Add(updateImage);
        }
        //compare update images versions and if the images are newer return true..
        public bool IsOfflineDeviceUpdateAvailable(XMLDeviceInfo xmldev)
        {

            // Stays false for a make other than MK1 or MK2, because neither branch then runs.
            bool isAvailable = false;
            // Every version is parsed with 0 passed as the fallback; a version read as 0 makes any
            // bundled image of that type count as newer.
            int pcbIssue = General.MyTryParse(xmldev.p_PCBIssue, 0);
            int firmwareVersion = General.MyTryParse(xmldev.p_firmwareVersion, 0);
            int fpgaVersion = General.MyTryParse(xmldev.p_fpgaVersion, 0);
            int kernelVersion = General.MyTryParse(xmldev.p_kernelVersion, 0);
            int ubootVersion = General.MyTryParse(xmldev.p_ubootVersion, 0);

            // The hardware make is derived only from the PCB issue number, so the issue decides
            // which list is compared.
            MAKE m = Converters.GetMake(pcbIssue);
           
            if (m == MAKE.MK1)
            {
                // MK1 checks only FIRMWARE and KERNEL; for example, firmware 1100 against bundled
                // 1130 gives true, while firmware 1130 and kernel 1131 give false. Server, SO and
                // startup images never count.
                isAvailable = m_offlineUpdateImagesMK1.Any(x => (((x.version > firmwareVersion) && (x.imageType == UpdateImageType.FIRMWARE)) ||
                                                                ((x.version > kernelVersion) && (x.imageType == UpdateImageType.KERNEL))));

            }
            else if (m == MAKE.MK2)
            {
                // MK2 checks FIRMWARE, FPGA, KERNEL and UBOOT; for example, u-boot 10 against
                // bundled 15 gives true even if all else is current.
                isAvailable = m_offlineUpdateImagesMK2.Any(x => ((x.version > firmwareVersion && x.imageType == UpdateImageType.FIRMWARE) ||
                                                                (x.version > fpgaVersion && x.imageType == UpdateImageType.FPGA) ||
                                                            ((x.version > kernelVersion) && (x.imageType == UpdateImageType.KERNEL)) ||
                                                            (x.version > ubootVersion && x.imageType == UpdateImageType.UBOOT)));
            }

            return isAvailable;
        }

        private void frmUpdate_Load(object sender, EventArgs e)
        {
            // Runs first so the layout matches force mode before any update begins.
            SetVisibility();
            if (m_forceUpdate)
            {
                if (m_deviceInfo == null)
                {
                    // Without device info the make cannot be found, so the forced update is
                    // refused and the form stays open and idle.
                    MessageBox.Show("Device info not provided. Offline update not allowed.");
                    return;
                }

                int pcbIssue = General.MyTryParse(m_deviceInfo.p_PCBIssue, 0);
                MAKE m = Converters.GetMake(pcbIssue);
                // BeginInvoke queues the update to run after Load returns instead of blocking
                // inside the Load event; true asks OnlineMode to update the database as well.
                this.BeginInvoke(new MethodInvoker(() => {ForceDeviceUpdate(m, true); }));
            }
        }

        private void btnCheckForUpdates_Click(object sender, EventArgs e)
        {
            // The whole update runs on the UI thread; EnableControls inside keeps the form painted
            // while it works.
            CheckForUpdates();
        }

        /// <summary>
        /// Does nothing for any make other than MK1 or MK2. It uses the same OnlineMode settings as
        /// CheckForUpdates, except that ForceUpdate is always false, the database flag comes from
        /// the caller, and an offline image list is supplied.
        /// </summary>
        private void ForceDeviceUpdate(MAKE make, bool updateDb) {
            if (make == MAKE.MK1 || make == MAKE.MK2) {
                GARRALIADeviceUserControl garraliaDevice = new GARRALIADeviceUserControl(SoftwareCode.MiveDor, Settings.Default.App_Environment, General.GetAppVersion());
                garraliaDevice.CurrentConnectedDeviceFamily = DeviceFamilyType.GARRALIA2xx;
                OnlineMode onlineMode = garraliaDevice.Online;
                onlineMode.Environment = Settings.Default.App_Environment;
                onlineMode.DisableUsbOnReboot = false;
                onlineMode.ShowMessageBoxes = false;
                onlineMode.ForceUpdate = false;
                onlineMode.ForceUpdateDb = false;
                if (make == MAKE.MK1) {
                    // Only the list for the detected make is passed, so MK1 hardware never
                    // receives MK2 images.
                    onlineMode.OfflineUpdateImages = m_offlineUpdateImagesMK1;
                }
                else if (make == MAKE.MK2) {
                    onlineMode.OfflineUpdateImages = m_offlineUpdateImagesMK2;
                }
                onlineMode.UpdateDb = updateDb;
                onlineMode.ConfirmDbUpdate = true;
                onlineMode.EnableUpdateImageFtpCaching = false;
                // Status text and progress from OnlineMode come back through this form's
                // thread-marshalling methods.
                onlineMode.p_DelegateUpdateStatus = this.ProcessInfo;
                onlineMode.p_DelegateUpdateProgressBar = this.UpdateProgressBar;
                onlineMode.IgnoreInvalidLicense = true;
                onlineMode.p_LicenseSerialNo = LicenseLogic.p_Serial;
                // Convert.ToInt64 throws if the update licence number is not numeric; here no
                // catch surrounds it, unlike in CheckForUpdates.
                onlineMode.p_LicenseNo = Convert.ToInt64(LicenseLogic.p_UpdateLicenceNumber);
                onlineMode.CustomLicenseFilePath = BLShared.DataDumpFolder + "\\license.xml";
                // The device family passed is the one set on the control above.
                onlineMode.UpdateDevice(General.GetAppVersion(), garraliaDevice.CurrentConnectedDeviceFamily);
            }
        }
        
        private void CheckForUpdates()
        {
            try
            {
                // Controls are disabled first, and the finally block re-enables them on every
                // path, including an invalid IP or an exception.
                EnableControls(false);
                // If the IP text is invalid, nothing is updated; the progress bar is still set to
                // 100 and the controls re-enabled.
                if (BLShared.isValidIP(txtIPAddress.Text))
                {
                    GARRALIADeviceUserControl garraliaDevice = new GARRALIADeviceUserControl(SoftwareCode.MiveDor, Settings.Default.App_Environment, General.GetAppVersion());
                    garraliaDevice.CurrentConnectedDeviceFamily = DeviceFamilyType.GARRALIA2xx;
                    OnlineMode onlineMode = garraliaDevice.Online;
                    onlineMode.Environment = Settings.Default.App_Environment;
                    onlineMode.DisableUsbOnReboot = false;

                    onlineMode.ShowMessageBoxes = false;
                    // ForceUpdate is assigned only when the debug-only checkbox is both visible
                    // and checked; otherwise OnlineMode keeps whatever value it already holds.
                    if (chkForceUpdate.Visible && chkForceUpdate.Checked)
                    {
                        onlineMode.ForceUpdate = chkForceUpdate.Checked;
                    }
                    onlineMode.ForceUpdateDb = false;
                    // Unlike the forced path, this path always updates the database.
                    onlineMode.UpdateDb = true;
                    onlineMode.ConfirmDbUpdate = true;
                    onlineMode.EnableUpdateImageFtpCaching = false;
                    onlineMode.p_DelegateUpdateStatus = this.ProcessInfo;
                    onlineMode.p_DelegateUpdateProgressBar = this.UpdateProgressBar;
                    onlineMode.IgnoreInvalidLicense = true;
                    onlineMode.p_LicenseSerialNo = LicenseLogic.p_Serial;
                    onlineMode.p_LicenseNo = Convert.ToInt64(LicenseLogic.p_UpdateLicenceNumber);
                    onlineMode.CustomLicenseFilePath = BLShared.DataDumpFolder + "\\license.xml";
                    onlineMode.UpdateDevice(General.GetAppVersion(), garraliaDevice.CurrentConnectedDeviceFamily);
                }

            }
            catch ( Exception e )
            {
                // Any exception, for example a non-numeric licence number, appears as its message
                // in the status label instead of propagating.
                ProcessInfo(e.Message);
            }
            finally
            { 
                // Moves the bar to 100 so it ends full, just before EnableControls hides it again.
                UpdateProgressBar(100);
                EnableControls(true);
            }
        }

        /// <summary>
        /// Takes Object so it can serve as the OnlineMode status delegate; any value that is not a
        /// string is silently ignored.
        /// </summary>
        public void ProcessInfo(Object s)
        {
            if (s is string)
            {
                string info = (string)s;
                if (lbl_UpdateStatus.InvokeRequired == false)
                {
                    lbl_UpdateStatus.Text = info;
                }
                else
                {
                    // Invoke is synchronous, so a background caller waits until the UI thread has
                    // set the label.
                    lbl_UpdateStatus.Invoke((MethodInvoker)delegate {
                        lbl_UpdateStatus.Text = info;
                    });

                }
            }
        }

        private void ThreadFinished()
        {
        }

        private void EnableControls(bool enable)
        {
            // The progress bar is visible only while the controls are disabled, that is, while
            // work is running.
            progressBar.Visible = ! enable;
            btn_CheckForUpdates.Enabled = enable;
            garraLia2xxDriverCheckPanel1.Enabled = enable;
            if (enable)
                Cursor.Current = Cursors.Default;
            else
                Cursor.Current = Cursors.WaitCursor;
            // Pumps pending messages so the cursor, enabled states and bar visibility repaint
            // before the long synchronous update blocks the UI thread.
            Application.DoEvents();
        }

        #region FTPEventHandling
        public void sshCp_OnTransferStart(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            // Uses the byte count at start as both minimum and value; for example, starting at 0
            // of 5000 bytes gives a range of 0 to 5000 with the bar empty.
            SetupProgressBar(transferredBytes, totalBytes, transferredBytes);
        }

        public void sshCp_OnTransferProgress(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            UpdateProgressBar(transferredBytes);

        }

        public void sshCp_OnTransferEnd(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            UpdateProgressBar(transferredBytes);
        }

        delegate void SetupProgressBarCallback(int min, int max, int value);

        /// <summary>
        /// Re-invokes itself on the UI thread when called from another thread. Maximum is set
        /// before Minimum and Value last, so the value is checked against the new range rather than
        /// the old one.
        /// </summary>
        public void SetupProgressBar(int min, int max, int value)
        {
            if (progressBar.InvokeRequired)
            {
                SetupProgressBarCallback d = new SetupProgressBarCallback(SetupProgressBar);
                progressBar.Invoke(d, new object[] { min, max, value });
            }
            else
            {
                progressBar.Maximum = max;
                progressBar.Minimum = min;
                progressBar.Value = value;
            }
        }

        delegate void UpdateProgressBarCallback(int value);

        /// <summary>
        /// Negative values are dropped; any other value is marshalled to the UI thread like
        /// SetupProgressBar and must lie within the bar's current range.
        /// </summary>
        public void UpdateProgressBar(int value)
        {
            if(value >= 0)
            {
                if (progressBar.InvokeRequired)
                {
                    UpdateProgressBarCallback d = new UpdateProgressBarCallback(UpdateProgressBar);
                    progressBar.Invoke(d, new object[] { value });
                }
                else
                {
                    progressBar.Value=value;
                }
            }
            
        }

        #endregion

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // The FTP transfer is aborted only when the connection reports itself connected; the
            // form closes either way.
            if ( ftp.p_Connected )
            {
                ftp.Abort();
            }
            this.Close();
        }

        /// <summary>
        /// USB mode uses the fixed device address, so the IP box is editable only while the custom
        /// option is chosen.
        /// </summary>
        private void btn_USB_CheckedChanged(object sender, EventArgs e)
        {
            if ( btn_USB.Checked)
            {
                txtIPAddress.Enabled = false;
            }
            else
            {
                txtIPAddress.Enabled=true;
            }
        }

        /// <summary>
        /// Reads and writes the IP text box directly, so the value is whatever the user typed, not
        /// validated.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return txtIPAddress.Text;
            }
            set
            {
                txtIPAddress.Text = value;
            }
        }
        /// <summary>
        /// Downloads a fixed test file from a fixed remote folder into UpdateFolder\ftpTestFile. On
        /// an exception, result keeps the caller's value, which ProcessDialogKey sets to false.
        /// </summary>
        private void TestFTPTransfer(ref bool result) 
        {
            string file_oem = "garralia270app.r728";
            string tempFile = Path.Combine(BLShared.UpdateFolder, "ftpTestFile");

            string ftpPath = "GARRALIA270Firmware/Issue4";

            try
            {
                // A new connection each call means each test loop starts without state from the
                // loop before.
                ftp = new FtpConnection(this.UpdateProgressBar, this.SetupProgressBar);
                // Host, user name and password come from the FtpTest.* application settings.
                ftp.SetupFTPParameters(General.GetAppSetting("FtpTest.Host"), General.GetAppSetting("FtpTest.UserName"), General.GetAppSetting("FtpTest.Password"));
                Log.Instance.LogMsg(String.Format("using timeout {0}ms", ftp.p_Timeout), Log.Level.Verbose);
                Log.Instance.LogMsg(String.Format("downloading file {0} path {1}.", file_oem, ftpPath), Log.Level.Verbose);
                ftp.DownloadFile(ftpPath, tempFile, file_oem);
                Log.Instance.LogMsg(String.Format("download complete."), Log.Level.Verbose);
                // Success comes from the connection's own flag, not just from the download
                // returning without an exception.
                result = ftp.p_Success;
            }
            catch (Exception ex)
            {
                // Set directly without marshalling, which relies on being called from the UI
                // thread, as ProcessDialogKey does.
                lbl_UpdateStatus.Text = ("Error during the FTP test process.");
                Log.Instance.LogMsg("Error during the FTP test process: " + ex.Message , Log.Level.Verbose);
            }
        }


        /// <summary>
        /// Ctrl+T runs the FTP test synchronously on the UI thread; every other key, and Ctrl+T
        /// afterwards, still goes on to the base handler.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            int TEST_loops = 10;
            if ( keyData == ( Keys.T | Keys.Control ) )
            {
                Log.Instance.LogMsg(String.Format("{0}.", "======================= FTP integrity test started ========================="), Log.Level.Verbose);
                Log.Instance.LogMsg(String.Format("{0}.", ("Using test firmware information, downloading files in loop..")), Log.Level.Verbose);
                lbl_UpdateStatus.Text = ("Using test firmware information, downloading files in loop..");
                
                lbl_UpdateStatus.Invalidate();
                int passed = 0;

                Stopwatch fastestTransferTime = new Stopwatch();
                Stopwatch slowestTransferTime = new Stopwatch();

                // Loops run one after another, ten times, each timed with its own stopwatch.
                for (int i = 1; i <= TEST_loops; i++)
                {
                    bool testResult = false;
                    Stopwatch loopTransferTime = new Stopwatch();
                    lbl_UpdateStatus.Text = (String.Format("FTP download loop {0} of {1}..", i, TEST_loops));
                    lbl_UpdateStatus.Invalidate();

                    loopTransferTime.Start();
                    TestFTPTransfer(ref testResult);
                    loopTransferTime.Stop();
                    Log.Instance.LogMsg(String.Format("loop{0} {1} in {2} seconds.", i, testResult, loopTransferTime.ElapsedMilliseconds/1000.000), Log.Level.Verbose);
                    if (testResult == true)
                    {
                        passed++;
                        //set first fastest/slowest transfer time values
                        if (passed == 1)
                        {
                            // The first passing loop seeds both extremes with the same stopwatch,
                            // so a single pass reports equal fastest and slowest times.
                            fastestTransferTime = loopTransferTime;
                            slowestTransferTime = loopTransferTime;
                        }
                        //chech fastest(time favored) completed transfer
                        if (loopTransferTime.ElapsedMilliseconds < fastestTransferTime.ElapsedMilliseconds)
                        {
                            fastestTransferTime = loopTransferTime;
                        }
                        //check slowest(time favored) completed transfer
                        if(loopTransferTime.ElapsedMilliseconds > slowestTransferTime.ElapsedMilliseconds)
                        {
                            slowestTransferTime = loopTransferTime;
                        }
                    }
                }

                // If no loop passed, both stopwatches were never started, so both times show 0.
                lbl_UpdateStatus.Text = (String.Format("{0} of {1} successful transfers (fastest {2}sec - slowest {3}sec).", passed, TEST_loops, fastestTransferTime.ElapsedMilliseconds/1000.000, slowestTransferTime.ElapsedMilliseconds/1000.000));
                Log.Instance.LogMsg(String.Format("{0} of {1} successful transfers (fastest {2}sec - slowest {3}sec).", passed, TEST_loops, fastestTransferTime.ElapsedMilliseconds/1000.00, slowestTransferTime.ElapsedMilliseconds/1000.00), Log.Level.Verbose);
                // Opens the log so the per-loop lines written above can be read.
                Log.Instance.ViewLog();
            }

            return base.ProcessDialogKey(keyData);
        }

        private void SetVisibility()
        {

            // Both radio buttons share the connection group box, so checking one clears the other;
            // checking Custom fires btn_USB_CheckedChanged, which enables the IP box.
            if(m_checkUSB)
            { 
                btn_USB.Checked = true;
            }
            else
            {
                btn_Custom.Checked = true;
            }
            // In force mode the user gets no buttons, and the status label fills the panel for the
            // automatic update's messages.
            if (m_forceUpdate)
            {
                this.pnlActions.Visible = false;
                this.lbl_UpdateStatus.Dock = DockStyle.Fill;
            }
            else
            {
                this.pnlActions.Visible = true;
                this.lbl_UpdateStatus.Dock = DockStyle.Bottom;
            }
        }
        
        /// <summary>
        /// Stops the garralia270 application on the device and starts it again.
        /// </summary>
        /// <param name="retryCounter">Not used.</param>
        /// <returns>Returns true if operation is success.</returns>
        private bool restartGARRALIA270App(int retryCounter)
        {
            // Needs the shared fields only to choose the device address.
            Log.Instance.LogMsg(String.Format("Start Restart device"), Log.Level.Verbose);
            bool result = true;

            string ipaddress;
            // Uses the typed IP only when Custom is checked; otherwise it uses the fixed address
            // also used as the constructor fallback.
            if (btn_Custom.Checked)
            {
                ipaddress = txtIPAddress.Text;
            }
            else
            {
                ipaddress = "192.168.200.1";
            }
            
            // One transfer dialog is reused for both steps; ClearFiles after each run empties its
            // queue before the next command is added.
            using (TransferForm transferForm = new TransferForm(ipaddress, true, null, null, null))
            {
                try
                {
                    // Step one stops the app process in a modal dialog; a false result returns at
                    // once and skips the restart.
                    transferForm.AddProcessScp("garralia270app");
                    transferForm.ShowDialog();
                    transferForm.ClearFiles();
                    if (transferForm.p_result == false)
                    {
                        result = false;
                        MessageBox.Show(hcMessages.GetString("String26", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                        return false; //to indicate that we could not transfer scp.
                    }
                }
                catch (Exception ex)
                {
                    // An exception, unlike a false result, only records failure and still goes on
                    // to the restart step.
                    result = false;
                    MessageBox.Show(ex.Message);
                }
                try
                {
                    // Step two sends the app command with both flags set; the inline note marks
                    // one of them as the reboot flag.
                    transferForm.AddCommandScp("garralia270app", true, true); //true is for reboot.
                    transferForm.ShowDialog();
                    transferForm.ClearFiles();
                    if (transferForm.p_result == false)
                    {
                        result = false;
                        MessageBox.Show(hcMessages.GetString("String44", BLShared.CurrentUICulture).Replace("\\n", "\n"));
                        return false; //to indicate that we could not transfer scp.
                    }
                }
                catch ( Exception ex )
                {
                    result = false;
                    MessageBox.Show(ex.Message);
                }
            }
            Log.Instance.LogMsg(String.Format("End Restart device: {0}", result), Log.Level.Verbose);
            return result;
        }

        /// <summary>
        /// Reboots the device.
        /// </summary>
        /// <param name="ipAddress">Address of the device.</param>
        /// <returns>Returns true if operation is success.</returns>
        private bool RestartDevice(string ipAddress)
        {
            // Sends the reboot system command through a modal transfer dialog; ClearFiles runs on
            // both the failure and success paths before returning.
            using (TransferForm transferForm = new TransferForm(ipAddress, true, null, null, null))
            {
                transferForm.AddSystemCommandScp("reboot", false);
                transferForm.ShowDialog();
                if (transferForm.p_result == false)
                {
                    transferForm.ClearFiles();
                    return false; //to indicate that we could not transfer scp.
                }
                
                transferForm.ClearFiles();
                return true;
            }
        }

        /// <summary>
        /// Stops a process on the device.
        /// </summary>
        /// <param name="processName">Name of the process to stop.</param>
        /// <param name="ipAddress">Address of the device.</param>
        private bool StopProcess(string processName, string ipAddress)
        {
            // Same pattern as RestartDevice, but stops the named process and logs on success.
            using (TransferForm transferForm = new TransferForm(ipAddress, true, null, null, null))
            {
                transferForm.AddProcessScp(processName);
                transferForm.ShowDialog();
                if (transferForm.p_result == false)
                {
                    transferForm.ClearFiles();
                    return false; //to indicate that we could not transfer scp.
                }
                
                Log.Instance.LogMsg("Stopped process.", Log.Level.Verbose);
                transferForm.ClearFiles();
                return true;
            }
        }

        /// <summary>
        /// Runs devcon.exe against every USB device whose ID begins with the fixed Vid_0525 prefix,
        /// enabling or disabling it.
        /// </summary>
        private void ToggleUSB(bool enable)
        {
            Process proc = new Process();
            String deviceID = "Vid_0525";

            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.FileName = "devcon.exe";

            //enable the USB device(dc)or paired controller driver
            if (enable) proc.StartInfo.Arguments = "enable @USB\\" + deviceID + "*";
            else proc.StartInfo.Arguments = "disable @USB\\" + deviceID + "*";
            proc.Start();
            // Standard output is read to its end before WaitForExit, so a full redirected output
            // buffer cannot leave the child blocked while this method waits for it.
            proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
        }
        #endregion
    }
}
