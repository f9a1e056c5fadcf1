/*
 * Asks a remote update service which firmware, kernel and FPGA files and image sets apply to one
 * device, and holds the answer for the update code. A constructor gathers license numbers from the
 * license store and board and version data from the device info. GetXMLFile posts all of it as a
 * form to a fixed HTTPS endpoint and keeps the raw reply text. ParseXMLParameters must run after
 * that, or after p_XMLResponse is set, and turns the reply into file server credentials, file
 * locations and three image lists. The results are read back through the p_ properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiveDor.Base;
using MiveDor.XML;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using MiveDor.License;
using MiveDor.Base_Classes;
using MiveDor.Base_Classes.XML;
using MiveDor.Device;

namespace MiveDor.Device.Update
{
    /// <summary>
    /// Each instance handles one request and reply for one device; its fields are filled first by a
    /// constructor, then by GetXMLFile and then by ParseXMLParameters.
    /// </summary>
    class WebConnection
    {
        #region members
        /// <summary>
        /// Identity and board fields that are sent in the request; they are set only by the
        /// constructors.
        /// </summary>
        private string m_licenseNr = null;
        private string m_serialNr = null;
        private string m_hardwareNr = null;
        private string m_pcbNr = null;
        private string m_pcbId = null;
        private string m_eqNr = null;
        private string m_pcbIssue = null;
        private string m_kernelVersion = null;
        private string m_fpgaVersion = null;
        private string m_firmwareVersion = null;
        /// <summary>
        /// Raw reply text from GetXMLFile, or text set through p_XMLResponse; ParseXMLParameters
        /// reads it.
        /// </summary>
        private string m_xml = null;
        private string m_customerMsg = null;
        private string m_license = null;
        private string m_server = null;
        private string m_username = null;
        private string m_passwd = null;
        private string m_firmwarePath = null;
        private string m_firmwareFilename = null;
        private string m_kernelPath = null;
        private string m_kernelFilename = null;
        private string m_fpgaPath = null;
        private string m_fpgaFilename = null;
        private string m_updaterVersion = null;
        /// <summary>
        /// Filled by ParseXMLParameters with one FTPFile per image entry, and null until that
        /// method has run.
        /// </summary>
        private List<FTPFile> m_libImagesList = null;
        private List<FTPFile> m_programImagesList = null;
        private List<FTPFile> m_tarImagesList = null;
        /// <summary>
        /// Endpoint that GetXMLFile posts the form to.
        /// </summary>
        private string m_url = "https://updates.example/license/Service/DeviceUpdateRequest.php";

        /// <summary>
        /// While this holds anything other than "TEST", the remote_env field is left out of the
        /// request.
        /// </summary>
        private string m_remoteEnv = "";
        #endregion
        #region public members
        #region Construction 
        #region TestConstruction
        /// <summary>
        /// Takes board and version values directly instead of reading them from an XMLDeviceInfo or
        /// the license store, and logs them first.
        /// </summary>
        public WebConnection(string pcbId, string pcbNr, string eqNr, string pcbIssue, string firmwareVersion, string fpgaVersion, string kernelVersion)
        {
            string verboseMsg = "";
            verboseMsg = "WebConnection:";
            verboseMsg += " pcbNr " + pcbNr;
            verboseMsg += " pcbId " + pcbId;
            verboseMsg += " eqNr " + eqNr;
            verboseMsg += " pcbIssue " + pcbIssue;
            verboseMsg += " firmwareVersion " + firmwareVersion;
            verboseMsg += " fpgaVersion " + fpgaVersion;
            verboseMsg += " kernelVersion " + kernelVersion;
            SingletonLogger.Logger.Log.Instance.LogMsg(verboseMsg, SingletonLogger.Logger.Log.Level.Verbose);

            // Fixed license, serial and hardware numbers; no license file is read on this path.
            m_licenseNr = "1234";
            m_serialNr = "4567";
            m_hardwareNr = "98765";
            m_pcbNr = pcbNr;
            m_pcbId = pcbId;
            m_eqNr = eqNr;
            m_pcbIssue = pcbIssue;
            m_kernelVersion = kernelVersion;
            m_firmwareVersion = firmwareVersion;
            m_fpgaVersion = fpgaVersion;
            m_updaterVersion = "3";
        }
        #endregion
        /// <summary>
        /// Reads serial and hardware numbers from the license XML and takes board data from di; if
        /// license loading fails, the fixed numbers below are used, and a null di fails outside the
        /// try block.
        /// </summary>
        public WebConnection(XMLDeviceInfo di)
        {
            
            try
            {
                XMLLicenseInfo xml = new XMLLicenseInfo();
                LicenseInfo license = new LicenseInfo();
                xml.OpenDocument();

                // The license parameters must be loaded before the update license parameters,
                // since both calls fill the same LicenseInfo object and the serial and hardware
                // numbers are copied out in between.
                xml.LoadLicenceParameters(ref license);
                m_serialNr = license.p_SerialNr;
                m_hardwareNr = license.p_HardwareCode;
                m_licenseNr = "1234";
                xml.LoadUpdateLicenceParameters(ref license);
                // An update license number, when present, replaces the default license number; a
                // null one leaves "1234" in place.
                if (license.p_UpdateLicenseNr != null)
                {
                    m_licenseNr = license.p_UpdateLicenseNr;
                }
            }
            catch (Exception exp)
            {
                // Any failure in the block, even after the serial number has been copied, sets all
                // three numbers back to the fixed values, so a mix of loaded and default values
                // never goes out.
                SingletonLogger.Logger.Log.Instance.LogMsg("Could not load correct license parameters: " + exp.Message, SingletonLogger.Logger.Log.Level.Error);
                m_licenseNr = "1234";
                m_serialNr = "4567";
                m_hardwareNr = "98765";
            }
            // These are copied even when the license block failed, so the request always carries
            // the device's own board and version data.
            m_pcbNr = di.p_PCBNr;
            m_pcbId = di.p_PCBId;
            m_pcbIssue = di.p_PCBIssue;
            m_eqNr = di.p_eqNr;
            m_kernelVersion = di.p_kernelVersion;
            m_firmwareVersion = di.p_firmwareVersion;
            m_fpgaVersion = di.p_fpgaVersion;
            m_updaterVersion = "3";
            string verboseMsg = "";
            verboseMsg = "WebConnection:";
            verboseMsg += " pcbNr " + m_pcbNr;
            verboseMsg += " pcbId " + m_pcbId;
            verboseMsg += " eqNr " + m_eqNr;
            verboseMsg += " pcbIssue " + m_pcbIssue;
            verboseMsg += " firmwareVersion " + m_firmwareVersion;
            verboseMsg += " fpgaVersion " + m_fpgaVersion;
            verboseMsg += " kernelVersion " + m_kernelVersion;
            SingletonLogger.Logger.Log.Instance.LogMsg(verboseMsg, SingletonLogger.Logger.Log.Level.Verbose);

        }
        #endregion
        #region destruction

        #endregion

        #region Methods
        /// <summary>
        /// Posts the device data as an urlencoded form and stores the whole reply body in m_xml; on
        /// any failure it logs and throws a plain Exception that carries only the original message.
        /// </summary>
        public void GetXMLFile()
        {
            try
            {
                ASCIIEncoding encoding = new ASCIIEncoding();

                // License, updater version, software version, serial and hardware numbers are sent
                // without URL encoding, while the board and version fields below are encoded.
                string postData = String.Format("licenseNr={0}", m_licenseNr);
                postData += String.Format("&updaterVersion={0}", m_updaterVersion);
                postData += String.Format("&softwareVersion={0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                postData += String.Format("&serialNr={0}", m_serialNr);
                postData += String.Format("&hardwareNr={0}", m_hardwareNr);
                postData += String.Format("&pcbId={0}", WebUtility.UrlEncode(m_pcbId));
                postData += String.Format("&pcbNr={0}", WebUtility.UrlEncode(m_pcbNr));
                postData += String.Format("&eqNr={0}", WebUtility.UrlEncode(m_eqNr));
                postData += String.Format("&pcbIssue={0}", WebUtility.UrlEncode(m_pcbIssue));
                postData += String.Format("&kernelVersion={0}", WebUtility.UrlEncode(m_kernelVersion));
                postData += String.Format("&firmwareVersion={0}", WebUtility.UrlEncode(m_firmwareVersion));
                postData += String.Format("&fpgaVersion={0}", WebUtility.UrlEncode(m_fpgaVersion));
                // Only the exact value "TEST" adds remote_env to the form.
                if(m_remoteEnv == "TEST")
                {
                postData += String.Format("&remote_env={0}", m_remoteEnv);
              
                }
                // ASCIIEncoding turns any non-ASCII character into '?', which only the unencoded
                // fields could contain, since URL encoding leaves ASCII text.
                byte[] data = encoding.GetBytes(postData);
                SingletonLogger.Logger.Log.Instance.LogMsg("Trying to connect to " + m_url, SingletonLogger.Logger.Log.Level.Verbose);
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(m_url);
                myRequest.Method = "POST";
                myRequest.ContentType = "application/x-www-form-urlencoded";
                // Content length is the byte count of the encoded body, so it matches what is
                // written to the request stream.
                myRequest.ContentLength = data.Length;

                // The request body has to be written completely before GetResponse is called,
                // because that call sends the request.
                using (Stream newStream = myRequest.GetRequestStream())
                {
                    newStream.Write(data, 0, data.Length);
                    newStream.Close();
                }
                
                using (HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse())
                using (Stream streamResponse = myResponse.GetResponseStream())
                using (StreamReader streamRead = new StreamReader(streamResponse))
                {
                    // Reads the reply 256 characters at a time until Read returns 0; a 600
                    // character reply takes reads of 256, 256, 88, then 0.
                    Char[] readBuff = new Char[256];
                    int count = streamRead.Read(readBuff, 0, 256);
                    string strResult = "";
                    SingletonLogger.Logger.Log.Instance.LogMsg("WebConnection gathering data", SingletonLogger.Logger.Log.Level.Verbose);
                    while (count > 0)
                    {
                        strResult += new String(readBuff, 0, count);
                        count = streamRead.Read(readBuff, 0, 256);
                    }

                    // Cleanup the streams and the response.
                    streamRead.Close();
                    streamResponse.Close();
                    myResponse.Close();
                    // m_xml changes only after the whole body has been read, so a failed transfer
                    // leaves any earlier reply in place.
                    m_xml = strResult;
                }
                SingletonLogger.Logger.Log.Instance.LogMsg("WebConnection response received, length: " + m_xml.Length, SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception exp)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("WebConnection transfer error: " + exp.Message, SingletonLogger.Logger.Log.Level.Error);
                // Rethrowing as a new Exception gives callers only the message, not the original
                // exception type.
                throw new Exception(exp.Message);
            }
        }

        /// <summary>
        /// Loads m_xml and fills the server, credential, path, filename and message fields and the
        /// three image lists from a root FTPInfo element; if the root has another name, the fields
        /// stay cleared and the lists stay empty.
        /// </summary>
        public void ParseXMLParameters()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities named in the reply are not fetched.
                doc.XmlResolver = null;

                // If m_xml is null or not well-formed, this throws before anything is cleared, and
                // the error is rethrown through the catch below.
                doc.LoadXml(m_xml);
                // Clears the values each response may set, so a reply without a key leaves it null
                // rather than holding an old value; m_license and m_customerMsg are not reset
                // here.
                ClearParameters();
                // New lists replace the old ones, so lists a caller got from an earlier parse are
                // not changed.
                m_libImagesList = new List<FTPFile>();
                m_programImagesList = new List<FTPFile>();
                m_tarImagesList = new List<FTPFile>();

                // Get output from server
                foreach (XmlNode node in doc.SelectNodes("/FTPInfo"))
                {
                    // Each value is taken from the first direct child of FTPInfo with that exact
                    // name, and a missing element leaves the field as ClearParameters set it.
                    if (node["licence_nr"] != null)
                    {
                        m_license = node["licence_nr"].InnerText;
                    }
                    if (node["server"] != null)
                    {
                        m_server = node["server"].InnerText;
                    }
                    if (node["username"] != null)
                    {
                        m_username = node["username"].InnerText;
                    }
                    if (node["passwd"] != null)
                    {
                        m_passwd = node["passwd"].InnerText;
                    }
                    if (node["fpgaPath"] != null)
                    {
                        m_fpgaPath = node["fpgaPath"].InnerText;
                    }
                    if (node["fpgaFileName"] != null)
                    {
                        m_fpgaFilename = node["fpgaFileName"].InnerText;
                    }
                    if (node["kernelPath"] != null)
                    {
                        m_kernelPath = node["kernelPath"].InnerText;
                    }
                    if (node["kernelFileName"] != null)
                    {
                        m_kernelFilename = node["kernelFileName"].InnerText;
                    }
                    if (node["firmwarePath"] != null)
                    {
                        m_firmwarePath = node["firmwarePath"].InnerText;
                    }
                    if (node["firmwareFileName"] != null)
                    {
                        m_firmwareFilename = node["firmwareFileName"].InnerText;
                    }
                    //---------------------------------Extensions UpdateTool-----------------------------
                    if (node["message"] != null)
                    {
                        // Not reset by ClearParameters, so a reply without a message keeps the
                        // previous one.
                        m_customerMsg = node["message"].InnerText;
                    }
                    // "*" on the document returns only the document element, which is the FTPInfo
                    // node that entered this loop, so the scans below run once over its direct
                    // children.
                    XmlNodeList list = doc.SelectNodes("*");
                    foreach (XmlNode n in list)
                    {
                        // loop through images
                        for (int i = 0; i < n.ChildNodes.Count; i++)
                        {
                            // Every libImages container is scanned, so entries from several
                            // containers end up in one list; for example, libImage with libPath
                            // "lib" and libFileName "a.so" becomes an FTPFile with p_filePath
                            // "lib" and p_fileName "a.so".
                            if (n.ChildNodes[i].Name == "libImages")
                            {
                                for (int j = 0; j < n.ChildNodes[i].ChildNodes.Count; j++)
                                {
                                    if (n.ChildNodes[i].ChildNodes[j].Name == "libImage")
                                    {
                                        FTPFile img = new FTPFile();
                                        // A child that is neither libPath nor libFileName is
                                        // ignored, and a missing one leaves that FTPFile property
                                        // unset; if a name appears twice, the later InnerText
                                        // wins.
                                        for (int k = 0; k < n.ChildNodes[i].ChildNodes[j].ChildNodes.Count; k++)
                                        {
                                            if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "libPath")
                                            {
                                                img.p_filePath = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }
                                            else if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "libFileName")
                                            {
                                                img.p_fileName = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }

                                        }
                                        // An entry is added even if it had neither a path nor a
                                        // file name.
                                        m_libImagesList.Add(img);
                                    }
                                }
                            }
                        }
                        // Same scan for programImages, using programPath and programFileName for
                        // each programImage.
                        for (int i = 0; i < n.ChildNodes.Count; i++)
                        {
                            if (n.ChildNodes[i].Name == "programImages")
                            {
                                for (int j = 0; j < n.ChildNodes[i].ChildNodes.Count; j++)
                                {
                                    if (n.ChildNodes[i].ChildNodes[j].Name == "programImage")
                                    {
                                        FTPFile img = new FTPFile();
                                        for (int k = 0; k < n.ChildNodes[i].ChildNodes[j].ChildNodes.Count; k++)
                                        {
                                            if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "programPath")
                                            {
                                                img.p_filePath = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }
                                            else if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "programFileName")
                                            {
                                                img.p_fileName = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }

                                        }
                                        m_programImagesList.Add(img);
                                    }
                                }
                            }

                        }
                        // Same scan for tarImages, using tarPath and tarFileName for each
                        // tarImage.
                        for (int i = 0; i < n.ChildNodes.Count; i++)
                        {
                            if (n.ChildNodes[i].Name == "tarImages")
                            {
                                for (int j = 0; j < n.ChildNodes[i].ChildNodes.Count; j++)
                                {
                                    if (n.ChildNodes[i].ChildNodes[j].Name == "tarImage")
                                    {
                                        FTPFile img = new FTPFile();
                                        for (int k = 0; k < n.ChildNodes[i].ChildNodes[j].ChildNodes.Count; k++)
                                        {
                                            if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "tarPath")
                                            {
                                                img.p_filePath = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }
                                            else if (n.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name == "tarFileName")
                                            {
                                                img.p_fileName = n.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            }

                                        }
                                        m_tarImagesList.Add(img);
                                    }
                                }
                            }

                        }
                    }
                }
                // Logs the parsed values through ToString, which hides the password.
                SingletonLogger.Logger.Log.Instance.LogMsg("WebConnection xml parameters: " + this.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch(Exception exp)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("WebConnection XML parse error: " + exp.Message, SingletonLogger.Logger.Log.Level.Error);
                // Parse errors reach callers as a plain Exception with only the message.
                throw new Exception(exp.Message);
            }
        }
        /// <summary>
        /// Builds a one-line summary of the parsed values for the log, without the image lists or
        /// the customer message.
        /// </summary>
        public override string ToString()
        {
            string s = "m_license = " + m_license;
            s += " m_server = " + m_server;
            s += " m_username = " + m_username;
            // Shows "***" when a password is set and nothing when it is null, so the log never
            // contains the password.
            s += " m_passwd = " + (m_passwd != null ? "***" : null);
            s += " m_fpgaPath = " + m_fpgaPath;
            s += " m_fpgaFilename = " + m_fpgaFilename;
            s += " m_kernelPath = " + m_kernelPath;
            s += " m_kernelFilename = " + m_kernelFilename;
            s += " m_firmwarePath = " + m_firmwarePath;
            s += " m_firmwareFilename = " + m_firmwareFilename;
            return s;
        }
        #endregion
        #region private Methods
        /// <summary>
        /// Resets the server, credential and file location fields through their properties.
        /// </summary>
        private void ClearParameters()
        {
            p_FirmwareFilename = null;
            p_FirmwarePath = null;
            p_KernelFilename = null;
            p_KernelPath = null;
            p_FpgaFilename = null;
            p_FpgaPath = null;
            p_Server = null;
            p_Username = null;
            p_Password = null;
        }
        #endregion
        #region properties
        /// <summary>
        /// Public read and write access to the parsed server data; setting these values has the
        /// same effect as a parse and overwrites it.
        /// </summary>
        public string p_Server
        {
            get { return m_server; }
            set { m_server = value; }
        }
        public string p_Password
        {
            get { return m_passwd; }
            set { m_passwd = value; }
        }
        public string p_Username
        {
            get { return m_username; }
            set { m_username = value; }
        }
        public string p_FirmwarePath
        {
            get { return m_firmwarePath; }
            set { m_firmwarePath = value; }
        }
        public string p_FirmwareFilename
        {
            get { return m_firmwareFilename; }
            set { m_firmwareFilename = value; }
        }
        public string p_KernelPath
        {
            get { return m_kernelPath; }
            set { m_kernelPath = value; }
        }
        public string p_KernelFilename
        {
            get { return m_kernelFilename; }
            set { m_kernelFilename = value; }
        }
        public string p_FpgaPath
        {
            get { return m_fpgaPath; }
            set { m_fpgaPath = value; }
        }
        public string p_FpgaFilename
        {
            get { return m_fpgaFilename; }
            set { m_fpgaFilename = value; }
        }
        /// <summary>
        /// Setting this lets ParseXMLParameters run on a reply that did not come from GetXMLFile.
        /// </summary>
        public string p_XMLResponse
        {
            get { return m_xml; }
            set { m_xml = value; }
        }
        public string p_customerMsg
        {
            get { return m_customerMsg; }
            set { m_customerMsg = value; }
        }

        /// <summary>
        /// Null until ParseXMLParameters has run once, and replaced by a new list on each parse.
        /// </summary>
        public List<FTPFile> p_libImageList
        {
            get { return m_libImagesList; }
            set { m_libImagesList = value; }
        }

        public List<FTPFile> p_programImageList
        {
            get { return m_programImagesList; }
            set { m_programImagesList = value; }
        }

        public List<FTPFile> p_tarImageList
        {
            get { return m_tarImagesList; }
            set { m_tarImagesList = value; }
        }

        #endregion
        #endregion
    }
}
