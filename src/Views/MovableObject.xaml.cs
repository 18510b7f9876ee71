/*
 * Hosts one graphic object of a dashboard screen on an editor canvas and lets the user drag it,
 * resize it with a corner thumb and change its Z index. The constructor wraps the model object in
 * a DisplayObject subtype chosen by its exact runtime type. It wires that display object's path,
 * resize and size events so that drawn Paths, labels and images land in this control's canvas,
 * view box or image control, and then draws once. Afterwards, two PropertyChanged handlers react
 * to changes on the model object and on its bound data entry: they copy the changed settings into
 * the display object, clear the old Paths and redraw. Moves and resizes write the new position and
 * size back to the model, and updates that arrive off the UI thread are queued onto the WPF
 * dispatcher.
 */
using DashEditor.Model;
using DashEditor.Model.DisplayObjects;
using DashEditor.Model.Graphics;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DashEditor.Views
{
    /// <summary>
    /// Logique d'interaction pour MovableObject.xaml
    /// </summary>
    public partial class MovableObject : UserControl
    {
        private bool _CanUserTranslateThis;
        /// <summary>
        /// The events start with an empty delegate, so raising them never needs a null check, even
        /// when nothing has subscribed.
        /// </summary>
        public event TranslationEventHandler OnObjectTranslating = delegate { };
        public event EventHandler OnObjectFinishedTranslating = delegate { };
        public event positionChangedDelegate OnPositionChanged = delegate { };
        /// <summary>
        /// Defaults to true. When false, TranslateObject still updates the model position but
        /// leaves the control where it is on the canvas.
        /// </summary>
        private bool _CanBeMoved = true;
        private Image _ImageControl;
        private Canvas _ParentCanvas;
        /// <summary>
        /// True only while the constructor runs. ResizeControl ignores requests while it is set, so
        /// resize events raised while the display object is being built do not change any size.
        /// </summary>
        bool firstUpdateDisplay = true;
        public int valueNbDigitsBeforeDot = 0;
        public int valueNbDigitsAfterDot = 0;
        public bool bDisplayLabel = true;
        public DigitsType iDigitsType;
        public DigitsFormatType iDigitsTypeFormat;
        public Image img;
        public BitmapImage imageMask;

        /// <summary>
        /// Replaced during construction by the subtype matching the model object. The handlers
        /// below cast it to that subtype after checking the sender's or parent's exact type.
        /// </summary>
        public DisplayObject ObjDisplayed;

        public MovableObject() { InitializeComponent(); }

        /// <summary>
        /// Builds the on-screen form of obj in three steps: a generic DisplayObject first, then,
        /// for each recognized exact type, the matching display subtype with its events wired, and
        /// finally a first UpdateDisplay.
        /// </summary>
        public MovableObject(bool isDropped, bool allowUserTranslateParam, Uri imagePath,  IGalvozaGraphicObject obj, ScreenView _screenParam)
        {
            InitializeComponent();
            // The AllowTranslate property can be disabled to prevent the developer from accidently moving the object

            AllowMove = true;
            AllowUserTranslate = true;

            // The base DisplayObject is created first so that its XapParent, XapData, Width and
            // Height are available for the subscriptions and the initial sizing before a
            // type-specific object replaces it.
            ObjDisplayed = new DisplayObject(_screenParam, obj);

            // These two subscriptions route every later model change into
            // XapParent_PropertyChanged and every data-entry change into XapData_PropertyChanged.
            ObjDisplayed.XapParent.PropertyChanged += XapParent_PropertyChanged;
            ObjDisplayed.XapData.PropertyChanged += XapData_PropertyChanged;

            // The view box and canvas start at the base display object's size. Several type
            // branches below resize them again through their size events.
            graphicObjectViewBox.Width = ObjDisplayed.Width;
            graphicObjectViewBox.Height = ObjDisplayed.Height;
            graphicObjectCanvas.Width = ObjDisplayed.Width;
            graphicObjectCanvas.Height = ObjDisplayed.Height;

            // The resize thumb sits 10 units in from the bottom-right corner, so for a 200 by 100
            // object it is placed at (190, 90). Every size change below repositions it the same
            // way.
            Canvas.SetLeft(myThumb, graphicObjectCanvas.Width - 10);
            Canvas.SetTop(myThumb, graphicObjectCanvas.Height - 10);

            // Types are compared exactly with GetType(). A subclass of any model type below
            // therefore matches none of the branches and keeps the plain DisplayObject.
            if (obj.GetType() == typeof(GalvozaLabel))
            {
                // The size handler is attached before SetSize, so any size SetSize reports through
                // OnLabelSizeChanged reaches the view box and canvas.
                ObjDisplayed = new DisplayLabel(_screenParam, obj);
                (ObjDisplayed as DisplayLabel).OnLabelSizeChanged += LabelDisplayed_OnLabelSizeChanged;
                (ObjDisplayed as DisplayLabel).SetSize();
                // The label becomes the view box content, and Stretch.Fill scales it to the box in
                // both directions without keeping its aspect ratio.
                graphicObjectViewBox.Child = (ObjDisplayed as DisplayLabel).lblText;
                graphicObjectViewBox.Stretch = Stretch.Fill;
            }

            if (obj.GetType() == typeof(GalvozaDigit))
            {
                ObjDisplayed = new DisplayDigit(_screenParam, obj);
                (ObjDisplayed as DisplayDigit).OnLabelWidthChanged += DigitDisplayed_OnLabelWidthChanged;
                (ObjDisplayed as DisplayDigit).OnLabelSizeChanged += DigitDisplayed_OnLabelSizeChanged;
                (ObjDisplayed as DisplayDigit).SetSize();
                // The data name and the value text sit side by side in a left-to-right DockPanel.
                // Because a DockPanel's last child fills the remaining space, lblText takes
                // whatever width lblDataName leaves, and ClipToBounds cuts off anything that
                // overflows.
                DockPanel digitPanel = new DockPanel();
                digitPanel.FlowDirection = FlowDirection.LeftToRight;
                digitPanel.Background = Brushes.Transparent;
                digitPanel.ClipToBounds = true;
                digitPanel.Margin = new Thickness(0, 0, 0, 0);
                digitPanel.Children.Add((ObjDisplayed as DisplayDigit).lblDataName);
                digitPanel.Children.Add((ObjDisplayed as DisplayDigit).lblText);
                graphicObjectViewBox.Child = digitPanel;
            }

            // Bar graphs, progress bars, frames and Gmeters only hand back Paths, which the
            // matching handler adds to the canvas.
            if (obj.GetType() == typeof(GalvozaBarGraph))
            {
                ObjDisplayed = new DisplayBarGraph(_screenParam, obj);
                (ObjDisplayed as DisplayBarGraph).OnGraphicPathNeedsUpdate += DisplayBarGraph_OnGraphicPathNeedsUpdate;
            }

            if(obj.GetType() == typeof(GalvozaProgressBar))
            {
                ObjDisplayed = new DisplayProgressBar(_screenParam, obj);
                (ObjDisplayed as DisplayProgressBar).OnGraphicPathNeedsUpdate += DisplayProgressBar_OnGraphicPathNeedsUpdate;
            }

            // The old size is recorded, and the center and both radii start at half the size. A
            // 120 by 80 gauge therefore starts centered at (60, 40) with radii 60 and 40, in the
            // control's own coordinates.
            if (obj.GetType() == typeof(GalvozaGauge))
            {
                ObjDisplayed = new DisplayGauge(_screenParam, obj);
                (ObjDisplayed as DisplayGauge).OnDrawingObjectNeedsResize += DisplayGauge_OnDrawingObjectNeedsResize;
                (ObjDisplayed as DisplayGauge).OnGraphicPathNeedsUpdate += DisplayGauge_OnGraphicPathNeedsUpdate;
                (ObjDisplayed as DisplayGauge).oldWidth = obj.Width;
                (ObjDisplayed as DisplayGauge).oldHeight = obj.Height;
                (ObjDisplayed as DisplayDrawingObject).iCenterX = obj.Width/2;
                (ObjDisplayed as DisplayDrawingObject).iCenterY = obj.Height/2;
                (ObjDisplayed as DisplayDrawingObject).radiusX = obj.Width/2;
                (ObjDisplayed as DisplayDrawingObject).radiusY = obj.Height/2;
            }

            // A needle records only its starting size here; its center and radii are not set in
            // this branch.
            if(obj.GetType()== typeof(GalvozaNeedle))
            {
                ObjDisplayed = new DisplayNeedle(_screenParam, obj);
                (ObjDisplayed as DisplayNeedle).OnDrawingObjectNeedsResize += DisplayNeedle_OnDrawingObjectNeedsResize;
                (ObjDisplayed as DisplayNeedle).OnGraphicPathNeedsUpdate += DisplayNeedle_OnGraphicPathNeedsUpdate;
                (ObjDisplayed as DisplayNeedle).oldWidth = obj.Width;
                (ObjDisplayed as DisplayNeedle).oldHeight = obj.Height;
            }

            // Both handlers are attached before InitBitmaps, so any image or path InitBitmaps
            // reports through them is received.
            if (obj.GetType() == typeof(GalvozaMask))
            {
                ObjDisplayed = new DisplayMask(_screenParam, obj);
                (ObjDisplayed as DisplayMask).OnDrawingObjectSetsWithMask += DisplayMask_OnDrawingObjectSetsWithMask;
                (ObjDisplayed as DisplayMask).OnGraphicPathNeedsUpdate += DisplayMask_OnGraphicPathNeedsUpdate;
                (ObjDisplayed as DisplayMask).InitBitmaps();
            }

            // The image handler is attached before InitBitmaps for the same reason as with the
            // mask.
            if(obj.GetType()==typeof(GalvozaLogo))
            {
                ObjDisplayed = new DisplayLogo(_screenParam, obj);
                (ObjDisplayed as DisplayLogo).OnDrawingObjectSetsWithImage += DisplayLogo_OnDrawingObjectSetsWithImage;
                (ObjDisplayed as DisplayLogo).InitBitmaps();
            }

            if (obj.GetType() == typeof(GalvozaFrame))
            {
                ObjDisplayed = new DisplayFrame(_screenParam, obj);
                (ObjDisplayed as DisplayFrame).onGraphicPathNeedsUpdate += DisplayFrame_onGraphicPathNeedsUpdate;
            }

            if (obj.GetType() == typeof(GalvozaGmeter))
            {
                ObjDisplayed = new DisplayGmeter(_screenParam, obj);
                (ObjDisplayed as DisplayGmeter).onGraphicPathNeedsUpdate += DisplayGmeter_onGraphicPathNeedsUpdate;
            }

            // A map gets no event handlers. It always shows the same image from the application's
            // resources rather than anything taken from obj.
            if (obj.GetType() == typeof(GalvozaMap))
            {
                ObjDisplayed = new DisplayMap(_screenParam, obj);
                BitmapImage imgMap = new BitmapImage();

                imgMap.BeginInit();
                imgMap.UriSource = new Uri("pack://application:,,,/DashEditor;component/assets/Map1.png", UriKind.Absolute);
                // OnLoad decodes the whole image at EndInit, so its Width and Height can be read
                // on the next lines.
                imgMap.CacheOption = BitmapCacheOption.OnLoad;
                imgMap.EndInit();
                imgMask.Width = imgMap.Width;
                imgMask.Height = imgMap.Height;
                imgMask.Source = imgMap;
                imgMask.Visibility = Visibility.Visible;
                // The image control replaces the view box, which stays hidden for a map.
                graphicObjectViewBox.Visibility = Visibility.Hidden;
            }
    
            // The first draw happens while firstUpdateDisplay is still true. Clearing it
            // afterwards lets later resize requests through ResizeControl.
            UpdateDisplay();
            firstUpdateDisplay = false;
        }

        /// <summary>
        /// Adds one drawn Path to the canvas; the other path handlers below do the same.
        /// CleanCanvas removes earlier Paths before each redraw, so the canvas holds only the
        /// latest drawing.
        /// </summary>
        private void DisplayGmeter_onGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        /// <summary>
        /// Forwards the requested size and its user-resize flag unchanged to ResizeControl.
        /// </summary>
        private void DisplayComposite_OnResizeNeeded(double XadjustParam, double YadjustParam, bool UserResizedParam)
        {
            ResizeControl(XadjustParam, YadjustParam, UserResizedParam);
        }

        private void DisplayFrame_onGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        /// <summary>
        /// Swaps the view box for the image control at the given size, and resizes the canvas, view
        /// box and thumb position to match. Unlike the mask handler, it does not set the control's
        /// own Width and Height.
        /// </summary>
        private void DisplayLogo_OnDrawingObjectSetsWithImage(BitmapImage ImageParam, double WidthParam, double HeightParam)
        {
            imgMask.Width = WidthParam;
            imgMask.Height = HeightParam;
            imgMask.Source = ImageParam;
            imgMask.Visibility = Visibility.Visible;
            graphicObjectViewBox.Visibility = Visibility.Hidden;
            graphicObjectCanvas.Width = WidthParam;
            graphicObjectCanvas.Height = HeightParam;
            graphicObjectViewBox.Width = WidthParam;
            graphicObjectViewBox.Height = HeightParam;
            Canvas.SetLeft(myThumb, graphicObjectCanvas.Width - 10);
            Canvas.SetTop(myThumb, graphicObjectCanvas.Height - 10);
        }

        private void DisplayMask_OnGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        /// <summary>
        /// The sizes are always applied, but the image replaces the view box only when one is
        /// given.
        /// </summary>
        private void DisplayMask_OnDrawingObjectSetsWithMask(BitmapImage ImageParam, double WidthParam, double HeightParam)
        {
            imgMask.Width = WidthParam; 
            imgMask.Height = HeightParam;
            // A null image leaves the current view visible; only the sizes change.
            if (ImageParam != null)
            {
                imgMask.Source = ImageParam;
                imgMask.Visibility = Visibility.Visible;
                graphicObjectViewBox.Visibility = Visibility.Hidden;
            }
            graphicObjectCanvas.Width = WidthParam;
            graphicObjectCanvas.Height = HeightParam;
            graphicObjectViewBox.Width = WidthParam;
            graphicObjectViewBox.Height = HeightParam;
            Canvas.SetLeft(myThumb, graphicObjectCanvas.Width - 10);
            Canvas.SetTop(myThumb, graphicObjectCanvas.Height - 10);
            // The control's own size is also set, truncated to whole units, so 150.6 becomes 150.
            this.Width = (int)WidthParam;
            this.Height = (int)HeightParam;
        }

        private void DisplayNeedle_OnGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        /// <summary>
        /// Needle resize requests are received and ignored here, so they never reach ResizeControl.
        /// </summary>
        private void DisplayNeedle_OnDrawingObjectNeedsResize(double XadjustParam, double YadjustParam, bool UserResizedParam)
        {
        }

        private void DisplayGauge_OnGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        /// <summary>
        /// Gauge resize requests go to ResizeControl as they are, and take effect only once
        /// construction has finished.
        /// </summary>
        private void DisplayGauge_OnDrawingObjectNeedsResize(double XadjustParam, double YadjustParam, bool UserResizedParam)
        {
            ResizeControl(XadjustParam, YadjustParam, UserResizedParam);
        }

        private void DisplayBarGraph_OnGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }

        private void DisplayProgressBar_OnGraphicPathNeedsUpdate(Path PathParam)
        {
            graphicObjectCanvas.Children.Add(PathParam);
        }


        /// <summary>
        /// A digit width change resizes the canvas and view box horizontally only; their heights
        /// stay as they were.
        /// </summary>
        private void DigitDisplayed_OnLabelWidthChanged(float WidthParam)
        {
            graphicObjectCanvas.Width = WidthParam;
            graphicObjectViewBox.Width = WidthParam;
        }

        /// <summary>
        /// When a digit reports both dimensions, the view box and canvas take the new size, while
        /// the control itself and the thumb position are left untouched.
        /// </summary>
        private void DigitDisplayed_OnLabelSizeChanged(float WidthParam,float HeightParam)
        {
            graphicObjectViewBox.Width = WidthParam;
            graphicObjectCanvas.Width = WidthParam;
            graphicObjectCanvas.Height = HeightParam;
            graphicObjectViewBox.Height = HeightParam;
        }

        private void LabelDisplayed_OnLabelSizeChanged(float WidthParam, float HeightParam)
        {
            graphicObjectViewBox.Width = WidthParam;
            graphicObjectCanvas.Width = WidthParam;
            graphicObjectCanvas.Height = HeightParam;
            graphicObjectViewBox.Height = HeightParam;
        }

        /// <summary>
        /// Raises the model Z index by 10 only when it is 90 or less. From 90 it goes to 100, and a
        /// value already above 90 does not change.
        /// </summary>
        internal void IncreaseZindex()
        {
            if(ObjDisplayed.XapParent.ZIndex<=90)
            ObjDisplayed.XapParent.ZIndex += 10; 
        }
        /// <summary>
        /// Lowers it by 10 only when it is at least 10, so 15 becomes 5 and 5 stays 5.
        /// </summary>
        internal void DecreaseZindex()
        {
            if(ObjDisplayed.XapParent.ZIndex>=10)
            ObjDisplayed.XapParent.ZIndex -= 10; 
        }

        /// <summary>
        /// Reacts to changes of the bound data entry. The first six property names all lead to the
        /// same clean redraw through this control's UpdateDisplay.
        /// </summary>
        private void XapData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BG")
            {
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "AL")
            {
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "WL")
            {
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "N")
            {
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "WH")
            {
                CleanCanvas();
                UpdateDisplay();
            }
            if(e.PropertyName == "AH")
            {
                CleanCanvas();
                UpdateDisplay();
            }

            // Labels do not show data values, so a Value change is ignored for them.
            if (e.PropertyName == "Value")
            {
                if (ObjDisplayed.XapParent.GetType() != typeof(GalvozaLabel))
                {
                    // The sender is read as GalvozaDataVals. The value is copied before the digit
                    // is reformatted, so the formatted text uses the new value.
                    ObjDisplayed.valueXapData = (sender as GalvozaDataVals).Value;

                    if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaDigit))
                    {
                        (ObjDisplayed as DisplayDigit).DigitFormatNumberWithDataConfiguration();
                    }
                    CleanCanvas();
                    UpdateDisplay();
                }
            }

            // Integer-part and fraction-part changes only refresh a digit's formatting; nothing is
            // cleared or redrawn here.
            if (e.PropertyName == "IntPart")
            {
                if(ObjDisplayed.XapParent.GetType() == typeof(GalvozaDigit))
                {
                    (ObjDisplayed as DisplayDigit).MajIntPart();
                }
            }

            if (e.PropertyName == "FloatPart")
            {
                if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaDigit))
                {
                    (ObjDisplayed as DisplayDigit).MajFloatPart();
                }
            }
        }

        /// <summary>
        /// Reacts to changes of the model object by checking each property name in turn. Most
        /// branches copy the new setting into the display object, remove the old Paths and redraw.
        /// Several names are acted on only for certain sender types, and a cast to the wrong
        /// subtype is avoided by those type checks.
        /// </summary>
        private void XapParent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BG")
            {
                // The background color is copied and the display object redraws without
                // repositioning the control.
                ObjDisplayed.couleurFond = (sender as GalvozaGraphicObject).BG;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();

                // Frames are cleared and redrawn a second time after the shared redraw.
                if (sender.GetType() == typeof(GalvozaFrame))
                {
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            if(e.PropertyName =="FG")
            {
                // Only labels copy the foreground color. Frames just clear and redraw.
                if (sender.GetType() == typeof(GalvozaLabel))
                {
                    ObjDisplayed.couleurS0 = (sender as GalvozaLabel).FG;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }

                if(sender.GetType()== typeof(GalvozaFrame))
                {
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            if(e.PropertyName == "Width")
            {
                // A width equal to or larger than the screen width is not applied. The model gets
                // the screen width minus one instead, so 800 on an 800-wide screen becomes 799,
                // and the resize below is skipped on this pass.
                if ((sender as GalvozaGraphicObject).Width >= ObjDisplayed.ScreenView.Width)
                {
                    (sender as GalvozaGraphicObject).Width = (ushort)(ObjDisplayed.ScreenView.Width - 1);
                }
                else
                {
                    // Labels and digits get no resize here; their size comes from the label size
                    // events wired in the constructor.
                    if (sender.GetType() != typeof(GalvozaLabel) && sender.GetType() != typeof(GalvozaDigit))
                    {
                        // changeRayon and the center and radius lines run before the new width is
                        // applied, so they use the display object's and the control's previous
                        // width.
                        changeRayon();
                        (ObjDisplayed as DisplayDrawingObject).iCenterX = (int)(ObjDisplayed.PosX + this.Width/2);
                        (ObjDisplayed as DisplayDrawingObject).radiusX = (int)(this.Width / 2);
                        // CheckAccess is true on the UI thread, where the controls can be resized
                        // directly. From any other thread, the same steps are queued with
                        // BeginInvoke at Background priority, because WPF controls may only be
                        // changed on the thread that owns them.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            this.Width = (sender as GalvozaGraphicObject).Width;
                            CanvasBorder.Width = Width;
                            graphicObjectViewBox.Width = Width;
                            graphicObjectCanvas.Width = Width;
                            Canvas.SetLeft(myThumb, Width - 10);
                            // The display object's width is set last, from the control's new
                            // width, truncated to an int.
                            ObjDisplayed.Width = (int)Width;
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                            {
                                this.Width = (sender as GalvozaGraphicObject).Width;
                                CanvasBorder.Width = Width;
                                graphicObjectViewBox.Width = Width;
                                graphicObjectCanvas.Width = Width;
                                Canvas.SetLeft(myThumb, Width - 10);
                                ObjDisplayed.Width = (int)Width;
                            }));
                        }
                        
                        UpdateDisplay();
                    }
                }
            }

            if(e.PropertyName == "Height")
            {
                // Mirrors the Width branch for the vertical axis, clamping the model to the screen
                // height minus one.
                if((sender as GalvozaGraphicObject).Height >=ObjDisplayed.ScreenView.Height)
                {
                    (sender as GalvozaGraphicObject).Height = (ushort)(ObjDisplayed.ScreenView.Height - 1);
                }
                else
                {
                    if (sender.GetType() != typeof(GalvozaLabel) && sender.GetType()!=typeof(GalvozaDigit))
                    {
                        changeRayon();
                        (ObjDisplayed as DisplayDrawingObject).iCenterY = (int)(ObjDisplayed.PosY + this.Height/2);
                        (ObjDisplayed as DisplayDrawingObject).radiusY = (ushort)(this.Height / 2);

                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            this.Height = (sender as GalvozaGraphicObject).Height;
                            CanvasBorder.Height = Height;
                            graphicObjectViewBox.Height = Height;
                            graphicObjectCanvas.Height = Height;
                            Canvas.SetTop(myThumb, Height - 10);
                            ObjDisplayed.Height = (int)Height;
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                            {
                                this.Height = (sender as GalvozaGraphicObject).Height;
                                CanvasBorder.Height = Height;
                                graphicObjectViewBox.Height = Height;
                                graphicObjectCanvas.Height = Height;
                                Canvas.SetTop(myThumb, Height - 10);
                                ObjDisplayed.Height = (int)Height;
                            }));
                        }
                        
                        UpdateDisplay();
                    }
                }
            }

            // Keeps the display object's position in step with the model and moves the control on
            // the parent canvas, queued to the UI thread when needed. PosY below does the same for
            // the top edge.
            if (e.PropertyName == "PosX")
            {
                ObjDisplayed.PosX = (sender as GalvozaGraphicObject).PosX;
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    Canvas.SetLeft(this, ObjDisplayed.PosX);
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        Canvas.SetLeft(this, ObjDisplayed.PosX);
                    }));
                }
            }

            if(e.PropertyName == "PosY")
            {
                ObjDisplayed.PosY = (sender as GalvozaGraphicObject).PosY;
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    Canvas.SetTop(this, ObjDisplayed.PosY);
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        Canvas.SetTop(this, ObjDisplayed.PosY);
                    }));
                }
            }

            if(e.PropertyName == "Data")
            {
                // The handler is removed from the old data entry before switching, so changes to
                // the previously bound entry no longer redraw this object.
                ObjDisplayed.XapData.PropertyChanged -= XapData_PropertyChanged;
                // Takes the first entry in the document's data table whose name equals Data. If
                // none matches, First throws InvalidOperationException, and the control is left
                // unsubscribed from any entry.
                ObjDisplayed.XapData = ObjDisplayed.ScreenView._doc.Config.ListeDataTable.ListeDataTable.First(x => x.Name == ObjDisplayed.XapParent.Data);
                ObjDisplayed.XapData.PropertyChanged += XapData_PropertyChanged;
                CleanCanvas();
                // The limits, the four thresholds and the current value are copied from the new
                // entry before the redraw.
                ObjDisplayed.valueMax = ObjDisplayed.XapData.Max;
                ObjDisplayed.valueMin = ObjDisplayed.XapData.Min;
                ObjDisplayed.valueS1 = ObjDisplayed.XapData.ALVal;
                ObjDisplayed.valueS2 = ObjDisplayed.XapData.WLVal;
                ObjDisplayed.valueS3 = ObjDisplayed.XapData.WHVal;
                ObjDisplayed.valueS4 = ObjDisplayed.XapData.ALHVal;
                ObjDisplayed.valueXapData = ObjDisplayed.XapData.Value;
                // Digits show the entry name padded with spaces and cut to exactly 8 characters,
                // so "RPM" becomes "RPM     " and "OilTemperature" becomes "OilTempe".
                if (sender.GetType() == typeof(GalvozaDigit))
                {
                    (ObjDisplayed as DisplayDigit).lblDataName.Content = (ObjDisplayed.XapData.Name+"        ").Substring(0,8);
                }
                ObjDisplayed.UpdateDisplay();
            }

            // The needle axis width and height are copied separately into iEpaisseurW and
            // iEpaisseurH.
            if (e.PropertyName == "NeedleAxeW")
            {
                (ObjDisplayed as DisplayDrawingObject).iEpaisseurW = (sender as GalvozaNeedle).NeedleAxeW;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            if(e.PropertyName == "NeedleAxeH")
            {
                (ObjDisplayed as DisplayDrawingObject).iEpaisseurH = (sender as GalvozaNeedle).NeedleAxeH;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // The start angle applies to gauges and needles, and each triggers its own clean
            // redraw.
            if(e.PropertyName == "Angle1")
            {
                if(sender.GetType()== typeof(GalvozaGauge))
                {
                    (ObjDisplayed as DisplayDrawingObject).angleMin = (sender as GalvozaGauge).Angle1;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
                if(sender.GetType()==typeof(GalvozaNeedle))
                {
                    (ObjDisplayed as DisplayDrawingObject).angleMin = (sender as GalvozaNeedle).Angle1;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            // The end angle is handled the same way, stored in angleMax.
            if(e.PropertyName == "Angle2")
            {
                if(sender.GetType()== typeof(GalvozaGauge))
                {
                    (ObjDisplayed as DisplayDrawingObject).angleMax = (sender as GalvozaGauge).Angle2;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
                if(sender.GetType()== typeof(GalvozaNeedle))
                {
                    (ObjDisplayed as DisplayDrawingObject).angleMax = (sender as GalvozaNeedle).Angle2;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            // SolidColor true selects continuous coloring and false selects discrete coloring, for
            // gauges and progress bars alike.
            if(e.PropertyName == "SolidColor")
            {
                if(sender.GetType()== typeof(GalvozaGauge))
                {
                    if((sender as GalvozaGauge).SolidColor)
                    {
                        (ObjDisplayed as DisplayDrawingObject).colorMode = eColorMode.ENUM_COLORMODE_CONTINUOUS;
                    }
                    else
                    {
                        (ObjDisplayed as DisplayDrawingObject).colorMode = eColorMode.ENUM_COLORMODE_DISCRETE;
                    }
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }

                if(sender.GetType()== typeof(GalvozaProgressBar))
                {
                    if((sender as GalvozaProgressBar).SolidColor)
                    {
                        (ObjDisplayed as DisplayDrawingObject).colorMode = eColorMode.ENUM_COLORMODE_CONTINUOUS;
                    }
                    else
                    {
                        (ObjDisplayed as DisplayDrawingObject).colorMode = eColorMode.ENUM_COLORMODE_DISCRETE;
                    }
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            // For gauges, ContinuousGraph chooses between the continuous and the discrete graph
            // type.
            if(e.PropertyName == "ContinuousGraph" && sender.GetType()== typeof(GalvozaGauge))
            {
                if((sender as GalvozaGauge).ContinuousGraph)
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
                }
                else
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
                }
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // Bar graph orientation strings map onto graph types: "Vertical" to
            // ENUM_JAUGETYPE_CONTINUOUS, "Horizontal" to ENUM_JAUGETYPE_DISCRETE and "Curve" to
            // ENUM_BARTYPE_CURVE. The match is exact and case-sensitive, and any other string
            // keeps the previous type but still redraws.
            if(e.PropertyName == "GraphType" && sender.GetType()== typeof(GalvozaBarGraph))
            {
                if((sender as GalvozaBarGraph).GraphType == "Vertical")
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
                }

                if((sender as GalvozaBarGraph).GraphType == "Horizontal")
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
                }

                if((sender as GalvozaBarGraph).GraphType == "Curve")
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_BARTYPE_CURVE;
                }

                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // Direction sets bTrigo for gauges, needles and progress bars.
            if(e.PropertyName == "Direction")
            {
                if(sender.GetType()== typeof(GalvozaGauge))
                {
                    if((sender as GalvozaGauge).Direction)
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = true;
                    }
                    else
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = false;
                    }
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
                if(sender.GetType()==typeof(GalvozaNeedle))
                {
                    if((sender as GalvozaNeedle).Direction)
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = true;
                    }
                    else
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = false;
                    }
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
                if(sender.GetType()== typeof(GalvozaProgressBar))
                {
                    if((sender as GalvozaProgressBar).Direction)
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = true;
                    }
                    else
                    {
                        (ObjDisplayed as DisplayDrawingObject).bTrigo = false;
                    }
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }

            // A horizontal progress bar uses ENUM_JAUGETYPE_DISCRETE and a vertical one uses
            // ENUM_JAUGETYPE_CONTINUOUS. This is the same pairing the bar graph uses for its
            // "Horizontal" and "Vertical" strings.
            if(e.PropertyName == "Horizontal" && sender.GetType()== typeof(GalvozaProgressBar))
            {
                if((sender as GalvozaProgressBar).Horizontal)
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_DISCRETE;
                }
                else
                {
                    (ObjDisplayed as DisplayDrawingObject).iBarGraphType = eGraphType.ENUM_JAUGETYPE_CONTINUOUS;
                }
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // For needles, GaugeWeight becomes the stroke thickness.
            if(e.PropertyName == "GaugeWeight" && sender.GetType()== typeof(GalvozaNeedle))
            {
                (ObjDisplayed as DisplayDrawingObject).iStrokeThicknessX= (sender as GalvozaNeedle).GaugeWeight;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // For needles, GaugePadding becomes the margin iMarge.
            if(e.PropertyName == "GaugePadding" && sender.GetType()== typeof(GalvozaNeedle))
            {
                (ObjDisplayed as DisplayDrawingObject).iMarge = (sender as GalvozaNeedle).GaugePadding;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // Besides the display flag, the stroke width is read again from the needle.
            // SetJaugeFormat then receives the current angles, axis sizes, direction, stroke and
            // flag, with numbers as strings and an empty string as the last argument.
            if(e.PropertyName == "GaugeDisplay" && sender.GetType()== typeof(GalvozaNeedle))
            {
                (ObjDisplayed as DisplayDrawingObject).bDisplayInternalJauge = (sender as GalvozaNeedle).GaugeDisplay;
                (ObjDisplayed as DisplayDrawingObject).iStrokeThicknessX = (sender as GalvozaNeedle).GaugeWeight;
                (ObjDisplayed as DisplayDrawingObject).SetJaugeFormat((ObjDisplayed as DisplayDrawingObject).angleMin.ToString(), (ObjDisplayed as DisplayDrawingObject).angleMax.ToString(), (ObjDisplayed as DisplayDrawingObject).iEpaisseurW.ToString(),
                    (ObjDisplayed as DisplayDrawingObject).iEpaisseurH.ToString(), (ObjDisplayed as DisplayDrawingObject).bTrigo, (ObjDisplayed as DisplayDrawingObject).iStrokeThicknessX.ToString(), (ObjDisplayed as DisplayDrawingObject).bDisplayInternalJauge, "");
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // A gauge uses one thickness for both iEpaisseurW and iEpaisseurH. The separate
            // Thickness branch further down handles frames.
            if(e.PropertyName == "Thickness" && sender.GetType()== typeof(GalvozaGauge))
            {
                (ObjDisplayed as DisplayDrawingObject).iEpaisseurW = (sender as GalvozaGauge).Thickness;
                (ObjDisplayed as DisplayDrawingObject).iEpaisseurH = (sender as GalvozaGauge).Thickness;
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            // NbBars is handled for gauges and for bar graphs, each with its own redraw.
            if(e.PropertyName == "NbBars")
            {
                if(sender.GetType()== typeof(GalvozaGauge))
                {
                    (ObjDisplayed as DisplayDrawingObject).valueNbBars = (sender as GalvozaGauge).NbBars;
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
                if(sender.GetType()== typeof(GalvozaBarGraph))
                {
                    // The count is kept only when it fits the bar graph, as in its constructor.
                    (ObjDisplayed as DisplayBarGraph).SetBarGraphFormat((sender as GalvozaBarGraph).NbBars);
                    CleanCanvas();
                    ObjDisplayed.UpdateDisplay();
                }
            }
            // Font changes only resize text objects. A digit is reformatted first so that SetSize
            // measures its current text.
            if(e.PropertyName == "FontSizes")
            {
                if(sender.GetType()== typeof(GalvozaLabel) || sender.GetType()== typeof(GalvozaDigit))
                {
                    if(sender.GetType()==typeof(GalvozaDigit))
                    {
                        (ObjDisplayed as DisplayDigit).DigitFormatNumberWithDataConfiguration();
                    }
                    ObjDisplayed.SetSize();
                }
            }

            // Frame branches redraw through this control's UpdateDisplay, which also refreshes the
            // control's position.
            if(e.PropertyName == "CornerRadius" && sender.GetType()==typeof(GalvozaFrame))
            {
                (ObjDisplayed as DisplayFrame).iCornerRadius = (sender as GalvozaFrame).CornerRadius;
                CleanCanvas();
                UpdateDisplay();
            }

            // For a frame, Thickness sets the stroke width rather than the width and height fields
            // used by gauges.
            if(e.PropertyName == "Thickness" && sender.GetType()==typeof(GalvozaFrame))
            {
                (ObjDisplayed as DisplayDrawingObject).iStrokeThicknessX = (sender as GalvozaFrame).Thickness;
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "ReliefPadding" && sender.GetType()==typeof(GalvozaFrame))
            {
                (ObjDisplayed as DisplayDrawingObject).iMarge = (sender as GalvozaFrame).ReliefPadding;
                CleanCanvas();
                UpdateDisplay();
            }

            if(e.PropertyName == "ReliefDisplay" && sender.GetType()==typeof(GalvozaFrame))
            {
                (ObjDisplayed as DisplayFrame).bDisplayRelief = (sender as GalvozaFrame).ReliefDisplay;
                CleanCanvas();
                UpdateDisplay();
            }

            // The label shows the text as given, and SetSize recomputes its size.
            if(e.PropertyName == "Text" && sender.GetType()==typeof(GalvozaLabel))
            {
                (ObjDisplayed as DisplayLabel).lblText.Content = (sender as GalvozaLabel).Text;
                ObjDisplayed.SetSize();
            }

            // The format string is matched exactly against seven names. An unmatched string keeps
            // the current format, but the digit is still reformatted and resized.
            if(e.PropertyName == "DigitFormat" && sender.GetType()==typeof(GalvozaDigit))
            {
                string s = (sender as GalvozaDigit).DigitFormat;
                if (s.Equals("NUMBER"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.NUMBER;
                }
                if (s.Equals("HH:MM:SS"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.HHMMSS;
                        }
                if (s.Equals("MM:SS.s"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.MMSSs;
                }
                if (s.Equals("M:SS.ss"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.MSSss;
                }
                if (s.Equals("ASCII"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.ASCII;
                }
                if (s.Equals("CHARACTER"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.CHARACTER;
                }
                if (s.Equals("ENUMERATION"))
                {
                    (ObjDisplayed as DisplayDigit).iDigitsTypeFormat = DigitsFormatType.ENUMERATION;
                }
                (ObjDisplayed as DisplayDigit).DigitFormatNumberWithDataConfiguration();
                ObjDisplayed.SetSize();
            }

            // The label flag is copied and the digit resized, since showing or hiding the name
            // changes its extent.
            if(e.PropertyName == "DisplayLabel" && sender.GetType()==typeof(GalvozaDigit))
            {
                (ObjDisplayed as DisplayDigit).bDisplayLabel = (sender as GalvozaDigit).DisplayLabel;
                ObjDisplayed.SetSize();
            }
        }

        /// <summary>
        /// Only when angleMin is above 0 does radiusX become half the display object's width, for
        /// example 90 for a width of 180. At 0 or below, radiusX is left alone.
        /// </summary>
        private void changeRayon()
        {
            if ((ObjDisplayed as DisplayDrawingObject).angleMin > 0)
            {
                (ObjDisplayed as DisplayDrawingObject).radiusX = ObjDisplayed.Width / 2;

            }
        }
        /// <summary>
        /// Puts the control at the display object's position, then redraws according to the model's
        /// exact type. Labels and digits redraw without clearing, because their content is labels
        /// rather than Paths. The drawn types clear old Paths first so the path handlers do not
        /// stack copies. Logos and maps have no branch, so for them only the position is refreshed.
        /// </summary>
        public void UpdateDisplay()
        {
            Canvas.SetLeft(this, ObjDisplayed.PosX);
            Canvas.SetTop(this, ObjDisplayed.PosY);

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaLabel))
            {
                ObjDisplayed.UpdateDisplay();
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaDigit))
            {
                ObjDisplayed.UpdateDisplay();
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaBarGraph))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaProgressBar))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
                // A progress bar's canvas takes the display object's background color, set after
                // the redraw. Gauges and frames get a transparent canvas instead.
                graphicObjectCanvas.Background = new SolidColorBrush(ObjDisplayed._colorBG);
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaGauge))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
                graphicObjectCanvas.Background = new SolidColorBrush(Colors.Transparent);
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaNeedle))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            if(ObjDisplayed.XapParent.GetType()==typeof(GalvozaMask))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }

            if (ObjDisplayed.XapParent.GetType() == typeof(GalvozaFrame))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
                graphicObjectCanvas.Background = new SolidColorBrush(Colors.Transparent);
            }

            if(ObjDisplayed.XapParent.GetType()==typeof(GalvozaGmeter))
            {
                CleanCanvas();
                ObjDisplayed.UpdateDisplay();
            }
        }
        /// <summary>
        /// Removes every Path child of the canvas and keeps all other children. Removing from a
        /// collection invalidates its enumerator, so enumeration restarts from the beginning after
        /// each removal; with three Paths, the children are walked four times.
        /// </summary>
        private void CleanCanvas()
        {
            var enumerator = graphicObjectCanvas.Children.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if(enumerator.Current is Path)
                {
                    graphicObjectCanvas.Children.Remove((Path)enumerator.Current);
                    enumerator = graphicObjectCanvas.Children.GetEnumerator();
                }
            }
        }
        /// <summary>
        /// Forwards the font value to the display object viewed as a DisplayTextObject.
        /// </summary>
        public void SetFont(int value)
        {
            (ObjDisplayed as DisplayTextObject).SetFont(value);
        }

        /// <summary>
        /// Moves the object by vect, clamped to the screen, and writes the result to both the
        /// display object and the model.
        /// </summary>
        public void TranslateObject(Vector vect)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                // The offsets are truncated toward zero, so a drag of 2.7 moves 2 units and a drag
                // of -2.7 moves -2.
                int newPosX = (ObjDisplayed.PosX + (int)vect.X);
                int newPosY = (ObjDisplayed.PosY + (int)vect.Y);

                if (newPosX < 0)
                {
                    newPosX = 0;
                }
                // Right-edge clamp example: with a canvas 800 wide, an object 100 wide and PosX
                // 690, a move of 20 gives 710. Since 710 + 100 exceeds 800, PosX becomes 800 - 100
                // - 1 = 699.
                if (newPosX + ObjDisplayed.Width > ObjDisplayed.ScreenView.ObjectsCanvas.Width)
                {
                    newPosX = (int)(ObjDisplayed.ScreenView.ObjectsCanvas.Width - ObjDisplayed.Width - 1);
                }
                if (newPosY < 0)
                {
                    newPosY = 0;
                }
                if (newPosY + ObjDisplayed.Height > ObjDisplayed.ScreenView.Height)
                {
                    newPosY = (int)(ObjDisplayed.ScreenView.ObjectsCanvas.Height - ObjDisplayed.Height - 1);
                }

                ObjDisplayed.PosX = newPosX;
                ObjDisplayed.PosY = newPosY;

                // The model stores the position as ushort.
                ObjDisplayed.XapParent.PosX = (ushort)newPosX;
                ObjDisplayed.XapParent.PosY = (ushort)newPosY;

                // The model moves even when AllowMove is false; only the on-canvas placement is
                // skipped.
                if (_CanBeMoved)
                {
                    Canvas.SetLeft(this, newPosX);
                    Canvas.SetTop(this, newPosY);
                }

                // On this path, the translating event is raised on a thread-pool task, so its
                // handlers run off the UI thread. On the queued path below, it is raised on the UI
                // thread inside the dispatched call.
                System.Threading.Tasks.Task.Run(() =>
                {
                    OnObjectTranslating((ushort)newPosX, (ushort)newPosY);
                });
            }
            else
            {
                // From another thread, the whole calculation is queued, so it reads PosX and PosY
                // as they are when the queued call runs.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                {
                    int newPosX = (ObjDisplayed.PosX + (int)vect.X);
                    int newPosY = (ObjDisplayed.PosY + (int)vect.Y);

                    if (newPosX < 0)
                    {
                        newPosX = 0;
                    }
                    // The bounds are the screen's objects canvas, as on the UI thread.
                    if (newPosX + ObjDisplayed.Width > ObjDisplayed.ScreenView.ObjectsCanvas.Width)
                    {
                        newPosX = (int)(ObjDisplayed.ScreenView.ObjectsCanvas.Width - ObjDisplayed.Width - 1);
                    }
                    if (newPosY < 0)
                    {
                        newPosY = 0;
                    }
                    if (newPosY + ObjDisplayed.Height > ObjDisplayed.ScreenView.ObjectsCanvas.Height)
                    {
                        newPosY = (int)(ObjDisplayed.ScreenView.ObjectsCanvas.Height - ObjDisplayed.Height - 1);
                    }

                    ObjDisplayed.PosX = newPosX;
                    ObjDisplayed.PosY = newPosY;

                    ObjDisplayed.XapParent.PosX = (ushort)newPosX;
                    ObjDisplayed.XapParent.PosY = (ushort)newPosY;

                    if (_CanBeMoved)
                    {
                        Canvas.SetLeft(this, newPosX);
                        Canvas.SetTop(this, newPosY);
                    }

                    OnObjectTranslating((ushort)newPosX, (ushort)newPosY);
                }));
            }
        }

        /// <summary>
        /// Read by TranslateObject to decide whether the control itself follows the new position.
        /// </summary>
        public bool AllowMove
        {
            get { return _CanBeMoved; }
            set { _CanBeMoved = value; }
        }

        public bool AllowUserTranslate
        {
            get { return _CanUserTranslateThis; }
            set { _CanUserTranslateThis = value; }
        }

        /// <summary>
        /// The image control is created and added to ControlLayout on the first set, then reused on
        /// later sets.
        /// </summary>
        public ImageSource Image
        {
            get { return _ImageControl.Source; }
            set
            {
                if (_ImageControl == null)
                {
                    _ImageControl = new Image();
                    ControlLayout.Children.Add(_ImageControl);
                }
                _ImageControl.Source = value;
            }
        }
        public Canvas ParentCanvas
        {
            get { return _ParentCanvas; }
            set { _ParentCanvas = value; }
        }

        /// <summary>
        /// Raises OnPositionChanged with the given point. With no subscribers, only the empty
        /// default delegate runs.
        /// </summary>
        public void launchChangePositionevent(Point pointParam)
        {
            OnPositionChanged(pointParam);
        }


        /// <summary>
        /// Handles dragging the corner thumb. A drag that would push the bottom or right edge, plus
        /// one unit, past the screen from the current position is dropped entirely. For example,
        /// with a screen 480 high, PosY 400 and height 70, a change of 15 gives 86, which is more
        /// than the 80 left, so nothing happens.
        /// </summary>
        private void myThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ObjDisplayed.Height + e.VerticalChange+1 > ObjDisplayed.ScreenView.Height - ObjDisplayed.PosY)
            {
                return;
            }
            if (ObjDisplayed.Width + e.HorizontalChange+1 > ObjDisplayed.ScreenView.Width - ObjDisplayed.PosX)
            {
                return;
            }

            // The new size is the view box size plus the drag change, and a negative result in
            // either direction is ignored.
            double yadjust = graphicObjectViewBox.Height + e.VerticalChange;
            double xadjust = graphicObjectViewBox.Width + e.HorizontalChange;

            if (xadjust >= 0 && yadjust >= 0)
            {
                // Passed as a user resize, so ResizeControl also records the size and redraws.
                ResizeControl(xadjust, yadjust, true);
            }
        }

        /// <summary>
        /// Applies a new size to the view box, canvas, model and display object, recenters the
        /// drawing and moves the thumb. It does nothing while the constructor is still running.
        /// </summary>
        private void ResizeControl(double xadjust, double yadjust, bool UserResized)
        {
            {
                // Gmeters and maps are kept square by using the height for both sides, so a 120 by
                // 80 request becomes 80 by 80.
                if(ObjDisplayed.XapParent.GetType()==typeof(GalvozaGmeter) || ObjDisplayed.XapParent.GetType()==typeof(GalvozaMap))
                {
                    xadjust = yadjust;
                }

                if (!firstUpdateDisplay)
                {
                    graphicObjectViewBox.Width = xadjust;
                    graphicObjectViewBox.Height = yadjust;

                    graphicObjectCanvas.Width = xadjust;
                    graphicObjectCanvas.Height = yadjust;

                    // The ushort casts truncate, so 150.7 becomes 150, and the center and radius
                    // for that side become 75, half of 150.7 truncated.
                    ObjDisplayed.XapParent.Width = (ushort)xadjust;
                    ObjDisplayed.XapParent.Height = (ushort)yadjust;

                    ObjDisplayed.Width = (ushort)xadjust;
                    ObjDisplayed.Height =(ushort) yadjust;

                    (ObjDisplayed as DisplayDrawingObject).iCenterX = (ushort)(xadjust/2);
                    (ObjDisplayed as DisplayDrawingObject).iCenterY = (ushort)(yadjust/2);
                    (ObjDisplayed as DisplayDrawingObject).radiusX = (ushort)(xadjust/2);
                    (ObjDisplayed as DisplayDrawingObject).radiusY = (ushort)(yadjust/2);

                    Canvas.SetLeft(myThumb, graphicObjectCanvas.Width - 10);
                    Canvas.SetTop(myThumb, graphicObjectCanvas.Height - 10);
                    // Only user resizes store oldWidth and oldHeight and redraw. Resizes requested
                    // by a display object only change the sizes.
                    if (UserResized)
                    {
                        (ObjDisplayed as DisplayDrawingObject).oldWidth = ObjDisplayed.Width;
                        (ObjDisplayed as DisplayDrawingObject).oldHeight = ObjDisplayed.Height;
                        UpdateDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// Selection shows a red border, and deselection makes it transparent.
        /// </summary>
        public void ShowMovableObjectBorderWhenSelected() { CanvasBorder.BorderBrush = Brushes.Red; }
        public void HideMovableObjectBorderWhenSelected() { CanvasBorder.BorderBrush = Brushes.Transparent; }

        /// <summary>
        /// Pressing the thumb turns the border blue, and releasing it makes the border transparent,
        /// which also removes a red selection border.
        /// </summary>
        private void myThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CanvasBorder.BorderBrush = Brushes.Blue;
        }

        private void myThumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CanvasBorder.BorderBrush = Brushes.Transparent;
        }

        /// <summary>
        /// Sets the shown value directly, without going through the data entry, and redraws.
        /// </summary>
        public void valueChanged(int value)
        {
            ObjDisplayed.valueXapData = value;
            UpdateDisplay();
        }

        /// <summary>
        /// Only labels react to a double click, by passing their model object to the screen view.
        /// </summary>
        private void UserControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(ObjDisplayed.XapParent.GetType()==typeof(GalvozaLabel))
            {
                ObjDisplayed.ScreenView.LabelItemDoubleClicked(ObjDisplayed.XapParent);
            }
        }
    }
}
