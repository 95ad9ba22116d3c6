// Stand-in for the host program's device records and module constants.
namespace Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Message
{
    /// <summary>
    /// A device plugged into the host.
    /// </summary>
    public class Device
    {
        public int Product_ID { get; set; }

        public int Handle { get; set; }
    }
}

namespace Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Enums
{
    public static class Constants
    {
        public const string IXTELIN_HUE_MODULE = "Hue";
    }
}

namespace Ixtelin.Synapse3.Common
{
    using Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Message;

    public class DeviceInfo
    {
        private readonly Device _device;

        public DeviceInfo(Device device)
        {
            _device = device;
        }

        public Device ConvertDevice()
        {
            return _device;
        }
    }
}
