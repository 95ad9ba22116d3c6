/*
 * Wraps one MainControl panel as a Synapse plugin: the panel is built at construction, returned as
 * the UI, initialized after the base start logic runs, and released on stop.
 */
using Ixtelin.Synapse3.Configurator.Plugins;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Ixtelin.Synapse3.Hue
{
    public class RzSynapseHue : PluginBase
    {
        private MainControl _Panel = null;
        public RzSynapseHue() : base()
        {
            _Panel = new MainControl();
        }

        public override UserControl GetUiContent()
        {
            return _Panel;
        }

        public override void OnPluginStart()
        {
            base.OnPluginStart();
            _Panel.InitializePlugin();
        }

        public override void OnPluginStop()
        {
            _Panel = null;
            base.OnPluginStop();
        }

        /// <summary>
        /// Valid only before OnPluginStop, which nulls the panel.
        /// </summary>
        public Dispatcher GetDispatcher()
        {
            return _Panel.Dispatcher;
        }
    }
}
