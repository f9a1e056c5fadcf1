using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses.Helpers;

using MiveDor.Synchronisation.Base;

using Renci.SshNet;

using SingletonLogger.Logger;

namespace WeldeTor.Synchronisation
{
    /// <summary>
    /// Window that runs the queued SSH/SCP work on a GARRALIA270 device with progress, then closes.
    /// The device account is the one of the app settings DeviceUser.GARRALIA2xx and DevicePwd.GARRALIA2xx.
    /// </summary>
    public class TransferForm : Form
    {
        private const string APP_NAME = "garralia270app";
        /// <summary>
        /// Only the presence of this file counts as shared mode: touch creates it, and rm -f
        /// removes it without erroring when it is absent.
        /// </summary>
        private const string DB_SHARED_MODE_FILE = "/var/lock/garralia270dbshared";

        /// <summary>
        /// Kinds of queued work
        /// </summary>
        private enum JobType
        {
            Download,
            Upload,
            Command
        }

        /// <summary>
        /// One queued piece of work: a file to copy or a command to run
        /// </summary>
        private class Job
        {
            public JobType m_type;
            public string m_localPath;
            /// <summary>
            /// For a Command job this holds the full command line; m_localPath is then unused.
            /// </summary>
            public string m_remotePath;
        }

        private string m_ipAddress;
        private bool m_deviceUpdate;
        private bool m_result;
        /// <summary>
        /// The queue is kept after ShowDialog until ClearFiles, so a second ShowDialog runs the
        /// same jobs again.
        /// </summary>
        private List<Job> m_jobs = new List<Job>();

        private DelegateProcessInfo m_DelegateProcessInfo;
        private DelegateSetupProgressBar m_DelegateSetupProgressBar;
        private DelegateUpdateProgressBar m_DelegateUpdateProgressBar;

        private Label m_lblInfo = new Label();
        private ProgressBar m_progressBar = new ProgressBar();

        /// <summary>
        /// Creates the window for the device at the given address
        /// </summary>
        /// <param name="ipAddress">Address of the device</param>
        /// <param name="deviceUpdate">True for device update and key work: commands may run up to 10 minutes instead of 1</param>
        /// <param name="processInfo">Told each step (may be null)</param>
        /// <param name="setupProgressBar">Told the range of each transfer (may be null)</param>
        /// <param name="updateProgressBar">Told the progress of each transfer (may be null)</param>
        public TransferForm(string ipAddress, bool deviceUpdate, DelegateProcessInfo processInfo, DelegateSetupProgressBar setupProgressBar, DelegateUpdateProgressBar updateProgressBar)
        {
            m_ipAddress = ipAddress;
            m_deviceUpdate = deviceUpdate;
            m_DelegateProcessInfo = processInfo;
            m_DelegateSetupProgressBar = setupProgressBar;
            m_DelegateUpdateProgressBar = updateProgressBar;

            ClientSize = new Size(420, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // Without a control box there is no close button, so only RunJobs closes the window.
            ControlBox = false;
            ShowInTaskbar = false;
            m_lblInfo.SetBounds(10, 8, 400, 20);
            m_progressBar.SetBounds(10, 35, 400, 22);
            Controls.Add(m_lblInfo);
            Controls.Add(m_progressBar);
        }

        #region Properties

        /// <summary>
        /// True when all the work of the last ShowDialog succeeded
        /// </summary>
        public bool p_result
        {
            get { return m_result; }
        }

        #endregion

        #region Queued work (run by ShowDialog)

        /// <summary>
        /// Queues the copy of a device file to the PC
        /// </summary>
        public void AddDownloadScpFile(string localPath, string remotePath)
        {
            m_jobs.Add(new Job { m_type = JobType.Download, m_localPath = localPath, m_remotePath = remotePath });
        }

        /// <summary>
        /// Queues the copy of a PC file to the device
        /// </summary>
        public void AddUploadScpFile(string localPath, string remotePath)
        {
            m_jobs.Add(new Job { m_type = JobType.Upload, m_localPath = localPath, m_remotePath = remotePath });
        }

        /// <summary>
        /// Queues a shell command on the device
        /// </summary>
        /// <param name="command">The command line</param>
        /// <param name="background">True to start it in the background without waiting for it</param>
        public void AddSystemCommandScp(string command, bool background)
        {
            m_jobs.Add(new Job { m_type = JobType.Command, m_remotePath = DeviceCommand(command, background) });
        }

        /// <summary>
        /// Queues the stop of a device process
        /// </summary>
        public void AddProcessScp(string processName)
        {
            AddSystemCommandScp(KillCommand(processName), false);
        }

        /// <summary>
        /// Queues the start of a device program from /sbin, then a reboot if asked
        /// </summary>
        public void AddCommandScp(string programName, bool background, bool reboot)
        {
            AddSystemCommandScp("/sbin/" + programName, background);
            if (reboot)
            {
                AddSystemCommandScp("reboot", false);
            }
        }

        /// <summary>
        /// Empties the queue
        /// </summary>
        public void ClearFiles()
        {
            m_jobs.Clear();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Posted rather than called, so the jobs start inside the dialog's message loop once
            // the window is visible. They run on the UI thread.
            BeginInvoke(new MethodInvoker(RunJobs));
        }

        /// <summary>
        /// Runs the queue in order, stops at the first failure, then closes the window
        /// </summary>
        private void RunJobs()
        {
            // Reset at each run, so p_result describes only the latest ShowDialog.
            m_result = true;
            try
            {
                foreach (Job job in m_jobs)
                {
                    ShowInfo(job.m_type + " " + job.m_remotePath);
                    switch (job.m_type)
                    {
                        case JobType.Download:
                            // Each transfer opens its own connection and disposes it when the copy
                            // ends or throws.
                            using (ScpClient scp = new ScpClient(GetConnectionInfo()))
                            {
                                scp.Downloading += (s, e) => ShowProgress(e.Downloaded, e.Size);
                                scp.Connect();
                                File.Delete(job.m_localPath);   // SSH.NET writes over an existing file without truncating it
                                scp.Download(job.m_remotePath, new FileInfo(job.m_localPath));
                            }
                            break;

                        case JobType.Upload:
                            using (ScpClient scp = new ScpClient(GetConnectionInfo()))
                            {
                                scp.Uploading += (s, e) => ShowProgress(e.Uploaded, e.Size);
                                scp.Connect();
                                scp.Upload(new FileInfo(job.m_localPath), job.m_remotePath);
                            }
                            break;

                        default:
                            // Command jobs reach this branch; their command line is stored in
                            // m_remotePath.
                            int exitStatus = RunCommand(job.m_remotePath);
                            if (exitStatus != 0)
                            {
                                // Thrown into the catch below, so the rest of the queue is skipped
                                // and p_result becomes false.
                                throw new Exception("Command '" + job.m_remotePath + "' ended with " + exitStatus);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection, transfer, timeout and exit status failures all end here: they are
                // logged, and the caller reads p_result.
                Log.Instance.LogMsg("Transfer with device " + m_ipAddress + " failed: " + ex.Message, Log.Level.Error);
                m_result = false;
            }
            // Closing ends ShowDialog, on success and on failure alike.
            Close();
        }

        private void ShowInfo(string text)
        {
            Log.Instance.LogMsg(text, Log.Level.Verbose);
            m_lblInfo.Text = text;
            m_DelegateProcessInfo?.Invoke(text);
            // The work runs on the UI thread, so this lets the label repaint between steps.
            Application.DoEvents();
        }

        private void ShowProgress(long done, long size)
        {
            // For example, 512 of 2048 bytes gives 25. An empty file (size 0) shows 100 rather
            // than dividing by zero. The product is computed in long.
            int percent = size > 0 ? (int)(done * 100 / size) : 100;
            m_progressBar.Value = percent;
            // Listeners always get the range 0 to 100 and a percentage, never byte counts.
            m_DelegateSetupProgressBar?.Invoke(0, 100, percent);
            m_DelegateUpdateProgressBar?.Invoke(percent);
            Application.DoEvents();
        }

        #endregion

        #region Direct work

        /// <summary>
        /// Tells whether a file exists on the device
        /// </summary>
        public bool FileExistsOnLinux(string remotePath)
        {
            // Exit status 0 means the path exists. Any other status, including an error from test,
            // reads as absent.
            return RunCommand("test -e '" + remotePath + "'") == 0;
        }

        /// <summary>
        /// Asks the device app to keep the database complete on disk while it is copied
        /// </summary>
        public void EnableDbSharedMode()
        {
            // The exit status is ignored here, and in the other direct commands below.
            RunCommand("touch " + DB_SHARED_MODE_FILE);
        }

        /// <summary>
        /// Ends the database shared mode
        /// </summary>
        public void DisableDbSharedMode()
        {
            RunCommand("rm -f " + DB_SHARED_MODE_FILE);
        }

        /// <summary>
        /// Stops the device app
        /// </summary>
        public void StopGARRALIA270app()
        {
            RunCommand(KillCommand(APP_NAME));
        }

        /// <summary>
        /// Starts the device app again
        /// </summary>
        public void StartGARRALIA270app()
        {
            // Started in the background, so RunCommand returns without waiting for the app to end.
            RunCommand(DeviceCommand("/sbin/" + APP_NAME, true));
        }

        /// <summary>
        /// Sends a licence key to the device through the key upload exchange (key size, then key) on the
        /// port of the app setting GARRALIA270.KeyPort
        /// </summary>
        public void UploadKey(byte[] keyData)
        {
            Messages messages = new Messages();
            byte[] message = null;
            byte[] reply = new byte[1024];
            int length;
            string replyText = String.Empty;
            int replyCode = 0;

            Log.Instance.LogMsg("Uploading key of " + keyData.Length + " bytes to " + m_ipAddress, Log.Level.Verbose);
            using (TcpClient client = new TcpClient(m_ipAddress, Convert.ToInt32(ConfigurationManager.AppSettings["GARRALIA270.KeyPort"])))
            {
                NetworkStream stream = client.GetStream();
                // A silent device makes Read throw after 10 s instead of blocking forever. Writes
                // have no timeout.
                stream.ReadTimeout = 10000;

                // The message buffer is supplied through ref; only its first length bytes are
                // sent.
                messages.CreateKeySizeUploadMessage(keyData.Length, ref message, out length);
                stream.Write(message, 0, length);
                // The key is sent only after the size has been accepted. Each reply is taken from
                // a single Read of up to 1024 bytes.
                if (messages.HandleKeySizeUploadReply(reply, stream.Read(reply, 0, reply.Length)) != 0)
                {
                    throw new Exception("The device refused the key size");
                }

                messages.CreateKeyUploadMessage(keyData, ref message, out length);
                stream.Write(message, 0, length);
                // The key is refused when the reply cannot be handled or when the device returns a
                // nonzero code.
                if (messages.HandleKeyReplyMessage(ref replyText, ref replyCode, reply, stream.Read(reply, 0, reply.Length)) != 0 || replyCode != 0)
                {
                    throw new Exception("The device refused the key: " + replyText);
                }
            }
            Log.Instance.LogMsg("Key uploaded: " + replyText, Log.Level.Verbose);
        }

        #endregion

        /// <summary>
        /// The device command line of a program, detached from the session when it runs in the background
        /// </summary>
        private static string DeviceCommand(string command, bool background)
        {
            // nohup, the output redirection and & let the SSH command return at once and keep the
            // program running after the session closes. The exit status is then that of starting
            // it.
            return background ? "nohup " + command + " > /dev/null 2>&1 &" : command;
        }

        /// <summary>
        /// The device command line that stops a running program (and succeeds when it is not running)
        /// </summary>
        private static string KillCommand(string processName)
        {
            // With no such process, pidof fails, "!" turns that into success, and || skips kill,
            // giving exit 0. Otherwise every listed pid is killed and kill's status is returned.
            return "! pidof " + processName + " > /dev/null || kill $(pidof " + processName + ")";
        }

        /// <summary>
        /// Runs one command on the device and returns its exit status
        /// </summary>
        private int RunCommand(string command)
        {
            using (SshClient ssh = new SshClient(GetConnectionInfo()))
            {
                ssh.Connect();
                SshCommand cmd = ssh.CreateCommand(command);
                // Execute throws when the command outlasts this timeout; device update and key
                // work allow 10 minutes.
                cmd.CommandTimeout = TimeSpan.FromMinutes(m_deviceUpdate ? 10 : 1);
                cmd.Execute();
                Log.Instance.LogMsg("Device command '" + command + "' ended with " + cmd.ExitStatus, Log.Level.Verbose);
                return cmd.ExitStatus;
            }
        }

        private ConnectionInfo GetConnectionInfo()
        {
            return new PasswordConnectionInfo(m_ipAddress, Utils.GetDeviceUser(DeviceFamilyType.GARRALIA2xx), Utils.GetDevicePwd(DeviceFamilyType.GARRALIA2xx));
        }
    }
}
