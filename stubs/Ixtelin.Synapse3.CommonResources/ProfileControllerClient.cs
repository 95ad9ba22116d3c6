// Stand-in for the host program's profile service: one active profile for each device handle,
// made on first ask.
using System.Collections.Generic;

namespace Contract.Common
{
    public class Profile
    {
        public string Name { get; set; }

        public int Brightness { get; set; }
    }

    public class ProfileControllerClient
    {
        private static readonly Dictionary<int, Profile> _activeProfiles = new Dictionary<int, Profile>();

        public Profile GetActiveProfileByDeviceHandle(int handle)
        {
            lock (_activeProfiles)
            {
                if (!_activeProfiles.TryGetValue(handle, out Profile profile))
                {
                    profile = new Profile { Name = "Default", Brightness = 100 };
                    _activeProfiles[handle] = profile;
                }
                return profile;
            }
        }
    }
}
