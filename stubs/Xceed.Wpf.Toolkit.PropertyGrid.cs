// Stand-in for the Xceed Extended WPF Toolkit PropertyGrid (not served by the package registry): only what
// Dash Editor uses. Lists the browsable public properties of SelectedObject by name, one row
// (PropertyItem) each: a check box for bool, a drop-down for enums and [ItemsSource] properties, a colour
// picker for colours, else a text box converted through the property's TypeConverter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public interface IItemsSource
    {
        ItemCollection GetValues();
    }

    /// <summary>
    /// In this stub the items are the bare values, with no display names, unlike the toolkit, whose
    /// ItemCollection holds Item entries that pair each value with a display name.
    /// </summary>
    public class ItemCollection : List<object>
    {
    }

    /// <summary>Shows the property as a drop-down of the values given by an IItemsSource type.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ItemsSourceAttribute : Attribute
    {
        public ItemsSourceAttribute(Type type) => Type = type;

        public Type Type { get; }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// In this stub the arguments carry no OldValue or NewValue, unlike the toolkit's
        /// PropertyValueChangedEventArgs, which gives both the old and the new value of the edited
        /// property.
        /// </summary>
        public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget) => ((PropertyValueChangedEventHandler)genericHandler)(genericTarget, this);
    }

    public class PropertyGrid : HostControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Rebuild(e.OldValue, e.NewValue)));
        public static readonly RoutedEvent SelectedObjectChangedEvent = EventManager.RegisterRoutedEvent("SelectedObjectChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(PropertyGrid));
        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent("PropertyValueChanged",
            RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        private readonly StackPanel _rows = new StackPanel();
        private readonly List<PropertyItem> _properties = new List<PropertyItem>();

        public PropertyGrid() => Child = new ScrollViewer { Content = _rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public event RoutedPropertyChangedEventHandler<object> SelectedObjectChanged
        {
            add => AddHandler(SelectedObjectChangedEvent, value);
            remove => RemoveHandler(SelectedObjectChangedEvent, value);
        }

        /// <summary>Raised when a row's editor writes a new value into SelectedObject; OriginalSource is that PropertyItem.</summary>
        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add => AddHandler(PropertyValueChangedEvent, value);
            remove => RemoveHandler(PropertyValueChangedEvent, value);
        }

        public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }

        /// <summary>The rows (PropertyItem) of the current SelectedObject.</summary>
        public IList Properties => _properties;

        /// <summary>
        /// In this stub SelectedProperty can only be set, and setting it only highlights the
        /// matching row's label, unlike the toolkit, where it is a property that can also be read.
        /// </summary>
        public object SelectedProperty
        {
            set
            {
                foreach (PropertyItem item in _properties)
                    item.IsSelected = item == value;
            }
        }

        /// <summary>Builds the rows of the new object before SelectedObjectChanged is raised.</summary>
        private void Rebuild(object oldValue, object newValue)
        {
            _rows.Children.Clear();
            _properties.Clear();
            if (newValue != null)
            {
                // In this stub the rows are sorted by display name alone, with no category groups,
                // search box or description panel, unlike the toolkit's PropertyGrid, whose
                // default view groups the rows by category.
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(newValue, new Attribute[] { BrowsableAttribute.Yes })
                    .Cast<PropertyDescriptor>().OrderBy(p => p.DisplayName))
                {
                    PropertyItem item = new PropertyItem(this, newValue, descriptor);
                    _properties.Add(item);
                    _rows.Children.Add(item);
                }
            }
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, SelectedObjectChangedEvent));
        }
    }

    /// <summary>One row of the grid: the property's display name and an editor bound to Value, itself bound to the property.</summary>
    public class PropertyItem : HostControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(PropertyItem));

        private readonly PropertyGrid _grid;
        private readonly TextBlock _label = new TextBlock { Padding = new Thickness(2), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly Control _editor;

        internal PropertyItem(PropertyGrid grid, object instance, PropertyDescriptor descriptor)
        {
            _grid = grid;
            PropertyName = descriptor.Name;
            _label.Text = descriptor.DisplayName;
            BindingMode mode = descriptor.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
            SetBinding(ValueProperty, new Binding(descriptor.Name) { Source = instance, Mode = mode, NotifyOnSourceUpdated = true });
            Binding.AddSourceUpdatedHandler(this, (s, e) => _grid.RaiseEvent(new PropertyValueChangedEventArgs(PropertyGrid.PropertyValueChangedEvent, this)));

            Type type = descriptor.PropertyType;
            ItemsSourceAttribute itemsSource = descriptor.Attributes[typeof(ItemsSourceAttribute)] as ItemsSourceAttribute;
            DependencyProperty target;
            IValueConverter converter = null;
            if (itemsSource != null || type.IsEnum)
            {
                _editor = new ComboBox { ItemsSource = itemsSource != null ? ((IItemsSource)Activator.CreateInstance(itemsSource.Type)).GetValues() : (IEnumerable)Enum.GetValues(type) };
                target = Selector.SelectedItemProperty;
            }
            else if (type == typeof(bool))
            {
                _editor = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                target = ToggleButton.IsCheckedProperty;
            }
            else if (type == typeof(Color) || type == typeof(Color?))
            {
                _editor = new ColorPicker { ColorMode = ColorMode.ColorCanvas };
                target = ColorPicker.SelectedColorProperty;
            }
            else
            {
                _editor = new TextBox { IsReadOnly = !descriptor.Converter.CanConvertFrom(typeof(string)) };
                _editor.KeyDown += (s, e) => { if (e.Key == Key.Enter) _editor.GetBindingExpression(TextBox.TextProperty).UpdateSource(); };
                target = TextBox.TextProperty;
                converter = new TextConverter(descriptor.Converter);
            }
            _editor.IsEnabled = !descriptor.IsReadOnly;
            _editor.Margin = new Thickness(1);
            _editor.SetBinding(target, new Binding("Value") { Source = this, Mode = mode, Converter = converter });

            Grid row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            Grid.SetColumn(_editor, 1);
            row.Children.Add(_label);
            row.Children.Add(_editor);
            Child = row;
        }

        public string PropertyName { get; }

        /// <summary>
        /// In this stub DisplayName can only be set, unlike the toolkit's PropertyItem, where it
        /// can also be read.
        /// </summary>
        public string DisplayName { set => _label.Text = value; }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public bool IsSelected
        {
            set
            {
                _label.Background = value ? SystemColors.HighlightBrush : null;
                _label.Foreground = value ? SystemColors.HighlightTextBrush : SystemColors.ControlTextBrush;
            }
        }

        /// <summary>Focus given to the row goes on to its editor; a row whose editor has the focus is the selected one.</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                _editor.Focus();
            _grid.SelectedProperty = this;
        }

        private class TextConverter : IValueConverter
        {
            private readonly TypeConverter _converter;

            public TextConverter(TypeConverter converter) => _converter = converter;

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null ? "" : _converter.ConvertToString(null, culture, value);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    return _converter.ConvertFromString(null, culture, (string)value);
                }
                catch (Exception)
                {
                    return DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
