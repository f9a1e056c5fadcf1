/*
 * Turns one MFL measurement into a three-column worksheet row holding the timestamp, sensor serial
 * and rms value, each paired with a number format. The measurement constructor fills the
 * per-instance value and format arrays. It also sets the shared, static sensor type and column
 * titles from a culture name. The overridden row methods then pass these to the base-class
 * writers. Because the title, type and sensor name are static, the most recently constructed or
 * assigned values apply to every instance.
 */
using Persistency.Model;
using OfficeOpenXml;

namespace MiveDor.Reports
{
    internal class ExcelMFLMeas : ExcelMeasurement
    {
        /// <summary>
        /// Static, so setting SensorName on one instance changes the header text of all instances.
        /// </summary>
        private static string _sensorName = "";
        private static string _sensorType = "Static";
        private static string[] _titleArray = { "Date/Time", "Sensor S/N", "MFL (sccm)" };
        private object[] _valueArray;
        private string[] _formatArray;


        /// <summary>
        /// Constructor when file is loaded from PC
        /// </summary>
        public ExcelMFLMeas()
        {
        }

        /// <summary>
        /// Constructor, convert the measurement to an array of strings
        /// </summary>
        /// <param name="measurement">The MFL measurement to process</param>
        public ExcelMFLMeas(MFLMeas measurement)
        {
            // Both arrays are sized from the current title count, which is three in every culture
            // branch, so values, formats and titles stay aligned by index.
            _valueArray = new object[_titleArray.Length];
            _formatArray = new string[_titleArray.Length];

            // The date and time patterns come from the cultures held by MFLMeas and
            // TemperatureMeas, giving a short date, a space, then a short time.
            _valueArray[0] = measurement.p_timestamp.ToString(string.Format("{0} {1}", MFLMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern, 
                TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern)); 
            _formatArray[0] = "";

            _valueArray[1] = measurement.p_sensorSerial;     // Sensor S/N
            _formatArray[1] = "0";

            _valueArray[2] = measurement.p_rms;     // rms value
            _formatArray[2] = "0.0";

            // The language is chosen from RpmMeas's culture name, and any name not listed falls
            // back to the English texts.
            switch (RpmMeas.p_xmlCulture.Name)
            {
                case "en-US":
                    _sensorType = "Static";
                    _titleArray = new string[] { "Date/Time", "Sensor S/N", "MFL (sccm)" };
                    break;
                case "fr-FR":
                    _sensorType = "Statique";
                    _titleArray = new string[] { "Horodatage", "Capteur S/N", "MFL (sccm)" };
                    break;
                case "nl-BE":
                    _sensorType = "Statisch";
                    _titleArray = new string[] { "Tijdstip", "Sensor S/N", "MFL (sccm)" };
                    break;
                case "de-DE":
                    _sensorType = "Statisch";
                    _titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "MFL (sccm)" };
                    break;
                case "zh-CN":
                    _sensorType = "静态";
                    _titleArray = new string[] { "日期/时间", "传感器序列号", "MFL (sccm)" };
                    break;
                default:
                    _sensorType = "Static";
                    _titleArray = new string[] { "Date/Time", "Sensor S/N", "MFL (sccm)" };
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
            // With SensorName "A" and culture "fr-FR", the header reads "A (Statique)".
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

        public override string SensorName
        {
            get { return _sensorName; }
            set { _sensorName = value; }
        }
    }
}
