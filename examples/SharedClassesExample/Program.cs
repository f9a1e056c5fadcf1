/*
 * Calls a series of shared-library helpers and prints what each returns. These cover device type
 * lookup, a conformity check on one verification record, device XML loading and parsing of a fixed
 * extranet reply. Further steps show update image paths, create the standard folders and use the
 * version and hash helpers. The steps are independent except that the loaded device info chooses
 * the PCB issue of the dummy update request.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses.Helpers;

namespace SharedClassesExample
{
    /// <summary>
    /// Example program of the README: calls the jobs of GARRALIA.SharedClasses and prints their results.
    /// Usage: SharedClassesExample.exe [equipment number] [device information xml]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Without arguments a built-in equipment number is used; a non-numeric first argument
            // throws FormatException.
            long eqNo = args.Length > 0 ? Convert.ToInt64(args[0]) : 270000001;
            DeviceTypeInfo typeInfo = new DeviceTypeInfo(eqNo);
            Console.WriteLine("device type of " + eqNo + ": " + typeInfo.p_DeviceType + " (" + DeviceTypeInfo.GetDeviceTypeName(typeInfo.p_DeviceType) + ")");

            VerificationData data = new VerificationData(true) { m_inputLevel = 10, m_standardBand = true, m_output90dB = 12.5f };
            // A one-item collection is enough to exercise IsConform and its warning text.
            VerificationDataCollection collection = new VerificationDataCollection { data };
            Console.WriteLine("verification conform: " + collection.IsConform(1, 0, 40, 3, 1, 3) + " " + collection.ConformValidationWarning);

            GARRALIADeviceInfo deviceInfo = new GARRALIADeviceInfo();
            // Device XML is loaded only when a second argument is given; otherwise deviceInfo
            // keeps its default values.
            if (args.Length > 1)
            {
                deviceInfo.LoadFromDeviceXml(args[1]);
                Console.WriteLine("device xml: eq " + deviceInfo.p_EquipmentNr + ", pcb issue " + deviceInfo.p_PcbIssue + ", fpga " + deviceInfo.p_FpgaVersionNo);
            }

            XmlDocument extranet = new XmlDocument();
            // One reply feeds two parsers: MeasuringDevice reads its multimeter element, and
            // ExtranetContact reads the same document.
            extranet.LoadXml("<response><output><data><multimeter id='5' description='Fluke' no='123456'><last_calibration start_date='2020-01-02' end_date='2021-01-02'/></multimeter></data></output></response>");
            MeasuringDevice meter = new MeasuringDevice(MeasuringDeviceType.Multimeter);
            Console.WriteLine("extranet multimeter: " + meter.LoadFromExtranetXml(extranet) + " " + meter.DeviceTypeDescription + " calibrated till " + meter.CalibratedTill.ToShortDateString());
            Console.WriteLine("contact in that reply: " + new ExtranetContact().LoadFromExtranetXml(extranet));

            // Falls back to PCB issue 9 when no positive issue was loaded.
            HardwareUpdateRequest request = Factory.getDummyHardwareUpdateRequest(deviceInfo.p_PcbIssue > 0 ? deviceInfo.p_PcbIssue : 9);
            UpdateImage image = new UpdateImage(request, Converters.toUpdateImageType("fpga"), 1, "fpga.bit", ".");
            Console.WriteLine("fpga image goes to " + image.fullTargetFilePath + " via " + image.tempFileName);

            // APPNAME is read from the executable's own config file and names the per-application
            // folders created below.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string appName = General.GetAppSetting("APPNAME", config);
            // The folders are created before their paths are printed or checked, so the Exists
            // checks report on them after creation.
            General.CreateSaveStorageFolder(appName);
            General.CreateUpdateFolder(appName);
            General.CreateResourcesFolder(appName);
            General.CreateLogFolder();
            General.CreateCheckerUpdateFolder();
            Console.WriteLine("storage folder: " + General.GetSaveStorageFolder(appName));
            Console.WriteLine("checker update folder exists: " + Directory.Exists(General.GetCheckerUpdateFolder()) + ", log folder exists: " + Directory.Exists(General.GetLogFolder()));

            int version = General.GetAppVersion();
            // The integer version is printed both raw and through VersionToString.
            Console.WriteLine("library version " + version + " = " + General.VersionToString(version) + ", md5(abc) = " + General.GetMD5Hash("abc"));
        }
    }
}
