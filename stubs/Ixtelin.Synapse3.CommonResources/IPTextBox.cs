// Stand-in for the host program's IP address box: four boxes, one for each part of an IPv4
// address.
using System.Linq;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CommonResources
{
    public class IPTextBox : UserControl
    {
        private readonly TextBox[] _parts = new TextBox[4];

        public IPTextBox()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < _parts.Length; i++)
            {
                _parts[i] = new TextBox { Width = 40, MaxLength = 3 };
                panel.Children.Add(_parts[i]);
            }
            Content = panel;
        }

        /// <summary>
        /// The four parts joined with '.'; empty while any part is empty. "..." clears them.
        /// </summary>
        public string Address
        {
            get
            {
                if (_parts.Any(p => p.Text.Length == 0)) return string.Empty;
                return string.Join(".", _parts.Select(p => p.Text));
            }
            set
            {
                string[] values = (value ?? string.Empty).Split('.');
                for (int i = 0; i < _parts.Length; i++)
                {
                    _parts[i].Text = i < values.Length ? values[i] : string.Empty;
                }
            }
        }
    }
}
