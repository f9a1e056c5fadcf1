/*
 * Runs the WelreDor client, GARRALIA280Communication, against a device server at the address in
 * STANDIN_IP, falling back to 127.0.0.1. Each test builds a fresh client with Device(), calls
 * device commands in a set order and checks both the returned bools and the values read back, so a
 * write is followed by a read to confirm it was stored. Tests that write local files use their own
 * GUID-named temp folder from TempFolder(). The Collection attribute places the class in the
 * "PUBLIC folder" xUnit collection, so it does not run in parallel with other classes in that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelreDor;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// WelreDor jobs against the device stand-in (stubs/start-standins.sh) on STANDIN_IP
    /// </summary>
    [Collection("PUBLIC folder")]
    public class WelreDorTests
    {
        /// <summary>
        /// Read once per test run; when STANDIN_IP is unset, the tests expect a device server on
        /// the local machine.
        /// </summary>
        private static readonly string m_Ip = Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";

        /// <summary>
        /// Every call makes a new client, so an OnServerException handler attached in one test
        /// never reaches another.
        /// </summary>
        private static GARRALIA280Communication Device()
        {
            return new GARRALIA280Communication(m_Ip);
        }

        /// <summary>
        /// Directory.CreateDirectory returns a DirectoryInfo, whose FullName is the new GUID-named
        /// folder under the temp path.
        /// </summary>
        private static string TempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        [Fact]
        public void HelloDateTimeAndTimeZone()
        {
            GARRALIA280Communication device = Device();
            Assert.True(device.hello());
            // setDateTime takes a dotted string: the three-part "1.4.0" is expected to be accepted
            // and the two-part "1.2" rejected.
            Assert.True(device.setDateTime("1.4.0"));
            Assert.False(device.setDateTime("1.2"));
            Assert.True(device.setTimeZone(2));
            GARRALIA340DeviceInfo info = new GARRALIA340DeviceInfo();
            // Reading the device info back after setTimeZone(2) checks that the zone was stored on
            // the device, not just acknowledged.
            Assert.True(device.GetDeviceInfo(ref info));
            Assert.Equal(2, info.p_Timezone);
        }

        [Fact]
        public void MeasurementSettings()
        {
            GARRALIA280Communication device = Device();
            Assert.True(device.setParam(1, 20, 2, 40000, 8000));
            Assert.True(device.setChannel(0));
            Assert.True(device.setFilter(1));
            Assert.True(device.setMixer(30000));
            Assert.True(device.setAmplification(30, 6));
            // The overload with a leading argument is expected to succeed just like the
            // two-argument form.
            Assert.True(device.setAmplification(0, 30, 6));
            Assert.True(device.setSamplerate(44100));
            Assert.True(device.setAccPower(true));
            Assert.True(device.setAD2PPower(true));
            Assert.True(device.setBLEPower(true));
            // Switching BLE power off is expected to return false, while switching it on returns
            // true.
            Assert.False(device.setBLEPower(false));
        }

        [Fact]
        public void Readings()
        {
            GARRALIA280Communication device = Device();
            float rms = 0, resistor = 0;
            int id = 0;
            rmsIndicator indicator = rmsIndicator.rmsNotValid;
            Assert.True(device.GetRms(ref rms, ref indicator));
            Assert.NotEqual(rmsIndicator.rmsNotValid, indicator);
            // The two-reading average must match the single reading to 3 decimal places, so the
            // device is expected to report a steady value.
            Assert.Equal(rms, device.GetRmsAverage(2), 3);
            Assert.True(device.GetRPMTest() > 0);
            Assert.True(device.GetTemperature() > 0);
            Assert.True(device.GetResistor(1, ref resistor));
            Assert.Equal(2000f, resistor);
            Assert.True(device.GetSensorId(1, ref id));
            Assert.Equal(561, id);
        }

        [Fact]
        public void Battery()
        {
            BatteryInfo battery = new BatteryInfo();
            Assert.True(Device().GetBatteryInfo(ref battery));
            Assert.Equal(87, battery.level);
            Assert.Equal(7.4f, battery.voltage);
        }

        [Fact]
        public void Compensation()
        {
            GARRALIA280Communication device = Device();
            float[] black = new float[3], red = new float[3];
            float fpga = 0;
            // Index 4 takes three-value tables, and the same values are expected back from
            // GetCompensation.
            Assert.True(device.SetCompensation(4, new[] { 1.5f, 2f, 2.25f }, new[] { 0.5f, 1f, 1.75f }));
            Assert.True(device.GetCompensation(4, ref black, ref red));
            Assert.Equal(new[] { 1.5f, 2f, 2.25f }, black);
            Assert.Equal(new[] { 0.5f, 1f, 1.75f }, red);
            // The 200-entry table holds i / 4, so entry 3 is 0.75 and the last is 49.75. The ref
            // arrays are resized to match before the read.
            float[] table = Enumerable.Range(0, 200).Select(i => i / 4f).ToArray();
            black = new float[200];
            red = new float[200];
            Assert.True(device.SetCompensation(5, table, table));
            Assert.True(device.GetCompensation(5, ref black, ref red));
            Assert.Equal(table, red);
            Assert.True(device.ResetCompensation());
            // After ResetCompensation, the table stored at index 4 can no longer be read.
            Assert.False(device.GetCompensation(4, ref black, ref red));
            Assert.True(device.SetFPGACompensation(1.25f));
            Assert.True(device.GetFPGACompensation(ref fpga));
            Assert.Equal(1.25f, fpga);
        }

        [Fact]
        public void DeviceInformationAndConfiguration()
        {
            GARRALIA280Communication device = Device();
            GARRALIA340DeviceInfo info = new GARRALIA340DeviceInfo();
            Assert.True(device.GetDeviceInfo(ref info));
            Assert.Equal("1.4.2", info.p_FirmwareVersionAsString);
            // The bool argument chooses which of two version numbers the device reports.
            Assert.Equal(7, device.getDBVersion(false));
            Assert.Equal(3, device.getDBVersion(true));
            // The Bluetooth status read back follows the last EnableBluetooth call, off and then
            // on.
            Assert.True(device.EnableBluetooth(false));
            Assert.False(device.GetBluetoothStatus());
            Assert.True(device.EnableBluetooth(true));
            Assert.True(device.GetBluetoothStatus());

            // The changed PcbNr is sent with UpdateExtranetInfo. The info read back after
            // Uncalibrate must show both the new number and the uncalibrated flag.
            info.p_PcbNr = 284000777;
            Assert.True(device.UpdateExtranetInfo(info));
            Assert.True(device.Uncalibrate());
            Assert.True(device.GetDeviceInfo(ref info));
            Assert.Equal(284000777, info.p_PcbNr);
            Assert.False(info.p_Calibrated);
            Assert.True(device.Calibrate());
            Assert.True(device.GetDeviceInfo(ref info));
            // Calibrate is expected to stamp the calibration date with the current day.
            Assert.Equal(DateTime.Today, info.p_CalibratedOn);

            Assert.True(device.SetDeviceMode(new[] { true, false }));
            Assert.True(device.GetDeviceInfo(ref info));
            Assert.True(info.p_GARRALIA340Mode[0]);

            // GetGARRALIA340AppVersion returns a new info object that replaces the local one.
            info = device.GetGARRALIA340AppVersion();
            Assert.Equal("2.3.1", info.p_Welredor_version);
            Assert.NotEqual("0.0.0", info.p_UpdatePackageVersionAsString);
        }

        [Fact]
        public void MeasurementAndItsWave()
        {
            GARRALIA280Communication device = Device();
            string wave = Path.Combine(TempFolder(), "last.wav");
            // GetMeasure stores its result on the client, so the Rms property is read after the
            // call.
            Assert.True(device.GetMeasure(2, false));
            Assert.True(device.Rms > 0);
            Assert.True(device.GetLastWave(wave));
            // Each of the first four bytes is cast to a char, and the result must be "RIFF", the
            // header every WAV file starts with.
            Assert.Equal("RIFF", new string(File.ReadAllBytes(wave).Take(4).Select(b => (char)b).ToArray()));
        }

        [Fact]
        public void AppLifecycle()
        {
            GARRALIA280Communication device = Device();
            Assert.True(device.IsDeviceConnected());
            Assert.True(device.Start(true));
            Assert.True(device.ServerRunning());
            Assert.True(device.Restart());
            // Stop returns nothing, so the test checks ServerRunning instead. The Restart that
            // follows is expected to work from the stopped state too.
            device.Stop(true, false);
            Assert.False(device.ServerRunning());
            Assert.True(device.Restart());

            // Connect340 both returns the device info and sets p_GARRALIA340Status on the client.
            GARRALIA.SharedClasses.GARRALIADeviceInfo info = device.Connect340();
            Assert.True(device.p_GARRALIA340Status);
            Assert.Equal(4140, info.p_KernelVersionNo);
            Assert.Equal(23, info.p_FpgaVersionNo);
            Assert.True(device.InitGARRALIA340DeviceInfo().p_ServerIsRunning);

            // reboot and poweroff return nothing; after each, the server is expected to be no
            // longer running.
            device.reboot();
            Assert.False(device.ServerRunning());
            device.poweroff();
            Assert.False(device.ServerRunning());
        }

        [Fact]
        public void SDCardAndRecords()
        {
            GARRALIA280Communication device = Device();
            string folder = TempFolder();
            double used = 0;
            long size = 0;
            // Formatting first gives a known used size, which is checked again after the restore.
            Assert.True(device.FormatSDCard(true));
            Assert.True(device.GetRecordSize(ref used));
            Assert.Equal(4.0 / 1024, used);
            Assert.True(device.GetRecordPartitionSize(ref size));
            Assert.Equal(7580, size);
            Assert.True(device.BackupRecordFolder(folder));
            Assert.True(File.Exists(Path.Combine(folder, "garralia280.db")));
            // An extra file is added to the backup folder. The used size after the restore must
            // still equal the post-format value, so this file is expected not to be restored.
            File.WriteAllText(Path.Combine(folder, "S02SDcardMount"), "left out");
            Assert.True(device.FormatSDCard(false));
            Assert.True(device.RestoreRecordFolder(folder));
            Assert.True(device.GetRecordSize(ref used));
            Assert.Equal(4.0 / 1024, used);
        }

        [Fact]
        public void FilesAndUpdatePackage()
        {
            GARRALIA280Communication device = Device();
            string folder = TempFolder();
            string file = Path.Combine(folder, "a.txt"), back = Path.Combine(folder, "b.txt"), package = Path.Combine(folder, "p.self");
            File.WriteAllText(file, "GARRALIA");
            // The package is a shell script with a version line. After it runs, the device reports
            // that version.
            File.WriteAllText(package, "#!/bin/sh\nversion=1.3.0\n");
            Assert.True(device.UploadFile(file, "/home/a.txt"));
            Assert.True(device.SetFileMod777("/home/a.txt"));
            Assert.True(device.DownloadFile("/home/a.txt", back));
            Assert.Equal("GARRALIA", File.ReadAllText(back));
            Assert.True(device.UploadAndRunUpdatPackage(package, false));
            Assert.Equal("1.3.0", device.GetDeviceUpdatePackageVersion());
            // This script exits with status 1 before its version line, so the run is expected to
            // fail and the reported version to stay 1.3.0.
            File.WriteAllText(package, "#!/bin/sh\nexit 1\nversion=1.4.0\n");
            Assert.False(device.UploadAndRunUpdatPackage(package, false));
            Assert.Equal("1.3.0", device.GetDeviceUpdatePackageVersion());
        }

        [Fact]
        public void MissingFilesFailWithTheDeviceMessage()
        {
            GARRALIA280Communication device = Device();
            string message = null;
            // The handler keeps the last message the client raises, so the device's own error text
            // can be checked.
            device.OnServerException += m => message = m;
            Assert.False(device.SetFileMod777("/home/none.txt"));
            Assert.Contains("No such file", message);
            // Downloading a missing file and fetching a wave that was never recorded are also
            // expected to return false.
            Assert.False(device.DownloadFile("/home/none.txt", Path.Combine(TempFolder(), "none.txt")));
            Assert.False(device.GetLastWave(Path.Combine(TempFolder(), "none.wav")));
        }

        [Fact]
        public void NoDeviceListening()
        {
            GARRALIA280Communication device = new GARRALIA280Communication("127.0.0.254");
            Assert.False(device.hello());
            Assert.False(device.IsDeviceConnected());
            Assert.False(device.Start(true));
            device.Connect340();
            Assert.False(device.p_GARRALIA340Status);
            // WaitForDevicePowerOn runs on a task bounded to 10 seconds, so a hang fails the test
            // instead of blocking it.
            Task<bool> powerOn = Task.Run(() => device.WaitForDevicePowerOn(1));
            Assert.True(powerOn.Wait(10000));
            Assert.False(powerOn.Result);
        }

        [Fact]
        public void DeviceModeFromJson()
        {
            // A JSON option1 of "1" sets the first mode flag, and null input yields all flags
            // false.
            Assert.True(GARRALIA280Communication.ConvertGARRALIA340ModeToArray("{\"option1\":\"1\"}")[0]);
            Assert.False(GARRALIA280Communication.ConvertGARRALIA340ModeToArray(null).Any(m => m));
        }
    }
}
