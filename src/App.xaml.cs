using System.Windows;

namespace DashEditor
{
    public partial class App : Application
    {
    }
}
