/*
 * Main editor window: it ties one Document model to a ScreenView canvas, the screen-thumbnail
 * list, two Xceed property grids and the menus. The constructor sets up logging, folders, the
 * document and the UI language, subscribes to document and canvas events, then opens the
 * configuration dialog once the window has rendered. Selecting an object on the canvas swaps the
 * tools panel for the properties panel and loads the object's XapParent into _propertyGrid. Edits
 * there are copied back into packed colour ints or relink the simulation slider. Toolbox buttons
 * record an ObjectType on mouse-down and dropComponent places it on currentScreen on mouse-up.
 * Screen copy, delete and move act on rightClickedScreen, which the thumbnail context menu sets.
 */
using DashEditor.Model;
using DashEditor.Model.DisplayObjects;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.ViewModel;
using DashEditor.Views;
using DashEditor.Views.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit;
using System.Globalization;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace DashEditor
{
    public partial class MainWindow : MetroWindow
    {
        #region Private fields
        private static Mutex _Singleton = new Mutex(true, "Dash Editor New");
        /// <summary>
        /// The model shared by this window and the editor dialogs that receive this window. It is
        /// built in the constructor from _ScreenView, so the view must exist first.
        /// </summary>
        public Document _document;
        /// <summary>
        /// The canvas that shows the objects of one screen at a time. It is created with the field
        /// so the constructor can hand it to the Document and then add it to ScreenViewGrid.
        /// </summary>
        public ScreenView _ScreenView = new ScreenView();

        /// <summary>
        /// Set by the thumbnail right-click handler before its context menu items fire.
        /// DuplicateScreen and DeleteScreen clear it after use; the move handlers read it and leave
        /// it set.
        /// </summary>
        private GalvozaScreenThumbnail rightClickedScreen;
        /// <summary>
        /// Screen that receives dropped components. Tile clicks, the move handlers and
        /// UpdateMenuItemActivationAndCurrentScreen set it; that method resets it to null when the
        /// situation has no screens.
        /// </summary>
        private GalvozaScreenThumbnail currentScreen = null;
        //this variable will store the clicked element type (label, digit, barGraph, ProgressBar, gauge, logo, frame, mask, needle)
        //this variable is modified by the mouse left DOWN event registered on the GalvozaComponentControl
        //this variable is used by the mouse left UP event registered on the GalvozaComponentControl in order to instantiate the right component
        private ObjectType _clickedElement;
        #endregion Private fields

        #region Public Events

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        public event XapDeleteScreenDelegate OnScreenDeleted = delegate { };

        //Country culture to select the language
        public string LangueSelected = "";
        #endregion Public Event

        #region public MainWindow

        /// <summary>
        /// Builds the whole editor. The order of the steps matters: named XAML parts exist only
        /// after InitializeComponent, and the document must exist before events are hooked to its
        /// Config and Situation.
        /// </summary>
        public MainWindow()
        {
            // Set outside the try block, so the version title appears even if later setup fails.
            // The value is the FileVersion read from the executing assembly's file.
            Title = "Dash Editor   " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

            // Any exception in setup is logged and swallowed, so the window still opens, possibly
            // without a document or event wiring.
            try
            {
                // The logger is initialised first so that the following log calls and the catch
                // block below have somewhere to write.
                GalvozaLogger.InitGalvozaLogger();
                GalvozaLogger.Log("MainWindow starts");
                InitializeComponent();
                GalvozaLogger.Log("InitializeComponent");
                // Needs the named panels that InitializeComponent has just created.
                initWindowState();
                // The data folders are created before the Document is constructed.
                initXAPDATAFolders();
                _document = new Document(_ScreenView);
                // Chooses the UI language from the installed OS culture, using its upper-cased
                // two-letter code. For example, "fr" becomes "FR" and picks French, while "de"
                // falls to the default and gets English. The click handlers are called with null
                // arguments because they do not read them.
                switch (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToUpper())
                {
                    case "EN": miEnglishChoice_Click(null, null); break;
                    case "FR": miFrenchChoice_Click(null, null); break;
                    default:
                        miEnglishChoice_Click(null, null);
                        break;
                }

                // Config and Situation changes go to the same handler, which reapplies the font
                // and rebuilds menus, thumbnails and the current screen.
                _document.Config.OnDocumentUpdated += _document_OnDocumentUpdated;
                _document.Situation.OnDocumentUpdated += _document_OnDocumentUpdated;

                // Binds the thumbnail list to the situation's screen collection.
                // UpdateMenuItemActivationAndCurrentScreen rebinds it whenever the document
                // reports an update.
                lbScreens.ItemsSource = _document.Situation.ScreenList;
                lbScreens.UpdateLayout();

                // The view is placed in the visual tree before it is given the document.
                ScreenViewGrid.Children.Add(_ScreenView);
                _ScreenView.SetScreenViewDocument(_document);

                // Canvas events drive the panel swaps. Selecting shows properties, releasing shows
                // tools, a screen change repaints its thumbnail, and a label double-click focuses
                // the Text property.
                _ScreenView.ObjSelected += _ScreenView_ObjSelected;
                _ScreenView.ObjReleased += _ScreenView_ObjReleased;
                _ScreenView.ScreenChanged += _ScreenView_ScreenChanged;
                _ScreenView.LblDoubleClicked += _ScreenView_LblDoubleClicked;
                //once the window is shown, the configuration list is offered (first start)
                ContentRendered += (s, ev) => showConfigWindow("FIRST");

                // The simulation slider binds to the data currently selected on the view; the
                // property-grid handlers later reset this context when the linked data changes.
                sliderValue.DataContext = _ScreenView.SelectedData;

                // Fills the lists held by these three members before any property grid needs them.
                sourceTypeDatasInfos.setListeSourcesTypes();
                digitFormatDatasInfos.setListeFormat();
                graphTypeDatasInfos.setListeType();
            }
            catch (Exception e)
            {
                // Only the message is logged and flushed; the stack trace is not kept.
                if (e != null)
                {
                    GalvozaLogger.Log("[MainWindow].MainWindow() : " + e.Message);
                    GalvozaLogger.Flush();
                }
            }
        }

        #endregion public MainWindow

        #region Methods

        //internationalization of texts
        public void Internationalisation(String langueParam)
        {
            // Loads one language XAML as a ResourceDictionary and adds it to the application's
            // merged dictionaries. Each call adds another dictionary rather than replacing the
            // last, and in WPF the dictionary added last wins for a duplicate key. So switching
            // English then French leaves both loaded with the French texts in effect. Load errors
            // are ignored.
            try
            {
                ResourceDictionary ResDict = new ResourceDictionary();
                // "US" maps to the en-US file and "FR" to the fr-FR file; any other value falls
                // back to en-US.
                switch (langueParam)
                {
                    case "US":
                        ResDict.Source = new Uri("Lang.en-US.xaml", UriKind.Relative); break;
                    case "FR":
                        ResDict.Source = new Uri("Lang.fr-FR.xaml", UriKind.Relative); break;
                    default:
                        ResDict.Source = new Uri("Lang.en-US.xaml", UriKind.Relative); break;
                }

                Application.Current.Resources.MergedDictionaries.Add(ResDict);
            }
            catch (Exception) { }
        }

        //this method handle the dialog screen used for the new/open/save actions
        private void showConfigWindow(String fromParam)
        {
            // Opens the modal new/load/save/export dialog, passing fromParam ("FIRST", "NEW",
            // "LOAD", "SAVE", "SAVEAS" or "EXPORT") so the dialog knows which action to offer. The
            // dialog is placed under the File menu. Errors are logged with the mode that was
            // requested.
            try
            {
                GalvozaConfigurationLoadSaveWindow openConfigWindow = new GalvozaConfigurationLoadSaveWindow(_document, fromParam, this);

                // When the main window is maximized, its Top property keeps the restored position,
                // so the real top edge is read by reflection from the Window's private _actualTop
                // field. Left comes from the File menu's screen position.
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    //place your window within the app main window screen
                    openConfigWindow.Left = MenuFile.PointToScreen(new System.Windows.Point(0, 0)).X;

                    //access private variable "_actualTop"
                    FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);

                    //place your window within the app main window screen
                    openConfigWindow.Top = (double)_actualTopField.GetValue(Application.Current.MainWindow);
                }
                else
                {
                    // In the normal window state the dialog is aligned with the File menu and the
                    // window's top; a placement failure is ignored and leaves the dialog's default
                    // position.
                    try
                    {
                        openConfigWindow.Left = MenuFile.PointToScreen(new System.Windows.Point(0, 0)).X;
                        openConfigWindow.Top = Application.Current.MainWindow.Top;
                    }
                    catch (System.Exception) { }
                }

                //if this window appears the first time => set the window position on top of the the application main window position
                if (fromParam.Equals("FIRST"))
                {
                    // On the first call from ContentRendered, the dialog is centred and kept above
                    // other windows.
                    openConfigWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    openConfigWindow.Topmost = true;
                }

                //display the window modally, i.e. on top of the mainWindow
                openConfigWindow.ShowDialog();
            }
            catch (Exception e) { GalvozaLogger.Log("[MainWindow].showConfigWindow(" + fromParam + ") :" + e.Message); GalvozaLogger.Flush(); }
        }

        //set the initial window state of the application
        private void initWindowState()
        {
            //tools and properties panels must be opened by default
            GalvozaStates.IsPnlToolsOpen = true;
            GalvozaStates.IsPnlPropertiesOpen = true;
            GalvozaStates.IsPnlScreensOpen = true;

            pnlTools.Visibility = Visibility.Visible;
            // The properties flag is set true above although this panel starts collapsed.
            // _ScreenView_ObjSelected makes it visible and sizes it when an object is picked.
            pnlProperties.Visibility = Visibility.Collapsed;
            pnlScreens.Visibility = Visibility.Visible;
        }

        //create the Documents\GALVOZA DATA\DashEditor2 folders in order to store all
        //the files used by the application: font files, config files, led descriptor
        //files, data info files and diag info files
        private void initXAPDATAFolders()
        {
            //create all directories if they do not exist yet
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2");
            // CreateDirectory does nothing when the folder already exists, so these calls run on
            // every start. They build the tree under the user's Documents (Personal) folder.
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Configs");
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Data");
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Diags");
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Leds");
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Fonts");
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Logos");

            // Backgrounds is deleted with its contents and recreated, so it starts empty on every
            // launch. A failure such as the folder not existing is ignored. The 100 ms pause comes
            // before the folder is created again.
            try { Directory.Delete($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Backgrounds", true); Thread.Sleep(100); } catch (Exception) { }
            Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Backgrounds");

            // The default logo is copied from the application's embedded asset only when the file
            // is absent. An existing Logo.bmp, even an edited one, is left as it is.
            if (!File.Exists($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Logos\Logo.bmp"))
            {
                using (FileStream file = new FileStream($@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\XAP DATA\DashEditor2\Logos\Logo.bmp", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/assets/Logo.bmp")).Stream.CopyTo(file);
                }
            }
        }

        //this method is used in order to find a childElement of a given parentElement
        private T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            // Depth-first search below parentElement: each child is tested before its own
            // descendants, and the first match in that order is returned. For example, in
            // container → Border → StackPanel → StackPanel, the outer StackPanel is returned.
            // parentElement itself is never tested. The result is null when the tree has no T.
            var count = VisualTreeHelper.GetChildrenCount(parentElement);
            if (count == 0)
            {
                return null;
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(parentElement, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    else
                    {
                        var result = FindFirstElementInVisualTree<T>(child);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
                return null;
            }
        }
        #endregion methods

        #region _ScreenView events - Refreshing

        //refresh the screen view in the editor
        private void _ScreenView_ScreenChanged(string screenName, System.Windows.Media.Imaging.BitmapImage image, ImageSource src)
        {
            //find the appropriate screen in the listbox and update its properties
            int index = 0;
            // Walks the thumbnails by position so the index matches the ListBox container order.
            // Only the first thumbnail whose Name equals screenName is repainted.
            foreach (object obj in lbScreens.Items)
            {
                if (obj is GalvozaScreenThumbnail && (obj as GalvozaScreenThumbnail).Name == screenName)
                {
                    // The container can be null when the ListBox has not generated it yet. Forcing
                    // a layout pass and asking again gives it a second chance before giving up
                    // quietly.
                    ListBoxItem container = lbScreens.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                    if (container == null)
                    {
                        lbScreens.UpdateLayout();
                        container = lbScreens.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                    }

                    // The first StackPanel inside the item is the tile whose background shows the
                    // screen preview image.
                    StackPanel tile = container == null ? null : this.FindFirstElementInVisualTree<StackPanel>(container);
                    if (tile != null) tile.Background = new ImageBrush(image);
                    break;
                }
                index++;
            }

        }
        #endregion _ScreenView events - Refreshing

        #region _ScreenView events - selecting & releasing & adding obj

        private void _ScreenView_ObjReleased()
        {
            // Returns the side column to the tools panel: properties get zero width and tools take
            // the column's current width.
            pnlTools.Visibility = Visibility.Visible;
            pnlProperties.Visibility = Visibility.Collapsed;

            //set the tools panel width
            pnlProperties.Width = 0;
            pnlTools.Width = propColumn.ActualWidth;

            //open the tools panel
            GalvozaStates.IsPnlToolsOpen = true;
        }

        private void _ScreenView_ObjSelected()
        {
            // Shows the properties panel for the object being dragged or clicked, and loads its
            // XapParent, the model object, into the grid. It then decides whether the simulation
            // slider or the error label is shown, depending on whether the object's Data name
            // exists in the active data table.
            pnlProperties.Visibility = Visibility.Visible;
            pnlTools.Visibility = Visibility.Collapsed;

            //set tools & properties width properties
            pnlTools.Width = 0;
            pnlProperties.Width = propColumn.ActualWidth;
            //properties panel is opened
            GalvozaStates.IsPnlPropertiesOpen = true;

            //set then object to update on the PropertyGrid
            _propertyGrid.SelectedObject = _ScreenView.DraggingObject.ObjDisplayed.XapParent;

            // For RTCM the data lives in several tables keyed by int, and every table is searched.
            // If the same name appears in more than one table, the last table visited wins.
            if (_document.Situation.ecuType.Equals("RTCM"))
            {
                GalvozaDataVals datas = null;

                foreach (KeyValuePair<int, ObservableCollection<GalvozaDataVals>> item in _document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                {
                    if (item.Value.Any(x => x.Name == _ScreenView.DraggingObject.ObjDisplayed.XapParent.Data))
                    {
                        datas = item.Value.First(x => x.Name == _ScreenView.DraggingObject.ObjDisplayed.XapParent.Data);
                    }
                }
                // The slider appears only if the object names a data entry and that entry was
                // found; otherwise lblValueOnError is shown in its place.
                if (_ScreenView.DraggingObject.ObjDisplayed.XapParent.Data != null && datas != null)
                {
                    sliderValue.Visibility = Visibility.Visible;
                    lblValueSlideBar.Visibility = Visibility.Visible;
                    lblValueOnError.Visibility = Visibility.Collapsed;
                }
                else
                {
                    sliderValue.Visibility = Visibility.Collapsed;
                    lblValueSlideBar.Visibility = Visibility.Collapsed;
                    lblValueOnError.Visibility = Visibility.Visible;
                }
            }
            else
            if (_ScreenView.DraggingObject.ObjDisplayed.XapParent.Data != null && _document.Config.ListeDataTable.ListeDataTable.Any(x => x.Name == _ScreenView.DraggingObject.ObjDisplayed.XapParent.Data))
            {
                sliderValue.Visibility = Visibility.Visible;
                lblValueSlideBar.Visibility = Visibility.Visible;
                lblValueOnError.Visibility = Visibility.Collapsed;
            }
            else
            {
                sliderValue.Visibility = Visibility.Collapsed;
                lblValueSlideBar.Visibility = Visibility.Collapsed;
                lblValueOnError.Visibility = Visibility.Visible;
            }

            // Keyboard focus moves back to the window when an object is selected.
            if (_ScreenView.SelectedObjects.Count > 0 && _ScreenView.SelectedObjects[0] != null)
            {
                Focus();
            }
        }
        #endregion _ScreenView events - selecting

        //used when slider value for simulation changes
        private void LedsDataValueChanged()
        {
            //check the led files for all the leds
            try
            {
                // Repaints the LED ellipses for the value on the slider. An LED is considered only
                // when its BindingData points at the data entry shown in _canInfoGrid. BindingData
                // is 1-based, so 0 becomes -1 and means the LED is unlinked. Any error, such as no
                // data in the grid or no ellipse with the built name, ends the whole pass through
                // the catch.
                for (int i = 0; i < _document.Config.ListeLedTable.ListeLedTable.Count; i++)
                {
                    //get the linked Data for the led at position i
                    int bindingData = _document.Config.ListeLedTable.ListeLedTable[i].BindingData - 1;
                    // Compares by name: the entry at BindingData-1 in ListeDataTable must be the
                    // one shown in _canInfoGrid.
                    if ((bindingData >= 0)
                     && (_canInfoGrid.SelectedObject as GalvozaDataVals).Name.Equals(_document.Config.ListeDataTable.ListeDataTable[bindingData].Name))
                    {
                        //the linked Data's value is below the limits defined in the led descriptor file
                        if (sliderValue.Value < _document.Config.ListeLedTable.ListeLedTable[i].Trigger1)
                        {
                            // LED index i maps to the XAML element "Led" + (i+1), so entry 0
                            // drives Led1.
                            Ellipse currentLed = (Ellipse)FindName("Led" + (i + 1).ToString());
                            // The colour is a packed int. On little-endian hardware, GetBytes puts
                            // the lowest byte first, so bytes 3,2,1,0 are A,R,G,B. For example,
                            // 0xFF00FF00 gives A=255, R=0, G=255, B=0, an opaque green.
                            byte[] led_color_bytes = BitConverter.GetBytes(_document.Config.ListeLedTable.ListeLedTable[i].ColorT0);
                            currentLed.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(led_color_bytes[3], led_color_bytes[2], led_color_bytes[1], led_color_bytes[0]));
                        }
                        //the linked Data's value is between the limits defined in the led descriptor file
                        if (sliderValue.Value >= _document.Config.ListeLedTable.ListeLedTable[i].Trigger1 && sliderValue.Value < _document.Config.ListeLedTable.ListeLedTable[i].Trigger2)
                        {
                            Ellipse currentLed = (Ellipse)FindName("Led" + (i + 1).ToString());
                            byte[] led_color_bytes = BitConverter.GetBytes(_document.Config.ListeLedTable.ListeLedTable[i].ColorT1);
                            currentLed.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(led_color_bytes[3], led_color_bytes[2], led_color_bytes[1], led_color_bytes[0]));
                        }
                        //the linked Data's value is above the limits defined in the led descriptor file
                        if (sliderValue.Value >= _document.Config.ListeLedTable.ListeLedTable[i].Trigger2)
                        {
                            Ellipse currentLed = (Ellipse)FindName("Led" + (i + 1).ToString());
                            byte[] led_color_bytes = BitConverter.GetBytes(_document.Config.ListeLedTable.ListeLedTable[i].ColorT2);
                            currentLed.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(led_color_bytes[3], led_color_bytes[2], led_color_bytes[1], led_color_bytes[0]));
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        #region Document's configuration changed event

        //this event is raised whenever a new config is loaded or if the document config is modified
        private void _document_OnDocumentUpdated()
        {
            //set the document font
            _document.SetFont(_document.CurrentConfigFontFamily);
            //update the buttons' state
            UpdateMenuItemActivationAndCurrentScreen();
        }

        //change button state according to the Document instance
        public void UpdateMenuItemActivationAndCurrentScreen()
        {
            // Clearing ItemsSource before setting it again makes the ListBox rebuild its items
            // even when the same collection instance is assigned, so a replaced or reordered
            // screen list shows correctly.
            lbScreens.ItemsSource = null;
            lbScreens.ItemsSource = _document.Situation.ScreenList;

            // Shows the loaded configuration's name.
            tbCurrentConfig.Text = "Configuration : " + _document.Config._configName;

            //menu menuItems
            SaveConfig.IsEnabled = true;
            // Once any document update has arrived, the save, export, screen, table, options, help
            // and USB menus are enabled.
            SaveAs.IsEnabled = true;
            ExportTo.IsEnabled = true;
            MenuScreen.IsEnabled = true;
            MenuTable.IsEnabled = true;
            MenuOptions.IsEnabled = true;
            MenuHelp.IsEnabled = true;
            MenuUSB.IsEnabled = true;
            SendConfig.IsEnabled = true;
            SendGpsConfig.IsEnabled = true;
            SendGalvozaConfig.IsEnabled = true;
            SendTrackLapConfig.IsEnabled = true;
            ArchiveConfig.IsEnabled = true;
            //background
            _ScreenView.imgFond.Visibility = Visibility.Hidden;

            // Each module setting names a XAML element and shows it when the module is active or
            // collapses it when it is not. Types are compared exactly, so only MenuItem, Button
            // and Label are affected. An unknown name makes FindName return null; the resulting
            // exception is caught for that setting alone and the loop goes on.
            foreach (var setting in _document._ConfigSettings.ListModuleSettings)
            {
                try
                {
                    if (!setting.IsActive)
                    {
                        var element = FindName(setting.Name);
                        if (element.GetType() == typeof(System.Windows.Controls.MenuItem))
                        {
                            (element as System.Windows.Controls.MenuItem).Visibility = Visibility.Collapsed;
                        }
                        if (element.GetType() == typeof(System.Windows.Controls.Button))
                        {
                            (element as System.Windows.Controls.Button).Visibility = Visibility.Collapsed;
                        }
                        if (element.GetType() == typeof(System.Windows.Controls.Label))
                        {
                            (element as System.Windows.Controls.Label).Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        var element = FindName(setting.Name);
                        if (element.GetType() == typeof(System.Windows.Controls.MenuItem))
                        {
                            (element as System.Windows.Controls.MenuItem).Visibility = Visibility.Visible;
                        }
                        if (element.GetType() == typeof(System.Windows.Controls.Button))
                        {
                            (element as System.Windows.Controls.Button).Visibility = Visibility.Visible;
                        }
                        if (element.GetType() == typeof(System.Windows.Controls.Label))
                        {
                            (element as System.Windows.Controls.Label).Visibility = Visibility.Visible;
                        }
                    }

                }
                catch (Exception) { }
            }
            // LED settings move the named ellipses and labels by their four margins. As above, an
            // element that cannot be found only skips that one setting.
            foreach (var setting in _document._ConfigSettings.ListLedSettings)
            {
                try
                {
                    var element = FindName(setting.Name);
                    if (element.GetType() == typeof(System.Windows.Shapes.Ellipse))
                    {
                        (element as System.Windows.Shapes.Ellipse).Margin = new Thickness(setting.MarginLeft, setting.MarginTop, setting.MarginRight, setting.MarginBottom);
                    }
                    if (element.GetType() == typeof(System.Windows.Controls.Label))
                    {
                        (element as System.Windows.Controls.Label).Margin = new Thickness(setting.MarginLeft, setting.MarginTop, setting.MarginRight, setting.MarginBottom);
                    }
                }
                catch (Exception) { }
            }
            //Screen View size

            ScreenViewGrid.Width = _document._ConfigSettings.ScreenWidth;
            // The editor canvas takes the configured display size in device-independent pixels.
            ScreenViewGrid.Height = _document._ConfigSettings.ScreenHeight;
            //Window size
            if (ScreenViewGrid.Width > 1300)
                Width = ScreenViewGrid.Width + 500;
            // Height leaves 200 units around the canvas. A height of 600 gives 800 because 800 >
            // 705, while a height of 480 gives 680 and leaves the window height unchanged.
            if (ScreenViewGrid.Height + 200 > 705.0)
                Height = ScreenViewGrid.Height + 200;

            //with no screen, there is no current screen
            currentScreen = null;
            // The selection is cleared before the early return below, so a document without
            // screens leaves no stale current screen.
            _ScreenView.SelectedScreen = null;
            //if no screen in the current situation => return
            if (_document.Situation.ScreenList == null || _document.Situation.ScreenList.Count == 0) return;

            //else => refresh the currentScreen on the _ScreenView
            foreach (GalvozaScreenThumbnail screen in _document.Situation.ScreenList)
            {
                // Every screen is refreshed once. Then the first screen becomes current, is
                // highlighted in the list and is refreshed last, so it is the one left on the
                // canvas.
                _ScreenView.RefreshGraphicObjects(screen);
            }

            //update current screen and highlight the good thumbnail
            currentScreen = _document.Situation.ScreenList[0];
            lbScreens.SelectedItem = _document.Situation.ScreenList[0];

            _ScreenView.RefreshGraphicObjects(currentScreen);
        }

        #endregion Config's configuration changed event

        //set the document font from its friendly name
        private void SetFont(string friendlyName)
        {

            // Looks up the font by friendly name in the document's font table and applies its
            // index. No match does nothing; with duplicate names each match is applied in turn and
            // the last one stays.
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals(friendlyName))
                {
                    _document.SetFont(i);
                }
            }
        }

        //update editor display when font changed
        public void updateFont(int i)
        {
            // Shows the check mark beside the chosen font's menu entry and hides the other six. A
            // friendly name outside these seven cases leaves every mark as it was.
            switch (_document.tableFonts[i].sFriendlyName)
            {
                case "Droid Sans Mono S":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Visible;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "Droid Sans Mono XL":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Visible;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "CP Mono":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Visible;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "Monaco":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Visible;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "Unispace":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Visible;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "Oxygen Mono":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Visible;
                    imgMonofontoChoice.Visibility = Visibility.Hidden;
                    break;
                case "Monofonto":
                    imgDroidSansMonoSChoice.Visibility = Visibility.Hidden;
                    imgDroidSansMonoXLChoice.Visibility = Visibility.Hidden;
                    imgCPMonoChoice.Visibility = Visibility.Hidden;
                    imgMonacoChoice.Visibility = Visibility.Hidden;
                    imgUnispaceChoice.Visibility = Visibility.Hidden;
                    imgOxygenMonoChoice.Visibility = Visibility.Hidden;
                    imgMonofontoChoice.Visibility = Visibility.Visible;
                    break;
            }

        }

        //Update the window fields when the focus on the GalvozaLabel is made LABEL VIEW
        private void _ScreenView_LblDoubleClicked(DashEditor.Model.Graphics.GalvozaLabel lbl)
        {
            // Acts only when the property grid already shows this label. It then selects and
            // focuses the Text row so the user can type the new caption at once.
            if (_propertyGrid.SelectedObject == lbl)
                foreach (PropertyItem itemProp in _propertyGrid.Properties)
                {
                    if (itemProp.PropertyName.Equals("Text"))
                    {
                        _propertyGrid.SelectedProperty = itemProp;
                        itemProp.IsSelected = true;
                        itemProp.Focusable = true;
                        itemProp.Focus();
                    }
                }
        }

        #region Properties Grid Events

        //update the selected object when one of its properties is changed in the property grid
        private void _propertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Copies property-grid edits back into the model where the grid cannot do it alone. A
            // new Data name relinks the data grid and slider, and colour edits are packed into int
            // fields. Other properties need nothing here.
            PropertyItem changedItem = e.OriginalSource as PropertyItem;
            switch (changedItem.PropertyName)
            {
                case "Data":
                    GalvozaDataVals datas = null;
                    // RTCM searches all its tables, and the last table holding the name wins.
                    // Otherwise the flat table is searched and the first match is taken, or null
                    // when the name is absent.
                    if (_document.Situation.ecuType.Equals("RTCM"))
                    {
                        foreach (KeyValuePair<int, ObservableCollection<GalvozaDataVals>> item in _document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                        {
                            if (item.Value.Any(x => x.Name == changedItem.Value.ToString()))
                            {
                                datas = item.Value.First(x => x.Name == changedItem.Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        datas = _document.Config.ListeDataTable.ListeDataTable.FirstOrDefault(x => x.Name == changedItem.Value.ToString());
                    }

                    //display the linked Data in the data grid and the simulation slider
                    if (datas != null)
                    {
                        // The slider's DataContext is cleared before being set again so its
                        // bindings re-evaluate, even when the same data object is assigned twice.
                        _canInfoGrid.SelectedObject = datas;
                        _ScreenView.SelectedData = datas;
                        sliderValue.DataContext = null;
                        sliderValue.DataContext = _ScreenView.SelectedData;
                    }
                    break;
                case "BGColor":
                    // The grid edits a WPF Color while the model keeps a packed ARGB int. For
                    // example, A=255, R=16, G=32, B=48 becomes 0xFF102030, stored as a negative
                    // int.
                    System.Windows.Media.Color bgColor = (_propertyGrid.SelectedObject as IGalvozaGraphicObject).BGColor;
                    (_propertyGrid.SelectedObject as IGalvozaGraphicObject).BG = System.Drawing.Color.FromArgb(bgColor.A, bgColor.R, bgColor.G, bgColor.B).ToArgb();
                    break;
                case "FGColor":
                    System.Windows.Media.Color fgColor = (_propertyGrid.SelectedObject as IGalvozaGraphicObject).FGColor;
                    (_propertyGrid.SelectedObject as IGalvozaGraphicObject).FG = System.Drawing.Color.FromArgb(fgColor.A, fgColor.R, fgColor.G, fgColor.B).ToArgb();
                    break;
            }
        }

        //show or hide the properties according to the type of the selected object
        private void _propertyGrid_SelectedObjectChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Tailors the grid rows to the selected object's type, then loads its linked data into
            // the data grid and slider. The blocks run in order and a later one can undo an
            // earlier one: a Gmeter re-shows FGColor after the generic block hid it. When the
            // selection is cleared, GetType throws and the catch ends the handler with nothing
            // changed.
            try
            {
                Type selectedType = _propertyGrid.SelectedObject.GetType();

                //labels, frames and logos are not linked to a Data
                if (selectedType == typeof(GalvozaLabel) || selectedType == typeof(GalvozaFrame) || selectedType == typeof(GalvozaLogo))
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("Data") || item.PropertyName.Equals("SourceTable"))
                            item.Visibility = Visibility.Collapsed;
                    }
                    // These types carry no data link, so the data grid and simulation slider are
                    // hidden and disabled.
                    _canInfoGrid.IsEnabled = false;
                    _canInfoGrid.Visibility = Visibility.Collapsed;
                    lblDataProperties.Visibility = Visibility.Collapsed;
                    sliderValue.Visibility = Visibility.Collapsed;
                    lblValueSlideBar.Visibility = Visibility.Collapsed;

                    if (selectedType == typeof(GalvozaLogo))
                    {
                        foreach (PropertyItem item in _propertyGrid.Properties)
                        {
                            if (item.PropertyName.Equals("BGColor") || item.PropertyName.Equals("FGColor"))
                                item.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // Data-linked types hide the foreground colour row and get the data grid and
                    // slider back.
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("FGColor"))
                            item.Visibility = Visibility.Collapsed;
                    }
                    _canInfoGrid.IsEnabled = true;
                    _canInfoGrid.Visibility = Visibility.Visible;
                    lblDataProperties.Visibility = Visibility.Visible;
                    sliderValue.Visibility = Visibility.Visible;
                    lblValueSlideBar.Visibility = Visibility.Visible;
                }

                // Gauges do not offer the SolidColor row.
                if (selectedType == typeof(GalvozaGauge))
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("SolidColor"))
                            item.Visibility = Visibility.Collapsed;
                    }
                }

                //the image of logos and masks is chosen with the Set Logo button
                if (selectedType == typeof(GalvozaLogo) || selectedType == typeof(GalvozaMask))
                    btnSetMask.Visibility = Visibility.Visible;
                else
                    btnSetMask.Visibility = Visibility.Collapsed;

                // Id is shown but read-only for every type.
                foreach (PropertyItem item in _propertyGrid.Properties)
                {
                    if (item.PropertyName.Equals("Id"))
                        item.IsEnabled = false;
                }

                // Labels and digits get read-only Width and Height. Their DisplayLabel row is
                // hidden when the situation type contains "Formula".
                if (selectedType == typeof(GalvozaLabel) || selectedType == typeof(GalvozaDigit))
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("Width") || item.PropertyName.Equals("Height"))
                            item.IsEnabled = false;
                        if (item.PropertyName.Equals("DisplayLabel") && _document.Situation.Type.Contains("Formula"))
                            item.Visibility = Visibility.Collapsed;
                    }
                }

                // Data2 is only meaningful for the Gmeter. The Gmeter also relabels Data as "Data
                // X", shows both colours and hides the data grid.
                if (selectedType != typeof(GalvozaGmeter))
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("Data2"))
                            item.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("BGColor") || item.PropertyName.Equals("FGColor"))
                            item.Visibility = Visibility.Visible;
                        if (item.PropertyName.Equals("Data"))
                            item.DisplayName = "Data X";
                    }
                    _canInfoGrid.IsEnabled = false;
                    _canInfoGrid.Visibility = Visibility.Collapsed;
                }

                // Maps hide both colours, both data links and the data grid.
                if (selectedType == typeof(GalvozaMap))
                {
                    foreach (PropertyItem item in _propertyGrid.Properties)
                    {
                        if (item.PropertyName.Equals("BGColor") || item.PropertyName.Equals("FGColor") || item.PropertyName.Equals("Data") || item.PropertyName.Equals("Data2"))
                            item.Visibility = Visibility.Collapsed;
                    }
                    _canInfoGrid.IsEnabled = false;
                    _canInfoGrid.Visibility = Visibility.Collapsed;
                }

                //display the Data linked to the selected object
                string dataName = (_propertyGrid.SelectedObject as IGalvozaGraphicObject).Data;
                // Objects with no linked data stop here, keeping whatever the data grid showed
                // before.
                if (dataName == null)
                    return;

                GalvozaDataVals datas = null;
                if (_document.Situation.ecuType.Equals("RTCM"))
                {
                    foreach (KeyValuePair<int, ObservableCollection<GalvozaDataVals>> item in _document.Config.ListeRTCMDataTable.ListeRTCMDataTable)
                    {
                        if (item.Value.Any(x => x.Name == dataName))
                        {
                            datas = item.Value.First(x => x.Name == dataName);
                        }
                    }
                }
                else if (_document.Config.ListeDataTable.ListeDataTable.Count > 0)
                {
                    datas = _document.Config.ListeDataTable.ListeDataTable.First(x => x.Name == dataName);
                }

                if (datas != null)
                {
                    // Setting the grid's object to null first makes it rebuild its rows even for
                    // the same instance.
                    _canInfoGrid.SelectedObject = null;
                    _canInfoGrid.SelectedObject = datas;
                    _ScreenView.SelectedData = datas;
                    sliderValue.DataContext = null;
                    sliderValue.DataContext = _ScreenView.SelectedData;
                }
            }
            catch (Exception) { }
        }

        //update the Data colors when they are changed in the data grid
        private void _canInfoGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Mirrors each colour edited in the data grid into its packed int field, using the
            // same ARGB packing as the object colours. The six pairs are BG, AL, WL, N, WH and AH;
            // any other property is left alone.
            GalvozaDataVals dataVals = _canInfoGrid.SelectedObject as GalvozaDataVals;
            System.Windows.Media.Color color;
            switch ((e.OriginalSource as PropertyItem).PropertyName)
            {
                case "BGColor":
                    color = dataVals.BGColor;
                    dataVals.BG = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
                case "ALColor":
                    color = dataVals.ALColor;
                    dataVals.AL = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
                case "WLColor":
                    color = dataVals.WLColor;
                    dataVals.WL = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
                case "NColor":
                    color = dataVals.NColor;
                    dataVals.N = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
                case "WHColor":
                    color = dataVals.WHColor;
                    dataVals.WH = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
                case "AHColor":
                    color = dataVals.AHColor;
                    dataVals.AH = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
                    break;
            }
        }

        //show or hide the Data properties according to the selected object
        private void _canInfoGrid_SelectedObjectChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // IntPart and FloatPart stay visible only when the selected object is a digit. Min and
            // Max are read-only for every data entry.
            foreach (PropertyItem item in _canInfoGrid.Properties)
            {
                //the digit format is only used by digits
                if (_propertyGrid.SelectedObject.GetType() != typeof(GalvozaDigit))
                {
                    if (item.PropertyName.Equals("IntPart") || item.PropertyName.Equals("FloatPart"))
                        item.Visibility = Visibility.Collapsed;
                }
                if (item.PropertyName.Equals("Min") || item.PropertyName.Equals("Max"))
                    item.IsEnabled = false;
            }
        }

        /// <summary>
        /// Moving the slider re-runs the LED colour rules for its new value.
        /// </summary>
        private void sliderValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            LedsDataValueChanged();
        }

        #endregion Properties Grid Events

        #region Button Click Event Handlers

        /// <summary>
        /// Both side-panel buttons toggle the properties and tools panels together, since the two
        /// share one column.
        /// </summary>
        private void btnMinimizePnlTools_Click(object sender, RoutedEventArgs e)
        {
            //properties panel
            PnlMinimizing(this.pnlProperties);
            //tools panel
            PnlMinimizing(this.pnlTools);
        }

        private void btnMinimizePnlProperties_Click(object sender, RoutedEventArgs e)
        {
            //properties panel
            PnlMinimizing(this.pnlProperties);
            //tools panel
            PnlMinimizing(this.pnlTools);
        }

        private void btnMinimizePnlScreens_Click(object sender, RoutedEventArgs e)
        {
            //screens panel
            PnlMinimizing(this.pnlScreens);
        }

        /// <summary>
        /// Switches on the grid's XAML Name, so renaming a panel in XAML silently turns its button
        /// into a no-op. Closed panels are 30 wide; reopened ones are 250, or 200 for the screens
        /// panel.
        /// </summary>
        private void PnlMinimizing(Grid pnlParam)
        {
            switch (pnlParam.Name)
            {
                case "pnlTools":
                    //tools panel is opened
                    if (GalvozaStates.IsPnlToolsOpen)
                    {
                        //close the panel
                        pnlParam.Width = 30;
                        //hide the original content
                        lblTools.Visibility = Visibility.Hidden;
                        GalvozaStates.IsPnlToolsOpen = false;
                    }
                    //tools panel is closed
                    else
                    {
                        //open the panel
                        pnlParam.Width = 250;
                        // Reopening the tools panel also hides the properties panel so the two
                        // never show at once.
                        GalvozaStates.IsPnlToolsOpen = true;
                        //display the original content
                        pnlProperties.Visibility = Visibility.Collapsed;
                        pnlTools.Visibility = Visibility.Visible;
                        lblTools.Visibility = Visibility.Visible;
                    }
                    break;
                case "pnlProperties":
                    //properties panel is opened
                    if (GalvozaStates.IsPnlPropertiesOpen)
                    {
                        //close the panel
                        pnlProperties.Width = 30;
                        //hide the original content
                        lblProperties.Visibility = Visibility.Hidden;
                        GalvozaStates.IsPnlPropertiesOpen = false;
                    }
                    //properties panel is closed
                    else
                    {
                        //open the panel
                        pnlProperties.Width = 250;
                        // Reopening the properties panel restores its width and label, then
                        // collapses it and shows the tools panel. The properties content reappears
                        // on the next object selection.
                        GalvozaStates.IsPnlPropertiesOpen = true;
                        //display the original content
                        pnlProperties.Visibility = Visibility.Collapsed;
                        pnlTools.Visibility = Visibility.Visible;
                        lblProperties.Visibility = Visibility.Visible;
                    }
                    break;
                case "pnlScreens":
                    //screens panel is opened
                    if (GalvozaStates.IsPnlScreensOpen)
                    {
                        //close the panel
                        pnlScreens.Width = 30;
                        GalvozaStates.IsPnlScreensOpen = false;
                        //change the button image
                        imgMinimizePnlScreens.Source = new BitmapImage(new Uri("/DashEditor;component/assets/OpenLeftPnl.png", UriKind.Relative));
                        // The thumbnail grid follows the screens panel width, and the arrow image
                        // switches between the open and close icons.
                        GridTiles.Width = 30;
                        //hide the original content
                        lblScreens.Visibility = Visibility.Collapsed;
                    }
                    //screens panel is closed
                    else
                    {
                        //open the panel
                        pnlScreens.Width = 200;
                        GalvozaStates.IsPnlScreensOpen = true;
                        //change the button image
                        imgMinimizePnlScreens.Source = new BitmapImage(new Uri("/DashEditor;component/assets/CloseLeftPnl.png", UriKind.Relative));
                        GridTiles.Width = 200;
                        //display the original content
                        lblScreens.Visibility = Visibility.Visible;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Pressing in this text box shows the properties panel; losing focus brings the tools
        /// panel back.
        /// </summary>
        private void tbTest_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pnlProperties.Visibility = Visibility.Visible;
            pnlTools.Visibility = Visibility.Collapsed;
        }

        private void tbTest_LostFocus(object sender, RoutedEventArgs e)
        {
            pnlProperties.Visibility = Visibility.Collapsed;
            pnlTools.Visibility = Visibility.Visible;
        }


        private void EditDataTableBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each editor dialog is modal and receives this window, through which it reaches
            // _document.
            DataTableEditor tableEditor = new DataTableEditor(this); //this = the main window, because the document is needed by DataTableEditor
            tableEditor.ShowDialog();
        }

        private void EditDiagTableBtn_Click(object sender, RoutedEventArgs e)
        {
            DiagTableEditor diagEditor = new DiagTableEditor(this);
            diagEditor.ShowDialog();
        }

        private void EditLedBtn_Click(object sender, RoutedEventArgs e)
        {
            LedTableEditor ledEditor = new LedTableEditor(this);
            ledEditor.ShowDialog();
        }

        private void EditAlertMsgTableBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AlertMsgTableEditor alertMsgTableEditor = new AlertMsgTableEditor(this);
                alertMsgTableEditor.ShowDialog();
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].EditAlertMsgTableBtn_Click :" + exc.Message); GalvozaLogger.Flush(); }
        }

        /// <summary>
        /// Errors are logged under the alert-table label because the log text is shared with the
        /// handler above.
        /// </summary>
        private void EditEnumerationTableBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnumerationTableEditor enumerationTableEditor = new EnumerationTableEditor(this);
                enumerationTableEditor.ShowDialog();
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].EditAlertMsgTableBtn_Click :" + exc.Message); GalvozaLogger.Flush(); }
        }


        private void CopyScreen_Click(object sender, RoutedEventArgs e)
        {
            DuplicateScreen();
        }

        private void DuplicateScreen()
        {
            // A copy is refused when no thumbnail was right-clicked, when 30 screens already
            // exist, or when a screen with the "_Copy" name exists. For example, "Home" gives
            // "Home_Copy", a second copy of "Home" is refused until that name changes, and copying
            // "Home_Copy" gives "Home_Copy_Copy".
            if (rightClickedScreen == null || _document.Situation.ScreenList.Count >= 30 || _document.Situation.ScreenList.Any(x => x.Name == rightClickedScreen.Name + "_Copy"))
                return;

            GalvozaScreenThumbnail newScreen = new GalvozaScreenThumbnail(rightClickedScreen.Name + "_Copy");

            // The new screen gets the same background image reference as the source.
            newScreen.BackgroundImage = rightClickedScreen.BackgroundImage;

            // The screen is added to the list before its objects are duplicated onto it. The
            // refresh after that makes the first screen current again.
            _document.Situation.ScreenList.Add(newScreen);
            _ScreenView.DuplicateGraphicObjectsFromScreen(rightClickedScreen, newScreen);

            UpdateMenuItemActivationAndCurrentScreen();

            rightClickedScreen = null;
        }

        private void AddNewScreen_Click(object sender, RoutedEventArgs e)
        {
            getNewScreenWindow(false, "NEW");
        }

        private void DeleteScreen_Click(object sender, RoutedEventArgs e)
        {
            if (rightClickedScreen == null)
                return;

            // Deletion is immediate, with no confirmation. The screen and its graphic objects are
            // removed, then the refresh selects the first remaining screen.
            _document.Situation.ScreenList.Remove(rightClickedScreen);
            _document.ScreenView.RemoveGraphicObjectsOfDeletedScreen(rightClickedScreen);

            UpdateMenuItemActivationAndCurrentScreen();

            rightClickedScreen = null;
        }

        private void NewScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            getNewScreenWindow(true, "NEW");
        }

        private void DeleteScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            getNewScreenWindow(true, "DELETE");
        }

        private void RenameScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            getNewScreenWindow(true, "RENAME");
        }

        /// <summary>
        /// Opens the modal new/delete/rename dialog. From the top menu it is anchored under the
        /// Screen menu. From the thumbnail context menu it appears near the mouse, 30 units left of
        /// it and 50 above. Maximized windows use the private _actualLeft/_actualTop fields,
        /// because Left/Top keep the restored position.
        /// </summary>
        private void getNewScreenWindow(bool fromTopMenu, String actionParam)
        {
            XapNewScreen newScreenWin = new XapNewScreen(_document, this, actionParam);
            // Manual placement is needed for the Left/Top values set below to be used.
            newScreenWin.WindowStartupLocation = WindowStartupLocation.Manual;

            //position the window if the call is from the top menu
            if (fromTopMenu)
            {
                //if the mainWindow is maximized
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    //place the window within the app main window screen
                    newScreenWin.Left = MenuScreen.PointToScreen(new System.Windows.Point(0, 0)).X;

                    //access private variable "_actualTop"
                    FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);

                    //if we got the var => access the field value
                    newScreenWin.Top = (double)_actualTopField.GetValue(Application.Current.MainWindow);
                }
                //the mainWindow is not maximized
                else
                {
                    //place the window within the app main window screen
                    newScreenWin.Left = MenuScreen.PointToScreen(new System.Windows.Point(0, 0)).X;
                    // In the normal window state the dialog sits under the Screen menu at the
                    // window's top edge.
                    newScreenWin.Top = Application.Current.MainWindow.Top;
                }
            }
            //the call is not from the top menu
            else
            {
                //if the mainWindow is maximized
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    //access private variable "_actualLeft"
                    FieldInfo _actualLeftField = typeof(Window).GetField("_actualLeft", BindingFlags.Instance | BindingFlags.NonPublic);

                    //place the window within the app main window screen
                    newScreenWin.Left = (double)_actualLeftField.GetValue(Application.Current.MainWindow) + Mouse.GetPosition(Application.Current.MainWindow).X - 30;

                    //access private variable "_actualTop"
                    FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);

                    //if we got the var => access the field value
                    newScreenWin.Top = (double)_actualTopField.GetValue(Application.Current.MainWindow) + Mouse.GetPosition(Application.Current.MainWindow).Y - 50;
                }
                //the mainWindow is not maximized
                else
                {
                    //place the window within the app main window screen
                    newScreenWin.Left = Application.Current.MainWindow.Left + Mouse.GetPosition(Application.Current.MainWindow).X - 30;
                    // Example: window at Left 100, Top 50 with the mouse at (400, 300) inside it
                    // gives a dialog at Left 470, Top 300.
                    newScreenWin.Top = Application.Current.MainWindow.Top + Mouse.GetPosition(Application.Current.MainWindow).Y - 50;
                }
            }

            newScreenWin.ShowDialog();
        }


        #endregion Button Click Event Handlers

        #region Handlers

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Answering No cancels the close. The log is flushed in either case.
            if (System.Windows.MessageBox.Show(Application.Current.Resources["ExitWindowText"].ToString(), "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                e.Cancel = true;
            GalvozaLogger.Flush();
        }

        private async Task QuitApplication()
        {
            // Asks with three buttons whether to save before quitting. Yes saves the configuration
            // and the situation, then closes. No closes without saving. Cancel does nothing.
            // Exceptions from the dialog or the save are swallowed.
            MetroDialogSettings dialogSettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = Application.Current.Resources["YesText"].ToString(),
                NegativeButtonText = Application.Current.Resources["NoText"].ToString(),
                FirstAuxiliaryButtonText = Application.Current.Resources["CancelText"].ToString()
            };

            try
            {
                MessageDialogResult result = await this.ShowMessageAsync(Application.Current.Resources["SaveConfigurationText"].ToString(), string.Empty, MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, dialogSettings);

                switch (result)
                {
                    case MessageDialogResult.Affirmative:
                        // The configuration is saved under the situation's name and ECU type
                        // before the situation itself is saved.
                        _document.Config.saveConfiguration(_document.Situation.Name, _document.Situation.ecuType, _document);
                        _document.Situation.saveConfiguration();
                        Close();
                        break;

                    case MessageDialogResult.Negative:
                        Close();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited, so the flush runs as soon as the dialog is shown,
            // before the user answers.
            QuitApplication();
            GalvozaLogger.Flush();
        }
        #endregion Handlers

        #region Event Handlers

        /// <summary>
        /// Switches texts to English. It also records "US" in GalvozaPath.LangueSelected, which the
        /// help buttons read to pick the documentation language, and moves the check mark.
        /// </summary>
        private void miEnglishChoice_Click(object sender, RoutedEventArgs e)
        {
            Internationalisation("US");
            GalvozaPath.LangueSelected = "US";
            imgEnglishChoice.Visibility = Visibility.Visible;
            imgFrenchChoice.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same as the English handler with "FR": French texts and French help pages.
        /// </summary>
        private void miFrenchChoice_Click(object sender, RoutedEventArgs e)
        {
            Internationalisation("FR");
            GalvozaPath.LangueSelected = "FR";
            imgEnglishChoice.Visibility = Visibility.Hidden;
            imgFrenchChoice.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The File menu items all open the same configuration dialog with different mode strings.
        /// </summary>
        private void NewConfig_Click(object sender, RoutedEventArgs e)
        {
            showConfigWindow("NEW");
        }

        private void LoadConfig_Click(object sender, RoutedEventArgs e)
        {
            showConfigWindow("LOAD");
        }

        private void SaveConfig_Click(object sender, RoutedEventArgs e)
        {
            showConfigWindow("SAVE");
        }

        private void ExportTo_Click(object sender, RoutedEventArgs e)
        {
            showConfigWindow("EXPORT");
        }

        private void EditOpenCanBtn_Click(object sender, RoutedEventArgs e)
        {
            CanConfigurationEditor canConfEditor = new CanConfigurationEditor(_document);
            canConfEditor.ShowDialog();
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow aboutWindow = new HelpWindow("Dash Editor   " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion);
            // The about window is modeless, unlike the editor dialogs.
            aboutWindow.Show();
        }

        private void OtherBtn_Click(object sender, RoutedEventArgs e)
        {
            OptionsEditor otherWin = new OptionsEditor(_document);
            otherWin.ShowDialog();
        }

        /// <summary>
        /// Toolbox drag start: the cursor becomes the tool's custom cursor, loaded from the
        /// application's assets, and the tool type is remembered. The matching mouse-up handler
        /// calls dropComponent, which reads _clickedElement and resets the cursor.
        /// </summary>
        private void btnLabel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Label.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Label;
        }

        private void btnDigit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Digit.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Digit;
        }

        private void btnBarGraph_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/BarGraph.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.BarGraph;
        }

        private void btnProgressBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/ProgressBar.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.ProgressBar;
        }

        private void btnGauge_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Gauge.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Gauge;
        }
        private void btnNeedle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Needle.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Needle;
        }

        private void btnMask_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Mask.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Mask;
        }
        private void btnFrame_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Frame.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Frame;
        }
        private void btnLogo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Logo.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Logo;
        }
        private void btnAccelero_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Gmeter75.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Gmeter;
        }
        private void btnMap_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/DashEditor;component/assets/Map.cur", UriKind.Absolute)).Stream);
            _clickedElement = ObjectType.Map;
        }

        /// <summary>
        /// Each toolbox button's mouse-up drops the element chosen at mouse-down. The button itself
        /// does not matter, because dropComponent reads _clickedElement.
        /// </summary>
        private void btnBarGraph_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        private void btnLabel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        private void btnDigit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        private void btnProgressBar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        private void btnGauge_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }
        private void btnNeedle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }
        private void btnMask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }
        private void btnFrame_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }
        private void btnLogo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        private void btnAccelero_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }
        private void btnMap_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dropComponent();
        }

        /// <summary>
        /// Applies the font to the document, then updates the check marks for each table entry with
        /// that name. The six handlers below repeat this with their own font name.
        /// </summary>
        private void DroidSansMonoSChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Droid Sans Mono S");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Droid Sans Mono S"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void DroidSansMonoXLChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Droid Sans Mono XL");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Droid Sans Mono XL"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void CPMonoChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("CP Mono");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("CP Mono"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void MonacoChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Monaco");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Monaco"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void UnispaceChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Unispace");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Unispace"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void OxygenMonoChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Oxygen Mono");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Oxygen Mono"))
                {
                    this.updateFont(i);
                }
            }
        }

        private void MonofontoChoice_Click(object sender, RoutedEventArgs e)
        {
            SetFont("Monofonto");
            for (int i = 0; i < _document.tableFonts.Count(); i++)
            {
                if (_document.tableFonts[i].sFriendlyName.Equals("Monofonto"))
                {
                    this.updateFont(i);
                }
            }
        }

        #endregion Handlers

        #region Led Events

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            // The index passed is zero-based: Led1 opens entry 0 and Led16 entry 15 of the LED
            // table. Nothing opens while the table is null.
            LedTableEditor ledEditor = new LedTableEditor(this, 0);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led2_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 1);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led3_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 2);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led4_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 3);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led5_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 4);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led6_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 5);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led7_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 6);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led8_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 7);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led9_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 8);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led10_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 9);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led11_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 10);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led12_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 11);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led13_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 12);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led14_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 13);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led15_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 14);
            ledEditor.ShowDialog();
        }

        //right-click the Led is pressed => change the led descriptor file fo rthe corresponding led
        private void Led16_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_document.Config.ListeLedTable.ListeLedTable == null)
            {
                return;
            }
            LedTableEditor ledEditor = new LedTableEditor(this, 15);
            ledEditor.ShowDialog();
        }

        #endregion Led Events

        #region Components drop on the screenView
        //add item to canvas
        private void dropComponent()
        {
            // The cursor is reset first so it returns to normal even when the drop is refused
            // below.
            Mouse.OverrideCursor = null;
            // The position is measured relative to the objects canvas, so (0,0) is its top-left
            // corner.
            System.Windows.Point pos = Mouse.GetPosition(_ScreenView.ObjectsCanvas);

            // With no screens the user is told why the drop failed. Without a selected screen the
            // drop is ignored silently.
            if (_document.Situation.ScreenList.Count == 0)
            {
                System.Windows.MessageBox.Show(Application.Current.Resources["DropComponentErrorText"].ToString());
                return;
            }
            //if screen selected
            if (!_ScreenView.isSelectedScreen())
                return;
            // Only strictly interior points are accepted: a drop on the edge at 0 or beyond the
            // canvas width or height adds nothing.
            if (pos.X > 0 && pos.Y > 0 && pos.X < _ScreenView.ObjectsCanvas.Width && pos.Y < _ScreenView.ObjectsCanvas.Height)
            {
                // Each tool type creates its object at the mouse position on currentScreen. The
                // casts to ushort drop the fraction, so 120.7 becomes 120. With no recorded tool,
                // the default case adds nothing.
                switch (_clickedElement)
                {
                    case ObjectType.Label:
                        _document.addComponent(new GalvozaLabel(), _ScreenView, 0
                                 , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Digit:
                        _document.addComponent(new GalvozaDigit(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.BarGraph:
                        _document.addComponent(new GalvozaBarGraph(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.ProgressBar:
                        _document.addComponent(new GalvozaProgressBar(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Gauge:
                        _document.addComponent(new GalvozaGauge(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Needle:
                        _document.addComponent(new GalvozaNeedle(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Mask:
                        _document.addComponent(new GalvozaMask(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Frame:
                        _document.addComponent(new GalvozaFrame(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Logo:
                        _document.addComponent(new GalvozaLogo(), _ScreenView, 0
                           , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Gmeter:
                        _document.addComponent(new GalvozaGmeter(), _ScreenView, 0
                           , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    case ObjectType.Map:
                        _document.addComponent(new GalvozaMap(), _ScreenView, 0
                            , (ushort)pos.X, (ushort)pos.Y, currentScreen, true);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion Components drop on the screenView

        #region Screen Selection

        //select the current screen thumbnail
        private void Tile_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A tile click makes its screen current, highlights it in the list and redraws the
            // canvas with that screen's objects.
            currentScreen = (GalvozaScreenThumbnail)((Button)sender).DataContext;

            lbScreens.SelectedItem = currentScreen;
            _ScreenView.RefreshGraphicObjects(currentScreen);
        }
        private void MetroWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing Shift hides the resize handle that the PreviewKeyDown handler shows while
            // Shift is held.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _ScreenView.HideResizeThumb();
            }
        }
        #endregion Screen Selection

        #region GridSplitter
        private void GridSplitter_MouseMove(object sender, MouseEventArgs e)
        {
            // While the splitter moves, both side panels follow the column's new width.
            pnlProperties.Width = propColumn.ActualWidth;
            pnlTools.Width = propColumn.ActualWidth;
        }

        //desactive avec nous les deplacements dans la splitter
        private void GridSplitter_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking arrow keys as handled stops them from moving the splitter.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        //desactive avec nous les deplacements dans la splitter
        private void GridSplitter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        //desactive avec nous les deplacements dans la listbox
        private void lbScreens_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Marking arrow keys as handled stops them from changing the selected thumbnail.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        //keyboard shortcuts of the editor
        private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //landing the cursor escape off the component-board
            if (e.Key == Key.Escape) { _ScreenView_ObjReleased(); }
            // Arrow keys nudge the selected objects unless the key comes from a TextBox, where
            // they must still move the caret.
            if ((e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down) && !(e.OriginalSource is TextBox))
            {
                _ScreenView.MoveKeyDown(e.Key);
            }
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _ScreenView.ShowResizeThumb();
            }
            // F1 restores the properties panel to the column width.
            if (e.Key == Key.F1)
            {
                pnlProperties.Width = propColumn.ActualWidth;
            }
            if (e.Key == Key.Delete && !(e.OriginalSource is TextBox))
            {
                // Only the first selected object is removed, first from the view and then from the
                // document, even when several are selected. The selection is then released.
                if (_ScreenView.SelectedObjects.Count > 0)
                {
                    MovableObject selectedObject = _ScreenView.SelectedObjects[0];
                    _ScreenView.RemoveObjectFromView(selectedObject);
                    _ScreenView._doc.RemoveObjectFromDocument(selectedObject.ObjDisplayed.XapParent);
                }
                _ScreenView_ObjReleased();
            }
        }

        //desactive avec nous les deplacements dans la listbox
        private void lbScreens_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        #endregion GridSplitter

        #region Set Mask Button

        //add the selected file datas as property to the object
        private void btnSetMask_Click(object sender, RoutedEventArgs e)
        {
            // Create OpenFileDialog 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // The file dialog is set up by the full type name of the selected object. Logos start
            // in the logos folder and accept .bmp; masks start in the masks folder and accept
            // .png. Any other type opens an unconfigured dialog.
            switch (_propertyGrid.SelectedObject.GetType().ToString())
            {
                case "DashEditor.Model.Graphics.GalvozaLogo":
                    dlg.InitialDirectory = GalvozaPath.PATH_LOGOS;

                    // Set filter for file extension and default file extension 
                    dlg.Multiselect = false;
                    dlg.Title = Application.Current.Resources["ChooseBitmapText"].ToString();
                    dlg.ValidateNames = true;
                    dlg.CheckFileExists = true;
                    dlg.CheckPathExists = true;
                    dlg.DefaultExt = "bmp";
                    dlg.Filter = "bmp files (*.bmp)|*.bmp";
                    break;
                case "DashEditor.Model.Graphics.GalvozaMask":
                    dlg.InitialDirectory = GalvozaPath.PATH_MASKS;

                    // Set filter for file extension and default file extension 
                    dlg.Multiselect = false;
                    dlg.Title = Application.Current.Resources["ChooseBitmapText"].ToString();
                    dlg.ValidateNames = true;
                    dlg.CheckFileExists = true;
                    dlg.CheckPathExists = true;
                    dlg.DefaultExt = "png";
                    dlg.Filter = "png files (*.png)|*.png";
                    break;

            }

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog(this);

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                (_propertyGrid.SelectedObject as GalvozaGraphicObject).Control.UpdateDisplay();

                // Image loading and copying errors are swallowed, leaving the object unchanged.
                try
                {

                    switch (_propertyGrid.SelectedObject.GetType().ToString())
                    {
                        case "DashEditor.Model.Graphics.GalvozaLogo":
                            // OnLoad reads the whole image at EndInit, so the file is not kept
                            // open for the copy below.
                            BitmapImage logoBmp = new BitmapImage();
                            logoBmp.BeginInit();
                            logoBmp.CacheOption = BitmapCacheOption.OnLoad;
                            logoBmp.UriSource = new Uri(dlg.FileName);
                            logoBmp.EndInit();

                            // The resolution must be strictly between 95 and 97 DPI, that is 96. A
                            // 72 DPI image gets the resolution message. Width and Height are then
                            // in device-independent units equal to pixels, and anything over 100
                            // in either is refused.
                            if (logoBmp.DpiX > 95 && logoBmp.DpiY > 95 && logoBmp.DpiX < 97 && logoBmp.DpiY < 97)
                            {
                                if (logoBmp.Width > 100 || logoBmp.Height > 100)
                                {
                                    System.Windows.MessageBox.Show(Application.Current.Resources["ImageSizeErrorText"].ToString());
                                }
                                else
                                {
                                    // After a performance warning the user can still back out; No
                                    // leaves the logo unchanged.
                                    var dialogResult = System.Windows.MessageBox.Show(Application.Current.Resources["PerformanceMsgText"].ToString(), Application.Current.Resources["PerformanceTipText"].ToString(), MessageBoxButton.YesNo);
                                    if (dialogResult == MessageBoxResult.No)
                                    { }
                                    else
                                    {
                                        // The Substring keeps the leading backslash, so
                                        // "C:\img\car.bmp" gives "\car.bmp", which is appended
                                        // straight to the folder paths. The flag passed to
                                        // SetMaskImage is false when the file already exists in
                                        // the shared logos folder and true when it does not.
                                        if (System.IO.File.Exists(GalvozaPath.PATH_LOGOS + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\'))))
                                        {
                                            // Case were we want to re-use a logo that has already been used in a previous configuration..
                                            if (!System.IO.File.Exists(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Logos" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\'))))
                                            {
                                                // Case were we dont have it in GALVOZA DATA folder of the related config, copy the file
                                                using (FileStream source = new FileStream(dlg.FileName, FileMode.Open))
                                                {
                                                    // The logo is copied into the configuration's own
                                                    // Logos folder when missing there. FileMode.Create
                                                    // overwrites any file of that name.
                                                    using (FileStream dest = new FileStream(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Logos" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), FileMode.Create))
                                                    {
                                                        source.CopyTo(dest);
                                                    }
                                                }
                                                // Then apply the Logo
                                                if (_ScreenView.SelectedObjects.Count == 1)
                                                {
                                                    ((DisplayLogo)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), false);
                                                }
                                            }
                                            else
                                            {
                                                // else, just apply it
                                                ((DisplayLogo)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), false);
                                            }
                                        }
                                        else // Case where the logo selected is a brand new one..
                                        {
                                            if (!System.IO.File.Exists(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Logos" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\'))))
                                            {
                                                // Case were we dont have it in GALVOZA DATA folder of the related config, copy the file
                                                using (FileStream source = new FileStream(dlg.FileName, FileMode.Open))
                                                {
                                                    using (FileStream dest = new FileStream(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Logos" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), FileMode.Create))
                                                    {
                                                        source.CopyTo(dest);
                                                    }
                                                }
                                                // Then apply the Logo
                                                if (_ScreenView.SelectedObjects.Count == 1)
                                                {
                                                    ((DisplayLogo)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), true);
                                                }
                                            }
                                            else
                                            {
                                                // else, just apply it
                                                ((DisplayLogo)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), true);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Application.Current.Resources["ImageResolutionErrorText"].ToString());
                            }
                            break;
                        case "DashEditor.Model.Graphics.GalvozaMask":

                            BitmapImage maskBmp = new BitmapImage();
                            maskBmp.BeginInit();
                            maskBmp.CacheOption = BitmapCacheOption.OnLoad;
                            maskBmp.UriSource = new Uri(dlg.FileName);
                            maskBmp.EndInit();

                            // Masks follow the same 96 DPI rule but have no size limit. The file
                            // is copied into the configuration's Masks folder when missing, then
                            // applied with the flag true.
                            if (maskBmp.DpiX > 95 && maskBmp.DpiY > 95 && maskBmp.DpiX < 97 && maskBmp.DpiY < 97)
                            {
                                if (System.IO.File.Exists(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Masks" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\'))))
                                {
                                    ((DisplayMask)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), true);
                                }
                                else
                                {
                                    using (FileStream source = new FileStream(dlg.FileName, FileMode.Open))
                                    {
                                        using (FileStream dest = new FileStream(GalvozaPath.PATH_CONFIGS + _document.Config._configName + "\\Masks" + dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), FileMode.Create))
                                        {
                                            source.CopyTo(dest);
                                        }
                                    }
                                    if (_ScreenView.SelectedObjects.Count == 1)
                                    {
                                        ((DisplayMask)_ScreenView.SelectedObjects[0].ObjDisplayed).SetMaskImage(dlg.FileName.Substring(dlg.FileName.LastIndexOf('\\')), true);
                                    }
                                }
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Application.Current.Resources["ImageResolutionErrorText"].ToString());
                            }
                            break;
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Screen Tiles
        private void tuile_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same as the button tile handler, for thumbnails whose tile is a StackPanel.
            currentScreen = (GalvozaScreenThumbnail)((StackPanel)sender).DataContext;

            lbScreens.SelectedItem = currentScreen;
            _ScreenView.RefreshGraphicObjects(currentScreen);
        }

        private void tuile_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A new context menu is built on every right-click, with Copy, Delete, Add, Move
                // up and Move down. Its texts come from the current language resources.
                System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();

                MenuItem CopieItem = new MenuItem();
                CopieItem.Header = Application.Current.Resources["CopyText"].ToString();

                MenuItem deleteItem = new MenuItem();
                deleteItem.Header = Application.Current.Resources["DeleteText"].ToString();

                MenuItem addNewItem = new MenuItem();
                addNewItem.Header = Application.Current.Resources["AddNewText"].ToString();

                MenuItem moveUpItem = new MenuItem();
                moveUpItem.Header = Application.Current.Resources["MoveUpText"].ToString();

                MenuItem moveDownItem = new MenuItem();
                moveDownItem.Header = Application.Current.Resources["MoveDownText"].ToString();

                contextMenu.Items.Add(CopieItem);
                contextMenu.Items.Add(deleteItem);
                contextMenu.Items.Add(addNewItem);
                contextMenu.Items.Add(moveUpItem);
                contextMenu.Items.Add(moveDownItem);

                contextMenu.PlacementTarget = sender as Button;
                contextMenu.IsOpen = true;

                // The right-clicked screen is stored before any item can be clicked. Copy, delete
                // and the move items act on it rather than on currentScreen.
                rightClickedScreen = (GalvozaScreenThumbnail)((StackPanel)sender).DataContext;

                CopieItem.Click += new RoutedEventHandler(CopyScreen_Click);
                deleteItem.Click += new RoutedEventHandler(DeleteScreen_Click);
                addNewItem.Click += new RoutedEventHandler(AddNewScreen_Click);
                moveUpItem.Click += new RoutedEventHandler(MoveScreenUp_Click);
                moveDownItem.Click += new RoutedEventHandler(MoveScreenDown_Click);
                GalvozaLogger.Log("[MainWindow].tuile_PreviewMouseRightButtonDown() : ");
                GalvozaLogger.Flush();
            }
            catch (Exception ex) { GalvozaLogger.Log("[MainWindow].tuile_PreviewMouseRightButtonDown() : " + ex.Message); GalvozaLogger.Flush(); }
        }
        
        private void MoveScreenDown_Click(object sender, RoutedEventArgs e)
        {
            if (rightClickedScreen == null)
                return;

            // Moving down is a remove followed by an insert one place later. For example, [A, B,
            // C] with A moved becomes [B, A, C] and the list selection goes to index 1. The last
            // screen cannot move down.
            int index = _document.Situation.ScreenList.IndexOf(rightClickedScreen);
            if (index >= _document.Situation.ScreenList.Count - 1)
                return;

            GalvozaScreenThumbnail movedScreen = rightClickedScreen;
            _document.Situation.ScreenList.RemoveAt(index);
            _document.Situation.ScreenList.Insert(index + 1, movedScreen);
            lbScreens.SelectedIndex = index + 1;

            // Every screen is refreshed after the reorder. The moved screen becomes current and is
            // refreshed last so it stays on the canvas.
            foreach (GalvozaScreenThumbnail screen in _document.Situation.ScreenList)
            {
                _ScreenView.RefreshGraphicObjects(screen);
            }
            //the moved screen, selected above, is the current screen shown
            currentScreen = movedScreen;
            _ScreenView.RefreshGraphicObjects(currentScreen);
        }

        private void MoveScreenUp_Click(object sender, RoutedEventArgs e)
        {
            if (rightClickedScreen == null)
                return;

            // Mirror of moving down; the first screen, at index 0, cannot move up.
            int index = _document.Situation.ScreenList.IndexOf(rightClickedScreen);
            if (index <= 0)
                return;

            GalvozaScreenThumbnail movedScreen = rightClickedScreen;
            _document.Situation.ScreenList.RemoveAt(index);
            _document.Situation.ScreenList.Insert(index - 1, movedScreen);
            lbScreens.SelectedIndex = index - 1;

            foreach (GalvozaScreenThumbnail screen in _document.Situation.ScreenList)
            {
                _ScreenView.RefreshGraphicObjects(screen);
            }
            //the moved screen, selected above, is the current screen shown
            currentScreen = movedScreen;
            _ScreenView.RefreshGraphicObjects(currentScreen);
        }
        #endregion Screen Tiles

        #region PnlDisplay

        /// <summary>
        /// A press on the display area, the screens panel or the dock panel releases the selection
        /// and clears the selection borders. These Preview handlers run as the event tunnels down,
        /// before the child controls handle it.
        /// </summary>
        private void pnlDisplay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _ScreenView_ObjReleased();
            _ScreenView.RefreshSelectedObjectsBorder(null);
        }

        private void pnlScreens_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _ScreenView_ObjReleased();
            _ScreenView.RefreshSelectedObjectsBorder(null);
        }

        private void DockPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _ScreenView_ObjReleased();
            _ScreenView.RefreshSelectedObjectsBorder(null);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            showConfigWindow("SAVEAS");
        }
        #endregion PnlDisplay

        private void lbScreens_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every generated thumbnail is painted gray, then the selected one blue. Items whose
            // containers are not generated yet are skipped.
            foreach (var item in lbScreens.Items)
            {
                if (item != null)
                {
                    ListBoxItem container = (ListBoxItem)lbScreens.ItemContainerGenerator.ContainerFromItem(item);
                    if (container != null)
                    {
                        container.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                    }
                }
            }
            if (lbScreens.SelectedItem != null)
            {
                ListBoxItem currentContainer = (ListBoxItem)lbScreens.ItemContainerGenerator.ContainerFromItem(lbScreens.SelectedItem);
                if (currentContainer != null)
                {
                    currentContainer.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Blue);
                }
            }
        }

        /// <summary>
        /// The USB items open one transfer dialog with a mode string: "CONFIG", "GPS", "LICENCE",
        /// "FIRMWARE", "XAPSEND", "LAP", and "IMPORT" further down.
        /// </summary>
        private void SendConfig_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("CONFIG");
        }

        private void SendGpsConfig_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("GPS");
        }
        private void SendLicense_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("LICENCE");
        }
        private void SendFirmware_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("FIRMWARE");
        }
        private void SendGalvozaConfig_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("XAPSEND");
        }

        private void ExportToCsv_Click(object sender, RoutedEventArgs e)
        {
            ShowExportToCsvWindow("EXPORTCSV");
        }

        private void SendTrackLapConfig_Click(object sender, RoutedEventArgs e)
        {
            ShowUsbLinkWindow("LAP");
        }

        //this method handle the dialog screen used for the send Config
        private void ShowUsbLinkWindow(String fromParam)
        {
            // Opens the modal USB dialog for the given mode under the USB menu. When the main
            // window is maximized, the dialog's top comes from the private _actualTop field.
            GalvozaUsbWindow GalvozaUsbWindow = new GalvozaUsbWindow(_document, fromParam);

            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                // Keeps the dialog at least 300 units inside the virtual screen. With a virtual
                // width of 1920 and the menu at x = 1700, Left becomes 1620.
                double virtualWidth = SystemParameters.VirtualScreenWidth;
                //keep the window inside the virtual screen
                if (MenuUSB.PointToScreen(new Point(0, 0)).X > virtualWidth - 300) GalvozaUsbWindow.Left = virtualWidth - 300;
                //place the window within the app main window screen
                else GalvozaUsbWindow.Left = MenuUSB.PointToScreen(new Point(0, 0)).X;

                //access private variable "_actualTop"
                FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);

                //if we got the var => access the field value
                GalvozaUsbWindow.Top = (double)_actualTopField.GetValue(Application.Current.MainWindow);
            }
            else
            {
                try
                {
                    //place the window within the app main window screen
                    GalvozaUsbWindow.Left = MenuUSB.PointToScreen(new System.Windows.Point(0, 0)).X;
                    GalvozaUsbWindow.Top = Application.Current.MainWindow.Top;
                }
                catch (Exception) { }
            }
            GalvozaUsbWindow.ShowDialog();
        }

        //this method handle the dialog screen used for the export of acquisitions to csv
        private void ShowExportToCsvWindow(String fromParam)
        {
            // Same placement as the USB dialog, anchored to the USB menu, but without the
            // right-edge clamp.
            GalvozaAcquisToCsvWindow GalvozaExportToCsvWindow = new GalvozaAcquisToCsvWindow(_document, fromParam);

            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                //place the window within the app main window screen
                GalvozaExportToCsvWindow.Left = MenuUSB.PointToScreen(new Point(0, 0)).X;

                //access private variable "_actualTop"
                FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);

                //if we got the var => access the field value
                GalvozaExportToCsvWindow.Top = (double)_actualTopField.GetValue(Application.Current.MainWindow);
            }
            else
            {
                try
                {
                    //place the window within the app main window screen
                    GalvozaExportToCsvWindow.Left = MenuUSB.PointToScreen(new System.Windows.Point(0, 0)).X;
                    GalvozaExportToCsvWindow.Top = Application.Current.MainWindow.Top;
                }
                catch (Exception) { }
            }
            GalvozaExportToCsvWindow.ShowDialog();
        }

        private void RTCMConfChoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // %PROGRAMFILES% is expanded before the external configuration tool is started. A
                // missing executable or a start failure is logged.
                System.Diagnostics.Process.Start(Environment.ExpandEnvironmentVariables("%PROGRAMFILES%\\\\GALVOZA Technology\\\\DashEditor Setup\\\\RTCM_Conf.exe"));
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].RTCMConfChoice_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }
        private void eRaceChoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Environment.ExpandEnvironmentVariables("%PROGRAMFILES%\\\\E-Race\\\\e-Race.exe"));
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].eRaceChoice_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }
        private void eRace_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This window is modal and works on the current document; errors opening it are
                // logged.
                CanTest.eRaceWindow eRaceWin = new CanTest.eRaceWindow(_document);
                eRaceWin.ShowDialog();
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].eRace_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }


        private void lapConfigChoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the modal GPS lap settings window on the current document.
                DashEditor.Views.Windows.ConfigGPSLapWindow confWindow = new DashEditor.Views.Windows.ConfigGPSLapWindow(_document);
                confWindow.ShowDialog();
            }
            catch (Exception exc) { GalvozaLogger.Log("[MainWindow].lapConfigChoice_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }

        #region Disapeared functions but xaml can't suppress it - If we have a way to change the xaml file we will move it after
        private void ImportGalvozaConfig_Click(object sender, RoutedEventArgs e)
        {
            // Opens the USB dialog in "IMPORT" mode.
            ShowUsbLinkWindow("IMPORT");
        }
        #endregion

        private void EditHardConfigBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the modal hardware settings editor on the current document.
            HardwareConfigurationEditor hardConfEditor = new HardwareConfigurationEditor(_document);
            hardConfEditor.ShowDialog();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads an HTML help page installed beside the executable and shows its text in a
                // modeless window. "US" selects the English page; any other language selects the
                // French one. A missing file is logged together with the base directory.
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string url = "";
                if(GalvozaPath.LangueSelected.Equals("US"))
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_en\\file_menu_doc_en.html");
                else
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_fr\\file_menu_doc_fr.html");

                using (StreamReader file = new StreamReader(url, false))
                {
                    ContextualHelpWindow helpWindow = new ContextualHelpWindow(file.ReadToEnd());
                    helpWindow.Show();
                }
            }
            catch (Exception exc) { GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory); GalvozaLogger.Log("[MainWindow].btnHelp_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }

        private void btnHelpProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string url = "";
                if (GalvozaPath.LangueSelected.Equals("US"))
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_en\\components_management_en.html");
                else
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_fr\\components_management_fr.html");
				
                // Same lookup as the File help, for the components page.
                using (StreamReader file = new StreamReader(url, false))
                {
                    ContextualHelpWindow helpWindow = new ContextualHelpWindow(file.ReadToEnd());
                    helpWindow.Show();
                }
            }
            catch (Exception exc) { GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory); GalvozaLogger.Log("[MainWindow].btnHelp_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }

        private void btnHelpscreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string applicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string url = "";
                if (GalvozaPath.LangueSelected.Equals("US"))
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_en\\screen_help_en.html");
                else
                    url = System.IO.Path.Combine(applicationDirectory, "documentation\\doc_fr\\screen_help_fr.html");
                // Same lookup for the screen help page.
                using (StreamReader file = new StreamReader(url, false))
                {
                    ContextualHelpWindow helpWindow = new ContextualHelpWindow(file.ReadToEnd());
                    helpWindow.Show();
                }
            }
            catch (Exception exc) { GalvozaLogger.Log("applicationDirectory : " + AppDomain.CurrentDomain.BaseDirectory); GalvozaLogger.Log("[MainWindow].HelpMenu_Click() : " + exc.Message); GalvozaLogger.Flush(); }
        }

        private void ImportDE1Choice_Click(object sender, RoutedEventArgs e)
        {
            // The empty mode string opens the import window for import; "ARCHIVE" below opens it
            // for archiving.
            showImportExportWindow("");
        }
        private void ArchiveConfig_Click(object sender, RoutedEventArgs e)
        {
            showImportExportWindow("ARCHIVE");
        }
        //this method handle the dialog screen used for the import/archive actions
        private void showImportExportWindow(String fromParam)
        {
            // Unlike most dialogs here, this window is shown modeless, so the editor stays usable
            // while it is open.
            var importV1Window = new ImportV1Window(this._document, this, fromParam);
            importV1Window.Show();
        }
    }
}
