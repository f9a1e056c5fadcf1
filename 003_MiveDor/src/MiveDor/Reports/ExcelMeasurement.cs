/*
 * Builds fixed-width measurement tables on EPPlus worksheets: a merged header row, a row of column
 * titles, and one row of values per measurement. The abstract base class holds the static row
 * writers, which always fill seven columns from a start cell and pad short inputs with empty
 * bordered cells. Each subclass wraps one measurement model type. Its constructor turns the
 * measurement into parallel value and number-format arrays, then picks the sensor type word and
 * the column titles from the model's culture name. Sensor name, sensor type and titles are static
 * fields, so they are shared by every instance of the same subclass.
 */
using System;
using System.Drawing;
using Persistency.Model;
namespace MiveDor.Reports
{
	/// <summary>
	/// Base for the per-sensor table writers; subclasses supply the header text, title array and
	/// value arrays, and the static helpers below do all the cell writing and styling.
	/// </summary>
	internal abstract class ExcelMeasurement
	{
		#region attributes
		// number of columns for each table
		private static int _columnNumber = 7;
        #endregion

		#region accessors

		/// <summary>
		/// Read-only view of the static column count, so every table and every row has the same
		/// width of seven cells no matter how many values a subclass has.
		/// </summary>
		public int ColumnNumber
		{
			get { return _columnNumber; }
		}

		/// <summary>
		/// Each subclass overrides this to read and write its own static field, so setting it on
		/// one instance renames the header for all instances of that subclass.
		/// </summary>
		public virtual string SensorName
		{
			get;
			set;
		}

		/// <summary>
		/// Only the extended ultrasound and temperature classes override it; in the other
		/// subclasses it stays a plain per-instance value that none of the row writers read.
		/// </summary>
		public virtual string Unit // allows to change unit value if Metric or Imperial is chosen and to set the title with this value
		{
			get;
			set;
		}
		#endregion

        #region topexceltable

        /// <summary>
        /// Every subclass shown overrides this with a call to the three-argument static overload,
        /// passing its own "name (type)" header text.
        /// </summary>
        public virtual void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableHeaderRow(ref worksheet, startPosition);
		}

		/// <summary>
		/// Writes the header text into the start cell, then merges and styles the full table width
		/// to the right of it.
		/// </summary>
		protected static void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition, string header)
		{
            int row = startPosition.Row;
            int col = startPosition.Column;

            worksheet.Cells[row, col].Value = header;

            // Range covers the start column plus six more; for a start at column 2 it merges
            // columns 2 through 8. The using block disposes the range object once the styling is
            // set.
            using (var formattable = worksheet.Cells[row, col, row, col + _columnNumber - 1])
            {
                formattable.Merge = true;
                formattable.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                formattable.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(197, 217, 241));
                // The tint is applied after the base RGB colour, so the cell shows a lightened
                // form of that fill.
                formattable.Style.Fill.BackgroundColor.Tint = 0.2M;
                formattable.Style.Font.Color.SetColor(Color.Black);
                formattable.Style.Font.Bold = true;
                formattable.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                formattable.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;
                // Borders are set on the whole merged range so the frame matches the seven
                // bordered cells of the rows below it.
                SetFullBorder(formattable, OfficeOpenXml.Style.ExcelBorderStyle.Thin, Color.Black);
            }
        }

		/// <summary>
		/// Every subclass shown overrides this to pass its own static title array to the overload
		/// below.
		/// </summary>
		public virtual void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition);
		}

		/// <summary>
		/// Writes exactly seven title cells starting at the start cell, one per column, whatever
		/// the length of the array passed in.
		/// </summary>
		protected static void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition, string[] titles)
		{
            int row = startPosition.Row;
            int col = startPosition.Column;
            string _value = "";

            for (int i = 0; i < _columnNumber; i++)
            {
                // Titles past the end of the array become empty cells that still get the grey
                // style; a three-title RPM table fills columns 0 to 2 and leaves 3 to 6 blank but
                // framed.
                if (i > titles.Length - 1)
                    _value = "";
                else
                    _value = titles[i];

                // The first two columns (date/time and serial) are left-aligned; all
                // measured-value columns are centred, matching the alignment used in ValuesRow.
                if (i == 0 || i == 1)
                    TitleRowItem(worksheet.Cells[row, col + i], _value, OfficeOpenXml.Style.ExcelHorizontalAlignment.Left);
                else
                    TitleRowItem(worksheet.Cells[row, col + i], _value, OfficeOpenXml.Style.ExcelHorizontalAlignment.Center);
            }
        }

		/// <summary>
		/// Every subclass shown overrides this to pass its own value and format arrays to
		/// ValuesRow.
		/// </summary>
		public virtual void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableValuesRow(ref worksheet, startPosition);
		}

		/// <summary>
		/// Writes one data row of seven cells, pairing value i with format i; both arrays are read
		/// by index and may be shorter than seven but must not be null.
		/// </summary>
		protected static void ValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition, object[] _valueArray, string[] _formatArray)
		{
            int row = startPosition.Row;
            int col = startPosition.Column;
            OfficeOpenXml.ExcelRange range;
            object _value = "";
            string _format = "";

            for (int i = 0; i < _columnNumber; i++)
            {
                // Missing values past the end of the array are written as empty strings so the
                // padding cells exist and can carry a border.
                if (i > _valueArray.Length - 1)
                    _value = "";
                else
                    _value = _valueArray[i];

                // A missing format gives an empty number format string for that cell.
                if (i > _formatArray.Length - 1)
                    _format = "";
                else
                    _format = _formatArray[i].ToString();

                range = worksheet.Cells[row, col + i];

                range.Value = _value;
                // The number format only changes how numeric values display; the timestamp is
                // already a string, so its empty format has no effect on it.
                range.Style.Numberformat.Format = _format;
                // Each cell gets its own full border, giving a grid even across the empty padding
                // columns.
                SetFullBorder(range, OfficeOpenXml.Style.ExcelBorderStyle.Thin, Color.Black);
                range.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;

                // Same split as the title row: first two columns left, the rest centred, so titles
                // and values line up.
                if (i == 0 || i == 1)
                    range.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                else
                    range.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            }
		}
		#endregion

        /// <summary>
        /// Styles a single title cell: bold text, solid grey fill and a thin black frame, with the
        /// alignment chosen by the caller.
        /// </summary>
        protected static void TitleRowItem(OfficeOpenXml.ExcelRange range, string rowHeaderValue, OfficeOpenXml.Style.ExcelHorizontalAlignment align)
		{
			range.Value = rowHeaderValue;
            range.Style.HorizontalAlignment = align;
            range.Style.Font.Bold = true;
            range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(217, 217, 217));
            SetFullBorder(range, OfficeOpenXml.Style.ExcelBorderStyle.Thin, Color.Black);
        }

		/// <summary>
		/// Sets all four edges of the range to one style and colour; the header, title and value
		/// writers all use it with thin black lines.
		/// </summary>
		protected static void SetFullBorder(OfficeOpenXml.ExcelRange range, OfficeOpenXml.Style.ExcelBorderStyle style, Color color)
		{
			range.Style.Border.Top.Style = style;
			range.Style.Border.Top.Color.SetColor(color);
			range.Style.Border.Bottom.Style = style;
			range.Style.Border.Bottom.Color.SetColor(color);
			range.Style.Border.Left.Style = style;
			range.Style.Border.Left.Color.SetColor(color);
			range.Style.Border.Right.Style = style;
			range.Style.Border.Right.Color.SetColor(color);
        }
	}

	/// <summary>
	/// Writes tables for basic ultrasound measurements, seven columns from timestamp to
	/// amplification, with the sensor type word meaning static.
	/// </summary>
	internal class ExcelUSBasicMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		/// <summary>
		/// Static, so the name set through SensorName on any instance shows in the header written
		/// by every instance of this class.
		/// </summary>
		private static string _sensorName = "";
		/// <summary>
		/// Replaced by each constructor call from the culture switch, so the last measurement built
		/// decides the word shown in all later headers.
		/// </summary>
		private static string _sensorType = "Static";
		/// <summary>
		/// Static and reassigned by the constructor, so titles follow the culture of the most
		/// recently constructed measurement.
		/// </summary>
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
		#endregion

		#region accessors

		/// <summary>
		/// Redirects the base property to this class's static field instead of a per-instance
		/// value.
		/// </summary>
		public override string SensorName
		{
			get { return _sensorName; }
			set { _sensorName = value; }
		}
		#endregion

		#region constructors
		/// <summary>
		/// Leaves the value and format arrays null; such an instance can write the header and title
		/// rows, but a values row needs the measurement constructor.
		/// </summary>
		public ExcelUSBasicMeas() : base()
		{

		}

		/// <summary>
		/// Converts one measurement into the seven values and number formats that ValuesRow writes,
		/// then sets the shared titles and sensor type for the model's culture.
		/// </summary>
		public ExcelUSBasicMeas(USBasicMeas measurement)
		{
			// Sized from ColumnNumber, which is seven, the same as the length of every title array
			// below.
			_valueArray = new object[ColumnNumber];
			_formatArray = new string[ColumnNumber];
			// The timestamp is pre-formatted to text from the culture's short date and short time
			// patterns joined by a space; for en-US that is "M/d/yyyy h:mm tt".
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", USBasicMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern, USBasicMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			// Format "0" shows the serial with no decimals when the value is numeric.
			_formatArray[1] = "0";
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0.0";
			// Column 3, titled Max RMS, takes p_peak, while column 4, titled Peak, takes
			// p_realpeak.
			_valueArray[3] = measurement.p_peak;
			_formatArray[3] = "0.0";
			_valueArray[4] = measurement.p_realpeak;
			_formatArray[4] = "0.0";
			_valueArray[5] = measurement.p_crestfactor;
			_formatArray[5] = "0.0";
			// Format "0" shows the amplification with no decimals.
			_valueArray[6] = measurement.p_sensitivity;
			_formatArray[6] = "0";

			// Matches the exact culture name; only these five names are recognised, and any other
			// name falls to the default English titles.
			switch (USBasicMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
					break;
				case "fr-FR":
					_sensorType = "Statique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Facteur de crête", "Amplification" };
					break;
				case "nl-BE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Versterking" };
					break;
				case "de-DE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest-Faktor", "Verstärkung" };
					break;
				case "zh-CN":
					_sensorType = "静态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "波峰因数", "增益" };
					break;
				default:
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
					break;
			}

		}
		#endregion

		// this section is dedicated to the rows with values

		#region topexceltable

		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			// Header reads as the sensor name followed by the type word in parentheses; with an
			// empty name it is just " (Static)".
			TableHeaderRow(ref worksheet, startPosition, String.Format("{0} ({1})", _sensorName, _sensorType));
        }

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
        }
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
        }
		#endregion
	}

	/// <summary>
	/// Writes tables for extended ultrasound measurements; same seven columns and value mapping as
	/// the basic class, with the sensor type word meaning dynamic.
	/// </summary>
	internal class ExcelUSExtendedMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		private static string _sensorName = "";
		private static string _sensorType = "Dynamic";
		/// <summary>
		/// Static unit text exposed through Unit; none of this class's row writers place it into a
		/// title.
		/// </summary>
		private static string _unit = "dbµV";
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
		#endregion

		#region accessors

		public override string SensorName
		{
			get { return _sensorName; }
			set { _sensorName = value; }
		}

		/// <summary>
		/// Overrides the base auto-property so the unit is shared by all instances of this class
		/// instead of stored per instance.
		/// </summary>
		public override string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}
		#endregion

		#region constructors
		public ExcelUSExtendedMeas() : base()
		{

		}

		/// <summary>
		/// Builds the seven values and formats from one extended measurement, then picks titles and
		/// the sensor type word from its culture.
		/// </summary>
		public ExcelUSExtendedMeas(USExtendedMeas measurement)
		{
			// Sized from the static title array, which has seven entries in the initializer and in
			// every branch of the switch below.
			_valueArray = new object[_titleArray.Length];
			_formatArray = new string[_titleArray.Length];
			// Timestamp is turned into text with the culture's short date and time patterns joined
			// by a space.
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", USExtendedMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern, USExtendedMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			_formatArray[1] = "0";
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0.0";
			_valueArray[3] = measurement.p_peak;
			_formatArray[3] = "0.0";
			_valueArray[4] = measurement.p_realpeak;
			_formatArray[4] = "0.0";
			_valueArray[5] = measurement.p_crestfactor;
			_formatArray[5] = "0.0";
			_valueArray[6] = measurement.p_sensitivity;
			_formatArray[6] = "0";

			// Unknown culture names fall through to the English titles and the word Dynamic.
			switch (USExtendedMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Dynamic";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
					break;
				case "fr-FR":
					_sensorType = "Dynamique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Facteur de crête", "Amplification" };
					break;
				case "nl-BE":
					_sensorType = "Dynamisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Versterking" };
					break;
				case "de-DE":
					_sensorType = "Dynamisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest-Faktor", "Verstärkung" };
					break;
				case "zh-CN":
					_sensorType = "动态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "波峰因数", "增益" };
					break;
				default:
					_sensorType = "Dynamic";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (dBµV)", "Max RMS (dBµV)", "Peak (dBµV)", "Crest Factor", "Amplification" };
					break;
			}

		}
		#endregion

		// this section is dedicated to the rows with values

		#region topexceltable

		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			// Header text is "name (type)", built from the two static fields at write time.
			TableHeaderRow(ref worksheet, startPosition, String.Format("{0} ({1})",  _sensorName, _sensorType));
        }

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
        }
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
        }
		#endregion
	}

	/// <summary>
	/// Writes tables for temperature measurements with four columns: timestamp, serial, temperature
	/// and emissivity, padded to seven cells by the row writers.
	/// </summary>
	internal class ExcelTemperatureMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		private static string _sensorName = "";
		private static string _sensorType = "Static";
		/// <summary>
		/// Static unit, set by the constructor from the model's unit system and substituted into
		/// the temperature title.
		/// </summary>
		private static string _unit = "C";
		/// <summary>
		/// Initial titles only; each constructor replaces them with a culture-specific array whose
		/// third entry holds a {0} slot for the unit.
		/// </summary>
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (C)", "Emission" };
		#endregion

		#region accessors

		public override string SensorName
		{
			get { return _sensorName; }
			set { _sensorName = value; }
		}

		/// <summary>
		/// Storing a unit also writes it into the {0} slot of the third title, so "Temperature
		/// ({0})" becomes "Temperature (F)" for "F".
		/// </summary>
		public override string Unit
		{
			// Once the slot is filled the title no longer holds {0}, so a later set changes the
			// stored unit but leaves the title as it is until a constructor resets the array.
			set  { _unit = value; _titleArray[2] = string.Format(_titleArray[2],_unit); }
			get { return _unit; }
		}
		#endregion

		#region constructors
		public ExcelTemperatureMeas() : base()
		{

		}
		
		/// <summary>
		/// Fills four values and formats, resets the titles for the culture, then sets the unit;
		/// the unit must come after the title reset so the {0} slot is still there.
		/// </summary>
		public ExcelTemperatureMeas(TemperatureMeas measurement)
		{
			// Sized from the static title array, four entries, before the switch replaces it with
			// another four-entry array.
			_valueArray = new object[_titleArray.Length];
			_formatArray = new string[_titleArray.Length];
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern,TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			_formatArray[1] = "0";
			// Column 2 takes p_rms under the temperature title, shown with one decimal.
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0.0";
			_valueArray[3] = measurement.p_emissivity;
			// Emissivity gets two decimals, unlike the one decimal used for the temperature.
			_formatArray[3] = "0.00";

            // Each branch gives a fresh array with the unit placeholder in the third title.
            switch (TemperatureMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "Temperature ({0})", "Emission" };

					break;
                case "fr-FR":
					_sensorType = "Statique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "Temperature ({0})", "Emissivité" };

					break;
				case "nl-BE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "Temperatuur ({0})", "Emissiegraad" };

					break;
				case "de-DE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "Temperature ({0})", "Emissionsgrad" };

					break;
				case "zh-CN":
					_sensorType = "静态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "温度（{0})", "排放" };
					break;
				default:
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "Temperature ({0})", "Emission" };
					break;
			}

			// Imperial gives F, Metric and any other value give C; assigning through the Unit
			// setter is what writes the unit into the title.
			switch (TemperatureMeas.p_unitSystem)
			{
				case TemperatureMeas.UnitSystem.Imperial:
					Unit = "F";
					break;
				case TemperatureMeas.UnitSystem.Metric:
					Unit = "C";
					break;
				default:
					Unit = "C";
					break;
			}
		}
		#endregion

		// this section is dedicated to the rows with values

		#region topexceltable

		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			// Header text is "name (type)" from this class's static fields.
			TableHeaderRow(ref worksheet, startPosition, string.Format("{0} ({1})", _sensorName, _sensorType));
		}

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
		}
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
		}
		#endregion
	}

	/// <summary>
	/// Writes tables for RPM measurements with three columns, padded with empty bordered cells to
	/// seven.
	/// </summary>
	internal class ExcelRpmMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		private static string _sensorName = "";
		private static string _sensorType = "Static";
		/// <summary>
		/// Static and replaced by each constructor call according to the culture.
		/// </summary>
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RPM (rpm)" };
		#endregion

		#region accessors

		public override string SensorName
		{
			get { return _sensorName; }
			set {_sensorName = value; }
		}
		#endregion

		#region constructors
		public ExcelRpmMeas() : base()
		{

		}

		/// <summary>
		/// Fills three values and formats from one measurement, then sets the titles and sensor
		/// type word for its culture.
		/// </summary>
		public ExcelRpmMeas(RpmMeas measurement)
		{
			// Sized from the three-entry title array; ValuesRow pads columns 3 to 6.
			_valueArray = new object[_titleArray.Length];
			_formatArray = new string[_titleArray.Length];
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", RpmMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern, RpmMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			_formatArray[1] = "0";
			// p_rms is written under the RPM title with format "0", so it shows as a whole number.
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0";

			// Only the Chinese branch changes the third title; the others keep "RPM (rpm)".
			switch (RpmMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RPM (rpm)" };
					break;
				case "fr-FR":
					_sensorType = "Statique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "RPM (rpm)" };
					break;
				case "nl-BE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "RPM (rpm)" };
					break;
				case "de-DE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "RPM (rpm)" };
					break;
				case "zh-CN":
					_sensorType = "静态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "转速 (rpm)" };
					break;
				default:
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RPM (rpm)" };
					break;
			}
		}
		#endregion

		// this section is dedicated to the rows with values

		#region topexceltable

		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			// Header text is "name (type)" from this class's static fields.
			TableHeaderRow(ref worksheet, startPosition, string.Format("{0} ({1})", _sensorName, _sensorType));
		}

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
		}
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
		}
		#endregion
	}

	/// <summary>
	/// Writes tables for basic accelerometer measurements with six columns, ending with a speed
	/// column whose unit is filled into its title.
	/// </summary>
	internal class ExcelAcceleroBasicMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		private static string _sensorName = "";
		private static string _sensorType = "Static";
		/// <summary>
		/// Static placeholder text until the constructor sets the real unit through SpeedUnit.
		/// </summary>
		private static string _speedUnit = "?";
		/// <summary>
		/// The sixth title holds a {0} slot that the SpeedUnit setter fills.
		/// </summary>
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
		#endregion

		#region accessors

		public override string SensorName
		{
			get { return _sensorName; }
			set { _sensorName = value; }
		}

        /// <summary>
        /// Setting the unit also writes it into the {0} slot of the sixth title; after that the
        /// slot is gone, so only the first set after a title reset changes the title.
        /// </summary>
        public string SpeedUnit
        {
			set { _speedUnit = value; _titleArray[5] = string.Format(_titleArray[5],_speedUnit); }
			get { return _speedUnit; }
		}
		#endregion

        #region constructors
        public ExcelAcceleroBasicMeas() : base()
		{

        }
		
		/// <summary>
		/// Fills six values and formats, resets the titles for the culture, then sets the speed
		/// unit, which must follow the reset so the {0} slot is present.
		/// </summary>
		public ExcelAcceleroBasicMeas(AcceleroBasicMeas measurement)
		{
			// Sized from the six-entry title array.
			_valueArray = new object[_titleArray.Length];
			_formatArray = new string[_titleArray.Length];
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", AcceleroBasicMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern,TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			_formatArray[1] = "0";
			// RMS and peak get three decimals, the crest factor one, and the speed three.
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0.000";
			_valueArray[3] = measurement.p_realpeak;
			_formatArray[3] = "0.000";
			_valueArray[4] = measurement.p_crestfactor;
			_formatArray[4] = "0.0";
			_valueArray[5] = measurement.p_speed;
			_formatArray[5] = "0.000";
			// Each branch sets a fresh six-entry array with the speed unit slot in the last title.
			switch (RpmMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
					break;
                case "fr-FR":
					_sensorType = "Statique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "RMS (g)", "Peak (g)", "Facteur de crête", "Vitesse ({0})" };
					break;
				case "nl-BE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Snelheid ({0})" };
					break;
				case "de-DE":
					_sensorType = "Statisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest-Faktor", "Geschwindigkeit ({0})" };
					break;
				case "zh-CN":
					_sensorType = "静态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "RMS (g)", "Peak (g)", "波峰因数", "速度（{0}" };
					break;
				default:
					_sensorType = "Static";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
					break;
			}
            // The unit string from the business Distance helper is written into the speed title by
            // the setter.
            SpeedUnit = MiveDor.Business.Distance.AccelerometrySpeedUnit();
        }
		#endregion

		#region topexceltable

		/// <summary>
		/// Header text is "name (type)" from this class's static fields.
		/// </summary>
		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableHeaderRow(ref worksheet, startPosition, string.Format("{0} ({1})", _sensorName, _sensorType));
		}

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
		}
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
		}
		#endregion

	}

	/// <summary>
	/// Writes tables for extended accelerometer measurements; same six columns, formats and
	/// speed-unit handling as the basic class, with the sensor type word meaning dynamic.
	/// </summary>
	internal class ExcelAcceleroExtendedMeas : ExcelMeasurement
	{
		#region attributes
		private object[] _valueArray; // value of the row cells
		private string[] _formatArray; // format of each excel cells in the row
		private static string _sensorName = "";
		private static string _sensorType = "Dynamic";
		/// <summary>
		/// Static placeholder text until the constructor sets the real unit through SpeedUnit.
		/// </summary>
		private static string _speedUnit = "?";
		private static string[] _titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
		#endregion

		#region accessors

		public override string SensorName
		{
			get { return _sensorName; }
			set { _sensorName = value; }
		}

		public string SpeedUnit
		{
			// Fills the {0} slot in the sixth title with the unit; with no slot left, a later set
			// only changes the stored unit.
			set { _speedUnit = value; _titleArray[5] = string.Format(_titleArray[5],_speedUnit); }
			get { return _speedUnit; }
		}
		#endregion

		#region constructors
		public ExcelAcceleroExtendedMeas() : base()
		{

		}
        
		/// <summary>
		/// Fills six values and formats, picks titles for the culture, then sets the speed unit
		/// last so the fresh title still has its {0} slot.
		/// </summary>
		public ExcelAcceleroExtendedMeas(AcceleroExtendedMeas measurement)
		{
			_valueArray = new object[_titleArray.Length];
			_formatArray = new string[_titleArray.Length];
			// The timestamp becomes text from a short date pattern and a short time pattern joined
			// by a space.
			_valueArray[0] = measurement.p_timestamp.ToString(String.Format("{0} {1}", AcceleroExtendedMeas.p_xmlCulture.DateTimeFormat.ShortDatePattern, TemperatureMeas.p_xmlCulture.DateTimeFormat.ShortTimePattern));
			_formatArray[0] = "";
			_valueArray[1] = measurement.p_sensorSerial;
			_formatArray[1] = "0";
			_valueArray[2] = measurement.p_rms;
			_formatArray[2] = "0.000";
			_valueArray[3] = measurement.p_realpeak;
			_formatArray[3] = "0.000";
			_valueArray[4] = measurement.p_crestfactor;
			_formatArray[4] = "0.0";
			_valueArray[5] = measurement.p_speed;
			_formatArray[5] = "0.000";

			// Unknown culture names fall through to the English titles and the word Dynamic.
			switch (RpmMeas.p_xmlCulture.Name)
			{
				case "en-US":
					_sensorType = "Dynamic";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
					break;
				case "fr-FR":
					_sensorType = "Dynamique";
					_titleArray = new string[] { "Horodatage", "Capteur S/N", "RMS (g)", "Peak (g)", "Facteur de crête", "Vitesse ({0})" };
					break;
				case "nl-BE":
					_sensorType = "Dynamisch";
					_titleArray = new string[] { "Tijdstip", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Snelheid ({0})" };
					break;
				case "de-DE":
					_sensorType = "Dynamisch";
					_titleArray = new string[] { "Datum/Zeit", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest-Faktor", "Geschwindigkeit ({0})" };
					break;
				case "zh-CN":
					_sensorType = "动态";
					_titleArray = new string[] { "日期/时间", "传感器序列号", "RMS (g)", "Peak (g)", "波峰因数", "速度（{0}" };
					break;
				default:
					_sensorType = "Dynamic";
					_titleArray = new string[] { "Date/Time", "Sensor S/N", "RMS (g)", "Peak (g)", "Crest Factor", "Speed ({0})" };
					break;
			}
            // Substitutes the unit string returned by the business Distance helper into the speed
            // title.
            SpeedUnit = MiveDor.Business.Distance.AccelerometrySpeedUnit();
        }
		#endregion
		
		#region topexceltable

		public override void TableHeaderRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			// Header text is "name (type)" from this class's static fields.
			TableHeaderRow(ref worksheet, startPosition, string.Format("{0} ({1})", _sensorName, _sensorType));
		}

		public override void TableTitlesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			TableTitlesRow(ref worksheet, startPosition, _titleArray);
		}
		
		public override void TableValuesRow(ref OfficeOpenXml.ExcelWorksheet worksheet, OfficeOpenXml.ExcelCellAddress startPosition)
		{
			ValuesRow(ref worksheet, startPosition, _valueArray, _formatArray);
		}
		#endregion
	}
}
