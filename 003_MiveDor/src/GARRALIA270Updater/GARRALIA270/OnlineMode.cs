/*
 * Updates a GARRALIA270 device over SCP. UpdateDevice takes OfflineUpdateImages when set;
 * otherwise GetOnlineImages downloads the device's info file, sends it to the extranet and fetches
 * each listed image by FTP into BLShared.UpdateFolder. UpdateDevice then drops database images
 * unless they are allowed, queues the remaining images on a TransferForm between two APP_NAME
 * steps, and runs the transfer with ShowDialog. Every step is logged and passed on through Status,
 * and FTP progress goes to p_DelegateUpdateProgressBar. The properties are read only when
 * UpdateDevice runs, so they must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using MiveDor.Business;
using MiveDor.Device.Update;
using MiveDor.Properties;
using MiveDor.Tools;
using SingletonLogger.Logger;
using WeldeTor.Synchronisation;

namespace GARRALIA270Updater.GARRALIA270
{
    /// <summary>
    /// Receives each text that Status reports. The parameter is object, but only strings are passed
    /// here.
    /// </summary>
    public delegate void UpdateStatusDelegate(object status);
    /// <summary>
    /// Fed by both FTP callbacks in GetOnlineImages; the three-argument callback passes on only the
    /// current value and drops min and max.
    /// </summary>
    public delegate void UpdateProgressBarDelegate(int value);

    /// <summary>
    /// Updates the GARRALIA270 the main window points at (settings UseCustomIp/CustomIp):
    /// with OfflineUpdateImages it installs those; otherwise it asks the extranet for the device's
    /// update and fetches its images by FTP. The images go to their target paths on the device,
    /// then the app is restarted and the device rebooted.
    /// </summary>
    public class OnlineMode
    {
        /// <summary>
        /// Process name given to the TransferForm for the steps queued before and after the image
        /// uploads.
        /// </summary>
        private const string APP_NAME = "garralia270app";
        /// <summary>
        /// Path of the info file on the device; GetOnlineImages saves it under the same file name
        /// in BLShared.UpdateFolder.
        /// </summary>
        private const string DEVICE_INFO_PATH = "/var/lock/garralia270appInfo.xml";

        public GARRALIA.SharedClasses.Enums.Environment Environment { get; set; }
        public bool DisableUsbOnReboot { get; set; }
        public bool ShowMessageBoxes { get; set; }
        /// <summary>
        /// When true, the kernel, FPGA, firmware and U-Boot version numbers read from the device
        /// are set to 0 before the extranet request.
        /// </summary>
        public bool ForceUpdate { get; set; }
        public bool ForceUpdateDb { get; set; }
        /// <summary>
        /// When non-null, this list is used as it is: no device info is read and no extranet
        /// request is made. An empty list ends as "up to date".
        /// </summary>
        public List<UpdateImage> OfflineUpdateImages { get; set; }
        public bool UpdateDb { get; set; }
        /// <summary>
        /// The question is asked only when ShowMessageBoxes is also true.
        /// </summary>
        public bool ConfirmDbUpdate { get; set; }
        /// <summary>
        /// When true, an image whose file name already exists in UpdateFolder is not downloaded
        /// again; the contents of the file are not checked.
        /// </summary>
        public bool EnableUpdateImageFtpCaching { get; set; }
        public UpdateStatusDelegate p_DelegateUpdateStatus { get; set; }
        public UpdateProgressBarDelegate p_DelegateUpdateProgressBar { get; set; }
        public bool IgnoreInvalidLicense { get; set; }
        public long p_LicenseSerialNo { get; set; }
        public long p_LicenseNo { get; set; }
        public string CustomLicenseFilePath { get; set; }

        /// <summary>
        /// Updates the device; tells each step through p_DelegateUpdateStatus.
        /// </summary>
        /// <param name="appVersion">Version of the software that updates</param>
        /// <param name="deviceFamily">Family of the device</param>
        /// <returns>True when the device was updated</returns>
        public bool UpdateDevice(int appVersion, DeviceFamilyType deviceFamily)
        {
            // Settings of the main window choose the device address; without UseCustomIp, a fixed
            // default address is used.
            string ipAddress = Settings.Default.UseCustomIp ? Settings.Default.CustomIp : "192.168.200.1";
            List<UpdateImage> images = OfflineUpdateImages;
            if (images == null)
            {
                images = GetOnlineImages(ipAddress);
                // A null result means GetOnlineImages failed and has already reported why through
                // Status.
                if (images == null)
                {
                    return false;
                }
            }
            // Non-DB images are always kept. A DB image is kept only when UpdateDb or
            // ForceUpdateDb is set and no confirmation is needed or the user answers Yes. The
            // predicate runs once per image, so two DB images mean two questions. FindAll returns
            // a new list and leaves OfflineUpdateImages unchanged.
            images = images.FindAll(i => i.imageType != UpdateImageType.DB || ((UpdateDb || ForceUpdateDb) &&
                (!ConfirmDbUpdate || !ShowMessageBoxes || MessageBox.Show("Replace the database of the device?", "Device update", MessageBoxButtons.YesNo) == DialogResult.Yes)));
            // This is reported as success. It happens when the list is empty or when every image
            // in it was a rejected DB image.
            if (images.Count == 0)
            {
                Status("The device is up to date.");
                return true;
            }

            Status("Installing " + images.Count + " image(s) on the device " + ipAddress + "...");
            // Queued in this order: the APP_NAME process step, one upload per image from its local
            // file to fullTargetFilePath, then the APP_NAME command step. The modal ShowDialog
            // runs them, and p_result gives the outcome.
            using (TransferForm transfer = new TransferForm(ipAddress, true, null, null, null))
            {
                transfer.AddProcessScp(APP_NAME);
                foreach (UpdateImage image in images)
                {
                    Log.Instance.LogMsg("Installing " + image.imageDescription + " at " + image.fullTargetFilePath, Log.Level.Verbose);
                    // For online images, filePath was set to UpdateFolder by GetOnlineImages.
                    // Offline images must already point at a local folder.
                    transfer.AddUploadScpFile(Path.Combine(image.filePath, image.fileName), image.fullTargetFilePath);
                }
                transfer.AddCommandScp(APP_NAME, true, true);
                transfer.ShowDialog();
                // Called before p_result is checked, so it also runs when the transfer failed.
                transfer.ClearFiles();
                if (!transfer.p_result)
                {
                    Status("The device update failed.");
                    return false;
                }
            }
            Status("The device was updated: " + string.Join(", ", images.ConvertAll(i => i.imageDescription)) + ". It restarts now.");
            return true;
        }

        /// <summary>
        /// Reads the device's versions, asks the extranet for its update and fetches the images into the Update folder.
        /// </summary>
        /// <returns>The fetched images, null on failure</returns>
        private List<UpdateImage> GetOnlineImages(string ipAddress)
        {
            // Local copy of the device info file, which LoadFromDeviceXml reads right after the
            // download.
            string infoFile = Path.Combine(BLShared.UpdateFolder, "garralia270appInfo.xml");
            Status("Reading the device information...");
            using (TransferForm transfer = new TransferForm(ipAddress, true, null, null, null))
            {
                transfer.AddDownloadScpFile(infoFile, DEVICE_INFO_PATH);
                transfer.ShowDialog();
                if (!transfer.p_result)
                {
                    // Any failed download of the info file is reported as an unreachable device.
                    Status("The device " + ipAddress + " can't be reached.");
                    return null;
                }
            }
            GARRALIADeviceInfo deviceInfo = new GARRALIADeviceInfo();
            deviceInfo.LoadFromDeviceXml(infoFile);
            if (ForceUpdate)
            {
                deviceInfo.p_KernelVersionNo = deviceInfo.p_FpgaVersionNo = deviceInfo.p_FirmwareVersionNo = deviceInfo.p_UbootVersionNo = 0;
            }

            Status("Asking the extranet for the device's update...");
            UpdateRequestResponse response = new ExtranetProxyClient("", "").CreateDeviceUpdateRequest(deviceInfo);
            // One connection object serves all images; SetupFTPParameters gives it each image's
            // own host and credentials before that image is downloaded.
            FtpConnection ftp = new FtpConnection(v => p_DelegateUpdateProgressBar?.Invoke(v), (min, max, v) => p_DelegateUpdateProgressBar?.Invoke(v));
            foreach (UpdateImage image in response.updateImages)
            {
                string localFile = Path.Combine(BLShared.UpdateFolder, image.fileName);
                // The download is skipped only when caching is on and the file exists.
                if (!(EnableUpdateImageFtpCaching && File.Exists(localFile)))
                {
                    Status("Downloading " + image.imageDescription + "...");
                    ftp.SetupFTPParameters(image.ftpHost, image.ftpUserName, image.ftpPassword);
                    ftp.DownloadFile(image.filePath, localFile, image.fileName);
                    // The first failed download aborts the whole list. Files already downloaded
                    // stay in UpdateFolder, and a later run with caching on will reuse them.
                    if (!ftp.p_Success)
                    {
                        Status("The download of " + image.imageDescription + " failed.");
                        return null;
                    }
                }
                // The response's objects are changed here so that UpdateDevice's
                // Path.Combine(filePath, fileName) points at the local copy. Until this line,
                // filePath still holds the value from the extranet.
                image.filePath = BLShared.UpdateFolder;
            }
            return response.updateImages;
        }

        /// <summary>
        /// Logs at Verbose level and then calls the optional status delegate.
        /// </summary>
        private void Status(string text)
        {
            Log.Instance.LogMsg(text, Log.Level.Verbose);
            p_DelegateUpdateStatus?.Invoke(text);
        }
    }
}
