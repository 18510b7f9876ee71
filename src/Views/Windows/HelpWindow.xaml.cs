using System.Windows;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Shows the text it is given.
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow(string textParam)
        {
            InitializeComponent();
            tbHelpText.Text = textParam;
        }
    }
}
