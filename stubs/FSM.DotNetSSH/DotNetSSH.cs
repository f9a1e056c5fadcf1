// Replacement of FSM.DotNetSSH (SharpSSH-style SSH library that no registry serves).
// Only the members GARRALIA280Communication calls; everything hands on to SSH.NET (Renci.SshNet).
using System;
using System.IO;
using Renci.SshNet;

namespace FSM.DotNetSSH
{
    /// <summary>
    /// Handles a file transfer event (source, destination, bytes done, bytes in all, message)
    /// </summary>
    public delegate void FileTransferEvent(string src, string dst, int transferredBytes, int totalBytes, string message);

    /// <summary>
    /// Runs commands on a host over SSH
    /// </summary>
    public class SshExec
    {
        private SshClient m_Client;

        public SshExec(string host, string user, string password)
        {
            m_Client = new SshClient(host, user, password);
        }

        public bool Connected { get { return m_Client.IsConnected; } }

        public void Connect()
        {
            m_Client.Connect();
        }

        /// <summary>
        /// Runs a command and returns its exit status
        /// </summary>
        public int RunCommand(string command, ref string stdOut, ref string stdErr)
        {
            SshCommand cmd = m_Client.RunCommand(command);
            stdOut = cmd.Result;
            stdErr = cmd.Error;
            return cmd.ExitStatus;
        }

        public void Close()
        {
            if (m_Client.IsConnected)
                m_Client.Disconnect();
        }
    }

    /// <summary>
    /// Copies files to and from a host over SCP
    /// </summary>
    public class Scp
    {
        private ScpClient m_Client;
        private string m_Src;
        private string m_Dst;

        public event FileTransferEvent OnTransferStart;
        public event FileTransferEvent OnTransferProgress;
        public event FileTransferEvent OnTransferEnd;

        public Scp(string host, string user, string password)
        {
            m_Client = new ScpClient(host, user, password);
            m_Client.Uploading += (s, e) => OnTransferProgress?.Invoke(m_Src, m_Dst, (int)e.Uploaded, (int)e.Size, "Uploading");
            m_Client.Downloading += (s, e) => OnTransferProgress?.Invoke(m_Src, m_Dst, (int)e.Downloaded, (int)e.Size, "Downloading");
        }

        public void Connect()
        {
            m_Client.Connect();
        }

        /// <summary>
        /// Copies the remote file to a local file or into a local folder
        /// </summary>
        public void From(string remoteFile, string localPath)
        {
            if (Directory.Exists(localPath))
                localPath = Path.Combine(localPath, Path.GetFileName(remoteFile));

            File.Delete(localPath);   // SSH.NET writes over an existing file without truncating it
            Transfer(remoteFile, localPath, () => m_Client.Download(remoteFile, new FileInfo(localPath)));
        }

        /// <summary>
        /// Copies a local file to the remote file
        /// </summary>
        public void To(string localFile, string remoteFile)
        {
            Transfer(localFile, remoteFile, () => m_Client.Upload(new FileInfo(localFile), remoteFile));
        }

        private void Transfer(string src, string dst, Action transfer)
        {
            m_Src = src;
            m_Dst = dst;
            OnTransferStart?.Invoke(src, dst, 0, 0, "Start");
            transfer();
            OnTransferEnd?.Invoke(src, dst, 0, 0, "End");
        }

        public void Close()
        {
            if (m_Client.IsConnected)
                m_Client.Disconnect();
        }
    }
}

namespace FSM.DotNetSSH.java.util
{
    /// <summary>
    /// Java-style hashtable used for session settings
    /// </summary>
    public class Hashtable : System.Collections.Hashtable
    {
        public void put(object key, object value)
        {
            this[key] = value;
        }
    }
}

namespace FSM.DotNetSSH.jsch
{
    /// <summary>
    /// Raised when a session fails
    /// </summary>
    public class JSchException : Exception
    {
        public JSchException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Makes sessions
    /// </summary>
    public class JSch
    {
        public Session getSession(string user, string host)
        {
            return new Session(user, host);
        }
    }

    /// <summary>
    /// An SSH session (SSH.NET checks no host key unless asked, as StrictHostKeyChecking=no)
    /// </summary>
    public class Session
    {
        private string m_User;
        private string m_Host;
        private string m_Password;
        private SshClient m_Client;

        public Session(string user, string host)
        {
            m_User = user;
            m_Host = host;
        }

        public void setConfig(java.util.Hashtable config)
        {
        }

        public void setPassword(string password)
        {
            m_Password = password;
        }

        public void connect(int timeout)
        {
            m_Client = new SshClient(m_Host, m_User, m_Password);
            m_Client.ConnectionInfo.Timeout = TimeSpan.FromMilliseconds(timeout);
            try
            {
                m_Client.Connect();
            }
            catch (Exception ex)
            {
                throw new JSchException(ex.Message, ex);
            }
        }

        public bool isConnected()
        {
            return m_Client != null && m_Client.IsConnected;
        }

        public void disconnect()
        {
            if (isConnected())
                m_Client.Disconnect();
        }
    }

    /// <summary>
    /// The output of a command run on a session
    /// </summary>
    public class ChannelExec
    {
        private Stream m_Input;

        public Stream getInputStream()
        {
            return m_Input;
        }
    }
}
