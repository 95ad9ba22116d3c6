using Contract.PhilipsHue;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Message;
using System.Collections.Generic;
using System.Windows;

namespace Ixtelin.Synapse3.Hue.Example
{
    /// <summary>
    /// Does the host program's part: plugs in the Hue device, puts a bridge on the stand-in
    /// service's network, then starts the plugin and shows its page.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly RzSynapseHue _plugin;

        public MainWindow()
        {
            InitializeComponent();
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.Add(new Device { Product_ID = 0x301, Handle = 1 });
            PhilipsHueHttpClient.NetworkBridge = new HueBridge
            {
                Name = "Hue Bridge",
                IpAddress = "127.0.0.1",
                IsBridgeLightingEnabled = true,
                Groups = new List<HueGroup>
                {
                    new HueGroup { Id = "1", Name = "Living room" },
                    new HueGroup { Id = "2", Name = "Desk" }
                }
            };
            _plugin = new RzSynapseHue();
            _plugin.OnPluginStart();
            pluginContent.Content = _plugin.GetUiContent();
            Closed += (sender, e) => _plugin.OnPluginStop();
        }
    }
}
