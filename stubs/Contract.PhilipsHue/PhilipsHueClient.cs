// Stand-in for the host's Philips Hue service: the one client per process through which the
// service sends its statuses back.
using System;
using System.Threading.Tasks;

namespace Contract.PhilipsHue
{
    public class PhilipsHueClient
    {
        private static readonly PhilipsHueClient _instance = new PhilipsHueClient();

        public event Action<PhilipsHueStatus> OnStatusChanged;

        private PhilipsHueClient()
        {
        }

        public static PhilipsHueClient Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Raises the status afterwards on a thread-pool thread, as the service answers later.
        /// </summary>
        internal void RaiseStatus(PhilipsHueStatus status)
        {
            Task.Run(() => OnStatusChanged?.Invoke(status));
        }
    }
}
