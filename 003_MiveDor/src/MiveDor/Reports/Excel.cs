namespace MiveDor.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;
    using Persistency.Model;

    /// <summary>
    /// Excel report generator
    /// </summary>
    internal class Excel
    {
        /// <summary>
        /// Number of column in sheets
        /// </summary>
        private static int _columnNumber = 7;

        /// <summary>
        /// List of mapping between PackageTypes and ExcelObject
        /// </summary>
        private static IList<XmlMapping> MeasurementMappings = new List<XmlMapping>() 
        { 
            new XmlMapping() { XmlTag = "TemperatureMeasurement", Object = "Persistency.Model.TemperatureMeas", ExcelObject = "MiveDor.Reports.ExcelTemperatureMeas" },
            new XmlMapping() { XmlTag = "RpmMeasurement", Object = "Persistency.Model.RpmMeas", ExcelObject = "MiveDor.Reports.ExcelRpmMeas" },
            new XmlMapping() { XmlTag = "USBasicMeasurement", Object = "Persistency.Model.USBasicMeas", ExcelObject = "MiveDor.Reports.ExcelUSBasicMeas" },            
            new XmlMapping() { XmlTag = "USExtendedMeasurement", Object = "Persistency.Model.USExtendedMeas", ExcelObject = "MiveDor.Reports.ExcelUSExtendedMeas" },
            new XmlMapping() { XmlTag = "AccBasicMeasurement", Object = "Persistency.Model.AcceleroBasicMeas", ExcelObject = "MiveDor.Reports.ExcelAcceleroBasicMeas" },
            new XmlMapping() { XmlTag = "AccExtendedMeasurement", Object = "Persistency.Model.AcceleroExtendedMeas", ExcelObject = "MiveDor.Reports.ExcelAcceleroExtendedMeas" },
            new XmlMapping() { XmlTag = "HumidityMeasurement", Object = "Persistency.Model.HumidityMeas", ExcelObject = "MiveDor.Reports.ExcelHumidityMeas" },
            new XmlMapping() { XmlTag = "MFLMeasurement", Object = "Persistency.Model.MFLMeas", ExcelObject = "MiveDor.Reports.ExcelMFLMeas" },
        };

        /// <summary>
        /// Strcture used for mapping between XmlTags and Excel/XmlObjects
        /// </summary>
        private struct XmlMapping
        {
            /// <summary>
            /// XmlTag is the element name searched under each MeasurementNode. Object and
            /// ExcelObject are full type names resolved by reflection, so renaming or moving those
            /// classes breaks the lookup at run time, not at build time.
            /// </summary>
            public string XmlTag;
            public string Object;
            public string ExcelObject;
        }

        /// <summary>
        /// Generate Excel file based on wihtin the input XmlDocumnet
        /// </summary>
        /// <param name="filename">Name of the file to be generated</param>
        /// <param name="doc">XmlDocument containing the measurements</param>
        /// <returns>Full name of the file generated.</returns>
        public static string SingleTab(string filename, XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            FileInfo fileInfo;

            //Delete the file if it already exists because more recent measurements are added after each route
            fileInfo = new FileInfo(filename);
            // A new FileInfo is built after Delete because FileInfo caches Exists. Without the
            // delete, the package would open the old workbook instead of starting empty.
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
                fileInfo = new FileInfo(filename);
            }

            using (ExcelPackage excel = new ExcelPackage(fileInfo))
            {
                int row = 0;
                int column = 0;
                int startRow = 2;
                int startColumn = 2;

                int currentRow = startRow + 2;
                int currentColumn = startColumn;

                String overviewSheetName = "Report";
                // Only the culture name is compared, so any culture not listed falls back to the
                // English name. fr-FR and nl-BE share one sheet name.
                switch (Persistency.Model.USBasicMeas.p_xmlCulture.Name)
                {
                    case "en-US":
                        overviewSheetName = "Report";
                        break;
                    case "fr-FR":
                        overviewSheetName = "Rapport";
                        break;
                    case "nl-BE":
                        overviewSheetName = "Rapport";
                        break;
                    case "de-DE":
                        overviewSheetName = "Bericht";
                        break;
                    case "zh-CN":
                        overviewSheetName = "报告";
                        break;
                    default:
                        overviewSheetName = "Report";
                        break;
                }

                ExcelWorksheet workSheetOverview = excel.Workbook.Worksheets.Add(overviewSheetName);
                // In the single layout the report title is at row 4, column 2. The first route
                // then adds 3 and gets its title at row 7, its first header at 9, titles at 10 and
                // values from 11.
                row = currentRow;
                column = currentColumn;

                String title;
                // This must keep the same cultures and fallback as the sheet-name switch above, so
                // that title and sheet name match in language.
                switch (Persistency.Model.USBasicMeas.p_xmlCulture.Name)
                {
                    case "en-US":
                        title = "GARRALIA ({0}) report generated on {1}";
                        break;
                    case "fr-FR":
                        title = "GARRALIA ({0}) rapport généré le {1}";
                        break;
                    case "nl-BE":
                        title = "GARRALIA ({0}) rapport aangemaakt op {1}";
                        break;
                    case "de-DE":
                        title = "GARRALIA ({0}) Bericht erstellt am {1}";
                        break;
                    case "zh-CN":
                        title = "GARRALIA ({0}) 报告生成日期 {1}";
                        break;
                    default:
                        title = "GARRALIA ({0}) report generated on {1}";
                        break;
                }

                // SelectSingleNode returns null when a node is missing, so the document must hold
                // DeviceInformation/instrumentSerial and DeviceInformation/reportDate. {0} takes
                // the serial and {1} the date.
                string reportTitle = string.Format(title, root.SelectSingleNode("DeviceInformation/instrumentSerial").InnerText, root.SelectSingleNode("DeviceInformation/reportDate").InnerText);
                SetOverviewTitleSingleTab(ref workSheetOverview, workSheetOverview.Cells[row, column].Start, reportTitle);

                //Sheet specific variables
                string sheetName = "";

                //Iterate throug every route
                foreach (XmlElement nodeTag in root.SelectNodes("TreeNode[MeasurementNodes]"))
                {
                    // Every route must have a name child; a missing one returns null and stops the
                    // report.
                    sheetName = nodeTag.SelectSingleNode("name").InnerText;

                    // This is the only sheet of the single layout, so every route writes below the
                    // previous one on it.
                    workSheetOverview = excel.Workbook.Worksheets[overviewSheetName];
                    // Adding 3 leaves two empty rows between the last values row of the previous
                    // route and this route's title.
                    row = row + 3;
                    SetSheetTitle(ref workSheetOverview, workSheetOverview.Cells[row, column].Start, sheetName);

                    //Set extended columns
                    for (int i = 0; i < _columnNumber; i++)
                    {
                        // This widens the same _columnNumber columns that SetSheetTitle merges.
                        // With column 2 and 7 columns, that is B to H at width 20.
                        workSheetOverview.Column(column + i).Width = 20;
                    }

                    //Prepare the object reflexion
                    Assembly assembly = Assembly.GetExecutingAssembly();

                    //Iterate through every measurement
                    foreach (XmlElement xmlEle in nodeTag.SelectNodes("MeasurementNodes/MeasurementNode"))
                    {
                        foreach (XmlMapping mapping in Excel.MeasurementMappings)
                        {
                            // The ".//" search matches the tag at any depth under the
                            // MeasurementNode. A node holding several kinds gets one block per
                            // kind, in the order of MeasurementMappings rather than document
                            // order.
                            if (xmlEle.SelectNodes(".//" + mapping.XmlTag).Count > 0)
                            {
                                // Header and titles are written once per kind within a
                                // MeasurementNode, from its first element. Every element, the
                                // first included, then gets one values row.
                                bool sensorTitleSet = false;

                                //Write data in excel
                                foreach (XmlElement childEle in xmlEle.SelectNodes(".//" + mapping.XmlTag))
                                {
                                    // Assembly.GetType returns null for a name not found in the
                                    // executing assembly, so every Object and ExcelObject name in
                                    // MeasurementMappings must resolve here. Object must have a
                                    // public LoadXML taking one string, and ExcelObject a
                                    // constructor taking that object and a base of
                                    // ExcelMeasurement.
                                    System.Type type = assembly.GetType(mapping.Object);
                                    MethodInfo myMethod = type.GetMethod("LoadXML");
                                    object measurement = Activator.CreateInstance(type);
                                    object[] parameters = new object[] { childEle.OuterXml };
                                    myMethod.Invoke(measurement, parameters);
                                    
                                    System.Type excelType = assembly.GetType(mapping.ExcelObject);

                                    object excelMeasSens = Activator.CreateInstance(excelType, new object[] { measurement });

                                    //Set the current column...
                                    if (!sensorTitleSet)
                                    {
                                        // The column is reset for every block, so each table
                                        // starts at the same left edge as the route title.
                                        column = currentColumn;

                                        //Go 2 lines below the previous one
                                        row = row + 2;

                                        //Write header
                                        ((ExcelMeasurement)excelMeasSens).SensorName = xmlEle.SelectSingleNode("name").InnerText;
                                        ((ExcelMeasurement)excelMeasSens).TableHeaderRow(ref workSheetOverview, workSheetOverview.Cells[row, column].Start);

                                        //Increment the row as header is 1 row only and was already set before column determination
                                        row = row + 1;

                                        //Write title
                                        ((ExcelMeasurement)excelMeasSens).TableTitlesRow(ref workSheetOverview, workSheetOverview.Cells[row, column].Start);
                                        sensorTitleSet = true;
                                    }

                                    // This runs for every element, the first included, so the
                                    // values rows follow the titles row directly.
                                    row = row + 1;

                                    //Write values
                                    ((ExcelMeasurement)excelMeasSens).TableValuesRow(ref workSheetOverview, workSheetOverview.Cells[row, column].Start);                                    
                                }
                            }
                        }
                    }
                }

                // The properties are set just before Save, so the timestamp in Comments is the
                // local time at which the file is written.
                SetWorkbookProperties(excel);
                excel.Save();
            }

            // FileInfo is still valid after the package is disposed; only its full path is
            // returned.
            return fileInfo.FullName;
        }

        /// <summary>
        /// Generate Excel file with one sheet for every route based on within the input XmlDocumnet
        /// </summary>
        /// <param name="filename">Name of the file to be generated</param>
        /// <param name="doc">XmlDocument containing the measurements</param>
        /// <returns>Full name of the file generated.</returns>
        public static String MultiTab(String filename, XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            FileInfo fileInfo;

            //Delete the file if it already exists because more recent measurements are added after each route
            fileInfo = new FileInfo(filename);
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
                fileInfo = new FileInfo(filename);
            }

            using (ExcelPackage excel = new ExcelPackage(fileInfo))
            {
                int row = 0;
                int column = 0;
                int startRow = 2;
                int startColumn = 2;

                int currentRow = startRow + 2;
                int currentColumn = startColumn;

                ExcelWorksheet workSheet;
                string title;

                switch (Persistency.Model.USBasicMeas.p_xmlCulture.Name)
                {
                    case "en-US":
                        title = "GARRALIA ({0}) report generated on {1}";
                        break;
                    case "fr-FR":
                        title = "GARRALIA ({0}) rapport généré le {1}";
                        break;
                    case "nl-BE":
                        title = "GARRALIA ({0}) rapport aangemaakt op {1}";
                        break;
                    case "de-DE":
                        title = "GARRALIA ({0}) Bericht erstellt am {1}";
                        break;
                    case "zh-CN":
                        title = "GARRALIA ({0}) 报告生成日期 {1}";
                        break;
                    default:
                        title = "GARRALIA ({0}) report generated on {1}";
                        break;
                }

                string reportTitle = string.Format(title, root.SelectSingleNode("DeviceInformation/instrumentSerial").InnerText, root.SelectSingleNode("DeviceInformation/reportDate").InnerText);
                
                //Sheet specific variables
                string sheetName = "";
                int sheet = currentRow;
                int i = 0;

                //Iterate throug every route
                foreach (XmlElement nodeTag in root.SelectNodes("TreeNode[MeasurementNodes]"))
                {
                    sheet = sheet + 1;
                    i = 0;
                    sheetName = nodeTag.SelectSingleNode("name").InnerText;
                    //Sheet names: at most 31 characters, none of : \ / ? * [ ], unique in any case (a name taken gets the route's number)
                    string tabName = System.Text.RegularExpressions.Regex.Replace(sheetName, @"[:\\/?*\[\]]", " ");
                    // The replacement keeps the length, so "a/b" becomes "a b". The cut happens
                    // after it, so a 40-character route name keeps only its first 31 characters.
                    tabName = tabName.Substring(0, Math.Min(tabName.Length, 31));
                    // When the trimmed name is already taken, it is cut to 24 characters and "
                    // (N)" is added, where N is the sheet count plus one. With 3 sheets this gives
                    // the 24 characters plus " (4)", so 28 in all, which stays within 31 while N
                    // has at most 4 digits.
                    if (excel.Workbook.Worksheets[tabName] != null) tabName = tabName.Substring(0, Math.Min(tabName.Length, 24)) + " (" + (excel.Workbook.Worksheets.Count + 1) + ")";
                    workSheet = excel.Workbook.Worksheets.Add(tabName);

                    //Variables of new sheet != previous sheet
                    row = startRow;
                    // Every sheet restarts at row 2, column 2. This gives the report title at row
                    // 2, the route title at 4, the first header at 6, titles at 7 and values from
                    // 8.
                    column = startColumn;

                    // The multi layout reuses the single-cell title style, so the report title is
                    // neither merged nor filled.
                    SetOverviewTitleSingleTab(ref workSheet, workSheet.Cells[row, column].Start, reportTitle);
                    row = row + 2;

                    SetSheetTitle(ref workSheet, workSheet.Cells[row, column].Start, sheetName);

                    //Set extended columns
                    for (int x = 0; x < _columnNumber; x++)
                    {
                        workSheet.Column(column + x).Width = 20;
                    }

                    //Prepare the gbject reflexion
                    Assembly assembly = Assembly.GetExecutingAssembly();

                    //Iterate through every measurement
                    foreach (XmlElement xmlEle in nodeTag.SelectNodes("MeasurementNodes/MeasurementNode"))
                    {
                        foreach (XmlMapping mapping in Excel.MeasurementMappings)
                        {
                            if (xmlEle.SelectNodes(".//" + mapping.XmlTag).Count > 0)
                            {
                                System.Type excelType = assembly.GetType(mapping.ExcelObject);

                                //Header and titles from the first measurement, as its constructor sets the culture's texts and unit
                                object first = Activator.CreateInstance(assembly.GetType(mapping.Object));
                                // SelectSingleNode returns the first match in document order,
                                // which is also the first element the loop below visits. That
                                // element is therefore loaded twice, once for the texts and once
                                // for its values row.
                                assembly.GetType(mapping.Object).GetMethod("LoadXML").Invoke(first, new object[] { xmlEle.SelectSingleNode(".//" + mapping.XmlTag).OuterXml });
                                object excelMeasSens = Activator.CreateInstance(excelType, new object[] { first });
                                
                                column = currentColumn;

                                //Go 2 lines below the previous one
                                row = row + 2;

                                //Write header
                                ((ExcelMeasurement)excelMeasSens).SensorName = xmlEle.SelectSingleNode("name").InnerText;
                                ((ExcelMeasurement)excelMeasSens).TableHeaderRow(ref workSheet, workSheet.Cells[row, column].Start);

                                //Increment the row as header is 1 row only and was already set before column determination
                                row = row + 1;

                                //Write title
                                ((ExcelMeasurement)excelMeasSens).TableTitlesRow(ref workSheet, workSheet.Cells[row, column].Start);

                                //Write values
                                foreach (XmlElement childEle in xmlEle.SelectNodes(".//" + mapping.XmlTag))
                                {
                                    System.Type type = assembly.GetType(mapping.Object);
                                    MethodInfo myMethod = type.GetMethod("LoadXML");

                                    object measurement = Activator.CreateInstance(type);
                                    object[] parameters = new object[] { childEle.OuterXml };
                                    myMethod.Invoke(measurement, parameters);
                                    
                                    object excelMeasValues = Activator.CreateInstance(excelType, new object[] { measurement });

                                    // The row is advanced before writing, so the first values row
                                    // falls directly under the titles row.
                                    row = row + 1;
                                    i = i + 1;

                                    ((ExcelMeasurement)excelMeasValues).TableValuesRow(ref workSheet, workSheet.Cells[row, column].Start);                                    
                                }
                            }
                        }
                    }
                }

                SetWorkbookProperties(excel);
                excel.Save();
            }

            return fileInfo.FullName;
        }

        /// <summary>
        /// Set the ExcelPackage details
        /// </summary>
        /// <param name="package">The EXcelPackage where info should be set</param>
        private static void SetWorkbookProperties(ExcelPackage package)
        {
            package.Workbook.Properties.Title = "GARRALIA DataDump";
            package.Workbook.Properties.Author = "GARRALIA International";
            package.Workbook.Properties.Comments = "Data donwloaded at " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            package.Workbook.Properties.Company = "GARRALIA International";
            package.Workbook.Properties.SetCustomPropertyValue("Checked by", "GARRALIA International");
            package.Workbook.Properties.SetCustomPropertyValue("AssemblyName", "DataDump");
        }

        /// <summary>
        /// Set a sheet title
        /// </summary>
        /// <param name="worksheet">The worksheet where to set the title</param>
        /// <param name="startPosition">The start position (row/column) to consider</param>
        /// <param name="title">The title</param>
        private static void SetSheetTitle(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition, String title)
        {
            int row = startPosition.Row;
            int column = startPosition.Column;
            // The text goes into the first cell before the merge, because a merged range shows the
            // value of its top-left cell. The range covers _columnNumber columns, for example B to
            // H from column 2.
            worksheet.Cells[row, column].Value = title;

            //Decoration
            using (ExcelRange range = worksheet.Cells[row, column, row, column + _columnNumber - 1])
            {
                range.Merge = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                range.Style.Font.Color.SetColor(Color.White);
                range.Style.Font.Bold = true;
                range.Style.Font.Size = 12;
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Set the overview title for the single tab Excel layout
        /// </summary>
        /// <param name="worksheet">The worksheet where to set the title</param>
        /// <param name="startPosition">The start position (row/column) to consider</param>
        /// <param name="title">The title</param>
        private static void SetOverviewTitleSingleTab(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition, String title)
        {
            int row = startPosition.Row;
            int column = startPosition.Column;
            // Only this one cell is styled, so a long title runs over the empty cells to its right
            // instead of being merged.
            worksheet.Cells[row, column].Value = title;

            //Decoration
            using (ExcelRange range = worksheet.Cells[row, column])
            {                
                range.Style.Font.Bold = true;
                range.Style.Font.Size = 12;
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Set the overview title for the multi tabs Excel layout
        /// </summary>
        /// <param name="worksheet">The worksheet where to set the title</param>
        /// <param name="startPosition">The start position (row/column) to consider</param>
        /// <param name="title">The title</param>
        private static void SetOverviewTitleMultiTab(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition, String title)
        {
            int row = startPosition.Row;
            int column = startPosition.Column;
            worksheet.Cells[row, column].Value = title;

            //Decoration
            using (ExcelRange range = worksheet.Cells[row, column, row, column + 1])
            {
                range.Merge = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                range.Style.Font.Color.SetColor(Color.White);
                range.Style.Font.Bold = true;
                range.Style.Font.Size = 12;
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Set the header of the overview table
        /// </summary>
        /// <param name="worksheet">The worksheet where to set the header</param>
        /// <param name="startPosition">The start position (row/column) to consider</param>
        /// <param name="header">The header</param>
        private static void SetOverviewTableHeader(ref ExcelWorksheet worksheet, ExcelCellAddress startPosition, String header)
        {
            int row = startPosition.Row;
            int column = startPosition.Column;
            worksheet.Cells[row, column].Value = header;

            //Decoration
            using (ExcelRange range = worksheet.Cells[row, column, row, column + 1])
            {
                range.Merge = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(197, 217, 241));
                // The tint lightens the blue fill set on the line before, so it must come after
                // SetColor.
                range.Style.Fill.BackgroundColor.Tint = 0.2m;
                range.Style.Font.Color.SetColor(Color.FromArgb(000, 000, 000));
                range.Style.Font.Bold = true;
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                SetFullBorder(range, ExcelBorderStyle.Thin, Color.Black);
            }
        }

        /// <summary>
        /// Set the items of the overview table
        /// </summary>
        /// <param name="range">The range of cells</param>
        /// <param name="title">Title to use</param>
        private static void SetOverviewTableTitleItems(ExcelRange range, String title, ExcelHorizontalAlignment align)
        {
            range.Value = title;
            range.Style.HorizontalAlignment = align;
            range.Style.Font.Bold = true;
            range.Style.Fill.PatternType = ExcelFillStyle.Solid;
            range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(217,217,217));
            SetFullBorder(range, ExcelBorderStyle.Thin, Color.Black);
        }

        /// <summary>
        /// Set the items of the overview table
        /// </summary>
        /// <param name="range">The range of cells</param>
        /// <param name="value">Title to set</param>
        /// <param name="hyperlink">Whether to use an hyperlink or not</param>
        private static void SetOverviewTableItems(ExcelRange range, Object value, ExcelHorizontalAlignment align, Boolean hyperlink)
        {
            if (hyperlink)
            {
                // The target is cell A1 of the sheet named by value, quoted so that names with
                // spaces still resolve. This only works when value is the exact name of an
                // existing sheet. In this branch the cell text comes from the link's display text,
                // not from Value.
                range.Hyperlink = new ExcelHyperLink("'" + value.ToString() + "'!A1", value.ToString());
                range.Style.Font.Color.SetColor(Color.FromArgb(31, 73, 125));
                range.Style.Font.UnderLine = true;
            }
            else
            {
                range.Value = value;
            }

            SetFullBorder(range, ExcelBorderStyle.Thin, Color.Black);
            range.Style.HorizontalAlignment = align;
        }

        /// <summary>
        /// Set a complete border (top/bottom/left/right) for the input range
        /// </summary>
        /// <param name="range">The range where to apply the boarder</param>
        /// <param name="style">The style of the border</param>
        private static void SetFullBorder(ExcelRange range, ExcelBorderStyle style, Color color)
        {
            // Every side of every cell in the range gets the border, so inner lines appear as well
            // as the outline.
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
}
