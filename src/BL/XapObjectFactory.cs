/*
 * Builds the canvas control of a dashboard widget and, for a widget just dropped, registers it in
 * the document given to the constructor. MakeComponent picks a Make method by the object's exact
 * runtime type. Each Make method casts the object, wraps it in a MovableObject with an icon,
 * stores that as its Control and calls ConnectToMoveEvent; all but MakeComposite also place the
 * control on the view at pX, pY on the given layer. Only for a dropped object do they then set
 * PosX and PosY to the drop point and call Situation.AddObject. Gauges, needles, masks, G-meters
 * and maps also get a default size first.
 */
using DashEditor.Model;
using DashEditor.Model.Graphics;
using DashEditor.Utils;
using DashEditor.Views;
using System;

namespace DashEditor.BL
{
    public class XapObjectFactory
    {
        private Document _doc = null;

        public XapObjectFactory(Document docParam)
        {
            _doc = docParam;
        }

        /// <summary>
        /// Types are compared exactly, so a subclass of a listed type matches nothing, and an
        /// unlisted type gets no control and raises no error. An object has one runtime type, so at
        /// most one Make method runs.
        /// </summary>
        public void MakeComponent(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (obj.GetType() == typeof(GalvozaLabel))
            {
                MakeLabel(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaDigit))
            {
                MakeDigit(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaBarGraph))
            {
                MakeBarGraph(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaProgressBar))
            {
                MakeProgressBar(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaGauge))
            {
                MakeGauge(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaNeedle))
            {
                MakeNeedle(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaMask))
            {
                MakeMask(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaFrame))
            {
                MakeFrame(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaLogo))
            {
                MakeLogo(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaGmeter))
            {
                MakeGmeter(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaMap))
            {
                MakeMap(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(GalvozaComposite))
            {
                MakeComposite(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }
        }

        /// <summary>
        /// A loaded label (Dropped false) is placed at pX, pY but keeps its stored PosX and PosY
        /// and is not added to the situation again.
        /// </summary>
        public void MakeLabel(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // The cast throws InvalidCastException if obj is not a GalvozaLabel, which matters
            // when this method is called directly instead of through MakeComponent.
            GalvozaLabel label = (GalvozaLabel)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Label.png", UriKind.Absolute), obj, ScreenView);
            label.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            label.ConnectToMoveEvent();
            if (Dropped)
            {
                label.PosX = pX;
                label.PosY = pY;
                _doc.Situation.AddObject(label);
            }
        }

        /// <summary>
        /// Same steps as MakeLabel with the digit icon; the position and registration happen only
        /// on a drop.
        /// </summary>
        public void MakeDigit(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaDigit digit = (GalvozaDigit)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Digit.png", UriKind.Absolute), obj, ScreenView);
            digit.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            digit.ConnectToMoveEvent();
            if (Dropped)
            {
                digit.PosX = pX;
                digit.PosY = pY;
                _doc.Situation.AddObject(digit);
            }
        }

        /// <summary>
        /// pX and pY are ushort, so both the canvas position and the stored PosX and PosY range
        /// from 0 to 65535.
        /// </summary>
        public void MakeBarGraph(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaBarGraph barGraph = (GalvozaBarGraph)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/BarGraph.png", UriKind.Absolute), obj, ScreenView);
            barGraph.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            barGraph.ConnectToMoveEvent();
            if (Dropped)
            {
                barGraph.PosX = pX;
                barGraph.PosY = pY;
                _doc.Situation.AddObject(barGraph);
            }
        }

        /// <summary>
        /// Follows the label steps; a loaded progress bar is placed on the view but not added to
        /// the situation.
        /// </summary>
        public void MakeProgressBar(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaProgressBar progressBar = (GalvozaProgressBar)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/ProgressBar.png", UriKind.Absolute), obj, ScreenView);
            progressBar.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            progressBar.ConnectToMoveEvent();
            if (Dropped)
            {
                progressBar.PosX = pX;
                progressBar.PosY = pY;
                _doc.Situation.AddObject(progressBar);
            }
        }

        public void MakeGauge(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // A new gauge is sized 150 by 150 before its MovableObject is built; a loaded gauge
            // keeps its saved size.
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaGauge gauge = (GalvozaGauge)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Gauge.png", UriKind.Absolute), obj, ScreenView);
            gauge.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            gauge.ConnectToMoveEvent();
            if (Dropped)
            {

                gauge.PosX = pX;
                gauge.PosY = pY;
                _doc.Situation.AddObject(gauge);
            }
        }
        public void MakeNeedle(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // Gets the same 150 by 150 default as a gauge, and only when dropped.
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaNeedle needle = (GalvozaNeedle)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Needle.png", UriKind.Absolute), obj, ScreenView);
            needle.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            needle.ConnectToMoveEvent();
            if (Dropped)
            {
                needle.PosX = pX;
                needle.PosY = pY;
                _doc.Situation.AddObject(needle);
            }
        }

        public void MakeMask(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // A dropped mask starts at 25 by 25, smaller than the 150 by 150 default of gauges,
            // needles, G-meters and maps.
            if (Dropped)
            {
                obj.Width = 25;
                obj.Height = 25;
            }
            GalvozaMask mask = (GalvozaMask)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Mask.png", UriKind.Absolute), obj, ScreenView);
            mask.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            mask.ConnectToMoveEvent();
            if (Dropped)
            {
                mask.PosX = pX;
                mask.PosY = pY;
                _doc.Situation.AddObject(mask);
            }
        }

        /// <summary>
        /// Gets no default size, so a dropped frame keeps whatever Width and Height the object
        /// already has.
        /// </summary>
        public void MakeFrame(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaFrame frame = (GalvozaFrame)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Frame.png", UriKind.Absolute), obj, ScreenView);
            frame.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            frame.ConnectToMoveEvent();
            if (Dropped)
            {
                frame.PosX = pX;
                frame.PosY = pY;
                _doc.Situation.AddObject(frame);
            }
        }

        /// <summary>
        /// Gets no default size either, and a logo is registered with the situation only when
        /// dropped.
        /// </summary>
        public void MakeLogo(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaLogo logo = (GalvozaLogo)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            logo.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            logo.ConnectToMoveEvent();
            if (Dropped)
            {
                logo.PosX = pX;
                logo.PosY = pY;
                _doc.Situation.AddObject(logo);
            }
        }

        /// <summary>
        /// A dropped G-meter starts at 150 by 150; the rest of the steps match the gauge.
        /// </summary>
        public void MakeGmeter(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaGmeter gmeter = (GalvozaGmeter)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            gmeter.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            gmeter.ConnectToMoveEvent();
            if (Dropped)
            {
                gmeter.PosX = pX;
                gmeter.PosY = pY;
                _doc.Situation.AddObject(gmeter);
            }
        }

        /// <summary>
        /// A dropped map starts at 150 by 150 and is registered at the drop point.
        /// </summary>
        public void MakeMap(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaMap map = (GalvozaMap)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            map.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            map.ConnectToMoveEvent();
            if (Dropped)
            {
                map.PosX = pX;
                map.PosY = pY;
                _doc.Situation.AddObject(map);
            }
        }

        /// <summary>
        /// Unlike the other Make methods, it passes Dropped rather than true as the control's first
        /// flag, does not place the control on the view and sets no PosX or PosY. A dropped
        /// composite is only registered with the situation.
        /// </summary>
        public void MakeComposite(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaComposite composite = (GalvozaComposite)obj;
            MovableObject movObj = new MovableObject(Dropped, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            composite.Control = movObj;
            composite.ConnectToMoveEvent();
            if (Dropped)
            {
                _doc.Situation.AddObject(composite);
            }
        }
    }
}
