// Stand-in for the host program's application settings, shared by the host and its plugins.
using Contract.Common;
using Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Message;
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public class ApplicationSetting
    {
        public static ApplicationSetting _instance = new ApplicationSetting();

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            return _instance;
        }

        public bool WindowsHighContrastTheme { get; set; }

        public List<Device> PlugedDevices { get; } = new List<Device>();

        public DeviceInfo CurrentDevice { get; set; }

        public Profile ActiveProfile { get; set; }
    }
}
