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
        /// Dispatch uses the exact type, so a subclass of a listed type matches none of these
        /// branches and nothing is made.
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

        public void MakeLabel(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaLabel RxLabel = (GalvozaLabel)obj;
            // The control is added to the canvas before the move event is wired, and the position
            // is stored only on a drop.
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Label.png", UriKind.Absolute), obj, ScreenView);
            RxLabel.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxLabel.ConnectToMoveEvent();
            if (Dropped)
            {
                RxLabel.PosX = pX;
                RxLabel.PosY = pY;
                // Only a dropped object is added to the document; objects loaded otherwise are
                // expected to be in it already.
                _doc.Situation.AddObject(RxLabel);
            }
        }

        public void MakeDigit(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaDigit RxDigit = (GalvozaDigit)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Digit.png", UriKind.Absolute), obj, ScreenView);
            RxDigit.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxDigit.ConnectToMoveEvent();
            if (Dropped)
            {
                RxDigit.PosX = pX;
                RxDigit.PosY = pY;
                _doc.Situation.AddObject(RxDigit);
            }
        }

        public void MakeBarGraph(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaBarGraph RxBarGraph = (GalvozaBarGraph)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/BarGraph.png", UriKind.Absolute), obj, ScreenView);
            RxBarGraph.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxBarGraph.ConnectToMoveEvent();
            if (Dropped)
            {
                RxBarGraph.PosX = pX;
                RxBarGraph.PosY = pY;
                _doc.Situation.AddObject(RxBarGraph);
            }
        }

        public void MakeProgressBar(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaProgressBar RxProgressBar = (GalvozaProgressBar)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/ProgressBar.png", UriKind.Absolute), obj, ScreenView);
            RxProgressBar.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxProgressBar.ConnectToMoveEvent();
            if (Dropped)
            {
                RxProgressBar.PosX = pX;
                RxProgressBar.PosY = pY;
                _doc.Situation.AddObject(RxProgressBar);
            }
        }

        public void MakeGauge(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // A default size of 150x150 is set only for a new drop, so a loaded gauge keeps its
            // saved size.
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaGauge RxGauge = (GalvozaGauge)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Gauge.png", UriKind.Absolute), obj, ScreenView);
            RxGauge.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxGauge.ConnectToMoveEvent();
            if (Dropped)
            {

                RxGauge.PosX = pX;
                RxGauge.PosY = pY;
                _doc.Situation.AddObject(RxGauge);
            }
        }
        public void MakeNeedle(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaNeedle RxNeedle = (GalvozaNeedle)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Needle.png", UriKind.Absolute), obj, ScreenView);
            RxNeedle.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxNeedle.ConnectToMoveEvent();
            if (Dropped)
            {
                RxNeedle.PosX = pX;
                RxNeedle.PosY = pY;
                _doc.Situation.AddObject(RxNeedle);
            }
        }

        public void MakeMask(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                // New masks start at 25x25.
                obj.Width = 25;
                obj.Height = 25;
            }
            GalvozaMask RxMask = (GalvozaMask)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Mask.png", UriKind.Absolute), obj, ScreenView);
            RxMask.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxMask.ConnectToMoveEvent();
            if (Dropped)
            {
                RxMask.PosX = pX;
                RxMask.PosY = pY;
                _doc.Situation.AddObject(RxMask);
            }
        }

        public void MakeFrame(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaFrame RxFrame = (GalvozaFrame)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Frame.png", UriKind.Absolute), obj, ScreenView);
            RxFrame.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxFrame.ConnectToMoveEvent();
            if (Dropped)
            {
                RxFrame.PosX = pX;
                RxFrame.PosY = pY;
                _doc.Situation.AddObject(RxFrame);
            }
        }

        public void MakeLogo(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaLogo RxLogo = (GalvozaLogo)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            RxLogo.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxLogo.ConnectToMoveEvent();
            if (Dropped)
            {
                RxLogo.PosX = pX;
                RxLogo.PosY = pY;
                _doc.Situation.AddObject(RxLogo);
            }
        }

        public void MakeGmeter(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaGmeter RxGmeter = (GalvozaGmeter)obj;
            // Gmeter, map and composite all reuse the Logo image.
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            RxGmeter.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxGmeter.ConnectToMoveEvent();
            if (Dropped)
            {
                RxGmeter.PosX = pX;
                RxGmeter.PosY = pY;
                _doc.Situation.AddObject(RxGmeter);
            }
        }

        public void MakeMap(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            GalvozaMap RxMap = (GalvozaMap)obj;
            MovableObject movObj = new MovableObject(true, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            RxMap.Control = movObj;
            ScreenView.AddUserMovableToCanvasAt(movObj, pX, pY, layerIndex);
            RxMap.ConnectToMoveEvent();
            if (Dropped)
            {
                RxMap.PosX = pX;
                RxMap.PosY = pY;
                _doc.Situation.AddObject(RxMap);
            }
        }

        public void MakeComposite(IGalvozaGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            GalvozaComposite RxComponent = (GalvozaComposite)obj;
            // A composite is neither placed on the canvas nor given a position here; the first
            // flag follows Dropped, not true.
            MovableObject movObj = new MovableObject(Dropped, true, new Uri("pack://application:,,,/DashEditor;component/assets/Logo.png", UriKind.Absolute), obj, ScreenView);
            RxComponent.Control = movObj;
            RxComponent.ConnectToMoveEvent();
            if (Dropped)
            {
                _doc.Situation.AddObject(RxComponent);
            }
        }
    }
}
