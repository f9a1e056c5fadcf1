using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using GARRALIA.SharedClasses.Helpers;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.License
{
    /// <summary>
    /// The software licence: the file license.xml in the data dump folder holds the serial number,
    /// the licence key the maker issued (signed) for this serial number and this PC's hardware code, and the update licence number.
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
        /// Public part of the key the maker signs licences with. Its private part is not in this code base:
        /// only a key issued by the maker passes the check.
        /// </summary>
        private const string m_MakerPublicKey = "<RSAKeyValue><Modulus>1VW+awZj9ZgqPdWYc+P393nPSo4hNepK0b/y4BudIJHcoiKICQcm/4Kc4CJou0Obd3ULgX5Ptxg3chFOb5cnbZBfWCHKX5OKjDJNxHnjaXCbsr6aK0Yh23XOH+SnpAaWD/8gGIIFBHc5vQawsGfqv5mCAbf5dmQdKhqEjNhSPt3oK9WuL6to8VAkI343jTvTc12kCmE/iDbkTcLWBIBzEc9OsgEiLXif4BQAA5n+FVnRImnU0zCwqtrZ083bSKht2yfWUXMjkKxavQlF2ShMudbFhnHDP812flXgheh1LnATxC/TlSsR6wqnIngtbYkMFXZYDWe5SZypjQJi2SsomQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// A licence key is valid for a serial number on this PC when it is the maker's signature (base64, RSA SHA-256)
        /// of the serial number and the hardware code
        /// </summary>
        public static bool IsValidKey(int serial, string key)
        {
            if (serial <= 0 || key == null)
            {
                return false;
            }
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(m_MakerPublicKey);
                    byte[] signature = Convert.FromBase64String(key.Trim());
                    return signature.Length == rsa.KeySize / 8
                        && rsa.VerifyData(Encoding.UTF8.GetBytes(serial + ":" + p_HardwareCode), CryptoConfig.MapNameToOID("SHA256"), signature);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return false;
            }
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
