/*
 * Shows one dialog for adding, removing or renaming a screen, picked by the action string passed
 * to the constructor, which shows only the matching button. Each handler reaches the main window
 * through the stored sender and works on its document's screen list and its screen view. Names
 * must be non-empty and match letters, digits or underscore. Names must be unique within the list,
 * and at most maxScreens screens can be added. A handler closes the dialog only when its change
 * succeeds; otherwise it stays open and shows an error label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DashEditor.Model;



namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Handles view of the new config form
    /// </summary>
    public partial class XapNewScreen : Window
    {
        /// <summary>
        /// Cast to MainWindow in every handler to reach its document, selected screen and refresh
        /// methods, so the dialog relies on being opened with the main window as sender.
        /// </summary>
        private object _sender;
        private string action;
        /// <summary>
        /// Kept from the constructor, but the handlers read and change the document through the
        /// main window's _document field instead.
        /// </summary>
        private DashEditor.Model.Document _doc;
        /// <summary>
        /// The add handler stops once the list holds exactly this many screens, so with 29 screens
        /// a 30th is still accepted, while a 31st shows the limit message.
        /// </summary>
        private int maxScreens = 30;

        /// <summary>
        /// The action is compared case-sensitively against "NEW", "DELETE" and "RENAME"; any other
        /// value skips all three blocks and leaves the buttons as the markup defines them.
        /// </summary>
        public XapNewScreen(DashEditor.Model.Document docParam, object senderParam, string actionParam)
        {
            _sender = senderParam;
            action = actionParam;
            _doc = docParam;

            // Must run before the blocks below, since they set properties on controls that it
            // creates.
            InitializeComponent();

            #region CASE OF NEW
            if (actionParam.Equals("NEW")) //if it's a new screen
            {
                //set buttons visibility
                this.btnAddScreen.Visibility = Visibility.Visible;
                this.btnRemoveScreen.Visibility = Visibility.Collapsed;
                this.btnRenameScreen.Visibility = Visibility.Collapsed;

                //set initial textbox focus
                this.tbName.Focus();
            }
            #endregion

            #region CASE OF DELETE
            // Delete and rename read the selected screen's name, so with no selection they return
            // before changing button visibility or the textbox.
            if (actionParam.Equals("DELETE"))
            {
                //check if some screen has been selected to be deleted
                if ((_sender as MainWindow)._ScreenView.SelectedScreen == null)
                {
                    return; 
                }

                //set buttons visibility
                this.btnRemoveScreen.Visibility = Visibility.Visible;
                this.btnAddScreen.Visibility = Visibility.Collapsed;
                this.btnRenameScreen.Visibility = Visibility.Collapsed;

                //set textbox text as current screen name
                tbName.Text = (_sender as MainWindow)._ScreenView.SelectedScreen.Name;
                // The textbox is locked because removal finds the screen by the selected screen's
                // name, not by the typed text.
                tbName.IsEnabled = false;
            }

            #endregion

            #region CASE OF RENAME
            if (actionParam.Equals("RENAME"))
            {
                //check if some screen has been selected to be renamed
                if ((_sender as MainWindow)._ScreenView.SelectedScreen == null)
                {
                    return;
                }

                //set textbox text as current screen name
                this.tbName.Text = (_sender as MainWindow)._ScreenView.SelectedScreen.Name;
                
                //set buttons visibility
                this.btnRenameScreen.Visibility = Visibility.Visible;
                this.btnAddScreen.Visibility = Visibility.Collapsed;
                this.btnRemoveScreen.Visibility = Visibility.Collapsed;
            }
            #endregion
        }



        #region FORM CLICK EVENTS
        
        /// <summary>
        /// Create a new screen
        /// </summary>
        private void btnAddScreen_Click(object sender, RoutedEventArgs e)
        {
            // Any exception thrown while validating or adding is caught and ignored, so the dialog
            // stays open with no message.
            try
            {
                #region input validation
                //check input
                if (this.tbName.Text.Equals(""))
                {
                    // Hides the duplicate-name label so only one error shows at a time.
                    this.lblErrorEmptyName.Content = Application.Current.Resources["EmptyNameText"].ToString();
                    this.lblErrorEmptyName.Visibility = Visibility.Visible;
                    this.lblExistingName.Visibility = Visibility.Hidden;
                    return;
                }
                //check input only alphanumeric
                else if (!System.Text.RegularExpressions.Regex.IsMatch(tbName.Text, "^[a-zA-Z0-9_]+$"))
                {
                    this.lblErrorEmptyName.Content = Application.Current.Resources["ConfigNameErrorText"].ToString();
                    this.lblErrorEmptyName.Visibility = Visibility.Visible;
                    return;
                }
                #endregion

                //check if there is some screen created
                if ((_sender as MainWindow)._document.Situation.ScreenList != null)
                {
                    //count screens
                    if ((_sender as MainWindow)._document.Situation.ScreenList.Count == maxScreens)
                    {
                        this.lblErrorEmptyName.Content = Application.Current.Resources["MaxScreensReachedText"].ToString();
                        this.lblErrorEmptyName.Visibility = Visibility.Visible;
                        return;
                    }

                    // Copies the collection into a List so that List.Find can run the name lookup.
                    List<DashEditor.Model.GalvozaScreenThumbnail> tempList = (_sender as MainWindow)._document.Situation.ScreenList.ToList<GalvozaScreenThumbnail>();
                    // Exact, case-sensitive match, so "Main" and "main" count as different names.
                    GalvozaScreenThumbnail screen = tempList.Find(x => x.Name == this.tbName.Text.Trim());

                    //check for duplicated screen name
                    if (screen != null)
                    {
                        this.lblExistingName.Visibility = Visibility.Visible;
                        this.lblErrorEmptyName.Visibility = Visibility.Hidden;
                        return;
                    }

                    //add new screen
                    (_sender as MainWindow)._document.Situation.ScreenList.Add(new DashEditor.Model.GalvozaScreenThumbnail(this.tbName.Text));
                    (_sender as MainWindow).UpdateMenuItemActivationAndCurrentScreen();
                    this.Close();
                }
                //case of first screen
                else
                {
                    (_sender as MainWindow)._document.Situation.ScreenList = new System.Collections.ObjectModel.ObservableCollection<GalvozaScreenThumbnail>();
                    (_sender as MainWindow)._document.Situation.ScreenList.Add(new DashEditor.Model.GalvozaScreenThumbnail(this.tbName.Text));
                    (_sender as MainWindow).UpdateMenuItemActivationAndCurrentScreen();
                    this.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Remove selected screen
        /// </summary>
        private void btnRemoveScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ask for screen deletion
                if (MessageBox.Show(Application.Current.Resources["RemoveMenuText"].ToString() + " ?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    this.Close();
                }
                else
                {
                    //assert deletion
                    string scrName = (_sender as MainWindow)._ScreenView.SelectedScreen.Name;
                    // Looks the screen up by the selected screen's name; if the list is null or
                    // has no such name, nothing is removed and the dialog stays open.
                    if ((_sender as MainWindow)._document.Situation.ScreenList != null && (_sender as MainWindow)._document.Situation.ScreenList.Any(x => x.Name.Equals(scrName)))
                    {
                        GalvozaScreenThumbnail screen = (_sender as MainWindow)._document.Situation.ScreenList.First(x => x.Name.Equals(scrName));

                        //remove the selected screen
                        (_sender as MainWindow)._document.Situation.ScreenList.Remove(screen);

                        //remove screen graphic object from document to avoid save issues
                        (_sender as MainWindow)._ScreenView.RemoveGraphicObjectsOfDeletedScreen(screen);

                        //fresh load left tree view
                        (_sender as MainWindow)._ScreenView.LoadRefreshScreensConfig();

                        this.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rename selected screen
        /// </summary>
        private void btnRenameScreen_Click(object sender, RoutedEventArgs e)
        {
            #region input validation
            //check input
            if (this.tbName.Text.Equals(""))
            {
                this.lblErrorEmptyName.Content = Application.Current.Resources["EmptyNameText"].ToString();
                this.lblErrorEmptyName.Visibility = Visibility.Visible;
                this.lblExistingName.Visibility = Visibility.Hidden;
                return;
            }
            #endregion

            //assert rename
            string scrName = (_sender as MainWindow)._ScreenView.SelectedScreen.Name;
            // If the selected name isn't in the list, or the list is null, nothing changes and the
            // dialog stays open.
            if ((_sender as MainWindow)._document.Situation.ScreenList != null && (_sender as MainWindow)._document.Situation.ScreenList.Any(x => x.Name.Equals(scrName)))
            {
                List<DashEditor.Model.GalvozaScreenThumbnail> tempList = (_sender as MainWindow)._document.Situation.ScreenList.ToList<GalvozaScreenThumbnail>();
                // Compares against every screen, the selected one included, so submitting the
                // current name unchanged shows the existing-name label.
                GalvozaScreenThumbnail existingScreen = tempList.Find(x => x.Name == this.tbName.Text.Trim());

                //check for duplicated screen name
                if (existingScreen != null)
                {
                    this.lblExistingName.Visibility = Visibility.Visible;
                    this.lblErrorEmptyName.Visibility = Visibility.Hidden;
                    return;
                }

                // Takes the first screen with the selected name; the duplicate check above keeps
                // names unique, so this is the screen being renamed.
                GalvozaScreenThumbnail screen = (_sender as MainWindow)._document.Situation.ScreenList.First(x => x.Name.Equals(scrName));

                //rename screen with new name
                if (System.Text.RegularExpressions.Regex.IsMatch(tbName.Text, "^[a-zA-Z0-9_]+$"))
                {
                    // Changes the name on the existing object in place; the collection keeps the
                    // same instance, and the main window is refreshed to show the new name.
                    screen.Name = this.tbName.Text;
                    (_sender as MainWindow).UpdateMenuItemActivationAndCurrentScreen();
                }
                else
                {
                    this.lblErrorEmptyName.Content = Application.Current.Resources["ConfigNameErrorText"].ToString();
                    this.lblErrorEmptyName.Visibility = Visibility.Visible;
                    return;
                }

                this.Close();
            }
        }

        /// <summary>
        /// Close form
        /// </summary>
        private void btnCloseScreen_Click(object sender, RoutedEventArgs e)
        {
            // Closes without changing the document.
            this.Close();
        }

        #endregion End of FORM CLICK EVENTS
    }
}
