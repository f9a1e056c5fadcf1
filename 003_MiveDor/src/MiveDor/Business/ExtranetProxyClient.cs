/*
 * Sends software and device update requests to the extranet service through one ExtranetProxy
 * built from the user's credentials. Each request is filled from application settings, the running
 * version, the licence serial and the update licence number. A non-OK response is turned into an
 * exception carrying the server's message.
 */
namespace MiveDor.Business
{
    using GARRALIA.SharedClasses;
    using GARRALIA.SharedClasses.Helpers;
    using MiveDor.License;
    using MiveDor.Properties;
    using SingletonLogger.Logger;
    using System;
    using WebserviceInterface;

    public class ExtranetProxyClient
    {
        private ExtranetProxy m_Extranet;
        private string m_UserName;
        private string m_Password;

        /// <summary>
        /// The proxy is built once per client from the credentials, the APPNAME app setting and the
        /// debug trace setting, and both request methods reuse it.
        /// </summary>
        public ExtranetProxyClient(string _UserName, string _Password)
        {
            this.m_UserName = _UserName;
            this.m_Password = _Password;
            this.m_Extranet = new ExtranetProxy(this.m_UserName, this.m_Password, General.GetAppSetting("APPNAME"), Settings.Default.Extranet_Debug_Trace_Enabled);
        }

        /// <summary>
        /// Asks for a device update, sending the requesting software, the software to update (same
        /// code and version) and the device description.
        /// </summary>
        public UpdateRequestResponse CreateDeviceUpdateRequest(GARRALIADeviceInfo _deviceInfo)
        {
            int appVersion = General.GetAppVersion();
            Log.Instance.LogMsg("Current software version: " + appVersion, Log.Level.Verbose);
            LicenseLogic logic = new LicenseLogic();
            HardwareUpdateRequest request = new HardwareUpdateRequest();
            request.environment = Settings.Default.App_Environment;
            request.requestingSoftwareInfo.softwareCode = Settings.Default.App_SoftwareCode;
            request.requestingSoftwareInfo.versionNo = appVersion;
            request.requestingSoftwareInfo.serialNo = LicenseLogic.p_Serial;
            request.requestingSoftwareInfo.licenseNo = Convert.ToInt64(LicenseLogic.p_UpdateLicenceNumber);
            request.updatingSoftwareInfo.softwareCode = Settings.Default.App_SoftwareCode;
            request.updatingSoftwareInfo.versionNo = General.GetAppVersion();
            request.deviceInfo = _deviceInfo;
            ExtranetResponse response = this.Extranet.CreateUpdateRequest(request);
            // On an OK status the first returned object is cast to UpdateRequestResponse; an empty
            // list or an object of another type would throw.
            if (response.status != ExtranetResponse.Status.OK)
            {
                throw new Exception(response.message);
            }
            return (UpdateRequestResponse) response.objects[0];
        }

        /// <summary>
        /// Works like the device request but leaves out the updating-software and device sections.
        /// </summary>
        public UpdateRequestResponse CreateSoftwareUpdateRequest()
        {
            int appVersion = General.GetAppVersion();
            Log.Instance.LogMsg("Current software version: " + appVersion, Log.Level.Verbose);
            SoftwareUpdateRequest request = new SoftwareUpdateRequest();
            request.environment = Settings.Default.App_Environment;
            request.requestingSoftwareInfo.softwareCode = Settings.Default.App_SoftwareCode;
            request.requestingSoftwareInfo.versionNo = appVersion;
            request.requestingSoftwareInfo.serialNo = LicenseLogic.p_Serial;
            request.requestingSoftwareInfo.licenseNo = Convert.ToInt64(LicenseLogic.p_UpdateLicenceNumber);
            ExtranetResponse response = this.Extranet.CreateUpdateRequest(request);
            if (response.status != ExtranetResponse.Status.OK)
            {
                throw new Exception(response.message);
            }
            return (UpdateRequestResponse) response.objects[0];
        }

        private ExtranetProxy Extranet
        {
            get
            {
                return this.m_Extranet;
            }
        }
    }
}
