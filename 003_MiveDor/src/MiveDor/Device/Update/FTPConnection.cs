/*
 * Downloads one file from an FTP server in passive binary mode and reports progress as a
 * percentage through delegates supplied by the caller. SetupFTPParameters must be called first,
 * because it stores the credentials and sets the host that DownloadFile uses. DownloadFile
 * connects, changes directory, reads the remote size, opens the local file, starts the transfer,
 * and waits until the TransferComplete handler sets m_complete. Meanwhile, TransferProgress events
 * add to m_BytesTransferred and are measured against the remote size. Success is set only when the
 * local file length equals the remote size.
 */
namespace MiveDor.Device.Update
{
    using GARRALIA.SharedClasses;
    using MiveDor.Business;
    using SingletonLogger.Logger;
    using Starksoft.Net.Ftp;
    using System;
    using System.IO;

    internal class FtpConnection
    {
        public DelegateUpdateProgressBar m_DelegateUpdateProgressBar;
        public DelegateSetupProgressBar m_DelegateSetupProgressBar;
        private FtpClient ftp = new FtpClient();
        private bool chkRestart;
        private const int BUFFERSIZE = 0x8000;
        private bool m_Aborted;
        private bool m_Success;
        private string m_server;
        private string m_username;
        private string m_passwd;
        private string m_remoteFile;
        private string m_localFile;
        /// <summary>
        /// Remote file size reported by the server; it is the divisor for the progress percentage
        /// and the target length for success.
        /// </summary>
        private double m_filesize;
        private bool m_complete;
        /// <summary>
        /// Running total of bytes from progress events, reset at the start of each download.
        /// </summary>
        private int m_BytesTransferred;

        public FtpConnection(DelegateUpdateProgressBar upb, DelegateSetupProgressBar spb)
        {
            this.m_DelegateUpdateProgressBar = upb;
            this.m_DelegateSetupProgressBar = spb;
        }

        public void SetupFTPParameters(string server, string username, string password)
        {
            this.m_server = server;
            this.m_username = username;
            this.m_passwd = password;
            this.setProperties();
        }

        /// <summary>
        /// path is wrapped in slashes, so "updates" becomes "/updates/", and remotefile is named
        /// relative to that directory.
        /// </summary>
        public void DownloadFile(string path, string localfile, string remotefile)
        {
            this.m_filesize = 0.0;
            FileStream output = null;
            this.m_Success = false;
            this.m_remoteFile = remotefile;
            this.m_localFile = localfile;
            // Called with 0, 100 and 0 before connecting, matching the 0–100 percentages sent
            // later.
            this.m_DelegateSetupProgressBar(0, 100, 0);
            Log.Instance.LogMsg("Connecting to " + this.ftp.Host, Log.Level.Verbose);
            try
            {
                this.ftp.Open(this.m_username, this.m_passwd);
                try
                {
                    this.ftp.ChangeDirectory("/" + path + "/");
                }
                catch (Exception exception)
                {
                    // Each step rethrows with its own message, which the outer handler then wraps
                    // again with "ERROR:".
                    throw new Exception("Error Changing Directory Transfer: An error has occured: " + exception.Message);
                }
                Log.Instance.LogMsg("Changed directory.", Log.Level.Verbose);
                try
                {
                    this.m_filesize = this.ftp.GetFileSize(this.m_remoteFile);
                }
                catch (Exception exception)
                {
                    throw new Exception("Error Initializing Transfer: An error has occured: " + exception.Message);
                }
                Log.Instance.LogMsg("Got remote filesize.", Log.Level.Verbose);
                // With chkRestart set, the local file is opened for appending, and the download
                // fails if that file already holds at least the remote size; otherwise the local
                // file is created or truncated.
                if (this.chkRestart)
                {
                    output = new FileStream(this.m_localFile, FileMode.Append, FileAccess.Write);
                    Log.Instance.LogMsg("restart, opened local filestream.", Log.Level.Verbose);
                    if (output.Length >= this.m_filesize)
                    {
                        Log.Instance.LogMsg(this.m_localFile + " is larger than the file on the server. No data was transferred...", Log.Level.Error);
                        throw new Exception("Locale file is larger than the file on the server. No data was transferred.");
                    }
                    Log.Instance.LogMsg("Restarting at " + output.Length + "...", Log.Level.Warning);
                }
                else
                {
                    output = new FileStream(this.m_localFile, FileMode.Create, FileAccess.Write);
                    Log.Instance.LogMsg("Opened local filestream.", Log.Level.Verbose);
                }
                Log.Instance.LogMsg("Sending GET command.", Log.Level.Verbose);
                this.ftp.TransferProgress += new EventHandler<TransferProgressEventArgs>(this.ftp_TransferProgress);
                this.ftp.TransferComplete += new EventHandler<TransferCompleteEventArgs>(this.ftp_TransferComplete);
                this.m_complete = false;
                Log.Instance.LogMsg("Downloading file " + this.m_remoteFile + "...", Log.Level.Verbose);
                this.m_BytesTransferred = 0;
                this.m_complete = false;
                // GetFile writes into the open local stream, and the loop below holds this thread
                // until the completion handler sets m_complete.
                this.ftp.GetFile(this.m_remoteFile, output, false);
                do
                {
                }
                while (!this.m_complete);
                this.m_Aborted = false;
                // p_Success depends on this length check: a short file leaves it false without any
                // exception.
                if (output.Length == this.m_filesize)
                {
                    Log.Instance.LogMsg(this.m_remoteFile + " downloaded successfully.", Log.Level.Verbose);
                    this.m_Success = true;
                }
            }
            catch (Exception exception)
            {
                // Every failure is logged and rethrown as a new Exception whose message is
                // prefixed with "ERROR:".
                Log.Instance.LogMsg("ERROR:" + exception.Message, Log.Level.Error);
                throw new Exception("ERROR:" + exception.Message);
            }
            finally
            {
                // The finally block always closes the local file, and closes the connection if it
                // is open; a failure while closing the connection is only logged, so it never
                // replaces the original exception.
                if (output != null)
                {
                    output.Close();
                }
                try
                {
                    if (this.ftp.IsConnected)
                    {
                        this.ftp.Close();
                    }
                }
                catch (Exception exception)
                {
                    Log.Instance.LogMsg("Could not succesfully close the FTP connection: " + exception.Message, Log.Level.Error);
                }
            }
        }

        private void ftp_TransferComplete(object sender, TransferCompleteEventArgs e)
        {
            this.m_complete = true;
        }

        private void ftp_TransferProgress(object sender, TransferProgressEventArgs e)
        {
            this.m_BytesTransferred += e.BytesTransferred;
            // Example: 16,384 of 65,536 bytes gives 25; the clamp holds the value at 100 if more
            // bytes arrive than the reported size.
            int percent = (int) ((((double) this.m_BytesTransferred) / this.m_filesize) * 100.0);
            if (percent > 100)
            {
                percent = 100;
            }
            Log.Instance.LogMsg(percent.ToString() + "% of " + this.m_remoteFile + " downloaded.", Log.Level.Verbose);
            this.m_DelegateUpdateProgressBar(percent);
        }

        /// <summary>
        /// Uses fixed port 21, binary transfer so file bytes are not converted, and passive mode.
        /// </summary>
        private void setProperties()
        {
            this.ftp.Port = 21;
            this.ftp.Host = this.m_server;
            this.ftp.FileTransferType = TransferType.Binary;
            this.ftp.DataTransferMode = TransferMode.Passive;
        }

        /// <summary>
        /// Sets the flag that p_Abort reads and asks the client to stop the transfer.
        /// </summary>
        public void Abort()
        {
            this.m_Aborted = true;
            this.ftp.Abort();
        }

        public override string ToString()
        {
            return "Host " + this.ftp.Host;
        }

        public bool p_Abort
        {
            get
            {
                return this.m_Aborted;
            }
        }

        public bool p_Connected
        {
            get
            {
                return this.ftp.IsConnected;
            }
        }

        public bool p_Success
        {
            get
            {
                return this.m_Success;
            }
        }

        /// <summary>
        /// Passes through to the client's TCP timeout.
        /// </summary>
        public int p_Timeout
        {
            get
            {
                return this.ftp.TcpTimeout;
            }
            set
            {
                this.ftp.TcpTimeout = value;
            }
        }
    }
}
