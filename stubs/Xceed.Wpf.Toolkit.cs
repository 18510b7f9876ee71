// Stand-in for the Xceed Extended WPF Toolkit (not served by the package registry): only what Dash Editor uses.
// Plain controls whose look is built in code (no themes): colour canvas, colour picker, integer up/down.
// No other public type lives in Xceed.Wpf.Toolkit: a name also found in System.Windows (MessageBox,
// WindowState...) would make the app's unqualified uses ambiguous.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit.Core;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]

namespace Xceed.Wpf.Toolkit.Core
{
    /// <summary>A control showing one element built in code, in place of a template.</summary>
    public abstract class HostControl : Control
    {
        private UIElement _child;

        protected HostControl() => Focusable = false;

        protected UIElement Child
        {
            get { return _child; }
            set
            {
                if (_child != null)
                    RemoveVisualChild(_child);
                _child = value;
                AddVisualChild(value);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => _child == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child?.Measure(constraint);
            return _child?.DesiredSize ?? new Size();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _child?.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    /// <summary>Base of the colour controls: every change of SelectedColor, also from code, raises SelectedColorChanged.</summary>
    public abstract class ColorControl : HostControl
    {
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorControl));
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                ((ColorControl)d).ShowColor((Color?)e.NewValue);
                ((ColorControl)d).RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent));
            }));

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public Color? SelectedColor { get => (Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }

        protected abstract void ShowColor(Color? color);
    }
}

namespace Xceed.Wpf.Toolkit
{
    public enum ColorMode
    {
        ColorPalette,
        ColorCanvas
    }

    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color? Color { get; }
        public string Name { get; }
    }

    /// <summary>Edits a colour with one slider per channel (A, R, G, B).</summary>
    public class ColorCanvas : ColorControl
    {
        private readonly Slider[] _channels = new Slider[4];
        private readonly Rectangle _preview = new Rectangle { Height = 24, Stroke = Brushes.Gray, Margin = new Thickness(2) };
        private bool _showing;

        /// <summary>
        /// This ColorCanvas has only four A, R, G, B sliders, their numbers and a preview strip.
        /// The real Xceed ColorCanvas also has a colour spectrum area, a spectrum slider and a hex
        /// text box.
        /// </summary>
        public ColorCanvas()
        {
            Grid grid = new Grid { Width = 260, Margin = new Thickness(4) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            for (int i = 0; i < 5; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < 4; i++)
            {
                Slider slider = new Slider { Maximum = 255, Value = i == 0 ? 255 : 0, IsSnapToTickEnabled = true, TickFrequency = 1, Margin = new Thickness(2) };
                TextBlock number = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                number.SetBinding(TextBlock.TextProperty, new Binding("Value") { Source = slider });
                slider.ValueChanged += (s, e) =>
                {
                    if (!_showing)
                        SelectedColor = Color.FromArgb((byte)_channels[0].Value, (byte)_channels[1].Value, (byte)_channels[2].Value, (byte)_channels[3].Value);
                };
                _channels[i] = slider;
                Place(grid, new TextBlock { Text = "ARGB".Substring(i, 1), VerticalAlignment = VerticalAlignment.Center }, i, 0, 1);
                Place(grid, slider, i, 1, 1);
                Place(grid, number, i, 2, 1);
            }
            Place(grid, _preview, 4, 0, 3);
            Child = grid;
        }

        private static void Place(Grid grid, UIElement element, int row, int column, int span)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, span);
            grid.Children.Add(element);
        }

        protected override void ShowColor(Color? color)
        {
            _showing = true;
            if (color.HasValue)
            {
                Color c = color.Value;
                _channels[0].Value = c.A;
                _channels[1].Value = c.R;
                _channels[2].Value = c.G;
                _channels[3].Value = c.B;
            }
            _preview.Fill = color.HasValue ? new SolidColorBrush(color.Value) : null;
            _showing = false;
        }
    }

    /// <summary>
    /// Picks a colour from AvailableColors (a drop-down of swatches, with their names when DisplayColorAndName);
    /// in ColorCanvas mode a "..." button also opens a ColorCanvas for any colour.
    /// </summary>
    public class ColorPicker : ColorControl
    {
        private readonly Rectangle _swatch = new Rectangle { Width = 20, Stroke = Brushes.Gray, Margin = new Thickness(2) };
        private readonly ComboBox _list = new ComboBox();
        private readonly ToggleButton _more = new ToggleButton { Content = "...", Width = 22, Visibility = Visibility.Collapsed };
        private readonly ColorCanvas _canvas = new ColorCanvas();
        private ObservableCollection<ColorItem> _availableColors;
        private bool _displayColorAndName;

        public ColorPicker()
        {
            Popup popup = new Popup { PlacementTarget = _more, StaysOpen = false };
            popup.Child = new Border { Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = _canvas };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = _more, Mode = BindingMode.TwoWay });
            _canvas.SelectedColorChanged += (s, e) => { SelectedColor = _canvas.SelectedColor; e.Handled = true; };
            _list.SelectionChanged += (s, e) =>
            {
                if (_list.SelectedItem is ComboBoxItem item)
                    SelectedColor = ((ColorItem)item.Tag).Color;
            };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_swatch, Dock.Left);
            DockPanel.SetDock(_more, Dock.Right);
            panel.Children.Add(_swatch);
            panel.Children.Add(_more);
            panel.Children.Add(popup);
            panel.Children.Add(_list);
            Child = panel;
            AvailableColors = new ObservableCollection<ColorItem>(typeof(Colors).GetProperties()
                .Select(p => new ColorItem((Color)p.GetValue(null), p.Name)));
        }

        public ObservableCollection<ColorItem> AvailableColors
        {
            set
            {
                if (_availableColors != null)
                    _availableColors.CollectionChanged -= AvailableColorsChanged;
                _availableColors = value;
                _availableColors.CollectionChanged += AvailableColorsChanged;
                FillList();
            }
        }

        /// <summary>
        /// This property can only be set, and it is not bindable, like DisplayColorAndName and
        /// AvailableColors. In the real ColorPicker all three are dependency properties that can be
        /// read and bound.
        /// </summary>
        public ColorMode ColorMode
        {
            set
            {
                _more.Visibility = value == ColorMode.ColorCanvas ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool DisplayColorAndName
        {
            set
            {
                _displayColorAndName = value;
                FillList();
            }
        }

        private void AvailableColorsChanged(object sender, NotifyCollectionChangedEventArgs e) => FillList();

        private void FillList()
        {
            _list.Items.Clear();
            foreach (ColorItem color in _availableColors)
            {
                StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
                content.Children.Add(new Rectangle { Width = 16, Height = 16, Stroke = Brushes.Gray, Fill = color.Color.HasValue ? new SolidColorBrush(color.Color.Value) : null });
                if (_displayColorAndName)
                    content.Children.Add(new TextBlock { Text = color.Name, Margin = new Thickness(4, 0, 0, 0) });
                _list.Items.Add(new ComboBoxItem { Content = content, Tag = color, ToolTip = color.Name });
            }
            ShowColor(SelectedColor);
        }

        protected override void ShowColor(Color? color)
        {
            _swatch.Fill = color.HasValue ? new SolidColorBrush(color.Value) : null;
            _canvas.SelectedColor = color;
            _list.SelectedItem = _list.Items.OfType<ComboBoxItem>().FirstOrDefault(i => ((ColorItem)i.Tag).Color == color);
        }
    }

    /// <summary>A text box for a whole number with up/down buttons; an empty text clears Value.</summary>
    public class IntegerUpDown : HostControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((IntegerUpDown)d).ShowValue(), (d, value) => ((IntegerUpDown)d).Clamp((int?)value)));

        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private int _minimum = int.MinValue;
        private int _maximum = int.MaxValue;

        public IntegerUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            // Steps by a fixed 1, since this stub has no Increment property, unlike the real
            // IntegerUpDown.
            up.Click += (s, e) => Value = Value.HasValue && Value.Value < _maximum ? Value.Value + 1 : (Value ?? 0);
            down.Click += (s, e) => Value = Value.HasValue && Value.Value > _minimum ? Value.Value - 1 : (Value ?? 0);
            UniformGrid buttons = new UniformGrid { Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            _text.LostFocus += (s, e) => ReadText();
            _text.KeyDown += (s, e) => { if (e.Key == Key.Enter) ReadText(); };
            Child = panel;
        }

        public int? Value { get => (int?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>
        /// This property and Maximum can only be set, and they are not bindable. In the real
        /// IntegerUpDown, Minimum and Maximum are dependency properties that can be read and bound.
        /// </summary>
        public int Minimum { set { _minimum = value; CoerceValue(ValueProperty); } }

        public int Maximum { set { _maximum = value; CoerceValue(ValueProperty); } }

        public string Text { set { _text.Text = value; ReadText(); } }

        private object Clamp(int? value) => value.HasValue ? Math.Max(_minimum, Math.Min(_maximum, value.Value)) : value;

        private void ReadText()
        {
            if (_text.Text.Trim().Length == 0)
                Value = null;
            else if (int.TryParse(_text.Text, out int value))
                Value = value;
            ShowValue();
        }

        private void ShowValue() => _text.Text = Value?.ToString() ?? "";
    }
}
