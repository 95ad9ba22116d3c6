// Stand-in for the host program's lighting effects panel: it shows which profile is active.
using Ixtelin.Synapse3.Common;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CombinedLightingEffects
{
    public class CombinedLightingEffects : UserControl
    {
        private readonly TextBlock _profileName = new TextBlock();

        public CombinedLightingEffects()
        {
            Content = _profileName;
        }

        public void OnLoad()
        {
            _profileName.Text = ApplicationSetting.GetApplicationSettingInstance().ActiveProfile?.Name;
        }
    }
}
