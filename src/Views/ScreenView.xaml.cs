using DashEditor.Model;
using DashEditor.Model.DisplayObjects;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace DashEditor.Views
{
    /// <summary>
    /// The dashboard screen being edited. Every widget of every screen lives on ObjectsCanvas; a
    /// screen shows only the widgets whose Id is in its GraphicObjectList, the others are hidden.
    /// </summary>
    public partial class ScreenView : UserControl
    {
        #region Public fields and events
        public Document _doc;
        public MovableObject DraggingObject;
        public List<MovableObject> SelectedObjects = new List<MovableObject>();
        public GalvozaScreenThumbnail SelectedScreen;

        public event GraphicObjectSelected ObjSelected = delegate { };
        public event GraphicObjectReleased ObjReleased = delegate { };
        public event SelectedScreenChanged ScreenChanged = delegate { };
        public event LabelDoubleClicked LblDoubleClicked = delegate { };
        #endregion Public fields and events

        //last mouse position of a drag, relative to ObjectsCanvas
        private Point _lastMousePosition;
        private bool _isDragging = false;

        public ScreenView()
        {
            InitializeComponent();
        }

        //the data linked to the selected object, shown by the data grid and the value slider
        public GalvozaDataVals SelectedData { get; set; }

        #region Document & size

        public void SetScreenViewDocument(Document docParam)
        {
            _doc = docParam;
            ChangeGraphicObjectsCanvasSize();
        }

        //size the view to the display of the configuration type
        public void ChangeGraphicObjectsCanvasSize()
        {
            ObjectsCanvas.Width = _doc._ConfigSettings.ScreenWidth;
            ObjectsCanvas.Height = _doc._ConfigSettings.ScreenHeight;
            Width = ObjectsCanvas.Width;
            Height = ObjectsCanvas.Height;
        }
        #endregion Document & size

        #region Graphic objects

        //put a new control on the canvas; its Id may not be given yet
        public void AddUserMovableToCanvasAt(MovableObject movObj, ushort posX, ushort posY, int layerIndex)
        {
            Canvas.SetLeft(movObj, posX);
            Canvas.SetTop(movObj, posY);
            Panel.SetZIndex(movObj, movObj.ObjDisplayed.XapParent.ZIndex);
            movObj.myThumb.Visibility = Visibility.Hidden;

            movObj.MouseLeftButtonDown += MovableObject_MouseLeftButtonDown;
            movObj.MouseMove += MovableObject_MouseMove;
            movObj.MouseLeftButtonUp += MovableObject_MouseLeftButtonUp;
            movObj.ObjDisplayed.XapParent.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ZIndex")
                    Panel.SetZIndex(movObj, movObj.ObjDisplayed.XapParent.ZIndex);
            };

            ObjectsCanvas.Children.Add(movObj);
        }

        public MovableObject getScreenObjectById(int id)
        {
            return ObjectsCanvas.Children.OfType<MovableObject>().FirstOrDefault(x => x.ObjDisplayed.XapParent.Id == id);
        }

        //show the given screen: its background and only its objects, then send its thumbnail
        public void RefreshGraphicObjects(GalvozaScreenThumbnail screen)
        {
            SelectedScreen = screen;

            foreach (MovableObject movObj in ObjectsCanvas.Children.OfType<MovableObject>())
            {
                if (screen.GraphicObjectList.Contains(movObj.ObjDisplayed.XapParent.Id))
                    movObj.Visibility = Visibility.Visible;
                else
                    movObj.Visibility = Visibility.Hidden;
            }

            //the background path is relative to the configurations folder
            imgFond.Source = null;
            imgFond.Visibility = Visibility.Hidden;
            if (!String.IsNullOrEmpty(screen.BackgroundImage) && File.Exists(GalvozaPath.PATH_CONFIGS + screen.BackgroundImage))
            {
                BitmapImage background = new BitmapImage();
                background.BeginInit();
                background.CacheOption = BitmapCacheOption.OnLoad;
                background.UriSource = new Uri(GalvozaPath.PATH_CONFIGS + screen.BackgroundImage);
                background.EndInit();
                imgFond.Source = background;
                imgFond.Visibility = Visibility.Visible;
            }

            SendScreenThumbnail();
        }

        public bool isSelectedScreen()
        {
            return SelectedScreen != null;
        }

        //copy the objects of a screen onto another one, as new objects with their own Ids
        public void DuplicateGraphicObjectsFromScreen(GalvozaScreenThumbnail srcScreen, GalvozaScreenThumbnail dstScreen)
        {
            foreach (int id in srcScreen.GraphicObjectList.ToList())
            {
                MovableObject movObj = getScreenObjectById(id);
                if (movObj == null)
                    continue;

                //the XML round trip copies every saved property, as a save and load would
                IGalvozaGraphicObject obj = movObj.ObjDisplayed.XapParent;
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                IGalvozaGraphicObject copy;
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.Serialize(stream, obj);
                    stream.Position = 0;
                    copy = (IGalvozaGraphicObject)serializer.Deserialize(stream);
                }
                //placed as a loaded object, which keeps its size (a drop gives some kinds a default
                //size), then given its own Id on the destination screen
                _doc.addComponent(copy, this, 0, copy.PosX, copy.PosY, dstScreen, false);
                _doc.Situation.AddObject(copy);
                dstScreen.GraphicObjectList.Add(copy.Id);
            }
        }

        public void RemoveObjectFromView(MovableObject movObj)
        {
            ObjectsCanvas.Children.Remove(movObj);
            SelectedObjects.Remove(movObj);
            if (DraggingObject == movObj)
                DraggingObject = null;
        }

        //remove the objects of a deleted screen from the view and from the document
        public void RemoveGraphicObjectsOfDeletedScreen(GalvozaScreenThumbnail screen)
        {
            foreach (int id in screen.GraphicObjectList.ToList())
            {
                MovableObject movObj = getScreenObjectById(id);
                if (movObj == null)
                    continue;
                RemoveObjectFromView(movObj);
                _doc.RemoveObjectFromDocument(movObj.ObjDisplayed.XapParent);
            }
        }

        //after a screen is deleted, the whole document display is refreshed
        public void LoadRefreshScreensConfig()
        {
            _doc.Situation.UpdateDocument();
        }

        //remove every object from the view, before a configuration is loaded or created
        public void RemoveGraphicObjectsOfAllScreen()
        {
            foreach (MovableObject movObj in ObjectsCanvas.Children.OfType<MovableObject>().ToList())
            {
                RemoveObjectFromView(movObj);
            }
        }

        //forget the shown screen, its background and the selected data
        public void RazScreenObjects()
        {
            RefreshSelectedObjectsBorder(null);
            SelectedScreen = null;
            SelectedData = null;
            imgFond.Source = null;
            imgFond.Visibility = Visibility.Hidden;
        }

        //render the shown screen and send it as the thumbnail of its tile
        private void SendScreenThumbnail()
        {
            if (SelectedScreen == null)
                return;

            BitmapImage thumbnail = null;
            int width = (int)ObjectsCanvas.Width;
            int height = (int)ObjectsCanvas.Height;
            if (width > 0 && height > 0)
            {
                UpdateLayout();
                RenderTargetBitmap render = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                render.Render(ScreenGrid);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(render));
                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    stream.Position = 0;
                    thumbnail = new BitmapImage();
                    thumbnail.BeginInit();
                    thumbnail.CacheOption = BitmapCacheOption.OnLoad;
                    thumbnail.StreamSource = stream;
                    thumbnail.EndInit();
                }
            }
            ScreenChanged(SelectedScreen.Name, thumbnail, imgFond.Source);
        }
        #endregion Graphic objects

        #region Selection & moves

        //select one object (red border) or, with null, none
        public void RefreshSelectedObjectsBorder(MovableObject movObj)
        {
            foreach (MovableObject item in ObjectsCanvas.Children.OfType<MovableObject>())
            {
                item.HideMovableObjectBorderWhenSelected();
            }
            SelectedObjects.Clear();
            DraggingObject = movObj;
            if (movObj != null)
            {
                SelectedObjects.Add(movObj);
                movObj.ShowMovableObjectBorderWhenSelected();
            }
        }

        //only drawn objects are resized by the thumb: labels and digits size themselves from their text
        public void ShowResizeThumb()
        {
            foreach (MovableObject movObj in SelectedObjects)
                if (movObj.ObjDisplayed is DisplayDrawingObject)
                    movObj.myThumb.Visibility = Visibility.Visible;
        }

        public void HideResizeThumb()
        {
            foreach (MovableObject movObj in ObjectsCanvas.Children.OfType<MovableObject>())
                movObj.myThumb.Visibility = Visibility.Hidden;
        }

        //arrow keys move the selection by one pixel
        public void MoveKeyDown(Key key)
        {
            Vector vect = new Vector(0, 0);
            switch (key)
            {
                case Key.Left: vect.X = -1; break;
                case Key.Right: vect.X = 1; break;
                case Key.Up: vect.Y = -1; break;
                case Key.Down: vect.Y = 1; break;
            }
            foreach (MovableObject movObj in SelectedObjects)
                movObj.TranslateObject(vect);
        }

        public void LabelItemDoubleClicked(IGalvozaGraphicObject obj)
        {
            LblDoubleClicked(obj as GalvozaLabel);
        }

        private void MovableObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MovableObject movObj = sender as MovableObject;
            RefreshSelectedObjectsBorder(movObj);
            _lastMousePosition = e.GetPosition(ObjectsCanvas);
            _isDragging = true;
            movObj.CaptureMouse();
            e.Handled = true;
            ObjSelected();
        }

        //the object follows the mouse by whole pixels, as the model positions are integers
        private void MovableObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector move = e.GetPosition(ObjectsCanvas) - _lastMousePosition;
            Vector step = new Vector((int)move.X, (int)move.Y);
            if (step.X != 0 || step.Y != 0)
            {
                (sender as MovableObject).TranslateObject(step);
                _lastMousePosition += step;
            }
        }

        private void MovableObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isDragging)
                return;
            _isDragging = false;
            (sender as MovableObject).ReleaseMouseCapture();
            SendScreenThumbnail();
        }

        //a click on the screen outside any object releases the selection
        private void ObjectsCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RefreshSelectedObjectsBorder(null);
            ObjReleased();
        }
        #endregion Selection & moves
    }
}
