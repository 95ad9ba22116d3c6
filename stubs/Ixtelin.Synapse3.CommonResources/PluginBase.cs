// Stand-in for the host program's plugin base class: the host creates the plugin, starts it,
// shows its page and stops it.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.Configurator.Plugins
{
    public abstract class PluginBase
    {
        public abstract UserControl GetUiContent();

        public virtual void OnPluginStart()
        {
        }

        public virtual void OnPluginStop()
        {
        }
    }
}
