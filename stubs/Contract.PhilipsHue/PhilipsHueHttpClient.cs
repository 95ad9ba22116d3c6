// Stand-in for the host's Philips Hue service, in process: it sees at most one bridge on the
// network (NetworkBridge), pairs it, and answers each request through PhilipsHueClient.
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Contract.PhilipsHue
{
    public class PhilipsHueHttpClient
    {
        private static HueBridge _pairedBridge = null;

        /// <summary>
        /// The bridge the service can see on the network; null for none. Shared by all clients,
        /// as they share the one service.
        /// </summary>
        public static HueBridge NetworkBridge { get; set; }

        public void Discover()
        {
            if (NetworkBridge == null)
            {
                Raise(PhilipsHueStatus.HARDWARE_NOT_FOUND);
            }
            else if (NetworkBridge == _pairedBridge)
            {
                QueryStatus();
            }
            else
            {
                Raise(PhilipsHueStatus.DISCOVERED_HUE);
            }
        }

        public void FindBridge(string ip)
        {
            if (!IPAddress.TryParse(ip, out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                Raise(PhilipsHueStatus.BRIDGE_ADDRESS_INVALID);
            }
            else if (NetworkBridge != null && NetworkBridge.IpAddress == ip)
            {
                Raise(PhilipsHueStatus.DISCOVERED_HUE);
            }
            else
            {
                Raise(PhilipsHueStatus.HARDWARE_NOT_FOUND);
            }
        }

        /// <summary>
        /// Pairs the visible bridge, or takes back control of the paired one; either way the host
        /// then drives the lights.
        /// </summary>
        public void Pair()
        {
            HueBridge bridge = NetworkBridge;
            if (bridge == null)
            {
                Raise(PhilipsHueStatus.HARDWARE_NOT_FOUND);
                return;
            }
            bridge.IsBridgeLightingEnabled = false;
            if (bridge == _pairedBridge)
            {
                Raise(PhilipsHueStatus.EMPTY);
                return;
            }
            _pairedBridge = bridge;
            Raise(bridge.Groups.Count == 0 ? PhilipsHueStatus.NO_GROUP_FOUND : PhilipsHueStatus.AUTHORIZING_PAIRED);
        }

        public void Unpair()
        {
            _pairedBridge = null;
            Raise(PhilipsHueStatus.DISCOVERED_HUE_COMPLETED);
        }

        public void Abort()
        {
            Raise(PhilipsHueStatus.EXIT_PAIRING_MODE);
        }

        public void QueryStatus()
        {
            HueBridge bridge = _pairedBridge;
            if (bridge == null)
            {
                Raise(PhilipsHueStatus.HARDWARE_NOT_FOUND);
            }
            else
            {
                Raise(bridge.IsBridgeLightingEnabled ? PhilipsHueStatus.DONE_COMPLETE : PhilipsHueStatus.ACTIVATION_DONE_COMPLETED);
            }
        }

        public void SelectGroup(HueGroup group)
        {
            _pairedBridge.SelectedGroupId = group.Id;
            Raise(PhilipsHueStatus.WHITE_BALANCE_COLOR);
        }

        public void PutIsBridgeLightingEnabled(bool isEnabled)
        {
            HueBridge bridge = _pairedBridge;
            if (bridge != null)
            {
                bridge.IsBridgeLightingEnabled = isEnabled;
            }
        }

        public Task PutIsBridgeLightingEnabledAsync(bool isEnabled)
        {
            return Task.Run(() => PutIsBridgeLightingEnabled(isEnabled));
        }

        public HueBridge GetBridge()
        {
            return _pairedBridge;
        }

        private static void Raise(PhilipsHueStatus status)
        {
            PhilipsHueClient.Instance().RaiseStatus(status);
        }
    }
}
