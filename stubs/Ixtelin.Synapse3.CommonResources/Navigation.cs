// Stand-in for the host program's navigation: the interface a plugin page implements, and the
// history of the pages the user went through.
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public interface CommonNavigationalPropertiesInterface
    {
        bool IsMouseDown { get; set; }

        bool IsMouseUp { get; set; }

        bool IsFirstRun { get; set; }

        int IsBackForward { get; set; }

        int SelectedTab { set; }

        string SelectedGrid { set; }
    }

    public class UserNavigationModel
    {
        public string MenuItem { get; set; }

        public string SubMenuItem { get; set; }

        public int SubMenuItemIndex { get; set; }

        public bool IsCurrent { get; set; }

        public string DeviceName { get; set; }
    }

    public class UserNavigationHistory
    {
        private static readonly UserNavigationHistory _instance = new UserNavigationHistory();

        public static UserNavigationHistory GetInstance()
        {
            return _instance;
        }

        public List<UserNavigationModel> UserNavigation { get; } = new List<UserNavigationModel>();

        public bool IsHistoryUpdate { get; set; }
    }
}
