// Stand-in for the host program's tab item.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.CommonResources.Common
{
    public class RzTabItem : TabItem
    {
    }
}
