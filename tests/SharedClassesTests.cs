/*
 * Checks the shared classes without any of the program's windows. It covers verification data and
 * their tolerances, device types derived from equipment numbers, objects loaded from device.xml
 * and from extranet XML, update image paths, storage folders under PUBLIC, app settings, version
 * numbers and MD5 hashes. Xml wraps a fragment in the envelope the extranet loaders read. Data
 * makes one verification point from an input level and a measured value. The two storage folder
 * tests set PUBLIC for the process and restore the earlier value at their end.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using GARRALIA.SharedClasses.Helpers;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. The test classes that share this
    /// collection change the PUBLIC variable or the folders and settings under it, so they must not
    /// run in parallel.
    /// </summary>
    [Collection("PUBLIC folder")]
    public class SharedClassesTests
    {
        /// <summary>
        /// Wraps the fragment in response, output and data elements for the LoadFromExtranetXml
        /// methods. An empty fragment leaves an empty data element.
        /// </summary>
        static XmlDocument Xml(string _text)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<response><output><data>" + _text + "</data></output></response>");
            return doc;
        }

        /// <summary>
        /// Builds one point with the given input level and band flag. SetOutputValue receives 100
        /// minus the level as its first argument, so level 10 gives 90 and level 50 gives 50.
        /// </summary>
        static VerificationData Data(float _level, float _measured, bool _standardBand = true)
        {
            VerificationData data = new VerificationData(false) { m_inputLevel = _level, m_standardBand = _standardBand };
            data.SetOutputValue(100 - (int)_level, _measured);
            return data;
        }

        // ---- jobs ----

        [Fact]
        public void VerificationDataIsConformWithinTolerance()
        {
            // With tolerance 2 around level 50 the accepted range is 48 to 52: 51.5 is inside, 53
            // is outside, and the error names that range.
            Assert.True(Data(50, 51.5f).IsConform(2));
            VerificationData outside = Data(50, 53);
            Assert.False(outside.IsConform(2));
            Assert.Contains("outside the accepted range (48-52)", outside.ConformValidationError);
        }

        [Fact]
        public void VerificationDataCollectionRetriesInputLevel10WithLargerTolerance()
        {
            // Level 10 measured at 12.5 misses tolerance 1 by 1.5, but the retry with the fourth
            // argument, 3, accepts it. The collection passes with a warning and an empty error.
            VerificationDataCollection collection = new VerificationDataCollection { Data(50, 50), Data(10, 12.5f) };
            Assert.True(collection.IsConform(1, 0, 40, 3, 1, 1));
            Assert.Equal(string.Empty, collection.ConformValidationError);
            Assert.Contains("Verification retry OK with tolerance of 3db", collection.ConformValidationWarning);
        }

        [Fact]
        public void DeviceTypeFromEquipmentNumber()
        {
            // Equipment number 562000123 must give the LEAKChecker DORDANOR type and its display
            // name. GetDeviceTypeName maps a type straight to its name.
            DeviceTypeInfo info = new DeviceTypeInfo(562000123);
            Assert.Equal(DeviceType.LEAKCheckerDORDANOR, info.p_DeviceType);
            Assert.Equal("GARRALIA LEAKChecker DORDANOR", info.p_DeviceTypeName);
            Assert.Equal("T-Sonic1 DORDANOR", DeviceTypeInfo.GetDeviceTypeName(DeviceType.TSONIC1DORDANOR));
        }

        [Fact]
        public void DeviceTypeFromMk2AEquipmentNumber()
        {
            DeviceTypeInfo info = new DeviceTypeInfo(530000123);
            Assert.Equal(DeviceType.GARRALIA200MK2, info.p_DeviceType);
            Assert.Equal("GARRALIA200", info.p_DeviceTypeName);
        }

        [Fact]
        public void DeviceInfoFromDeviceXml()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<DeviceInformation><EqNr>270000042</EqNr><PcbNr>17</PcbNr><SerialNr>S-9</SerialNr><PcbIssue>9</PcbIssue>"
                + "<KernelVersion>3</KernelVersion><FpgaVersion>4</FpgaVersion><FirmwareVersion>5</FirmwareVersion><UBootVersion>6</UBootVersion></DeviceInformation>");
            GARRALIADeviceInfo info = new GARRALIADeviceInfo();
            Assert.True(info.LoadFromDeviceXml(file));
            Assert.Equal(270000042L, info.p_EquipmentNr);
            Assert.Equal("S-9", info.p_PcbSerialId);
            // All six numeric fields come from their elements, with EqNr read as a long.
            Assert.Equal(new[] { 17, 9, 3, 4, 5, 6 }, new[] { info.p_PcbNr, info.p_PcbIssue, info.p_KernelVersionNo, info.p_FpgaVersionNo, info.p_FirmwareVersionNo, info.p_UbootVersionNo });
            File.Delete(file);
        }

        /// <summary>
        /// Contact template: {0} takes the company elements.
        /// </summary>
        const string Contact = "<contact id='7' last_name='Doe' first_name='Jane' company_id='3' email='j@x'>"
            + "<user id='11' username='jd' group_id='2'/><country name='BE'/><region name='VL'/>{0}</contact>";
        /// <summary>
        /// Company template: {0} is the element name, company or assigned_company, {1} the id and
        /// {2} the name.
        /// </summary>
        const string Company = "<{0} id='{1}' name='{2}' company_role_id='1' address_line1='a' address_line2='' city='c' zipcode='z' phone='p' admin_email='ae' support_email='se'/>";

        [Fact]
        public void ContactFromExtranetXml()
        {
            ExtranetContact contact = new ExtranetContact();
            Assert.True(contact.LoadFromExtranetXml(Xml(string.Format(Contact, string.Format(Company, "company", 3, "Own")))));
            // The full name puts the first and last names together and adds the company's name
            // after a comma. RegionAndCountry joins region and country with a comma.
            Assert.Equal("Jane Doe, Own", contact.FullNameWithCompany);
            Assert.Equal("jd", contact.User.Username);
            Assert.Equal("VL,BE", contact.Company.RegionAndCountry);
        }

        [Fact]
        public void MeasuringDeviceFromExtranetXml()
        {
            MeasuringDevice device = new MeasuringDevice(MeasuringDeviceType.Multimeter);
            // The start date is parsed, while an empty end_date leaves CalibratedTill at
            // DateTime.MinValue.
            Assert.True(device.LoadFromExtranetXml(Xml("<multimeter id='5' description='Fluke' no='123456'><last_calibration start_date='2020-01-02' end_date=''/></multimeter>")));
            Assert.Equal(123456L, device.DeviceNo);
            Assert.Equal(new DateTime(2020, 1, 2), device.CalibratedOn);
            Assert.Equal(DateTime.MinValue, device.CalibratedTill);
        }

        [Fact]
        public void SensorFromExtranetXml()
        {
            SensorInfo sensor = new SensorInfo();
            Assert.True(sensor.LoadFromExtranetXml(Xml("<sensor equipment_no='561000001' id='1' assigned_company_id='2' pcb_id='3' comment='' po_no='PO' garralia_po_id='' demo='1'>"
                + "<sensor_type code='CONMONSenseRSC001'/><pcb pcb_serial_id='SX' pcb_no='4'/><lifetime_warranty_status id='1'/></sensor>")));
            // An empty garralia_po_id gives 0, demo='1' reads as true, and warranty status id 1
            // maps to LW_UNDEFINED.
            Assert.Equal(SensorType.CONMONSenseRSC001, sensor.p_SensorType);
            Assert.Equal(561000001L, sensor.p_EquipmentNr);
            Assert.True(sensor.p_Demo);
            Assert.Equal(LifetimeWarrantyStatus.LW_UNDEFINED, sensor.p_LifeTimeWarrantyStatus);
            Assert.Equal(0, sensor.p_GARRALIAPoNo);
        }

        [Fact]
        public void DeviceInfoFromExtranetXml()
        {
            GARRALIADeviceInfo info = new GARRALIADeviceInfo();
            // An empty kernel_version_no reads as 0, and device_mode is kept as its raw JSON text.
            // The calibration start comes from last_calibration_key.
            Assert.True(info.LoadFromExtranetXml(Xml("<device equipment_no='284000001' id='1' assigned_company_id='2' pcb_id='3' comment='' po_no='PO' lifetime_warranty_status='LW_UNDEFINED'"
                + " fpga_version_no='12' kernel_version_no='' demo='0' device_mode='[true]'><device_type code='GARRALIA340'/><pcb pcb_serial_id='SX' pcb_no='4'/>"
                + "<last_calibration_key calibration_start='2021-03-04' calibration_end=''/></device>")));
            Assert.Equal(DeviceType.GARRALIA340, info.p_DeviceType);
            Assert.Equal(12, info.p_FpgaVersionNo);
            Assert.Equal(0, info.p_KernelVersionNo);
            Assert.False(info.p_Demo);
            Assert.Equal("[true]", info.p_GARRALIA340ModeJsonFormat);
            Assert.Equal(new DateTime(2021, 3, 4), info.p_CalibratedOn);
        }

        [Fact]
        public void UpdateImageTargetOnTheDevice()
        {
            // The type comes from the string converter. For a request built with 9, the FPGA
            // target is the mk2 bitstream under uboot with .new appended, and the temporary name
            // adds .update to that.
            UpdateImage fpga = new UpdateImage(Factory.getDummyHardwareUpdateRequest(9), Converters.toUpdateImageType("fpga"), 1, "x.bit", "/tmp");
            Assert.Equal("/uboot/garralia270mk2.bit.new", fpga.fullTargetFilePath);
            Assert.Equal("garralia270mk2.bit.new.update", fpga.tempFileName);
        }

        [Fact]
        public void StorageFoldersUnderPublic()
        {
            // A fresh root under the temp path keeps these folders apart from any other run.
            string root = Path.Combine(Path.GetTempPath(), "shared-public-" + Guid.NewGuid().ToString("N"));
            string before = System.Environment.GetEnvironmentVariable("PUBLIC");
            System.Environment.SetEnvironmentVariable("PUBLIC", root);
            string folder = General.GetSaveStorageFolder("SharedTestApp");
            // The storage folder is PUBLIC, Documents, GARRALIA and the app name, ending with a
            // directory separator.
            Assert.Equal(Path.Combine(root, "Documents", "GARRALIA", "SharedTestApp") + Path.DirectorySeparatorChar, folder);
            General.CreateSaveStorageFolder("SharedTestApp");
            General.CreateUpdateFolder("SharedTestApp");
            General.CreateResourcesFolder("SharedTestApp");
            Assert.True(Directory.Exists(General.GetUpdateFolder("SharedTestApp")));
            Assert.True(Directory.Exists(Path.Combine(folder, "Resources")));
            Directory.Delete(root, true);
            System.Environment.SetEnvironmentVariable("PUBLIC", before);
        }

        [Fact]
        public void CheckerUpdateFolderIsCreatedWhereItIsLookedFor()
        {
            // the folders without an app name need an entry assembly: run the README example in a domain of its own
            string root = Path.Combine(Path.GetTempPath(), "shared-public-" + Guid.NewGuid().ToString("N"));
            string before = System.Environment.GetEnvironmentVariable("PUBLIC");
            System.Environment.SetEnvironmentVariable("PUBLIC", root);
            // The example executable and its config file are expected beside the test output, and
            // the new domain takes that folder as its base.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SharedClassesExample.exe");
            AppDomain domain = AppDomain.CreateDomain("example", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe), ConfigurationFile = exe + ".config" });
            // ExecuteAssembly runs the example's entry point inside the new domain, so the example
            // is the entry assembly there. Environment variables belong to the process, so the
            // PUBLIC value set above reaches it.
            domain.ExecuteAssembly(exe);
            AppDomain.Unload(domain);
            // The checker's update folder must exist under the example's own storage folder, in
            // Update and then GARRALIAChecker.
            Assert.True(Directory.Exists(Path.Combine(root, "Documents", "GARRALIA", "SharedClassesExample", "Update", "GARRALIAChecker")));
            Directory.Delete(root, true);
            System.Environment.SetEnvironmentVariable("PUBLIC", before);
        }

        [Fact]
        public void AppSettingFromConfiguration()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration><appSettings><add key='APPNAME' value='Dumper'/></appSettings></configuration>");
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            // A present key returns its value, and a missing key returns an empty string.
            Assert.Equal("Dumper", General.GetAppSetting("APPNAME", config));
            Assert.Equal(string.Empty, General.GetAppSetting("MISSING", config));
            File.Delete(file);
        }

        [Fact]
        public void AppVersionRoundTrip()
        {
            int version = General.GetAppVersion(new Version(1, 2, 3, 4));
            Assert.Equal(102000304, version);
            Assert.Equal("1.2.3.4", General.VersionToString(version));
        }

        [Fact]
        public void MD5HashOfString()
        {
            // The MD5 of abc is expected as 32 lower-case hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", General.GetMD5Hash("abc"));
        }

        // ---- rules and branches ----

        [Fact]
        public void LevelZeroIsAlwaysConform()
        {
            // A point at input level 0 passes even when 99 is measured with tolerance 1.
            Assert.True(Data(0, 99).IsConform(1));
        }

        [Fact]
        public void CollectionFailsWhenRetryAlsoFailsAndStopsAtFirstError()
        {
            // Level 10 measured at 15 misses both tolerance 1 and the retry tolerance 3. The level
            // 50 point is far off too, but the error leaves it out, so checking stops at the first
            // failing point.
            VerificationDataCollection collection = new VerificationDataCollection { Data(10, 15), Data(50, 90) };
            // A third argument of -1 does not fail the collection, unlike values outside 30 to 55
            // in the VGND test.
            Assert.False(collection.IsConform(1, 0, -1, 3, 1, 1));
            Assert.Contains("for signal 10", collection.ConformValidationError);
            Assert.DoesNotContain("for signal 50", collection.ConformValidationError);
        }

        [Fact]
        public void CollectionUsesAudioTolerancesOutsideStandardBand()
        {
            // Outside the standard band the fifth and sixth arguments apply. Level 60 measured at
            // 64 is within 5, and level 10 measured at 16 passes only on the retry with 7, which
            // the warning names.
            VerificationDataCollection collection = new VerificationDataCollection { Data(60, 64, false), Data(10, 16, false) };
            Assert.True(collection.IsConform(1, 0, -1, 1, 5, 7));
            Assert.Contains("tolerance of 7db", collection.ConformValidationWarning);
        }

        [Fact]
        public void VgndOutsideRangeIsNotConform()
        {
            VerificationDataCollection collection = new VerificationDataCollection { Data(50, 50) };
            // The third argument is accepted from 30 to 55 inclusive: 30 and 55 pass, while 29.9
            // and 56 fail. The error quotes the rejected VGND_0db value.
            Assert.True(collection.IsConform(1, 0, 30, 1, 1, 1));
            Assert.True(collection.IsConform(1, 0, 55, 1, 1, 1));
            Assert.False(collection.IsConform(1, 0, 29.9f, 1, 1, 1));
            Assert.Contains("VGND_0db of 29.9", collection.ConformValidationError);
            Assert.False(collection.IsConform(1, 0, 56, 1, 1, 1));
        }

        [Fact]
        public void UnknownOrShortEquipmentNumberIsUndefined()
        {
            // 280123456 gives GARRALIA270MK2, while 999123456, the two-digit 27 and a negative
            // number all give Undefined. The name of Undefined is an empty string.
            Assert.Equal(DeviceType.GARRALIA270MK2, new DeviceTypeInfo(280123456).p_DeviceType);
            Assert.Equal(DeviceType.Undefined, new DeviceTypeInfo(999123456).p_DeviceType);
            Assert.Equal(DeviceType.Undefined, new DeviceTypeInfo(27).p_DeviceType);
            Assert.Equal(DeviceType.Undefined, new DeviceTypeInfo(-270123456).p_DeviceType);
            Assert.Equal(string.Empty, DeviceTypeInfo.GetDeviceTypeName(DeviceType.Undefined));
        }

        [Fact]
        public void DeviceXmlWithoutUBootKeepsZero()
        {
            string file = Path.GetTempFileName();
            // The XML has no UBootVersion element and an empty SerialNr. Loading still succeeds,
            // and the U-Boot version stays 0.
            File.WriteAllText(file, "<DeviceInformation><EqNr>1</EqNr><PcbNr>1</PcbNr><SerialNr/><PcbIssue>1</PcbIssue>"
                + "<KernelVersion>1</KernelVersion><FpgaVersion>1</FpgaVersion><FirmwareVersion>1</FirmwareVersion></DeviceInformation>");
            GARRALIADeviceInfo info = new GARRALIADeviceInfo();
            Assert.True(info.LoadFromDeviceXml(file));
            Assert.Equal(0, info.p_UbootVersionNo);
            File.Delete(file);
        }

        [Fact]
        public void ContactPrefersAssignedCompanyAndFailsWithoutContact()
        {
            ExtranetContact contact = new ExtranetContact();
            // With both company and assigned_company present, the assigned one, id 9, becomes the
            // contact's Company.
            Assert.True(contact.LoadFromExtranetXml(Xml(string.Format(Contact, string.Format(Company, "company", 3, "Own") + string.Format(Company, "assigned_company", 9, "Assigned")))));
            Assert.Equal(9, contact.Company.Id);
            // A contact element without attributes, or no contact element at all, makes loading
            // return false.
            Assert.False(new ExtranetContact().LoadFromExtranetXml(Xml("<contact/>")));
            Assert.False(new ExtranetContact().LoadFromExtranetXml(Xml("")));
        }

        [Fact]
        public void MeasuringDeviceWithoutIdIsNotLoaded()
        {
            // An empty id, or no element at all, makes loading return false.
            Assert.False(new MeasuringDevice(MeasuringDeviceType.Probe).LoadFromExtranetXml(Xml("<multimeter id=''/>")));
            Assert.False(new MeasuringDevice(MeasuringDeviceType.Probe).LoadFromExtranetXml(Xml("")));
        }

        [Fact]
        public void UpdateImageNamesAndPathsPerType()
        {
            HardwareUpdateRequest mk1 = Factory.getDummyHardwareUpdateRequest(8);
            // A request built with 8 gets the FPGA file name without mk2. PROG images drop .exe in
            // the target path, and a name without .exe stays as it is for the temp name. DB images
            // go to /home, and U-Boot images go to /uboot as u-boot.bin.new.
            Assert.Equal("garralia270.bit", new UpdateImage(mk1, UpdateImageType.FPGA, 1, "x", "").targetFileName);
            Assert.Equal("/sbin/tool", new UpdateImage(mk1, UpdateImageType.PROG, 1, "tool.exe", "").fullTargetFilePath);
            Assert.Equal("tool", new UpdateImage(mk1, UpdateImageType.PROG, 1, "tool", "").tempFileName);
            Assert.Equal("/home/predmain.db", new UpdateImage(mk1, UpdateImageType.DB, 1, "predmain.db", "").fullTargetFilePath);
            Assert.Equal("/uboot/u-boot.bin.new", new UpdateImage(mk1, UpdateImageType.UBOOT, 1, "x", "").fullTargetFilePath);
            // A SOFTWARE image has no target on the device. Reading targetFilePath throws a plain
            // Exception, which Assert.Throws matches only by exact type.
            Assert.Throws<Exception>(() => new UpdateImage(mk1, UpdateImageType.SOFTWARE, 1, "x", "").targetFilePath);
        }

        [Fact]
        public void ConvertersIgnoreCaseAndFallBackToUnknown()
        {
            // The converter ignores case, and an unknown name or null gives UNKNOWN.
            Assert.Equal(UpdateImageType.UBOOT, Converters.toUpdateImageType("UBoot"));
            Assert.Equal(UpdateImageType.UNKNOWN, Converters.toUpdateImageType("bogus"));
            Assert.Equal(UpdateImageType.UNKNOWN, Converters.toUpdateImageType(null));
        }

        [Fact]
        public void VersionToStringPadsShortNumbers()
        {
            Assert.Equal("0.2.3.4", General.VersionToString(2000304));
            Assert.Equal(1100000000, General.GetAppVersion(new Version(11, 0, 0, 0)));
        }
    }
}
