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
        public void MakeComponent(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (obj.GetType() == typeof(XapLabel))
            {
                MakeLabel(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapDigit))
            {
                MakeDigit(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapBarGraph))
            {
                MakeBarGraph(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapProgressBar))
            {
                MakeProgressBar(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapGauge))
            {
                MakeGauge(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapNeedle))
            {
                MakeNeedle(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapMask))
            {
                MakeMask(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapFrame))
            {
                MakeFrame(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapLogo))
            {
                MakeLogo(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapGmeter))
            {
                MakeGmeter(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapMap))
            {
                MakeMap(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }

            if (obj.GetType() == typeof(XapComposite))
            {
                MakeComposite(obj, ScreenView, layerIndex, pX, pY, Dropped);
            }
        }

        public void MakeLabel(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapLabel RxLabel = (XapLabel)obj;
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

        public void MakeDigit(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapDigit RxDigit = (XapDigit)obj;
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

        public void MakeBarGraph(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapBarGraph RxBarGraph = (XapBarGraph)obj;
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

        public void MakeProgressBar(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapProgressBar RxProgressBar = (XapProgressBar)obj;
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

        public void MakeGauge(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            // A default size of 150x150 is set only for a new drop, so a loaded gauge keeps its
            // saved size.
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            XapGauge RxGauge = (XapGauge)obj;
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
        public void MakeNeedle(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            XapNeedle RxNeedle = (XapNeedle)obj;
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

        public void MakeMask(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                // New masks start at 25x25.
                obj.Width = 25;
                obj.Height = 25;
            }
            XapMask RxMask = (XapMask)obj;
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

        public void MakeFrame(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapFrame RxFrame = (XapFrame)obj;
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

        public void MakeLogo(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapLogo RxLogo = (XapLogo)obj;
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

        public void MakeGmeter(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            XapGmeter RxGmeter = (XapGmeter)obj;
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

        public void MakeMap(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            if (Dropped)
            {
                obj.Width = 150;
                obj.Height = 150;
            }
            XapMap RxMap = (XapMap)obj;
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

        public void MakeComposite(IXapGraphicObject obj, ScreenView ScreenView, int layerIndex, ushort pX, ushort pY, bool Dropped)
        {
            XapComposite RxComponent = (XapComposite)obj;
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
