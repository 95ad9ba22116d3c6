using Contract.PhilipsHue;
using Ixtelin.Synapse3.Logging;
using System.ComponentModel;
using System.Linq;

namespace Ixtelin.Synapse3.HueViewModel
{
    /// <summary>
    /// MainControl's DataContext: the paired bridge as the Hue service reports it, and the group
    /// that cmbGroup shows.
    /// </summary>
    public class HueViewModel : INotifyPropertyChanged
    {
        private HueBridge _bridge = null;
        private HueGroup _selectedGroup = null;
        private PhilipsHueHttpClient _client = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// False while a change comes from code and not from the user, so MainControl's handlers
        /// do not send it back to the service.
        /// </summary>
        public bool IsUICall { get; set; }

        public HueBridge Bridge
        {
            get
            {
                return _bridge;
            }
            set
            {
                if (_bridge == value) return;
                _bridge = value;
                OnPropertyChanged(nameof(Bridge));
                OnPropertyChanged(nameof(IsBridgeLightingEnabled));
            }
        }

        /// <summary>
        /// True without a bridge, since then the host drives nothing.
        /// </summary>
        public bool IsBridgeLightingEnabled
        {
            get
            {
                return _bridge?.IsBridgeLightingEnabled ?? true;
            }
        }

        public HueGroup SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                if (_selectedGroup == value) return;
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        /// <summary>
        /// Reads the paired bridge through the client and keeps the client for SelectGroup;
        /// false when no bridge is paired.
        /// </summary>
        public bool GetBridge(PhilipsHueHttpClient client)
        {
            _client = client;
            Bridge = client.GetBridge();
            return Bridge != null;
        }

        /// <summary>
        /// Selects the group the service reports as selected, else the bridge's first group, else
        /// none. IsUICall is false meanwhile, so cmbGroup_SelectionChanged does not send the group
        /// back to the service.
        /// </summary>
        public void SelectGroup(PhilipsHueStatus status)
        {
            RzLogger.WriteLine("HueViewModel.SelectGroup: " + status);
            Bridge = _client?.GetBridge();
            bool isUICall = IsUICall;
            IsUICall = false;
            SelectedGroup = Bridge?.Groups.FirstOrDefault(g => g.Id == Bridge.SelectedGroupId) ?? Bridge?.Groups.FirstOrDefault();
            IsUICall = isUICall;
        }

        public void NotifyProperties()
        {
            OnPropertyChanged(nameof(IsUICall));
            OnPropertyChanged(nameof(Bridge));
            OnPropertyChanged(nameof(IsBridgeLightingEnabled));
            OnPropertyChanged(nameof(SelectedGroup));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
