using System.Xml;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;
using Xunit;

namespace GARRALIA.Tests
{
    public class SharedClassesTests
    {
        [Fact]
        public void DeviceTypeFromEquipmentNumber()
        {
            DeviceTypeInfo info = new DeviceTypeInfo(562000123);
            Assert.Equal(DeviceType.LEAKCheckerDORDANOR, info.p_DeviceType);
        }
    }
}
