/*
 * Runs the program's update paths against the servers started from the stubs folder at the address
 * in STANDIN_IP: the extranet web service, an FTP account and a TCP device whose files lie in a
 * temp folder. SetConfig builds the app settings a test needs and points the in-process Settings
 * at that address. SeedDevice resets the device before the tests that write to it. The tests then
 * drive ExtranetProxy, UpdateForm and frmUpdate, pumping window messages while they poll status
 * labels. Afterwards they compare the files that reached the update folder or the device folder
 * with the files the FTP server serves.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using MiveDor.Base_Classes.XML;
using MiveDor.Device.Update;
using MiveDor.Properties;
using MiveDor.Tools;
using MiveDor.Update;
using WebserviceInterface;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor updates against the extranet, FTP and device stand-ins (bash stubs/start-standins.sh) on STANDIN_IP.
    /// </summary>
    [Collection("PUBLIC folder")]
    public class MiveDorUpdateTests
    {
        /// <summary>
        /// Falls back to the loopback address when STANDIN_IP is unset. The same address serves as
        /// extranet host, FTP host, device address and custom IP.
        /// </summary>
        static readonly string Ip = System.Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";
        /// <summary>
        /// Four levels above the test output folder lies the stubs folder, holding the FTP account
        /// file and the files served over FTP.
        /// </summary>
        static readonly string Stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs");
        /// <summary>
        /// Folder holding the device's files, one per address. Tests look for installed images
        /// under its sbin, uboot and home folders.
        /// </summary>
        static readonly string Device = Path.Combine(Path.GetTempPath(), "garralia-device-" + Ip);

        /// <summary>App settings of the stand-ins: the extranet (or nothing listening) and the FTP test account.</summary>
        internal static void SetConfig(bool extranet, GARRALIA.SharedClasses.Enums.Environment environment = GARRALIA.SharedClasses.Enums.Environment.PROD)
        {
            // A fresh mapped configuration is built on each call, so the same keys can be added
            // again when a test calls this twice.
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = "none.config" }, ConfigurationUserLevel.None);
            // Split with no arguments splits on any whitespace. The account file's first word is
            // taken as the user name and its second as the password.
            string[] account = File.ReadAllText(Path.Combine(Stubs, "ftp", "account")).Split();
            config.AppSettings.Settings.Add("Extranet.URL_BASE", "http://" + Ip + (extranet ? ":8380/" : ":9/"));
            config.AppSettings.Settings.Add("FtpTest.Host", Ip);
            config.AppSettings.Settings.Add("FtpTest.UserName", account[0]);
            config.AppSettings.Settings.Add("FtpTest.Password", account[1]);
            GARRALIA.SharedClasses.Helpers.General.GetAppSetting("Extranet.URL_BASE", config);
            // These three values are set on Settings.Default in memory, with no Save. The
            // environment argument lets tests ask the extranet for DEV or TEST answers instead of
            // PROD.
            Settings.Default.App_Environment = environment;
            Settings.Default.UseCustomIp = true;
            Settings.Default.CustomIp = Ip;
        }

        /// <summary>Lays the device stand-in out anew.</summary>
        static void SeedDevice()
        {
            // Opens a TCP connection to the device on port 3492 and sends one newline-ended JSON
            // request.
            using (TcpClient client = new TcpClient(Ip, 3492))
            {
                byte[] request = Encoding.ASCII.GetBytes("{\"garralia270seed\": 1}\n");
                client.GetStream().Write(request, 0, request.Length);
                // Reading one byte blocks until the device answers, so its files are laid out
                // before the test goes on.
                client.GetStream().ReadByte();
            }
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches all nested controls by name and takes the first match. A name that is not
            // found throws IndexOutOfRangeException.
            return (T)form.Controls.Find(name, true)[0];
        }

        static string WaitForStatus(Form form, string label, string text)
        {
            // Polls up to 600 times with a 50 ms sleep, about 30 seconds in all. Each round pumps
            // messages so that updates posted to the UI thread reach the label.
            for (int i = 0; i < 600 && !Find<Label>(form, label).Text.Contains(text); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // The last text is returned even when the wait ran out, so the caller's Contains
            // assert shows what the label actually said.
            return Find<Label>(form, label).Text;
        }

        [Fact]
        public void ExtranetComputesRequiredFromVersions()
        {
            SetConfig(true);
            ExtranetProxy proxy = new ExtranetProxy("", "", "MiveDor", false);
            // The dummy hardware request built with 9 is given kernel 2006, FPGA 70 and firmware
            // 1. The extranet must answer with two images: the kernel needs no update and the
            // firmware does.
            HardwareUpdateRequest request = Factory.getDummyHardwareUpdateRequest(9);
            request.deviceInfo.p_KernelVersionNo = 2006;
            request.deviceInfo.p_FpgaVersionNo = 70;
            request.deviceInfo.p_FirmwareVersionNo = 1;
            UpdateRequestResponse answer = (UpdateRequestResponse)proxy.CreateUpdateRequest(request).objects[0];
            Assert.Equal(2, answer.updateImages.Count);
            Assert.False(answer.updateImages.Find(i => i.imageType == UpdateImageType.KERNEL).updateRequired);
            Assert.True(answer.updateImages.Find(i => i.imageType == UpdateImageType.FIRMWARE).updateRequired);
            // The second image, the firmware, is to be installed at this path on the device.
            Assert.Equal("/sbin/garralia270app", answer.updateImages[1].fullTargetFilePath);

            SoftwareUpdateRequest sw = new SoftwareUpdateRequest();
            sw.environment = GARRALIA.SharedClasses.Enums.Environment.DEV;
            // A software request in the DEV environment gets an answer with no images at all.
            Assert.Empty(((UpdateRequestResponse)proxy.CreateUpdateRequest(sw).objects[0]).updateImages);
        }

        [Fact]
        public void RequiredUpdateOpensUpdateForm()
        {
            // the startup check's thread stops at GetSaveStorageFolder() under the test host (no entry assembly): its answer is handed on here
            SetConfig(true, GARRALIA.SharedClasses.Enums.Environment.TEST);
            // The TEST environment makes this response carry a required update, fetched here on
            // the test thread.
            UpdateRequestResponse response = new MiveDor.Business.ExtranetProxyClient("", "").CreateSoftwareUpdateRequest();
            Assert.True(response.updateImages[0].updateRequired);
            string shown = "";
            // A Windows Forms timer ticks on the UI thread even while a modal dialog runs its own
            // message loop. That lets it read and close the dialogs UpdateChecker opens.
            Timer closer = new Timer { Interval = 300 };
            closer.Tick += (s, e) =>
            {
                // OpenForms is copied first, because closing a form removes it from that
                // collection while the loop is still going over it.
                foreach (Form open in new System.Collections.ArrayList(Application.OpenForms))
                {
                    if (open is UpdateForm)
                    {
                        shown = Find<Label>(open, "lblStatus").Text;
                    }
                    // Modal forms are closed only after the UpdateForm status has left its
                    // Checking text, so the captured status is the final answer.
                    if (open.Modal && !shown.StartsWith("Checking"))
                    {
                        open.Close();
                    }
                }
            };
            closer.Start();
            using (MiveDor.DumpForm form = new MiveDor.DumpForm())
            {
                form.Show();
                // UpdateChecker is private and overloaded, so the overload taking an UpdateCheck
                // and a response is picked by its parameter types. It is then called the way the
                // startup check would call it.
                typeof(MiveDor.DumpForm).GetMethod("UpdateChecker", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MiveDor.DumpForm.UpdateCheck), typeof(UpdateRequestResponse) }, null)
                    .Invoke(form, new object[] { MiveDor.DumpForm.UpdateCheck.RequiredUpdate, response });
            }
            closer.Dispose();
            SetConfig(false);
            Assert.Contains("version 999999999 is available (a required update)", shown);
        }

        [Fact]
        public void CheckForUpdateShowsAndFetchesTheUpdate()
        {
            SetConfig(true);
            string setup = Path.Combine(BLShared.UpdateFolder, "MiveDorSetup.r999999999.exe");
            // File.Delete does nothing when the file is missing. Removing it first means the
            // comparison below proves this run downloaded the file.
            File.Delete(setup);
            using (UpdateForm form = UpdateForm.GetInstance())
            {
                form.Show();
                // The form starts checking once shown, and its status must announce version
                // 999999999 before Download is pressed.
                Assert.Contains("version 999999999 is available", WaitForStatus(form, "lblStatus", "available"));
                Find<Button>(form, "btnDownload").PerformClick();
                Assert.Contains("was downloaded", WaitForStatus(form, "lblStatus", "downloaded"));
            }
            // The downloaded setup must have the same text as the file the FTP server serves.
            Assert.Equal(File.ReadAllText(Path.Combine(Stubs, "ftp", "files", "MiveDor", "MiveDorSetup.r999999999.exe")), File.ReadAllText(setup));
        }

        [Fact]
        public void CheckForUpdateWithoutUpdateOrExtranet()
        {
            SetConfig(true, GARRALIA.SharedClasses.Enums.Environment.DEV);
            using (UpdateForm form = UpdateForm.GetInstance())
            {
                form.Show();
                // In the DEV environment nothing newer is offered, so the form reports being up to
                // date.
                Assert.Contains("up to date", WaitForStatus(form, "lblStatus", "up to date"));
                // The first form is closed before a second one is requested from GetInstance.
                form.Close();
            }
            // With the extranet pointed at a port where nothing listens, the form must report it
            // can't be reached.
            SetConfig(false);
            using (UpdateForm form = UpdateForm.GetInstance())
            {
                form.Show();
                Assert.Contains("can't be reached", WaitForStatus(form, "lblStatus", "reached"));
            }
        }

        [Fact]
        public void UpdateFirmwareInstallsTheImagesOnTheDevice()
        {
            SetConfig(true);
            SeedDevice();
            using (frmUpdate form = new frmUpdate(false))
            {
                // The device address goes through the form's IPAddress property. The status is
                // read right after the click with no wait, so the whole online update has run by
                // then.
                form.IPAddress = Ip;
                form.Show();
                Find<Button>(form, "btn_CheckForUpdates").PerformClick();
                Assert.Contains("was updated", Find<Label>(form, "lbl_UpdateStatus").Text);

                // The third part of this address is 300, so the status must show the message of
                // InvalidIPValueException for position 3.
                form.IPAddress = "192.168.300.1";
                Find<Button>(form, "btn_CheckForUpdates").PerformClick();
                Assert.Equal(new BLShared.InvalidIPValueException(3).Message, Find<Label>(form, "lbl_UpdateStatus").Text);
            }
            // After the update, the application file on the device must equal the r20300 firmware
            // served over FTP. The FPGA image must wait as .bit.new under uboot.
            Assert.Equal(File.ReadAllText(Path.Combine(Stubs, "ftp", "files", "GARRALIA270Firmware", "MK2", "garralia270app.r20300")),
                File.ReadAllText(Path.Combine(Device, "sbin", "garralia270app")));
            Assert.True(File.Exists(Path.Combine(Device, "uboot", "garralia270mk2.bit.new")));
        }

        static XMLDeviceInfo DeviceInfo(int pcbIssue, int version)
        {
            // The data dump folder is created first because device.xml is written into it and
            // XMLDeviceInfo loads it from there.
            BLShared.CreateDataDumpFolder();
            // One version number is written for kernel, FPGA, firmware and U-Boot, so a single
            // argument sets every version of the device.
            File.WriteAllText(Path.Combine(BLShared.DataDumpFolder, "device.xml"), string.Format("<DeviceInformation><EqNr>27012345</EqNr><PcbNr>2701</PcbNr>" +
                "<SerialNr>27AB01</SerialNr><PcbIssue>{0}</PcbIssue><KernelVersion>{1}</KernelVersion><FpgaVersion>{1}</FpgaVersion>" +
                "<FirmwareVersion>{1}</FirmwareVersion><UBootVersion>{1}</UBootVersion></DeviceInformation>", pcbIssue, version));
            XMLDeviceInfo info = new XMLDeviceInfo();
            info.OpenDocument();
            info.LoadDeviceInfo();
            return info;
        }

        [Fact]
        public void OfflineUpdateAvailableFromVersions()
        {
            using (frmUpdate form = new frmUpdate())
            {
                // For PCB issue 3, version 1130 has an offline update and 1131 has none. For issue
                // 9, version 2006 has one and 30000 has none. Issue 0 never gets one in these
                // cases.
                Assert.True(form.IsOfflineDeviceUpdateAvailable(DeviceInfo(3, 1130)));
                Assert.False(form.IsOfflineDeviceUpdateAvailable(DeviceInfo(3, 1131)));
                Assert.True(form.IsOfflineDeviceUpdateAvailable(DeviceInfo(9, 2006)));
                Assert.False(form.IsOfflineDeviceUpdateAvailable(DeviceInfo(9, 30000)));
                Assert.False(form.IsOfflineDeviceUpdateAvailable(DeviceInfo(0, 1)));
            }
        }

        [Fact]
        public void OfflineUpdatePutsTheImagesAndDatabaseOnTheDevice()
        {
            SetConfig(true);
            SeedDevice();
            // static.db is written into the update folder, and below it replaces the bundled
            // database images as the one database image.
            string updatePath = BLShared.UpdateFolder;
            BLShared.CreateUpdateFolder();
            File.WriteAllText(Path.Combine(updatePath, "static.db"), "clean database");
            using (frmUpdate form = new frmUpdate())
            {
                // the bundled images beside this test's output, not beside the test host (Application.StartupPath)
                typeof(frmUpdate).GetField("_imageBasePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "firmware"));
                // initLastUpdateImagesInResources runs only after the base path is set, so it
                // works from the folder given here.
                typeof(frmUpdate).GetMethod("initLastUpdateImagesInResources", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                // ForceUpdate, the database swap and DeviceInfo are all set before Show, since the
                // status is awaited right after the form is shown.
                form.ForceUpdate = true;
                form.RemoveUpdateImageFilesOfType(UpdateImageType.Database);
                form.AddUpdateImageFile(new UpdateImage(null, UpdateImageType.Database, 9, "static.db", updatePath));
                // Issue 9 at version 960 is below 2006, which the previous test already finds has
                // an offline update.
                form.DeviceInfo = DeviceInfo(9, 960);
                form.Show();
                Assert.Contains("was updated", WaitForStatus(form, "lbl_UpdateStatus", "updated"));
            }
            // The device must receive the database text, the bundled application image and the
            // startupmod program.
            Assert.Equal("clean database", File.ReadAllText(Path.Combine(Device, "home", "static.db")));
            Assert.StartsWith("placeholder offline image garralia270app.r20258", File.ReadAllText(Path.Combine(Device, "sbin", "garralia270app")));
            Assert.True(File.Exists(Path.Combine(Device, "sbin", "startupmod")));
        }

        [Fact]
        public void CtrlTDownloadsTheFtpTestFile()
        {
            SetConfig(true);
            using (frmUpdate form = new frmUpdate())
            {
                form.Show();
                // ProcessDialogKey is protected, so Ctrl+T is delivered through reflection, as the
                // form would receive the shortcut from a key press.
                typeof(frmUpdate).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Keys.Control | Keys.T });
                // The status is read at once after the call, with no waiting, and must report ten
                // successful transfers of ten.
                Assert.StartsWith("10 of 10 successful transfers", Find<Label>(form, "lbl_UpdateStatus").Text);
            }
        }
    }
}
