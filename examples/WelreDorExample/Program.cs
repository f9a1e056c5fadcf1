/*
 * Runs one console pass over the device client and prints a numbered line per group of calls. The
 * address comes from the first argument, else the STANDIN_IP environment variable, else loopback.
 * A temp folder is made for the wave download, the backup and the upload source. Errors the device
 * reports through OnServerException are printed indented as they arrive.
 */
using System;
using System.IO;
using WelreDor;

namespace WelreDorExample
{
    /// <summary>
    /// Runs the WelreDor jobs against a device (the stand-in by default): WelreDorExample.exe [address]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";
            // CreateDirectory also returns a folder that already exists, so each run reuses it and
            // writes over last.wav and example.txt.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WelreDorExample")).FullName;
            GARRALIA280Communication device = new GARRALIA280Communication(ip);
            // Subscribed before the first call so that errors from hello onward are shown.
            device.OnServerException += m => Console.WriteLine("  device error: " + m);

            // Format arguments are evaluated left to right, so hello runs before setDateTime and
            // setTimeZone; every numbered line below depends on this order.
            Console.WriteLine("1 hello: {0}, date/time: {1}, time zone: {2}", device.hello(), device.setDateTime(), device.setTimeZone(1));
            Console.WriteLine("2 settings: param {0}, amplification {1}, samplerate {2}, BLE power {3}",
                device.setParam(1, 20, 2, 40000, 8000), device.setAmplification(0, 30, 6), device.setSamplerate(44100), device.setBLEPower(true));
            // The starting 0 and rmsNotValid are what gets printed if a by-ref call leaves them
            // unchanged.
            float rms = 0, resistor = 0;
            rmsIndicator indicator = rmsIndicator.rmsNotValid;
            device.GetRms(ref rms, ref indicator);
            device.GetResistor(0, ref resistor);
            Console.WriteLine("3 readings: rms {0} ({1}), rpm {2}, temperature {3}, resistor {4}", rms, indicator, device.GetRPMTest(), device.GetTemperature(), resistor);
            BatteryInfo battery = new BatteryInfo();
            device.GetBatteryInfo(ref battery);
            Console.WriteLine("4 battery: level {0} %, {1} V", battery.level, battery.voltage);
            float[] black = new float[2], red = new float[2];
            // Sets compensation with the same first argument, 1, that GetCompensation reads back
            // on the next line.
            device.SetCompensation(1, new[] { 1.1f, 1.2f }, new[] { 0.9f, 0.8f });
            Console.WriteLine("5 compensation: {0}, black {1}", device.GetCompensation(1, ref black, ref red), string.Join(",", black));
            GARRALIA340DeviceInfo info = new GARRALIA340DeviceInfo();
            device.GetDeviceInfo(ref info);
            Console.WriteLine("6 device: eq {0}, firmware {1}, db {2}, bluetooth {3}", info.p_EquipmentNr, info.p_FirmwareVersionAsString, device.getDBVersion(false), device.GetBluetoothStatus());
            string wave = Path.Combine(folder, "last.wav");
            // Rms and ServerWavePAth are read after GetMeasure, so they show the state after that
            // measurement, and GetLastWave runs last.
            Console.WriteLine("7 measurement: {0}, rms {1}, wave {2} -> {3}: {4}", device.GetMeasure(2, false), device.Rms, device.ServerWavePAth, wave, device.GetLastWave(wave));
            Console.WriteLine("8 app: start {0}, server running {1}, restart {2}", device.Start(true), device.ServerRunning(), device.Restart());
            // Connect340 returns nothing here, so its outcome is read from p_GARRALIA340Status.
            device.Connect340();
            Console.WriteLine("  connect340: status {0}", device.p_GARRALIA340Status);
            double used = 0;
            long size = 0;
            device.GetRecordSize(ref used);
            device.GetRecordPartitionSize(ref size);
            Console.WriteLine("9 SD card: records {0:N3} MB of {1} MB, backup {2}", used, size, device.BackupRecordFolder(folder));
            // Makes the local source that UploadFile sends next; SetFileMod777 then runs on the
            // uploaded remote path.
            File.WriteAllText(Path.Combine(folder, "example.txt"), "example");
            Console.WriteLine("10 files: upload {0}, chmod {1}, update package version {2}",
                device.UploadFile(Path.Combine(folder, "example.txt"), "/home/example.txt"), device.SetFileMod777("/home/example.txt"), device.GetDeviceUpdatePackageVersion());
        }
    }
}
