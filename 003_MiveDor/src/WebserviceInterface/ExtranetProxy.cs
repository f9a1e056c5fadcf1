/*
 * Sends update requests to the extranet and parses the XML answer. Each public overload fills a
 * form with its request type, and the hardware overload adds the device's version numbers. Send
 * adds credentials and the requesting software's details, then posts the form to the address built
 * from the Extranet.URL_BASE setting. It reads the answer's status and message, and the
 * update_request element if present. That element becomes an UpdateRequestResponse in objects,
 * with one UpdateImage per update_image child in document order.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Xml;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using SingletonLogger.Logger;

namespace WebserviceInterface
{
    /// <summary>
    /// Client of the extranet's update service: posts an update request to the app setting
    /// Extranet.URL_BASE and reads the XML answer into an ExtranetResponse whose objects[0]
    /// is the UpdateRequestResponse with its update images.
    /// </summary>
    public class ExtranetProxy
    {
        private string m_UserName;
        private string m_Password;
        private string m_AppName;
        /// <summary>
        /// When set, Send logs every raw answer at Verbose level.
        /// </summary>
        private bool m_DebugTrace;

        public ExtranetProxy(string _UserName, string _Password, string _AppName, bool _DebugTrace)
        {
            m_UserName = _UserName;
            m_Password = _Password;
            m_AppName = _AppName;
            m_DebugTrace = _DebugTrace;
        }

        /// <summary>
        /// Asks which images the device of the request needs.
        /// </summary>
        public ExtranetResponse CreateUpdateRequest(HardwareUpdateRequest _request)
        {
            NameValueCollection fields = new NameValueCollection();
            fields["type"] = "hardware";
            fields["equipment_no"] = _request.deviceInfo.p_EquipmentNr.ToString();
            fields["pcb_issue"] = _request.deviceInfo.p_PcbIssue.ToString();
            fields["kernel_version_no"] = _request.deviceInfo.p_KernelVersionNo.ToString();
            fields["fpga_version_no"] = _request.deviceInfo.p_FpgaVersionNo.ToString();
            fields["firmware_version_no"] = _request.deviceInfo.p_FirmwareVersionNo.ToString();
            fields["uboot_version_no"] = _request.deviceInfo.p_UbootVersionNo.ToString();
            // Enum codes are sent as numbers, not as names.
            fields["updating_software_code"] = ((int)_request.updatingSoftwareInfo.softwareCode).ToString();
            fields["updating_version_no"] = _request.updatingSoftwareInfo.versionNo.ToString();
            return Send(_request, fields);
        }

        /// <summary>
        /// Asks whether a newer version of the requesting software exists.
        /// </summary>
        public ExtranetResponse CreateUpdateRequest(SoftwareUpdateRequest _request)
        {
            NameValueCollection fields = new NameValueCollection();
            // Asking about software needs nothing beyond the common fields that Send adds.
            fields["type"] = "software";
            return Send(_request, fields);
        }

        private ExtranetResponse Send(UpdateRequest _request, NameValueCollection _fields)
        {
            // Indexer assignments replace any field of the same name set earlier.
            _fields["user"] = m_UserName;
            _fields["password"] = m_Password;
            _fields["app_name"] = m_AppName;
            _fields["environment"] = _request.environment.ToString();
            _fields["software_code"] = ((int)_request.requestingSoftwareInfo.softwareCode).ToString();
            _fields["version_no"] = _request.requestingSoftwareInfo.versionNo.ToString();
            _fields["serial_no"] = _request.requestingSoftwareInfo.serialNo.ToString();
            _fields["license_no"] = _request.requestingSoftwareInfo.licenseNo.ToString();

            // The suffix is appended directly, so the setting itself must supply any separating
            // slash.
            string url = GARRALIA.SharedClasses.Helpers.General.GetAppSetting("Extranet.URL_BASE") + "update_request";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (WebClient client = new WebClient())
            {
                // UploadValues posts the fields as a form and blocks until the whole answer
                // arrives. The answer is decoded as UTF-8 regardless of the charset the server
                // declares.
                doc.LoadXml(System.Text.Encoding.UTF8.GetString(client.UploadValues(url, _fields)));
            }
            if (m_DebugTrace)
            {
                Log.Instance.LogMsg("Extranet " + url + " answered: " + doc.OuterXml, Log.Level.Verbose);
            }

            ExtranetResponse response = new ExtranetResponse();
            response.xmlDocs.Add(doc);
            // Enum.Parse needs the exact name of a Status member and throws otherwise; a missing
            // status or message element also throws.
            response.status = (ExtranetResponse.Status)Enum.Parse(typeof(ExtranetResponse.Status), doc.SelectSingleNode("/response/status").InnerText);
            response.message = doc.SelectSingleNode("/response/message").InnerText;
            XmlElement data = (XmlElement)doc.SelectSingleNode("/response/output/data/update_request");
            // Without this element objects stays empty, so callers reading objects[0] must check
            // its count first.
            if (data != null)
            {
                UpdateRequestResponse updateResponse = new UpdateRequestResponse();
                // GetAttribute returns an empty string for an absent attribute, and
                // Convert.ToInt32 throws on it.
                updateResponse.id = Convert.ToInt32(data.GetAttribute("id"));
                updateResponse.statusCode = data.GetAttribute("status_code");
                // Only the text 1 counts as true, here and for update_required.
                updateResponse.isValid = data.GetAttribute("is_valid") == "1";
                updateResponse.statusText = data.GetAttribute("status_text");
                updateResponse.friendlyMessage = data.GetAttribute("friendly_message");
                updateResponse.pcbIssue = Convert.ToInt32(data.GetAttribute("pcb_issue"));
                foreach (XmlElement node in data.SelectNodes("update_image"))
                {
                    UpdateImage image = new UpdateImage(_request, Converters.toUpdateImageType(node.GetAttribute("type")),
                        Convert.ToInt32(node.GetAttribute("version")), node.GetAttribute("file_name"), node.GetAttribute("file_path"));
                    image.updateRequired = node.GetAttribute("update_required") == "1";
                    image.ftpHost = node.GetAttribute("ftp_host");
                    image.ftpUserName = node.GetAttribute("ftp_user");
                    image.ftpPassword = node.GetAttribute("ftp_password");
                    updateResponse.updateImages.Add(image);
                }
                response.objects.Add(updateResponse);
            }
            return response;
        }
    }
}
