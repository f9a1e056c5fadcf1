// Stands for the third-party Starksoft.Net.Ftp.FtpClient (no registry serves it):
// only the members MiveDor calls, handed on to FluentFTP.
using System;
using System.IO;
using FluentFTP;

namespace Starksoft.Net.Ftp
{
    public enum TransferType { Binary, Ascii }

    public enum TransferMode { Active, Passive }

    public class TransferProgressEventArgs : EventArgs
    {
        public TransferProgressEventArgs(int bytesTransferred)
        {
            BytesTransferred = bytesTransferred;
        }

        /// <summary>Bytes transferred since the previous event.</summary>
        public int BytesTransferred { get; private set; }
    }

    public class TransferCompleteEventArgs : EventArgs
    {
    }

    /// <summary>
    /// FTP client with the Starksoft members MiveDor calls.
    /// </summary>
    public class FtpClient
    {
        private readonly FluentFTP.FtpClient m_client = new FluentFTP.FtpClient();

        public string Host { get; set; }
        public int Port { get; set; } = 21;
        public TransferType FileTransferType { get; set; } = TransferType.Binary;
        public TransferMode DataTransferMode { get; set; } = TransferMode.Passive;
        public int TcpTimeout { get; set; } = 30000;

        public event EventHandler<TransferProgressEventArgs> TransferProgress;
        public event EventHandler<TransferCompleteEventArgs> TransferComplete;

        public bool IsConnected
        {
            get { return m_client.IsConnected; }
        }

        public void Open(string user, string password)
        {
            m_client.Host = Host;
            m_client.Port = Port;
            m_client.Credentials = new System.Net.NetworkCredential(user, password);
            m_client.Config.DataConnectionType = DataTransferMode == TransferMode.Passive ? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
            m_client.Config.DownloadDataType = FileTransferType == TransferType.Binary ? FtpDataType.Binary : FtpDataType.ASCII;
            m_client.Config.ConnectTimeout = TcpTimeout;
            m_client.Config.ReadTimeout = TcpTimeout;
            m_client.Config.DataConnectionConnectTimeout = TcpTimeout;
            m_client.Config.DataConnectionReadTimeout = TcpTimeout;
            m_client.Connect();
        }

        public void ChangeDirectory(string path)
        {
            m_client.SetWorkingDirectory(path);
        }

        public long GetFileSize(string path)
        {
            long size = m_client.GetFileSize(path);
            if (size < 0)
            {
                throw new FileNotFoundException("No such file on the FTP server: " + path);
            }
            return size;
        }

        public void GetFile(string remotePath, Stream outStream, bool restart)
        {
            long last = 0;
            if (!m_client.DownloadStream(outStream, remotePath, restart ? outStream.Position : 0, p =>
                {
                    TransferProgress?.Invoke(this, new TransferProgressEventArgs((int)(p.TransferredBytes - last)));
                    last = p.TransferredBytes;
                }))
            {
                throw new IOException("Download of " + remotePath + " failed.");
            }
            TransferComplete?.Invoke(this, new TransferCompleteEventArgs());
        }

        public void Close()
        {
            m_client.Disconnect();
        }

        public void Abort()
        {
            m_client.Dispose();
        }
    }
}
