using System;
using System.IO;
using System.Xml;
using GARRALIA.SharedClasses.Helpers;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.License
{
    /// <summary>
    /// The software licence: the file license.xml in the data dump folder holds the serial number,
    /// the licence key issued for this serial number and this PC's hardware code, and the update licence number.
    /// </summary>
    public class LicenseLogic
    {
        private static int m_Serial;
        private static string m_UpdateLicenceNumber = "0";
        private bool m_ActiveLicence;

        /// <summary>
        /// Serial number of the active licence (0 without one)
        /// </summary>
        public static int p_Serial
        {
            get { return m_Serial; }
        }

        /// <summary>
        /// Update licence number of the active licence ("0" without one)
        /// </summary>
        public static string p_UpdateLicenceNumber
        {
            get { return m_UpdateLicenceNumber; }
        }

        /// <summary>
        /// Full path of the licence file
        /// </summary>
        public static string p_LicenceFileName
        {
            get { return Path.Combine(BLShared.DataDumpFolder, "license.xml"); }
        }

        /// <summary>
        /// Code of this PC that a licence key is issued for
        /// </summary>
        public static string p_HardwareCode
        {
            get { return General.GetMD5Hash(Environment.MachineName).Substring(0, 8).ToUpperInvariant(); }
        }

        /// <summary>
        /// Reads the licence file and checks its key
        /// </summary>
        public void CheckForValidLicence()
        {
            m_ActiveLicence = false;
            try
            {
                if (!File.Exists(p_LicenceFileName))
                {
                    Log.Instance.LogMsg("No licence file " + p_LicenceFileName, Log.Level.Warning);
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(p_LicenceFileName);
                int serial = Convert.ToInt32(doc.SelectSingleNode("License/SerialNr").InnerText);
                if (IsValidKey(serial, doc.SelectSingleNode("License/LicenseKey").InnerText))
                {
                    m_ActiveLicence = true;
                    m_Serial = serial;
                    XmlNode updateLicenceNode = doc.SelectSingleNode("License/UpdateLicenseNr");
                    m_UpdateLicenceNumber = (updateLicenceNode != null) ? updateLicenceNode.InnerText : "0";
                }
                else
                {
                    Log.Instance.LogMsg("The licence key in " + p_LicenceFileName + " is not valid.", Log.Level.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error reading the licence file: " + ex.Message, Log.Level.Error);
            }
        }

        /// <summary>
        /// Tells if the last check found a valid licence
        /// </summary>
        public bool CheckActiveLicence()
        {
            return m_ActiveLicence;
        }

        /// <summary>
        /// A licence key is valid for a serial number on this PC when it is the MD5 hash of the serial number and the hardware code
        /// </summary>
        public static bool IsValidKey(int serial, string key)
        {
            return serial > 0 && key != null
                && String.Equals(key.Replace("-", "").Trim(), General.GetMD5Hash(serial + ":" + p_HardwareCode), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores a serial number and its licence key in the licence file
        /// </summary>
        public static void SaveLicence(int serial, string key)
        {
            BLShared.CreateDataDumpFolder();
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("License");
            doc.AppendChild(root);
            root.AppendChild(doc.CreateElement("SerialNr")).InnerText = serial.ToString();
            root.AppendChild(doc.CreateElement("LicenseKey")).InnerText = key;
            doc.Save(p_LicenceFileName);
        }
    }
}
