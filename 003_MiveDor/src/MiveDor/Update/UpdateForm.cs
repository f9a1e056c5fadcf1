/*
 * Lets the user check the extranet for a newer version of the application and download it.
 * GetInstance keeps a single window and builds a new one once the old one is disposed. Each time
 * the window is shown, CheckForUpdate stores the extranet client's answer in m_UpdateResponse.
 * Download is enabled only when that answer lists at least one image. The Download click then
 * creates the update folder and fetches every listed image over FTP, passing the two progress
 * methods to FtpConnection as callbacks. A failure in either step is shown in the status label
 * rather than escaping.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GARRALIA.SharedClasses;
using MiveDor.Business;
using MiveDor.Device.Update;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.Update
{
    /// <summary>
    /// The software update window: asks the extranet whether a newer GARRALIA Datadump exists,
    /// shows what it found and fetches the update's images into the Update folder.
    /// </summary>
    public class UpdateForm : Form
    {
        private static UpdateForm m_Instance;

        private Label lblStatus = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private Button btnDownload = new Button();
        private Button btnClose = new Button();
        private UpdateRequestResponse m_UpdateResponse;

        /// <summary>
        /// The one update window
        /// </summary>
        public static UpdateForm GetInstance()
        {
            // A disposed form can't be shown again, so a fresh one replaces it.
            if (m_Instance == null || m_Instance.IsDisposed)
            {
                m_Instance = new UpdateForm();
            }
            return m_Instance;
        }

        private UpdateForm()
        {
            Text = "Software update";
            ClientSize = new Size(460, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            lblStatus.SetBounds(10, 10, 440, 50);
            lblStatus.Name = "lblStatus";
            progressBar.SetBounds(10, 65, 440, 20);
            btnDownload.SetBounds(260, 95, 90, 25);
            btnDownload.Text = "Download";
            btnDownload.Name = "btnDownload";
            btnDownload.Click += btnDownload_Click;
            btnClose.SetBounds(360, 95, 90, 25);
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.Cancel;
            CancelButton = btnClose;
            Controls.AddRange(new Control[] { lblStatus, progressBar, btnDownload, btnClose });
            // The check runs on every Shown event, so reopening the window repeats it.
            Shown += (s, e) => CheckForUpdate();
        }

        private void CheckForUpdate()
        {
            // Download is disabled first, so a click during the check can't start a download with
            // a missing or stale answer.
            btnDownload.Enabled = false;
            progressBar.Value = 0;
            lblStatus.Text = "Checking for updates...";
            // Lets the label repaint before the network call blocks the UI thread.
            Application.DoEvents();
            try
            {
                m_UpdateResponse = new ExtranetProxyClient("", "").CreateSoftwareUpdateRequest();
                // With no images the answer means there is nothing to fetch, and the server's
                // message is appended to the status.
                if (m_UpdateResponse.updateImages.Count == 0)
                {
                    lblStatus.Text = "GARRALIA Datadump is up to date. " + m_UpdateResponse.friendlyMessage;
                    return;
                }
                // Only the first image's version and required flag are reported, although every
                // image in the list is downloaded.
                UpdateImage image = m_UpdateResponse.updateImages[0];
                lblStatus.Text = String.Format("GARRALIA Datadump version {0} is available{1}. {2}", image.version,
                    image.updateRequired ? " (a required update)" : "", m_UpdateResponse.friendlyMessage);
                btnDownload.Enabled = true;
            }
            catch (Exception ex)
            {
                // The failure is logged at Error level, and Download stays disabled until a later
                // check succeeds.
                Log.Instance.LogMsg("Software update check failed: " + ex.Message, Log.Level.Error);
                lblStatus.Text = "The update server can't be reached: " + ex.Message;
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // Disabled while downloading, because the DoEvents calls would otherwise let a second
            // click start another loop. It is re-enabled only on failure, so the user can retry.
            btnDownload.Enabled = false;
            try
            {
                BLShared.CreateUpdateFolder();
                FtpConnection ftp = new FtpConnection(UpdateProgressBar, SetupProgressBar);
                foreach (UpdateImage image in m_UpdateResponse.updateImages)
                {
                    lblStatus.Text = "Downloading " + image.fileName + "...";
                    Application.DoEvents();
                    ftp.SetupFTPParameters(image.ftpHost, image.ftpUserName, image.ftpPassword);
                    // Each image can name its own FTP host and credentials, so the parameters are
                    // set again before every file.
                    ftp.DownloadFile(image.filePath, Path.Combine(BLShared.UpdateFolder, image.fileName), image.fileName);
                }
                // The first image is named as the one to run for installing.
                lblStatus.Text = "The update was downloaded into " + BLShared.UpdateFolder + ". Close GARRALIA Datadump and run "
                    + m_UpdateResponse.updateImages[0].fileName + " to install it.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "The download failed: " + ex.Message;
                btnDownload.Enabled = true;
            }
        }

        private void SetupProgressBar(int min, int max, int value)
        {
            // Value is set last because it must lie between Minimum and Maximum, or ProgressBar
            // throws.
            progressBar.Minimum = min;
            progressBar.Maximum = max;
            progressBar.Value = value;
        }

        private void UpdateProgressBar(int value)
        {
            progressBar.Value = value;
            // Lets the bar repaint while the download keeps the UI thread busy.
            Application.DoEvents();
        }
    }
}
