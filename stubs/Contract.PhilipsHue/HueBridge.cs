// Stand-in for the host's Philips Hue service contract: what the service reports about a bridge
// and its groups.
using System.Collections.Generic;

namespace Contract.PhilipsHue
{
    public class HueBridge
    {
        public string Name { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// True while the bridge drives its own lights; false while the host drives them.
        /// </summary>
        public bool IsBridgeLightingEnabled { get; set; }

        public List<HueGroup> Groups { get; set; } = new List<HueGroup>();

        public string SelectedGroupId { get; set; }
    }

    public class HueGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
