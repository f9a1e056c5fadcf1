using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using WeldeTor.Synchronisation;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor's jobs with a GARRALIA270: the device stand-in (stubs/device, stubs/start-standins.sh) on STANDIN_IP
    /// </summary>
    [Collection("PUBLIC folder")]
    public class MiveDorDeviceTests
    {
        private static readonly string m_Ip = Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";

        /// <summary>
        /// Lays the stand-in device out anew: device XML, database with measurements (none with "empty"), wave files
        /// </summary>
        private static void Seed(string how = "1")
        {
            using (TcpClient client = new TcpClient(m_Ip, 3492))
            {
                byte[] request = Encoding.ASCII.GetBytes("{\"garralia270seed\": " + how + "}");
                client.GetStream().Write(request, 0, request.Length);
                client.GetStream().Read(new byte[100], 0, 100);
            }
        }

        private static string TempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>
        /// Copies a device file to a new local file and returns its content (null when the transfer failed)
        /// </summary>
        private static byte[] Download(string remotePath)
        {
            string local = Path.Combine(TempFolder(), Path.GetFileName(remotePath));
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                transferForm.AddDownloadScpFile(local, remotePath);
                transferForm.ShowDialog();
                return transferForm.p_result ? File.ReadAllBytes(local) : null;
            }
        }

        [Fact]
        public void UploadKeyReachesTheDevice()
        {
            Seed();
            byte[] key = Enumerable.Range(0, 130).Select(i => (byte)i).ToArray();
            using (TransferForm transferForm = new TransferForm(m_Ip, true, null, null, null))
            {
                transferForm.UploadKey(key);
            }
            Assert.Equal(key, Download("/home/garralia270.key"));
        }

        [Fact]
        public void TransferStopsAtTheFirstFailure()
        {
            Seed();
            using (TransferForm transferForm = new TransferForm(m_Ip, false, null, null, null))
            {
                transferForm.AddProcessScp("notrunning");
                transferForm.AddSystemCommandScp("rm -rf /home/*.wav", false);
                transferForm.ShowDialog();
                Assert.False(transferForm.p_result);
                Assert.True(transferForm.FileExistsOnLinux("/home/rec_0001.wav"));
            }
            Assert.Null(Download("/home/none.db"));
        }
    }
}
