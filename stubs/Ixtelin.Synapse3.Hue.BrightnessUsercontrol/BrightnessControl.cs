// Stand-in for the host program's brightness control: a slider on the active profile's
// brightness.
using Ixtelin.Synapse3.Common;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.Hue.BrightnessUsercontrol
{
    public class BrightnessControl : UserControl
    {
        private readonly Slider _slider = new Slider { Minimum = 0, Maximum = 100 };

        public BrightnessControl()
        {
            _slider.ValueChanged += (sender, e) =>
            {
                var profile = ApplicationSetting.GetApplicationSettingInstance().ActiveProfile;
                if (profile != null) profile.Brightness = (int)e.NewValue;
            };
            Content = _slider;
        }

        public void OnLoad()
        {
            var profile = ApplicationSetting.GetApplicationSettingInstance().ActiveProfile;
            if (profile != null) _slider.Value = profile.Brightness;
        }
    }
}
