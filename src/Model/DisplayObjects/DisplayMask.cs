/*
 * Shows a mask object as a filled rectangle and reports its bitmap to listeners. SetMaskImage
 * stores the image name and loads the file from the configuration's Masks folder. It raises
 * OnDrawingObjectSetsWithMask with the bitmap and its size, or with null and the current size when
 * there is no name, then copies the size to the parent and redraws. UpdateDisplay looks for the
 * file on its own, first in the configuration folder and then in the application's Masks folder.
 * It raises a rectangle of the image's pixel size, or of the object's size, filled with _color
 * after UpdateColors.
 */
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.Views;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;

namespace DashEditor.Model.DisplayObjects
{
    /// <summary>
    /// Display Mask, allow to choose masks for screen display.
    /// </summary>
    public class DisplayMask : DisplayDrawingObject
    {
        #region Events
        public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = delegate (Path a) { };
        public event OnDrawingObjectSetsMaskOrImage OnDrawingObjectSetsWithMask = delegate (BitmapImage a, double b, double c) { };
        #endregion

        public DisplayMask(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
            
        }

         /// <summary>
         /// Reloads the mask named in the parent.
         /// </summary>
         internal void InitBitmaps() { SetMaskImage((this.XapParent as GalvozaMask).imageName, false); }

        internal void SetMaskImage(string imageNameParam, bool SetByUserParam)
        {
            try
            {
                // Only an exact GalvozaMask parent is handled. An exception during loading skips
                // the size update and the redraw.
                if (XapParent.GetType() == typeof(GalvozaMask))
                {
                    (XapParent as GalvozaMask).imageName = imageNameParam;

                    if ((XapParent as GalvozaMask).imageName != "")
                    {
                        BitmapImage bitmap = new BitmapImage();

                        bitmap.BeginInit();
                        // Unlike UpdateDisplay, this load looks only in the configuration folder.
                        bitmap.UriSource = new Uri(GalvozaPath.PATH_CONFIGS + ScreenView._doc.Config._configName + "\\Masks\\" + imageNameParam);
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        OnDrawingObjectSetsWithMask(bitmap, bitmap.Width, bitmap.Height);
                        // The listener is told before the parent's size is updated; the sizes are
                        // truncated to ushort.
                        XapParent.Width = (ushort)bitmap.Width;
                        XapParent.Height = (ushort)bitmap.Height;
                    }
                    else
                    {
                        OnDrawingObjectSetsWithMask(null, Width, Height);
                        XapParent.Width = (ushort)Width;
                        XapParent.Height = (ushort)Height;
                    }
                    
                    this.UpdateDisplay();
                }
            }
            catch (Exception ex)
            {
                GalvozaLogger.Log("[MovableObject].SetMaskImage() : " + ex.Message);
                GalvozaLogger.Flush();

                MessageBox.Show(ex.Message.ToString());
            }
        }

        #region Display methods - UpdateDisplay()
        public override void UpdateDisplay()
        {
            UpdateColors();

            Bitmap bm = null;

            // The configuration copy wins over the application copy when both exist. With neither,
            // bm stays null and the object's own size is used.
            if ((XapParent as GalvozaMask).imageName != "")
            {
                if (File.Exists(GalvozaPath.PATH_CONFIGS + ScreenView._doc.Config._configName + "\\Masks\\" + (this.XapParent as GalvozaMask).imageName) == true)
                {
                    bm = new Bitmap(GalvozaPath.PATH_CONFIGS + ScreenView._doc.Config._configName + "\\Masks\\" + (this.XapParent as GalvozaMask).imageName);
                }
                else if (File.Exists(GalvozaPath.ROOT_PATH + "Masks\\" + (this.XapParent as GalvozaMask).imageName) == true)
                {
                    bm = new Bitmap(GalvozaPath.ROOT_PATH + "Masks\\" + (this.XapParent as GalvozaMask).imageName);
                }
            }

            _point_collection = new PointCollection();
            _path_figure = new PathFigure();
            _path_geometry = new PathGeometry();
            _path = new Path();

            if (bm != null)
            {
                // bm.Width and bm.Height are the file's pixel counts.
                _point_collection.Add(new Point(0, 0));
                _point_collection.Add(new Point(bm.Width, 0));
                _point_collection.Add(new Point(bm.Width, bm.Height));
                _point_collection.Add(new Point(0, bm.Height));
            }
            else
            {
                _point_collection.Add(new Point(0, 0));
                _point_collection.Add(new Point(Width, 0));
                _point_collection.Add(new Point(Width, Height));
                _point_collection.Add(new Point(0, Height));
            }
            // Releases the file, which the Bitmap keeps open.
            if (bm != null) bm.Dispose();

            // The fill covers the rectangle of the four corners; an open figure is still filled as
            // if closed, so no closing segment is needed.
            _path_figure.StartPoint = _point_collection[0];
            for (int i = 0; i < _point_collection.Count; i++)
            {
                _path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
            }

            _path_geometry.Figures.Add(_path_figure);
            _path.Data = _path_geometry;
            _path.Fill = new SolidColorBrush(_color);

            OnGraphicPathNeedsUpdate(_path);
        }
        #endregion
    }
}
