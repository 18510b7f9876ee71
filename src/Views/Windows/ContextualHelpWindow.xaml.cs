using System.Windows;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Shows the HTML page it is given.
    /// </summary>
    public partial class ContextualHelpWindow : Window
    {
        public ContextualHelpWindow(string html)
        {
            InitializeComponent();
            wbHelp.NavigateToString(html);
        }
    }
}
