// Stand-in for MahApps.Metro (not served by the package registry): only what Dash Editor uses.
// MetroWindow is a plain Window; ShowMessageAsync shows a small modal window with the requested buttons.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary
    }

    public enum MessageDialogResult
    {
        Canceled = -1,
        Negative = 0,
        Affirmative = 1,
        FirstAuxiliary
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }
        public string NegativeButtonText { get; set; }
        public string FirstAuxiliaryButtonText { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Shows the message modally once the caller has returned to the dispatcher (the caller goes on
        /// until it awaits, as with the real in-window dialog) and gives the button pressed;
        /// closing the window without a button gives Canceled.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            MessageDialogResult result = MessageDialogResult.Canceled;
            Window dialog = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 300,
                MaxWidth = 600,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            void AddButton(string text, MessageDialogResult value)
            {
                Button button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(5), IsDefault = buttons.Children.Count == 0 };
                button.Click += (s, e) => { result = value; dialog.Close(); };
                buttons.Children.Add(button);
            }
            AddButton(settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
            if (style != MessageDialogStyle.Affirmative)
                AddButton(settings.NegativeButtonText, MessageDialogResult.Negative);
            if (style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary)
                AddButton(settings.FirstAuxiliaryButtonText, MessageDialogResult.FirstAuxiliary);

            StackPanel content = new StackPanel { Margin = new Thickness(10) };
            content.Children.Add(new TextBlock { Text = title, FontSize = 16, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            content.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 10) });
            content.Children.Add(buttons);
            dialog.Content = content;

            return window.Dispatcher.InvokeAsync(() =>
            {
                dialog.Owner = window;
                dialog.ShowDialog();
                return result;
            }).Task;
        }
    }
}
