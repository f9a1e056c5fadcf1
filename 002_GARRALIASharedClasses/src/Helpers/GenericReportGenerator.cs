/*
 * Holds the inputs of one calibration report: the checked device, the QC device, the operator,
 * three external measuring devices, the conformity verdict, dates, tolerance and the file
 * locations. Most members are plain get/set pairs over private fields, with no checks. The folder
 * properties fall back to subfolders of General.GetSaveStorageFolder() when left null or empty.
 * ReportDocPath then builds on ReportDocDir and ReportDocName, so Device must be set before the
 * path is read.
 */
using System;
using System.Xml.Serialization;

namespace GARRALIA.SharedClasses.Helpers
{
    /// <summary>
    /// Base class for generating Device reports (in Word doc format)
    /// </summary>
    public class GenericReportGenerator
    {

        #region Constants
        /// <summary>
        /// Date format applied during report generation
        /// </summary>
        public const string DATEFORMAT = @"yyyy-MM-dd";
        /// <summary>
        /// *** Named styles applied in the .dox file
        /// </summary>
        public const string STYLE_NOK = @"ValueNOK";
        /// <summary>
        /// The OK/NOK pair is for single values and the TABLE_ pair is for table cells, with
        /// TABLE_NA as a third table state and no single-value equivalent.
        /// </summary>
        public const string STYLE_OK = @"ValueOK";
        public const string STYLE_TABLE_NOK = @"TableValueNOK";
        public const string STYLE_TABLE_OK = @"TableValueOK";
        public const string STYLE_TABLE_NA = "TableValueNA";
        public const string DOCUMENT_PSW = @"<DOCUMENT_PASSWORD>";

        #endregion

        #region Class members

        /// <summary>
        /// Backing fields for the public properties below; an empty or null path field means the
        /// value is derived on read.
        /// </summary>
        private int m_ReportNo;
        private GARRALIADeviceInfo m_Device;
        private GARRALIADeviceInfo m_QCDevice;
        private ExtranetContact m_Operator;
        private MeasuringDevice m_MultimeterDevice;
        private MeasuringDevice m_SinutestDevice;
        private MeasuringDevice m_Probe;
        private bool m_IsConform;
        private string m_ReportDocPath;
        private string m_ReportDocDir;
        private string m_TemplateDocDir;
        private DateTime m_GeneratedOn;
        private DateTime m_DueDate;
        public DelegateInvalidPath m_delegateInvalidPath;
        #endregion


        #region Public methods


        /// <summary>
        /// Conformity string for document generation
        /// </summary>
        public string ConformString
        {
            get
            {
                // Maps the IsConform flag to the text written into the report; it stays "NO" until
                // IsConform is set, since a bool field defaults to false.
                if (IsConform)
                {
                    return "YES";
                }
                else
                {
                    return "NO";
                }
            }

        }

        /// <summary>
        /// Starts at the shared calibration threshold, and the Tolerance setter can override it for
        /// each report.
        /// </summary>
        private float m_Tolerance = CalibrationTresholds.TOLERANCE;

        /// <summary>
        /// Application file storage
        /// </summary>
        private System.Configuration.Configuration m_appConfig = null;
        public System.Configuration.Configuration AppConfig
        {
            get
            {
                return m_appConfig;
            }
            set
            {
                m_appConfig = value;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Document template file location
        /// </summary>
        public string TemplateDocDir
        {
            get
            {
                // Null and empty are both treated as unset, and the default is then cached in the
                // field. Assigning an empty string later makes the next read rebuild the default.
                if ((m_TemplateDocDir == null) || (m_TemplateDocDir == string.Empty))
                {
                    // The parameterless overload names the folder after the entry assembly and
                    // ends the path with a directory separator, so plain concatenation works. For
                    // example, "...\Documents\GARRALIA\App\" + "Templates\" gives
                    // "...\Documents\GARRALIA\App\Templates\".
                    m_TemplateDocDir = General.GetSaveStorageFolder() + @"Templates\";
                }

                return m_TemplateDocDir;
            }
            set
            {
                m_TemplateDocDir = value;
            }
        }

        /// <summary>
        /// Document destination file location
        /// </summary>
        public string ReportDocDir
        {
            get
            {
                if ((m_ReportDocDir == null) || (m_ReportDocDir == string.Empty))
                {
                    // Same lazy, cached default as TemplateDocDir, placed in the Reports subfolder
                    // of the same storage folder.
                    m_ReportDocDir = General.GetSaveStorageFolder() + @"Reports\";
                }

                return m_ReportDocDir;
            }
            set
            {
                m_ReportDocDir = value;
            }
        }

        /// <summary>
        /// Document destination file name
        /// </summary>
        public string ReportDocName
        {
            get
            {
                // Reads Device without a null check, so Device must be assigned first. For
                // example, a p_DeviceType of "X", a p_EquipmentNr of 42 and a ReportNo of 7 give
                // "X_42_Calib_7.doc".
                return Device.p_DeviceType + @"_" + Device.p_EquipmentNr + @"_Calib_" + ReportNo + @".doc";
            }
        }

        /// <summary>
        /// Document destination path
        /// </summary>
        public string ReportDocPath
        {
            get
            {
                // Unlike the folder properties, the fallback is not stored. It is recomputed on
                // each read, so it follows later changes to Device, ReportNo or ReportDocDir until
                // a path is set explicitly.
                if ((m_ReportDocPath == null) || (m_ReportDocPath == string.Empty))
                {
                    return ReportDocDir + ReportDocName;
                }

                return m_ReportDocPath;
            }
            set
            {
                m_ReportDocPath = value;
            }
        }

        /// <summary>
        /// Sequence number inside the .doc document
        /// </summary>
        public int ReportNo
        {
            get
            {
                // The value is 0 until assigned, and it goes unchanged into ReportDocName.
                return m_ReportNo;
            }

            set
            {
                m_ReportNo = value;
            }
        }

        /// <summary>
        /// Device on which the check was done
        /// </summary>
        public GARRALIADeviceInfo Device
        {
            get
            {
                return m_Device;
            }
            set
            {
                m_Device = value;
            }
        }

        /// <summary>
        /// QC Device used for the check
        /// </summary>
        public GARRALIADeviceInfo QCDevice
        {
            get
            {
                return m_QCDevice;
            }
            set
            {
                m_QCDevice = value;
            }
        }

        /// <summary>
        /// External measuring device 1
        /// </summary>
        public MeasuringDevice MultimeterDevice
        {
            get
            {
                return m_MultimeterDevice;
            }
            set
            {
                m_MultimeterDevice = value;
            }
        }

        /// <summary>
        /// External measuring device 2
        /// </summary>
        public MeasuringDevice SinutestDevice
        {
            get
            {
                return m_SinutestDevice;
            }
            set
            {
                m_SinutestDevice = value;
            }
        }

        /// <summary>
        /// External measuring device 3
        /// </summary>
        public MeasuringDevice Probe
        {
            get
            {
                return m_Probe;
            }
            set
            {
                m_Probe = value;
            }
        }

        /// <summary>
        /// Device passed check calibration
        /// </summary>
        public bool IsConform
        {
            get
            {
                return m_IsConform;
            }
            set
            {
                m_IsConform = value;
            }
        }

        /// <summary>
        /// Date of generation of report                
        /// </summary>
        public DateTime GeneratedOn
        {
            get
            {
                // Stays at DateTime.MinValue until assigned; the class never fills it in.
                return m_GeneratedOn;
            }
            set
            {
                m_GeneratedOn = value;
            }
        }

        /// <summary>
        /// Due date for next calibration
        /// </summary>
        public DateTime DueDate
        {
            get
            {
                // Kept independent of GeneratedOn; nothing here derives one date from the other.
                return m_DueDate;
            }
            set
            {
                m_DueDate = value;
            }
        }

        /// <summary>
        /// Operator
        /// </summary>
        public ExtranetContact Operator
        {
            get
            {
                return m_Operator;
            }
            set
            {
                m_Operator = value;
            }
        }

        /// <summary>
        /// Device measurement tolerance
        /// </summary>
        public float Tolerance
        {
            get
            {
                return m_Tolerance;
            }
            set
            {
                m_Tolerance = value;
            }
        }

        #endregion
    }
}
