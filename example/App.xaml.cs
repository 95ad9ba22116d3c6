using System.Windows;

namespace Ixtelin.Synapse3.Hue.Example
{
    public partial class App : Application
    {
    }
}
