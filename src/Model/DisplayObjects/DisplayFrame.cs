/*
 * Draws a frame as a filled band between an outer and an inner rounded rectangle, with an optional
 * relief band inside it in a second color. The constructor copies corner radius, thickness, relief
 * padding and relief flag from its GalvozaFrame parent, then SetFrameFormat checks the thickness
 * and triggers UpdateDisplay. UpdateDisplay approximates each rounded corner with one-degree line
 * steps and fills the body with the parent's BG color and the relief with its FG color. It hands
 * each finished path to onGraphicPathNeedsUpdate subscribers.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.Windows;
using System.Windows.Media;
using G = DashEditor.Model.Graphics;

namespace DashEditor.Model.DisplayObjects
{
	public class DisplayFrame : DisplayDrawingObject
	{
		//****
		//Parameters unique for the Frame
		//****
		public int iCornerRadius = 0;

		public bool bDisplayRelief = false;

		#region refresh properties

		/// <summary>
		/// Raised once per UpdateDisplay with the body path, then a second time with the relief
		/// path when bDisplayRelief is set.
		/// </summary>
		public event OnGraphicPathNeedsToBeUpdated onGraphicPathNeedsUpdate = new OnGraphicPathNeedsToBeUpdated((path) => { }); // lambda function used to avoid null at boot time

		#endregion refresh properties

		//****
		//Constructor
		//****
		public DisplayFrame(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
		{
			// The parent must be a GalvozaFrame; any other type makes the cast return null, and
			// reading it throws.
			iCornerRadius = (XapParent as G.GalvozaFrame).CornerRadius;
			iStrokeThicknessX = (XapParent as G.GalvozaFrame).Thickness;
			iMarge = (XapParent as G.GalvozaFrame).ReliefPadding;
			bDisplayRelief = (XapParent as G.GalvozaFrame).ReliefDisplay;

			// The fields are assigned just above, so the parent's thickness stays even if
			// SetFrameFormat's checks reject it; the call's effect here is the first
			// UpdateDisplay.
			SetFrameFormat(iCornerRadius, iStrokeThicknessX, bDisplayRelief, iMarge);
		}

		/// <summary>
		/// Stores only the thickness. The radius must be zero or larger than the thickness, the
		/// thickness positive, and both sides above twice the larger of thickness and radius; width
		/// 100 with thickness 10 and radius 30 passes since 100 &gt; 60. The radius, relief and
		/// margin arguments are not copied to fields, and the frame is redrawn in every case.
		/// </summary>
		public void SetFrameFormat(int sCornerRadius, int sEpaisseur, bool bDisplayRelief = false, int sMarge = 0)
		{
			/* Frame verification rules :
			 * - epaisseur > 0
			 * - 2 * Calcul epaisseur cut (max(epaisseur diamètre, coin )) < largeur ou hauteur frame
			 * - epaisseur <= corner radius
			 */
			if (sCornerRadius <= sEpaisseur && sCornerRadius != 0)
			{
			}
			else
			{
				if (sEpaisseur > 0 && Width > 2 * Math.Max(sEpaisseur, sCornerRadius) && Height > 2 * Math.Max(sEpaisseur, sCornerRadius))
				{
					iStrokeThicknessX = sEpaisseur;
				}
			}
			UpdateDisplay();
		}

		#region UpdateDisplay

		/* update the drawing buffer */

		public override void UpdateDisplay()
		{
			#region creation path rectangle box

			// Fresh instances on each call, so a path already handed to subscribers is not altered
			// by a later redraw.
			_point_collection = new PointCollection();
			_path_figure = new PathFigure();
			_path_geometry = new PathGeometry();
			_path = new System.Windows.Shapes.Path();

			int rayon = iCornerRadius;
			int iEpaisseur = iStrokeThicknessX;
			double x, y;

			//creation path rectangle

			// 1er path rectangle arrondi exterieur

			_point_collection.Add(new Point(0, rayon));
			// Outer outline, traced clockwise on screen from the left edge. Each corner is 91
			// points, one per degree, on a circle of radius rayon centered rayon inside the
			// corner. With rayon 10 the top-left arc runs from (0,10) at 180° to (10,0) at 270°,
			// since y grows downward.
			if (rayon > 0)
			{
				for (double i = 180.0; i <= 270; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + rayon;
					y = rayon * Math.Sin(Math.PI * i / 180) + rayon;
					_point_collection.Add(new Point(x, y));
				}
				_point_collection.Add(new Point(rayon, 0));
			}
			// Straight edges are the lines from one corner's last point to the next corner's
			// first. With rayon 0 the corners reduce to the rectangle's vertices.
			_point_collection.Add(new Point(Width - rayon, 0));
			if (rayon > 0)
			{
				for (double i = 270; i <= 360; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon;
					y = rayon * Math.Sin(Math.PI * i / 180) + rayon;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(Width, rayon));
			_point_collection.Add(new Point(Width, Height - rayon));
			if (rayon > 0)
			{
				for (double i = 0; i <= 90; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon;
					y = rayon * Math.Sin(Math.PI * i / 180) + Height - rayon;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(Width - rayon, Height));
			_point_collection.Add(new Point(rayon, Height));
			if (rayon > 0)
			{
				for (double i = 90; i <= 180; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + rayon;
					y = rayon * Math.Sin(Math.PI * i / 180) + Height - rayon;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(0, Height - rayon));
			_point_collection.Add(new Point(0, rayon));

			// 2eme path rectangle arrondi interieur

			if (rayon > 0)
			{
				// The inner corner radius shrinks by the thickness but not below 0: radius 10 with
				// thickness 4 gives 6, and radius 3 gives square inner corners.
				rayon = Math.Max(rayon - iEpaisseur, 0);
			}
			else
			{
				rayon = 0;
			}
			// The line from the outer outline's end at (0, rayon) to this point joins both
			// outlines into one figure. The fill's implicit closing runs back along the same line,
			// so the seam adds no area.
			_point_collection.Add(new Point(iEpaisseur, rayon + iEpaisseur));
			if (rayon > 0)
			{
				for (double i = 180.0; i <= 270; i++)
				{
					x = (rayon) * Math.Cos(Math.PI * i / 180) + (rayon) + iEpaisseur;
					y = (rayon) * Math.Sin(Math.PI * i / 180) + (rayon) + iEpaisseur;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(rayon + iEpaisseur, iEpaisseur));
			_point_collection.Add(new Point(Width - rayon - iEpaisseur, iEpaisseur));
			if (rayon > 0)
			{
				for (double i = 270; i <= 360; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon - iEpaisseur;
					y = rayon * Math.Sin(Math.PI * i / 180) + (rayon) + iEpaisseur;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(Width - iEpaisseur, rayon + iEpaisseur));
			_point_collection.Add(new Point(Width - iEpaisseur, Height - rayon - iEpaisseur));
			if (rayon > 0)
			{
				for (double i = 0; i <= 90; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon - iEpaisseur;
					y = rayon * Math.Sin(Math.PI * i / 180) + Height - rayon - iEpaisseur;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(Width - rayon - iEpaisseur, Height - iEpaisseur));
			_point_collection.Add(new Point(rayon + iEpaisseur, Height - iEpaisseur));
			if (rayon > 0)
			{
				for (double i = 90; i <= 180; i++)
				{
					x = rayon * Math.Cos(Math.PI * i / 180) + (rayon) + iEpaisseur;
					y = rayon * Math.Sin(Math.PI * i / 180) + Height - (rayon) - iEpaisseur;
					_point_collection.Add(new Point(x, y));
				}
			}
			_point_collection.Add(new Point(iEpaisseur, Height - rayon - iEpaisseur));
			_point_collection.Add(new Point(iEpaisseur, rayon + iEpaisseur));

			// The first segment repeats the start point, giving a zero-length line. PathGeometry's
			// default EvenOdd fill rule leaves the area inside both outlines unpainted, so only
			// the band between them is filled.
			_path_figure.StartPoint = _point_collection[0];
			for (int i = 0; i < _point_collection.Count; i++)
			{
				_path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
			}
			_path_geometry.Figures.Add(_path_figure);

			System.Windows.Media.Color bgColor = new System.Windows.Media.Color();
			// BG is unpacked as 32-bit ARGB, with bits 24-31 alpha, 16-23 red, 8-15 green and 0-7
			// blue. For example, 0x80FF0000 gives red at alpha 128.
			bgColor.R = (byte)((XapParent.BG & 0x00FF0000) >> 16);
			bgColor.G = (byte)((XapParent.BG & 0x0000FF00) >> 8);
			bgColor.B = (byte)((XapParent.BG & 0x000000FF));
			bgColor.A = (byte)((XapParent.BG & (long)0xFF000000) >> 24);

			_path.StrokeThickness = 0;
			_path.Fill = new SolidColorBrush(bgColor);
			_path.Data = _path_geometry;

			// The foreground color is built on every call but used only by the relief path below.
			System.Windows.Media.Color fgColor = new System.Windows.Media.Color();
			fgColor.R = (byte)((XapParent.FG & 0x00FF0000) >> 16);
			fgColor.G = (byte)((XapParent.FG & 0x0000FF00) >> 8);
			fgColor.B = (byte)((XapParent.FG & 0x000000FF));
			fgColor.A = (byte)((XapParent.FG & (long)0xFF000000) >> 24);

			onGraphicPathNeedsUpdate(_path);

			// The relief reuses the four path fields, so after this block they, and
			// getDrawingPath, refer to the relief rather than the body.
			if (this.bDisplayRelief == true)
			{
				#region 1er path rectangle arrondi exterieur

				_point_collection = new PointCollection();
				_path_figure = new PathFigure();
				_path_geometry = new PathGeometry();
				_path = new System.Windows.Shapes.Path();

				rayon = iCornerRadius;

				// The relief band runs from iMarge to thickness minus iMarge from each edge.
				// Thickness 10 and padding 2 give a band from 2 to 8 inside the body's band from 0
				// to 10.
				iEpaisseur = iStrokeThicknessX - iMarge;

				_point_collection.Add(new Point(iMarge, rayon + iMarge));
				if (rayon > 0)
				{
					for (double i = 180.0; i <= 270; i++)
					{
						// Outer relief corners keep the body's corner centers but use radius rayon
						// - iMarge, so this outline sits iMarge inside the body's outer edge.
						x = (rayon - iMarge) * Math.Cos(Math.PI * i / 180) + rayon;
						y = (rayon - iMarge) * Math.Sin(Math.PI * i / 180) + rayon;
						_point_collection.Add(new Point(x, y));
					}
					_point_collection.Add(new Point(rayon - iMarge, iMarge));
				}
				_point_collection.Add(new Point(Width - rayon - iMarge, iMarge));
				if (rayon > 0)
				{
					for (double i = 270; i <= 360; i++)
					{
						x = (rayon - iMarge) * Math.Cos(Math.PI * i / 180) + Width - rayon;
						y = (rayon - iMarge) * Math.Sin(Math.PI * i / 180) + rayon;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(Width - iMarge, rayon + iMarge));
				_point_collection.Add(new Point(Width - iMarge, Height - rayon - iMarge));
				if (rayon - iMarge > 0)
				{
					for (double i = 0; i <= 90; i++)
					{
						x = (rayon - iMarge) * Math.Cos(Math.PI * i / 180) + Width - rayon;
						y = (rayon - iMarge) * Math.Sin(Math.PI * i / 180) + Height - rayon;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(Width - rayon - iMarge, Height - iMarge));
				_point_collection.Add(new Point(rayon + iMarge, Height - iMarge));
				if (rayon > 0)
				{
					for (double i = 90; i <= 180; i++)
					{
						x = (rayon - iMarge) * Math.Cos(Math.PI * i / 180) + rayon;
						y = (rayon - iMarge) * Math.Sin(Math.PI * i / 180) + Height - rayon;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(iMarge, Height - rayon - iMarge));
				_point_collection.Add(new Point(iMarge, rayon + iMarge));

				// 2eme path rectangle arrondi interieur

				if (rayon > 0)
				{
					// The inner relief radius is the corner radius minus the inner inset, floored
					// at 0; radius 10 with inset 8 gives 2.
					rayon = Math.Max(rayon - iEpaisseur, 0);
				}
				else
				{
					rayon = 0;
				}
				_point_collection.Add(new Point(iEpaisseur, rayon + iEpaisseur));
				if (rayon > 0)
				{
					for (double i = 180.0; i <= 270; i++)
					{
						x = (rayon) * Math.Cos(Math.PI * i / 180) + (rayon) + iEpaisseur;
						y = (rayon) * Math.Sin(Math.PI * i / 180) + (rayon) + iEpaisseur;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(rayon + iEpaisseur, iEpaisseur));
				_point_collection.Add(new Point(Width - rayon - iEpaisseur, iEpaisseur));
				if (rayon > 0)
				{
					for (double i = 270; i <= 360; i++)
					{
						x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon - iEpaisseur;
						y = rayon * Math.Sin(Math.PI * i / 180) + (rayon) + iEpaisseur;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(Width - iEpaisseur, rayon + iEpaisseur));
				_point_collection.Add(new Point(Width - iEpaisseur, Height - rayon - iEpaisseur));
				if (rayon > 0)
				{
					for (double i = 0; i <= 90; i++)
					{
						x = rayon * Math.Cos(Math.PI * i / 180) + Width - rayon - iEpaisseur;
						y = rayon * Math.Sin(Math.PI * i / 180) + Height - rayon - iEpaisseur;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(Width - rayon - iEpaisseur, Height - iEpaisseur));
				_point_collection.Add(new Point(rayon + iEpaisseur, Height - iEpaisseur));
				if (rayon > 0)
				{
					for (double i = 90; i <= 180; i++)
					{
						x = rayon * Math.Cos(Math.PI * i / 180) + (rayon) + iEpaisseur;
						y = rayon * Math.Sin(Math.PI * i / 180) + Height - (rayon) - iEpaisseur;
						_point_collection.Add(new Point(x, y));
					}
				}
				_point_collection.Add(new Point(iEpaisseur, Height - rayon - iEpaisseur));
				_point_collection.Add(new Point(iEpaisseur, rayon + iEpaisseur));

				_path_figure.StartPoint = _point_collection[0];
				for (int i = 0; i < _point_collection.Count; i++)
				{
					_path_figure.Segments.Add(new LineSegment(_point_collection[i], true));
				}
				_path_geometry.Figures.Add(_path_figure);

				_path.StrokeThickness = 0;
				_path.Fill = new SolidColorBrush(fgColor);
				_path.Data = _path_geometry;

				// Second notification of this call, so subscribers always get the relief after the
				// body.
				onGraphicPathNeedsUpdate(_path);

				#endregion 1er path rectangle arrondi exterieur
			}

			#endregion creation path rectangle box
		}

		#endregion UpdateDisplay
	}
}
