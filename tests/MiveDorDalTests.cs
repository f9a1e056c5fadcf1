/*
 * Tests carry a device SQLite database through the persistence facade into an XML dump, then into
 * XML and Excel reports, and also cover the clean upload database built from the device's kernel
 * and firmware. MakeDeviceDb writes a database of one schema version with that version's layer
 * into the data dump folder. Import reads it back through Database.GetDatabaseLayer and the
 * PersistenceFacade and assembles an XmlDocument that the report writers take. Every test shares
 * the singleton facade, the fixed m_db path and static culture and unit settings. So each test
 * rebuilds its database first and closes the facade before the next one opens it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using MiveDor.Business;
using MiveDor.DAL;
using MiveDor.Reports;
using MiveDor.Tools;
using OfficeOpenXml;
using Persistency.Model;
using SingletonLogger.Logger;
using Xunit;
using Layer = MiveDor.DAL.PersistenceLayerFactory.PersistenceLayerType;
using DeviceDAL = GARRALIA2xxDAL.GARRALIA2xxDAL;
using RawDAL = GARRALIA2xxDAL.SQLite.SQLiteDAL;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor's data path: device static.db -> XML dump -> XML / Excel reports; the clean database
    /// </summary>
    [Collection("PUBLIC folder")]
    public class MiveDorDalTests
    {
        /// <summary>
        /// Device database path that MakeDeviceDb writes and Import, DeviceDAL and RawDAL read;
        /// each test overwrites it, and the forced clean-database case writes it too.
        /// </summary>
        private static readonly string m_db = Path.Combine(BLShared.DataDumpFolder, "static.db");
        /// <summary>
        /// Clean database that Database.CreateCleanDatabase is expected to produce; tests delete it
        /// first so its existence and contents come only from the call under test.
        /// </summary>
        private static readonly string m_cleanDb = BLShared.DataDumpFolder + "\\static.db.upload";
        /// <summary>
        /// One fixed timestamp for every measurement and for the PcInformation upload date, so
        /// report texts built from it can be asserted exactly.
        /// </summary>
        private static readonly DateTime m_time = new DateTime(2024, 1, 2, 3, 4, 0);

        /// <summary>
        /// Runs once for the class: all eight measurement types format XML numbers and dates in
        /// en-US, and temperature and humidity start in metric. Expected values such as "21.5" and
        /// "(C)" therefore do not depend on the machine's culture. Tests that change these statics
        /// restore them in finally blocks.
        /// </summary>
        static MiveDorDalTests()
        {
            CultureInfo culture = new CultureInfo("en-US");
            TemperatureMeas.p_xmlCulture = USBasicMeas.p_xmlCulture = USExtendedMeas.p_xmlCulture = RpmMeas.p_xmlCulture = culture;
            MFLMeas.p_xmlCulture = HumidityMeas.p_xmlCulture = AcceleroBasicMeas.p_xmlCulture = AcceleroExtendedMeas.p_xmlCulture = culture;
            TemperatureMeas.p_unitSystem = TemperatureMeas.UnitSystem.Metric;
            HumidityMeas.p_unitSystem = HumidityMeas.UnitSystem.Metric;
            // MakeDeviceDb deletes and writes inside this folder, so the folder has to exist
            // before any test runs.
            Directory.CreateDirectory(BLShared.DataDumpFolder);
        }

        /// <summary>
        /// Writes a device database of a schema version with the version's own layer (RecreateDatabase, Set):
        /// one route holding one measurement node per measurement given (soft id, measurement)
        /// </summary>
        private static void MakeDeviceDb(Layer layer, int version, params object[] softIdAndMeas)
        {
            // Drops the previous test's database so RecreateDatabase starts from no file; a
            // missing file is not an error for File.Delete.
            File.Delete(m_db);
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            // The layer is chosen before RecreateDatabase, so the schema written is the one of
            // that layer (version 6, 7, 8 or the current SQLite layer).
            facade.Type = layer;
            facade.RecreateDatabase();
            // The schema version is stored as SQLiteVersion. After Import, the tests expect
            // Database.CurrentDbVersion to equal it, and expect Import to refuse version 10.
            facade.Set(new PcInformation { MajorVersion = 1, MinorVersion = 0, Spare = 0, SerialNumber = 7, SQLiteVersion = version, UploadDate = m_time });
            // The single route; the measurement nodes below point at parent id 1, so this has to
            // be the first node row written into the fresh database.
            facade.Set(new SQLiteTreeNode { p_name = "Route 1", p_parentId = 0, p_key = 1, p_order = 0 });
            // Arguments come in (soft id, measurement) pairs and i steps by 2, so nodes are named
            // after the pair's first index. With eight pairs the names run "Point 0", "Point 2" …
            // "Point 14", which the Excel test expects.
            for (int i = 0; i < softIdAndMeas.Length; i += 2)
            {
                SQLiteMeasNode node = new SQLiteMeasNode { p_name = "Point " + i, p_parentId = 1, p_key = 2, p_order = i, p_softId = (string)softIdAndMeas[i] };
                facade.Set(node);
                object meas = softIdAndMeas[i + 1];
                // A string in the measurement slot is an SQL insert template whose {0} takes the
                // id of the node just saved.
                if (meas is string)
                {
                    // accelerometer measurements are written by the device only (their mappers have no Set)
                    new RawDAL(m_db).ExecuteNonQueryQueue(string.Format((string)meas, node.p_id));
                    continue;
                }
                // Reflection links the measurement (or CategoryDetail) to the saved node and
                // copies the node's soft id over whatever the object carried. Each object passed
                // therefore needs writable p_nodeId and p_softId properties.
                meas.GetType().GetProperty("p_nodeId").SetValue(meas, node.p_id);
                meas.GetType().GetProperty("p_softId").SetValue(meas, node.p_softId);
                facade.Set(meas);
            }
            // Closing releases the file so DeviceDAL, RawDAL, Import and CreateCleanDatabase can
            // open it on their own afterwards.
            facade.CloseDatabase();
        }

        private static TemperatureMeas Temperature()
        {
            // Its rms 21.5 is the value most tests look for in XML, Excel and read-back rows.
            return new TemperatureMeas { p_rms = 21.5f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 };
        }

        private static USBasicMeas UsBasic()
        {
            // Its peak 40 is asserted as "40" in the XML dump and as "40.0" in the Excel report.
            return new USBasicMeas { p_rms = 30f, p_peak = 40f, p_sensitivity = 2, p_filter = 1, p_resonant = 1, p_mixer = 1, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 };
        }

        /// <summary>
        /// Raw accelerometer rows with speed 3.5, which the Excel report shows as "3.500";
        /// string.Format fills {0} with the node id.
        /// </summary>
        private const string AccBasicRow = "insert into tbl_tran_measur_accelerobasic (node_id, mes_flag, mes_softid, mes_rms, mes_realpeak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_speed, mes_recordtime, mes_samplerate) values ({0}, 'False', '0x0C01', 1.5, 2.5, 100, 0, 0, 0, '2024-01-02 03:04:00', 11, 22, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 3.5, 10, 1000);";
        private const string AccExtendedRow = "insert into tbl_tran_measur_acceleroextended (node_id, mes_flag, mes_softid, mes_rms, mes_realpeak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_avgrpm, mes_recordtime, mes_speed) values ({0}, 'False', '0x0E01', 1.5, 2.5, 100, 0, 0, 0, '2024-01-02 03:04:00', 11, 22, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1500, 10, 3.5);";

        /// <summary>
        /// A version 9 device database with every measurement type
        /// </summary>
        private static void MakeFullDeviceDb()
        {
            // One node per type: Point 0 US basic, 2 US extended, 4 RPM, 6 temperature, 8 MFL, 10
            // humidity, 12 accelerometer basic, 14 accelerometer extended.
            MakeDeviceDb(Layer.SQLite, 9,
                "0x0201", UsBasic(),
                "0x0301", new USExtendedMeas { p_rms = 31f, p_peak = 41f, p_sensitivity = 2, p_filter = 1, p_resonant = 1, p_mixer = 1, p_avgrpm = 1500, p_realpeak = 45f, p_recordtime = 10, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0801", new RpmMeas { p_rms = 1480f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0901", Temperature(),
                "0x0A01", new MFLMeas { p_rms = 12f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0B01", new HumidityMeas { p_dry = 20f, p_relativehumidity = 50f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0C01", AccBasicRow,
                "0x0E01", AccExtendedRow);
        }

        /// <summary>
        /// What DumpForm.Import does: the layer for the database, then every tree node with its measurement nodes into an XmlDump
        /// </summary>
        private static XmlDocument Import()
        {
            // Opens the dump with the stylesheet instruction and the device header that the
            // reports print. The XmlDump element is only closed once all nodes are appended.
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<?xml-stylesheet type=\"text/xsl\" href=\"dumpFormatter.xsl\"?>\r\n<XmlDump>"
                + "<DeviceInformation><reportDate>2024-01-02 03:04:00</reportDate><instrumentSerial>22</instrumentSerial></DeviceInformation>\r\n";
            // Chooses the facade's layer and current version from the database file. A newer
            // version makes Import throw NotSupportedException before anything is read.
            Database.GetDatabaseLayer();
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            // Level 3 for the Get, so tree nodes come with their measurement nodes and
            // measurements. The level drops to 0 once the first node's XML is written.
            facade.LazynessLevel = 3;
            foreach (object o in facade.Get(SQLiteTreeNode.className))
            {
                xml += ((SQLiteTreeNode)o).ToXML();
                facade.LazynessLevel = 0;
            }
            // The facade is closed before parsing, so a parse failure cannot leave the database
            // open for the next test.
            facade.CloseDatabase();
            XmlDocument doc = new XmlDocument();
            // LoadXml throws if any node's ToXML is not well-formed, so the dump is checked for
            // well-formedness here as well as in the name-escaping test.
            doc.LoadXml(xml + "</XmlDump>");
            return doc;
        }

        /// <summary>
        /// One case per schema version; each device database must come back through the layer of
        /// its own version.
        /// </summary>
        [Theory]
        [InlineData(6, Layer.SQLiteVersion6)]
        [InlineData(7, Layer.SQLiteVersion7)]
        [InlineData(8, Layer.SQLiteVersion8)]
        [InlineData(9, Layer.SQLite)]
        public void DeviceDatabaseOfEachVersionIsDumpedToXml(int version, Layer layer)
        {
            // Two measurement nodes (temperature and US basic), so ContainsMeasurements should
            // report true.
            MakeDeviceDb(layer, version, "0x0901", Temperature(), "0x0201", UsBasic());
            using (DeviceDAL dal = new DeviceDAL(m_db))
            {
                Assert.True(dal.ContainsMeasurements());
            }

            XmlDocument doc = Import();

            Assert.Equal(version, Database.CurrentDbVersion);
            Assert.Equal(layer, PersistenceFacade.GetInstance.Type);
            // The path also checks the nesting: route by name, then measurement node, then the
            // temperature list and its rms.
            Assert.Equal("21.5", doc.SelectSingleNode("XmlDump/TreeNode[name='Route 1']/MeasurementNodes/MeasurementNode/TemperatureMeasurements/TemperatureMeasurement/rms").InnerText);
            Assert.Equal("40", doc.SelectSingleNode("//USBasicMeasurement/peak").InnerText);
        }

        [Fact]
        public void DeviceDatabaseOfANewerVersionIsRefused()
        {
            // Version 10 is one above the newest layer, so Import must refuse it with this exact
            // message.
            MakeDeviceDb(Layer.SQLite, 10, "0x0901", Temperature());
            Assert.Equal("Incompatible database.", Assert.Throws<NotSupportedException>(() => Import()).Message);
        }

        [Fact]
        public void DatabaseWithoutMeasurementsContainsNone()
        {
            // No pairs: only the route is written, which must count as no measurements.
            MakeDeviceDb(Layer.SQLite, 9);
            using (DeviceDAL dal = new DeviceDAL(m_db))
            {
                Assert.False(dal.ContainsMeasurements());
            }
        }

        [Fact]
        public void XmlReportHoldsTheDumpWithItsStylesheetLink()
        {
            MakeDeviceDb(Layer.SQLite, 9, "0x0901", Temperature());
            XmlDocument doc = Import();
            // The report goes into a subfolder of temp; CreateReportFile returning true is
            // asserted, so the folder need not exist beforehand.
            string report = Path.Combine(Path.GetTempPath(), "MiveDorReports", "dump.xml");

            // Order matters: CreateReportFile, then DumpMsg, then Terminate, and the file is read
            // only after Terminate.
            FileWriter writer = new FileWriter();
            Assert.True(writer.CreateReportFile(report));
            writer.DumpMsg(doc.OuterXml);
            writer.Terminate();

            XmlDocument written = new XmlDocument();
            written.Load(report);
            // The stylesheet instruction from the dump header must survive OuterXml and the
            // writer, or the XML report would open without its formatter.
            Assert.Contains("href=\"dumpFormatter.xsl\"", written.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            Assert.Equal("21.5", written.SelectSingleNode("//TemperatureMeasurement/rms").InnerText);
        }

        [Fact]
        public void DumpOfUnsetValuesAndOddNamesLoadsBackInTheXmlCulture()
        {
            // de-DE writes decimal commas, so any number formatted in the thread culture instead
            // of the XML culture would show up as "1,5". The old culture is restored in finally
            // because the thread is shared.
            CultureInfo threadCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Each type is built with only a timestamp; after a ToXML/LoadXML round trip, its
                // unset value must still read back as null and not as 0.
                Assert.Null(new AcceleroBasicMeas().LoadXML(new AcceleroBasicMeas { p_timestamp = m_time }.ToXML()).p_rms);
                Assert.Null(new AcceleroExtendedMeas().LoadXML(new AcceleroExtendedMeas { p_timestamp = m_time }.ToXML()).p_avgrpm);
                Assert.Null(new MFLMeas().LoadXML(new MFLMeas { p_timestamp = m_time }.ToXML()).p_rms);
                Assert.Null(new RpmMeas().LoadXML(new RpmMeas { p_timestamp = m_time }.ToXML()).p_rms);
                Assert.Null(new USExtendedMeas().LoadXML(new USExtendedMeas { p_timestamp = m_time }.ToXML()).p_peak);
                Assert.Null(new USBasicMeas().LoadXML(new USBasicMeas { p_timestamp = m_time }.ToXML()).p_peak);
                Assert.Null(new TemperatureMeas().LoadXML(new TemperatureMeas { p_timestamp = m_time }.ToXML()).p_rms);
                Assert.Null(new HumidityMeas().LoadXML(new HumidityMeas { p_timestamp = m_time }.ToXML()).p_dry);

                // numbers and dates in the XML culture (en-US), not in the thread's
                Assert.Contains("<rms unit=\"g\">1.5</rms>", new AcceleroBasicMeas { p_rms = 1.5f, p_timestamp = m_time }.ToXML());
                Assert.Contains("<dry unit=\"C\">20.5</dry>", new HumidityMeas { p_dry = 20.5f, p_timestamp = m_time }.ToXML());
                // en-US short date puts the month before the day.
                Assert.Contains("<timestamp>1/2/2024 ", new USExtendedMeas { p_timestamp = m_time }.ToXML());

                // Names holding &, < > and { } must be escaped in XML and must not be taken as
                // format placeholders; reading InnerText back must give the original name.
                SQLiteTreeNode route = new SQLiteTreeNode { p_name = "R&D <1>" };
                route.p_measNodes.Add(new SQLiteMeasNode { p_name = "Pump {1}", p_softId = "0x0801" });
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(route.ToXML());
                Assert.Equal("R&D <1>", doc.SelectSingleNode("TreeNode/name").InnerText);
                Assert.Equal("Pump {1}", doc.SelectSingleNode("//MeasurementNode/name").InnerText);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = threadCulture;
            }
        }

        [Fact]
        public void ImperialExportTwiceOrOfALoadedMeasurementKeepsItsValues()
        {
            // Both unit-system statics are shared by the whole class, so they go back to metric in
            // finally.
            Distance.p_unitSystem = UnitSystem.Imperial;
            HumidityMeas.p_unitSystem = HumidityMeas.UnitSystem.Imperial;
            try
            {
                AcceleroBasicMeas basic = new AcceleroBasicMeas { p_speed = 25.4f, p_timestamp = m_time };
                // Two exports of one object must be equal, so converting the speed to imperial for
                // output leaves the stored value as it was.
                Assert.Equal(basic.ToXML(), basic.ToXML());
                AcceleroExtendedMeas extended = new AcceleroExtendedMeas { p_speed = 25.4f, p_timestamp = m_time };
                // The extended measurement gets its unit system as an argument instead of from the
                // static.
                Assert.Equal(extended.ToXMLExtended(UnitSystem.Imperial), extended.ToXMLExtended(UnitSystem.Imperial));

                string temperature = new TemperatureMeas { p_rms = 21.5f, p_timestamp = m_time }.ToXML(TemperatureMeas.UnitSystem.Imperial);
                // Export, load, then export again must give the same text, so LoadXML undoes the
                // imperial conversion that ToXML applied.
                Assert.Equal(temperature, new TemperatureMeas().LoadXML(temperature).ToXML(TemperatureMeas.UnitSystem.Imperial));
                string humidity = new HumidityMeas { p_dry = 20f, p_relativehumidity = 50f, p_timestamp = m_time }.ToXML();
                Assert.Equal(humidity, new HumidityMeas().LoadXML(humidity).ToXML());
            }
            finally
            {
                Distance.p_unitSystem = UnitSystem.Metric;
                HumidityMeas.p_unitSystem = HumidityMeas.UnitSystem.Metric;
            }
        }

        [Fact]
        public void ExcelReportsHoldEveryMeasurementType()
        {
            // Full database with one node of each of the eight measurement types.
            MakeFullDeviceDb();
            XmlDocument doc = Import();
            string single = Path.Combine(Path.GetTempPath(), "single.xlsx");
            string multi = Path.Combine(Path.GetTempPath(), "multi.xlsx");

            // Both layouts are written from the same dump and must show the same cells.
            Excel.MultiTab(multi, doc);
            Excel.SingleTab(single, doc);

            // Cells are matched whole between '|' marks. "9.3" is a dew point derived from dry 20
            // and relative humidity 50; neither value is stored as such.
            string[] expected = { "|Point 0 (Static)|", "|40.0|", "|Point 2 (Dynamic)|", "|45.0|", "|RPM (rpm)|", "|1480|", "|Temperature (C)|", "|21.5|",
                "|MFL (sccm)|", "|12.0|", "|Dew/Frost point (C)|", "|9.3|", "|Point 12 (Static)|", "|RMS (g)|", "|Point 14 (Dynamic)|", "|3.500|" };
            // Each entry packs the file and the sheet to read, joined by '|' and split again
            // below.
            foreach (string sheetOfFile in new[] { single + "|Report", multi + "|Route 1" })
            {
                string[] parts = sheetOfFile.Split('|');
                using (ExcelPackage package = new ExcelPackage(new FileInfo(parts[0])))
                {
                    string cells = Cells(package.Workbook.Worksheets[parts[1]]);
                    // The header combines the instrument serial and report date from Import's
                    // DeviceInformation element.
                    Assert.Contains("|GARRALIA (22) report generated on 2024-01-02 03:04:00|", cells);
                    Assert.All(expected, text => Assert.Contains(text, cells));
                    // No cell may keep an unfilled format placeholder.
                    Assert.DoesNotContain("{0}", cells);
                }
            }
        }

        [Fact]
        public void StoredMeasurementsAndCategoryDetailsKeepTheirSoftIdAndSettings()
        {
            // A CategoryDetail takes a measurement's slot; MakeDeviceDb links it to node "0x0E01"
            // the same way.
            MakeDeviceDb(Layer.SQLite, 9,
                "0x0301", new USExtendedMeas { p_rms = 31f, p_peak = 41f, p_sensitivity = 2, p_filter = 1, p_resonant = 1, p_mixer = 1, p_avgrpm = 1500, p_realpeak = 45f, p_recordtime = 10, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0801", new RpmMeas { p_rms = 1480f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0A01", new MFLMeas { p_rms = 12f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0B01", new HumidityMeas { p_dry = 20f, p_relativehumidity = 50f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0E01", new CategoryDetail { p_interval = 2, p_intervalType = 1, p_emissivity = 0.95f, p_filter = 1, p_mixer = 2, p_recordtime = 10, p_samplerate = 1000 });
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            // Level 0 reads rows without loading related objects.
            facade.LazynessLevel = 0;

            // The example object's set fields are the filter; Assert.Single requires exactly one
            // stored row with that soft id.
            Assert.Equal("0x0301", ((USExtendedMeas)Assert.Single(facade.Get(new USExtendedMeas { p_softId = "0x0301" }, USExtendedMeas.className))).p_softId);
            Assert.Equal("0x0801", ((RpmMeas)Assert.Single(facade.Get(new RpmMeas { p_softId = "0x0801" }, RpmMeas.className))).p_softId);
            Assert.Equal("0x0A01", ((MFLMeas)Assert.Single(facade.Get(new MFLMeas { p_softId = "0x0A01" }, MFLMeas.className))).p_softId);
            Assert.Equal("0x0B01", ((HumidityMeas)Assert.Single(facade.Get(new HumidityMeas { p_softId = "0x0B01" }, HumidityMeas.className))).p_softId);
            CategoryDetail detail = (CategoryDetail)Assert.Single(facade.Get(new CategoryDetail { p_softId = "0x0E01", p_interval = 2 }, CategoryDetail.className));
            // The object arrays are compared element by element as boxed values, so both value and
            // type (int or float) must match.
            Assert.Equal(new object[] { 2, 1, 0.95f, 1, 2, 10, 1000 },
                new object[] { detail.p_interval, detail.p_intervalType, detail.p_emissivity, detail.p_filter, detail.p_mixer, detail.p_recordtime, detail.p_samplerate });
            facade.CloseDatabase();
        }

        [Fact]
        public void ExcelMultiTabReportTakesRoutesOfTheSameOrAnyName()
        {
            MakeDeviceDb(Layer.SQLite, 9, "0x0901", Temperature());
            XmlDocument doc = Import();
            XmlNode route = doc.SelectSingleNode("XmlDump/TreeNode[name='Route 1']");
            // "ROUTE 1" differs from the first route only in case. The second name holds
            // characters that Excel does not allow in sheet names and is longer than Excel's
            // 31-character limit.
            string[] names = { "ROUTE 1", "Hall [A/B]: pumps? * \\ north, and the rest of a long name" };
            foreach (string name in names)
            {
                // Deep copies keep the temperature measurement, so every sheet should show 21.5.
                XmlNode copy = route.CloneNode(true);
                copy.SelectSingleNode("name").InnerText = name;
                route.ParentNode.AppendChild(copy);
            }
            string multi = Path.Combine(Path.GetTempPath(), "routes.xlsx");

            Excel.MultiTab(multi, doc);

            using (ExcelPackage package = new ExcelPackage(new FileInfo(multi)))
            {
                // Three routes give three sheets, even though the names clash or are invalid as
                // sheet names.
                Assert.Equal(3, package.Workbook.Worksheets.Count);
                Assert.All(package.Workbook.Worksheets, sheet => Assert.Contains("|21.5|", Cells(sheet)));
                // The sheet at index 3 still shows the route's full original name in a cell.
                Assert.Contains("|" + names[1] + "|", Cells(package.Workbook.Worksheets[3]));
            }
        }

        /// <summary>
        /// Joins the text of the sheet's cells with a leading '|' and a '|' after each cell, so a
        /// search for "|x|" only matches a whole cell.
        /// </summary>
        private static string Cells(ExcelWorksheet sheet)
        {
            string text = "|";
            foreach (ExcelRangeBase cell in sheet.Cells)
            {
                text += cell.Text + "|";
            }
            return text;
        }

        [Fact]
        public void SavedRowsKeepTheirFieldsAndAreFoundBySoftId()
        {
            // Besides the defaults, these rows set emissivity, real peak, record time and sample
            // rate, which must be read back.
            MakeDeviceDb(Layer.SQLite, 9,
                "0x0901", new TemperatureMeas { p_softId = "0x0901", p_emissivity = 0.5f, p_rms = 21.5f, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 },
                "0x0201", new USBasicMeas { p_softId = "0x0201", p_realpeak = 45f, p_recordtime = 10, p_samplerate = 64000, p_rms = 30f, p_peak = 40f, p_sensitivity = 2, p_filter = 1, p_resonant = 1, p_mixer = 1, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 });
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            facade.LazynessLevel = 0;
            // Device information is saved after MakeDeviceDb closed the facade and is read back
            // below with the measurements.
            facade.Set(new DeviceInformation { p_FirmwareVersion = 1100, p_FpgaVersion = 1, p_KernelVersion = 1000, p_EquipmentSerial = 22, p_PcbSerial = 33, p_PcbId = 1 });

            TemperatureMeas temperature = (TemperatureMeas)Assert.Single(facade.Get(new TemperatureMeas { p_softId = "0x0901" }, TemperatureMeas.className));
            USBasicMeas usBasic = (USBasicMeas)Assert.Single(facade.Get(new USBasicMeas { p_softId = "0x0201" }, USBasicMeas.className));
            DeviceInformation device = (DeviceInformation)Assert.Single(facade.Get(DeviceInformation.className));
            facade.CloseDatabase();

            Assert.Equal(0.5f, temperature.p_emissivity);
            Assert.Equal(new object[] { 45f, 10, 64000 }, new object[] { usBasic.p_realpeak, usBasic.p_recordtime, usBasic.p_samplerate });
            // Compared as nullable ints.
            Assert.Equal(new int?[] { 1100, 1000, 22, 33 }, new[] { device.p_FirmwareVersion, device.p_KernelVersion, device.p_EquipmentSerial, device.p_PcbSerial });
        }

        [Fact]
        public void SavedVersion6RowsKeepTheirSoftIdAndInterval()
        {
            USBasicMeas usBasic = UsBasic();
            usBasic.p_softId = "0x0201";
            // Written with the version-6 layer, whose rows must still be found by soft id.
            MakeDeviceDb(Layer.SQLiteVersion6, 6, "0x0201", usBasic,
                "0x0301", new USExtendedMeas { p_softId = "0x0301", p_rms = 31f, p_peak = 41f, p_sensitivity = 2, p_filter = 1, p_resonant = 1, p_mixer = 1, p_avgrpm = 1500, p_timestamp = m_time, p_sensorSerial = 11, p_instrumentSerial = 22 });
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            facade.LazynessLevel = 0;
            // Node id 9 matches no written node; the detail is later found by interval and
            // interval type alone, and must keep that node id.
            facade.Set(new CategoryDetail { p_nodeId = 9, p_softId = "0x0901", p_interval = 5, p_intervalType = 2 });

            Assert.Single(facade.Get(new USBasicMeas { p_softId = "0x0201" }, USBasicMeas.className));
            Assert.Single(facade.Get(new USExtendedMeas { p_softId = "0x0301" }, USExtendedMeas.className));
            Assert.Equal(9, ((CategoryDetail)Assert.Single(facade.Get(new CategoryDetail { p_interval = 5, p_intervalType = 2 }, CategoryDetail.className))).p_nodeId);
            facade.CloseDatabase();
        }

        [Fact]
        public void NodesAreReadWithTheirMeasurementsByEveryGet()
        {
            MakeDeviceDb(Layer.SQLite, 9, "0x0901", Temperature());
            // A node added by plain SQL, with no soft id and no measurements.
            new RawDAL(m_db).ExecuteNonQueryQueue("insert into tbl_mast_nodes (node_name, node_parentid, node_key, node_order) values ('No detail', 1, 2, 9);");
            PersistenceFacade facade = PersistenceFacade.GetInstance;
            // Level 2 for both Gets, so nodes are read along with what they hold.
            facade.LazynessLevel = 2;

            System.Collections.Generic.List<object> measNodes = facade.Get(SQLiteMeasNode.className);
            SQLiteTreeNode route = (SQLiteTreeNode)Assert.Single(facade.Get(new SQLiteTreeNode { p_parentId = 0 }, SQLiteTreeNode.className));
            facade.LazynessLevel = 0;
            facade.CloseDatabase();

            // Two measurement nodes: Point 0 with its temperature list, and the plain SQL node.
            // The route must hold both.
            Assert.Equal(2, measNodes.Count);
            Assert.Equal(21.5f, Assert.Single(((SQLiteMeasNode)measNodes[0]).p_TempList).p_rms);
            Assert.Equal(2, route.p_measNodes.Count);
        }

        /// <summary>
        /// Kernel and firmware pick the clean version: kernel 900 gives 6, firmware 900 (kernel
        /// 1000) gives 7, both new give 9. The date columns are a date, an empty string and null,
        /// and none of them may stop the read.
        /// </summary>
        [Theory]
        [InlineData(900, 1100, 6, "'2024-01-01 00:00:00'")]
        [InlineData(1000, 900, 7, "''")]
        [InlineData(1000, 1100, 9, "null")]
        public void CleanDatabaseFollowsDeviceKernelAndFirmware(int kernel, int firmware, int version, string dates)
        {
            MakeDeviceDb(Layer.SQLite, 9);
            // {0} is firmware, {1} is kernel, and {2} fills both date columns.
            new RawDAL(m_db).ExecuteNonQueryQueue(string.Format("insert into tbl_device_information (dev_firmware, dev_fpga, dev_kernel, dev_eqNr, dev_pcbNr, pcbId, dev_calibDate, dev_creationDate) values ({0}, 1, {1}, 22, 33, 1, {2}, {2});", firmware, kernel, dates));
            File.Delete(m_cleanDb);

            // false leaves the version to the device database. The last test shows that true
            // writes the newest version at m_db.
            Database.CreateCleanDatabase(false);

            Assert.Equal(version, Database.CurrentDbVersion);
            RawDAL clean = new RawDAL(m_cleanDb);
            Assert.Equal(version, Count(clean, "select pc_sqlite_version from tbl_pc_information"));
            // The clean database has 5 sensor rows at version 6, else 8; version 6 also has no
            // humidity table.
            Assert.Equal(version == 6 ? 5 : 8, Count(clean, "select count(*) from tbl_mast_sensors"));
            Assert.Equal(version == 6 ? 0 : 1, Count(clean, "select count(*) from sqlite_master where name = 'tbl_tran_measur_humiditybasic'"));
            // The clean database always holds 501 node rows, whatever its version.
            Assert.Equal(501, Count(clean, "select count(*) from tbl_mast_nodes"));
            clean.CloseDataBase();
            using (DeviceDAL dal = new DeviceDAL(m_cleanDb))
            {
                Assert.False(dal.ContainsMeasurements());
            }
        }

        [Fact]
        public void CleanDatabaseOfLastVersionIsForcedOrTakenForUnreadableDevice()
        {
            // An unreadable device file gives the newest version, 9, instead of an error.
            File.WriteAllText(m_db, "not a database");
            File.Delete(m_cleanDb);
            Database.CreateCleanDatabase(false);
            Assert.Equal(9, Database.CurrentDbVersion);
            Assert.True(File.Exists(m_cleanDb));

            // the next device database is read anew
            MakeDeviceDb(Layer.SQLite, 9);
            // Kernel 900 now gives version 6, so the earlier unreadable-file result was not kept.
            new RawDAL(m_db).ExecuteNonQueryQueue("insert into tbl_device_information (dev_firmware, dev_fpga, dev_kernel, dev_eqNr, dev_pcbNr, pcbId) values (1, 1, 900, 22, 33, 1);");
            Database.CreateCleanDatabase(false);
            Assert.Equal(6, Database.CurrentDbVersion);

            File.Delete(m_db);
            // With no device database and true, a version-9 database is written at m_db with the
            // current SQLite layer.
            Database.CreateCleanDatabase(true);
            Assert.Equal(Layer.SQLite, PersistenceFacade.GetInstance.Type);
            RawDAL forced = new RawDAL(m_db);
            Assert.Equal(9, Count(forced, "select pc_sqlite_version from tbl_pc_information"));
            forced.CloseDataBase();
        }

        /// <summary>
        /// Returns the first column of the first row as an int; it also reads the stored version,
        /// not just counts.
        /// </summary>
        private static int Count(RawDAL dal, string query)
        {
            using (System.Data.SQLite.SQLiteDataReader reader = dal.ExecuteReader(query))
            {
                reader.Read();
                return Convert.ToInt32(reader[0]);
            }
        }
    }
}
