/*
 * Loads a bitmap for a logo object, hands it to listeners through OnDrawingObjectSetsWithImage and
 * sizes the parent to the image. InitBitmaps decides where the file comes from. The name Logo.bmp
 * is copied from the application's Logos folder into the current configuration's Logos folder and
 * loaded from the application folder; any other name is loaded from the configuration folder.
 * Failures are logged and shown in a message box instead of thrown.
 */
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.Views;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace DashEditor.Model.DisplayObjects
{
    /// <summary>
    /// Display Logo, allow to add image to the screen.
    /// </summary>
    public class DisplayLogo : DisplayDrawingObject
    {
        #region Events
        public event OnGraphicPathNeedsToBeUpdated OnGraphicPathNeedsUpdate = delegate (Path a) { };
        public event OnDrawingObjectSetsMaskOrImage OnDrawingObjectSetsWithImage = delegate (BitmapImage a, double b, double c) { };
        #endregion

        public DisplayLogo(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
        {
           
        }

        public void InitBitmaps()
        {
            if ((this.XapParent as GalvozaLogo).imageName.Equals("Logo.bmp"))
            {
                SetMaskImage((this.XapParent as GalvozaLogo).imageName, false);
            }
            else
            {
                SetMaskImage((this.XapParent as GalvozaLogo).imageName, true);
            }
        }

        #region Logos methods - SetMaskImage()
        internal void SetMaskImage(string imageNameParam, bool SetByUserParam)
        {
            try
            {
                // Only an exact GalvozaLogo parent is handled. The image name is stored before
                // loading, so it stays set even if loading then fails.
                if (XapParent.GetType() == typeof(GalvozaLogo))
                {
                    BitmapImage bitmap = new BitmapImage();
                    (XapParent as GalvozaLogo).imageName = imageNameParam;

                    if (SetByUserParam == false)
                    {
                        using (FileStream fs_inner = new FileStream(GalvozaPath.ROOT_PATH + "Logos\\" + imageNameParam, FileMode.Open))
                        {
                            // FileMode.Create overwrites any copy already in the configuration
                            // folder.
                            using (FileStream fs_externe = new FileStream(GalvozaPath.PATH_CONFIGS + ScreenView._doc.Config._configName + "\\Logos\\" + imageNameParam, FileMode.Create))
                            {
                                fs_inner.CopyTo(fs_externe);
                            }
                        }

                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri(GalvozaPath.ROOT_PATH + "Logos\\" + imageNameParam);
                        // OnLoad reads the whole image during EndInit, so the file is not kept
                        // open afterwards.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                    }
                    else
                    {
                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri(GalvozaPath.PATH_CONFIGS + ScreenView._doc.Config._configName + "\\Logos\\" + imageNameParam);
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                    }

                    // BitmapImage Width and Height are in device-independent units and are
                    // truncated to ushort for the parent.
                    XapParent.Width = (ushort)bitmap.Width;
                    XapParent.Height = (ushort)bitmap.Height;
                    OnDrawingObjectSetsWithImage(bitmap, bitmap.Width, bitmap.Height);
                }
            }
            catch (Exception ex)
            {
                // Missing files, failed copies and unreadable images all end up here.
                GalvozaLogger.Log("[MovableObject].SetMaskImage() : " + ex.Message);
                GalvozaLogger.Flush();
                MessageBox.Show(ex.Message.ToString());
            }
        }

        #endregion
    }
}
