using System;
using System.Configuration;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using WebserviceInterface;
using Xunit;

namespace GARRALIA.Tests
{
    /// <summary>
    /// MiveDor updates against the extranet and FTP stand-ins (bash stubs/start-standins.sh) on STANDIN_IP.
    /// </summary>
    public class MiveDorUpdateTests
    {
        static readonly string Ip = System.Environment.GetEnvironmentVariable("STANDIN_IP") ?? "127.0.0.1";

        /// <summary>Points the app setting Extranet.URL_BASE at the stand-in (or at nothing).</summary>
        internal static void SetExtranet(bool live)
        {
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = "none.config" }, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Add("Extranet.URL_BASE", "http://" + Ip + (live ? ":8380/" : ":9/"));
            GARRALIA.SharedClasses.Helpers.General.GetAppSetting("Extranet.URL_BASE", config);
        }

        [Fact]
        public void ExtranetComputesRequiredFromVersions()
        {
            SetExtranet(true);
            ExtranetProxy proxy = new ExtranetProxy("", "", "MiveDor", false);
            HardwareUpdateRequest request = Factory.getDummyHardwareUpdateRequest(9);
            request.deviceInfo.p_KernelVersionNo = 2006;
            request.deviceInfo.p_FpgaVersionNo = 70;
            request.deviceInfo.p_FirmwareVersionNo = 1;
            UpdateRequestResponse answer = (UpdateRequestResponse)proxy.CreateUpdateRequest(request).objects[0];
            Assert.Equal(2, answer.updateImages.Count);
            Assert.False(answer.updateImages.Find(i => i.imageType == UpdateImageType.KERNEL).updateRequired);
            Assert.True(answer.updateImages.Find(i => i.imageType == UpdateImageType.FIRMWARE).updateRequired);
            Assert.Equal("/sbin/garralia270app", answer.updateImages[1].fullTargetFilePath);

            SoftwareUpdateRequest sw = new SoftwareUpdateRequest();
            sw.environment = GARRALIA.SharedClasses.Enums.Environment.DEV;
            Assert.Empty(((UpdateRequestResponse)proxy.CreateUpdateRequest(sw).objects[0]).updateImages);
        }
    }
}
