/*
 * Turns one humidity measurement into a row of Excel cells. The constructor fills parallel value
 * and number-format arrays with the time stamp, sensor serial, dry temperature, relative humidity
 * and dew point. It then picks localized column titles and a sensor-type label from the culture of
 * HumidityMeas, and sets the temperature unit from its unit system. The overridden row methods
 * pass these arrays to the ExcelMeasurement base helpers, which write the header, titles and
 * values at a given cell. Sensor name, type, unit and titles are static, so every instance shares
 * whatever the most recent constructor or setter left there.
 */
using Persistency.Model;
using OfficeOpenXml;

namespace MiveDor.Reports
{
    internal class ExcelHumidityMeas : ExcelMeasurement
    {
        /// <summary>
        /// Static, so a name set through SensorName on one instance appears in the header of every
        /// instance.
        /// </summary>
        private static string _sensorName = "";
        private static string _sensorType = "Static";
        private static string _unit = "C";
        /// <summary>
        /// Entries 2 and 4 carry a {0} placeholder that the Unit setter fills in, and the
        /// constructor replaces the whole array per culture, so each new instance starts again from
        /// unformatted titles.
        /// </summary>
        private static string[] _titleArray = { "Date/Time", "Sensor S/N", "Temperature ({0})", "Rel.Humidity (%)", "Dew/Frost point ({0})" };
        private object[] _valueArray;
        private string[] _formatArray;

        public override string SensorName
        {
            get { return _sensorName; }
            set { _sensorName = value; }
        }

        public override string Unit
        {
            get { return _unit; }
            set
            {
                // Formats the unit into the current titles in place; once {0} is replaced, a later
                // call finds no placeholder, which is why the constructor sets Unit only after it
                // picks a fresh title array.
                _unit = value;
                _titleArray[2] = string.Format(_titleArray[2], _unit);
                _titleArray[4] = string.Format(_titleArray[4], _unit);
            }
        }

        /// <summary>
        /// Constructor when file is loaded from PC
        /// </summary>
        public ExcelHumidityMeas()
        {
        }

        /// <summary>
        /// Constructor, convert the measurement to an array of strings
        /// </summary>
        /// <param name="measurement">The humidity measurement to process</param>
        public ExcelHumidityMeas(HumidityMeas measurement)
        {
            // Both arrays are sized from the title array, so index i of all three arrays refers to
            // the same column.
            _valueArray = new object[_titleArray.Length];
            _formatArray = new string[_titleArray.Length];

            // The time stamp is stored as text, built from the short date pattern of the
            // HumidityMeas culture and the short time pattern of the TemperatureMeas culture, so
            // its format string is left empty.
            _valueArray[0] = measurement.p_timestamp.ToString(string.Format("{0} {1}", HumidityMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern,
                TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
            _formatArray[0] = "";

            _valueArray[1] = measurement.p_sensorSerial;     // Sensor S/N
            _formatArray[1] = "0";

            _valueArray[2] = measurement.p_dry;     // Dry temperature
            _formatArray[2] = "0.0";

            _valueArray[3] = measurement.p_relativehumidity;
            _formatArray[3] = "0.0";

            _valueArray[4] = measurement.p_dewpoint;
            _formatArray[4] = "0.0";

            // Any culture other than the four listed falls back to the English titles and the
            // label "Static".
            switch (HumidityMeas.p_xmlCulture.Name)
            {
                case "en-US":
                    _sensorType = "Static";
                    _titleArray = new string[] { "Date/Time", "Sensor S/N", "Temperature ({0})", "Rel.Humidity (%)", "Dew/Frost point ({0})" };
                    break;
                case "fr-FR":
                    _sensorType = "Statique";
                    _titleArray = new string[] { "Horodatage", "Capteur S/N", "Temperature ({0})", "Humidité rel. (%)", "Point de rosée/gel ({0})" };
                    break;
                case "nl-BE":
                    _sensorType = "Statisch";
                    _titleArray = new string[] { "Tijdstip", "Sensor S/N", "Temperatuur ({0})", "Rel.Vochtigheid (%)", "Dauw/Vries punt ({0})" };
                    break;
                case "de-DE":
                    _sensorType = "Statisch";
                    _titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "Temperature ({0})", "rel.Luftfeuchtigkeit (%)", "Tau-/Frostpunkt ({0})" };
                    break;
                case "zh-CN":
                    _sensorType = "静态";
                    _titleArray = new string[] { "日期/时间", "传感器序列号", "温度（{0})", "相对湿度（％)", "露点/冰点（{0}" };
                    break;
                default:
                    _sensorType = "Static";
                    _titleArray = new string[] { "Date/Time", "Sensor S/N", "Temperature ({0})", "Rel.Humidity (%)", "Dew/Frost point ({0})" };
                    break;

            }
            // Imperial selects F, while Metric and any other value give C; for example, Imperial
            // turns "Temperature ({0})" into "Temperature (F)".
            switch (HumidityMeas.p_unitSystem)
            {
                case HumidityMeas.UnitSystem.Imperial:
                    Unit = "F";
                    break;
                case HumidityMeas.UnitSystem.Metric:
                    Unit = "C";
                    break;
                default: //None
                    Unit = "C";
                    break;
            }
        }

        /// <summary>
        /// Add the header row with Sensor name and type
        /// </summary>
        /// <param name="worksheet">Excel worksheet</param>
        /// <param name="startPosition">Start cell address</param>
        public override void TableHeaderRow(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition)
        {
            // The header text is the name followed by the type in brackets; for example, a name S1
            // under fr-FR gives "S1 (Statique)".
            TableHeaderRow(ref worksheet, startPosition, string.Format("{0} ({1})", _sensorName, _sensorType));
        }

        public override void TableTitlesRow(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition)
        {
            TableTitlesRow(ref worksheet, startPosition, _titleArray);
        }

        public override void TableValuesRow(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition)
        {
            ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
        }
    }
}
