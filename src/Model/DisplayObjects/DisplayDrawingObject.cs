/*
 * Holds the geometry and display settings shared by drawn display objects, and validates
 * user-entered gauge and scale values before applying them. SetJaugeFormat parses angle and
 * thickness strings and handles only needle and gauge parents. It normalizes the angular span and
 * checks it against the object's size and canvas position. Only when those checks pass does it
 * store the fields, recompute the center and call UpdateDisplay. SetGraphScale parses a min/max
 * pair and keeps the current data value inside that range before redrawing. Subclasses rebuild the
 * four path members in UpdateDisplay, and getDrawingPath hands out whichever path was built last.
 */
using DashEditor.Model.Graphics;
using DashEditor.Views;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DashEditor.Model.DisplayObjects
{
	public class DisplayDrawingObject : DisplayObject
	{
		#region path collections used for the graphic edition

		/// <summary>
		/// Working objects for the shape being drawn: points are gathered in the collection, turned
		/// into line segments of the figure, added to the geometry and shown through the Path. The
		/// constructor gives each an empty instance, and DisplayFrame replaces all four on every
		/// redraw.
		/// </summary>
		internal PathGeometry _path_geometry;
		internal PathFigure _path_figure;
		internal PointCollection _point_collection;
		internal System.Windows.Shapes.Path _path;

		#endregion path collections used for the graphic edition

		#region various properties for the object display

		public eGraphType iBarGraphType;
		public int valueNbBars = 0;
		public eColorMode colorMode;
		public bool bTrigo;
		public bool bColorClipOnValues = false;
		public int angleMin = 0;
		public int angleMax;
		public int iEpaisseurW;
		public int iEpaisseurH;
		public int iMarge = 0;
		public int iStrokeThicknessX = 0;
		public int iStrokeThicknessY;
		public bool bDisplayInternalJauge;
		public bool bForceIso;

		/// <summary>
		/// Center in canvas coordinates, set by SetJaugeFormat to the position plus half the size,
		/// minus the negative correction margins. Integer division applies, so PosX 10 with width
		/// 101 and no margin gives 60.
		/// </summary>
		public int iCenterX = 0;
		public int iCenterY = 0;
		public int radiusX = 0;
		public int radiusY = 0;

		public int iWidthCorrectionMarge = 0;
		public int iHeightCorrectionMarge = 0;
		public int iHeightNegativeCorrectionMarge = 0;
		public int iWidthNegativeCorrectionMarge = 0;

		#endregion various properties for the object display

		#region Drawing Path

		// save the size and repositionning
		internal int oldWidth = 0;

		internal int oldHeight = 0;
		internal double oldXmin = 0.0;
		internal double oldYmin = 0.0;
		internal double oldXmax = 0.0;
		internal double oldYmax = 0.0;

		public DisplayDrawingObject(ScreenView _screenParam, IGalvozaGraphicObject obj) : base(_screenParam, obj)
		{
			_point_collection = new PointCollection();
			_path_figure = new PathFigure();
			_path_geometry = new PathGeometry();
			_path = new System.Windows.Shapes.Path();
		}

		#endregion Drawing Path

		/// <summary>
		/// Returns the path held right now. UpdateDisplay replaces it, so a caller keeps a
		/// snapshot, and for a frame with relief on it is the relief path, which is built last.
		/// </summary>
		public System.Windows.Shapes.Path getDrawingPath()
		{
			return _path;
		}

		/// <summary>
		/// Returns true only when the four required strings parse and the settings pass the checks
		/// for a needle or gauge parent; on false, the angle, thickness and center fields keep
		/// their values. The analog stroke and margin strings fall back to 0 when empty or
		/// unparsable.
		/// </summary>
		internal bool SetJaugeFormat(string degMin, string degMax, string epaisseurW, string epaisseurH, bool bTrigo,
									 string analogJaugeStroke = "", bool bDisplayAnalogJauge = false, string analogJaugeMarge = "")
		{
			double startangle, endangle, width, height;
			int analogJaugeStrokeTemp = 0;
			int analogJaugeMargeTemp = 0;

			/*
                 * rules for gauge :
                 * - epaisseur > 0
                 * - valeur entre 0 et 360°
                 * - max > min
                 * - x et y +(W or H) < w de la fenetre
			 * - x and y not in an area not used (dozen) not positive
                 */
			if (double.TryParse(epaisseurH, out height) && double.TryParse(epaisseurW, out width) &&
				double.TryParse(degMin, out startangle) && double.TryParse(degMax, out endangle))
			{
				// Exact type comparison, so a subclass of GalvozaNeedle or GalvozaGauge does not
				// match; any other parent returns false.
				if (XapParent.GetType() == typeof(GalvozaNeedle) || XapParent.GetType() == typeof(GalvozaGauge))
				{
					int startArc = (int)startangle;
					int endArc = (int)endangle;
					int iStrokeX = (int)width;
					int iStrokeY = (int)height;

					if (XapParent.GetType() == typeof(GalvozaNeedle))
					{
						if (bDisplayAnalogJauge)
						{
							if (analogJaugeStroke != "")
							{
								if (!int.TryParse(analogJaugeStroke, out analogJaugeStrokeTemp))
								{
									analogJaugeStrokeTemp = 0;
								}
							}
							else
							{
								analogJaugeStrokeTemp = 0;
							}
							if (analogJaugeMarge != "")
							{
								if (!int.TryParse(analogJaugeMarge, out analogJaugeMargeTemp))
								{
									analogJaugeMargeTemp = 0;
								}
							}
							else
							{
								analogJaugeMargeTemp = 0;
							}
						}
						else
						{
							analogJaugeMargeTemp = 0;
							analogJaugeStrokeTemp = 0;

							// Without the analog gauge, the needle is squared to its smaller side,
							// so 120x80 becomes 80x80. This resize happens before validation and
							// stays even if the call returns false.
							int size = Math.Min(Width, Height);

							this.Width = size;
							this.Height = size;
						}
					}
					else
					{
						if (bForceIso)
						{
							// With bForceIso, both gauge thicknesses take the larger value, so 4
							// and 7 become 7 and 7.
							iStrokeY = iStrokeX = Math.Max(iStrokeX, iStrokeY);
						}
					}
					if (iStrokeX > 0 && iStrokeY > 0)
					{
						if (XapParent.GetType() == typeof(GalvozaNeedle))
						{
							/*
						 * Needle verification rules :
						 *
						 * Max and min in 0..360 (no issue since the class treats cases >360 or <0)
						 * Width and height > 1
						 * Justification rule : not more than 45° justification (arbitrary value)
						 *
						 *
						 */
							//repositionne le point de druide si il est sur la mauvaise case
							int mMin = startArc;
							// Normalizes the span. The start is raised by 360 until non-negative,
							// and the end is raised by 360 once per such step and until it exceeds
							// the start. Start -30 and end 60 give 330 and 420, a span of 90.
							// Start 90 and end 30 give 90 and 390, a span of 300.
							int mMax = endArc;
							int iNegCount = 0;
							while (mMin < 0)
							{
								mMin += 360;
								iNegCount += 1;
							}
							while (mMin >= mMax || iNegCount > 0)
							{
								mMax += 360;
								iNegCount -= 1;
							}

							// Accepts only when the position lies inside the canvas and the analog
							// margin is between 0 and the analog stroke. The analog stroke plus
							// the larger thickness must stay under half the smaller side. The
							// normalized span must be in (0, 360], the raw end at most 360 and the
							// raw start at least -360.
							if (PosX >= 0 && PosX <= ScreenView.ObjectsCanvas.Width && PosY >= 0 && PosY <= ScreenView.ObjectsCanvas.Height &&
							   analogJaugeMargeTemp <= analogJaugeStrokeTemp && analogJaugeMargeTemp >= 0 && analogJaugeStrokeTemp >= 0 &&
							   analogJaugeStrokeTemp + Math.Max(iStrokeY, iStrokeX) < Math.Min(Height / 2.0, Width / 2.0) &&
							   mMax - mMin <= 360 && mMax > mMin &&
							   endArc <= 360 && startArc >= -360)
							{
								angleMin = startArc;
								angleMax = endArc;
								iEpaisseurW = iStrokeX;
								iEpaisseurH = iStrokeY;
								this.bTrigo = bTrigo;
								this.bDisplayInternalJauge = bDisplayAnalogJauge;
								this.iStrokeThicknessX = analogJaugeStrokeTemp;
								this.iMarge = analogJaugeMargeTemp;

								iCenterX = PosX + Width / 2 - this.iWidthNegativeCorrectionMarge;
								iCenterY = PosY + Height / 2 - this.iHeightNegativeCorrectionMarge;

								UpdateDisplay();
								return true;
							}
						}
						else
						{
							bool bModif = false;
							if (XapParent.GetType() == typeof(GalvozaGauge))
							{
								/*
							 * Jauge verification rules :
							 * - min or max in 0..360 (no issue since the class treats cases >360 or <0)
							 * - degree intervall % by the number of bars should give an int
							 * - justification risk : not more than 45° justification
							 *
							 * Cas graph continu :
							 * - width and height > of (epaisseurX + epaisseurY) * 2
							 *
							 * cas graph ambre ou vert : ecart entre min  et max permettant d'afficher (epaisseurX + marge) * (2 + 2 * nbArcs)
							 *
							 */

								int endValue = endArc;
								int startValue = startArc;

								// The angles already applied, normalized the same way, so the
								// requested span can be compared with the current one.
								int mMin = angleMin;
								int mMax = angleMax;
								//repositionne le point de druide si il est sur la mauvaise case
								int iNegCount = 0;
								while (mMin < 0)
								{
									mMin += 360;
									iNegCount++;
								}
								while (mMin >= mMax || iNegCount > 0)
								{
									mMax += 360;
									iNegCount--;
								}

								iNegCount = 0;
								while (startValue < 0)
								{
									startValue += 360;
									iNegCount++;
								}
								while (startValue >= endValue || iNegCount > 0)
								{
									endValue += 360;
									iNegCount--;
								}

								// For amber gauges whose span changed, the span is nudged one
								// degree at a time until it divides evenly by valueNbBars. The end
								// moves if it changed, otherwise the start. With old end 180, 4
								// bars, start 0 and requested end 190, the end climbs to 192. A
								// request within valueNbBars of the old angle sets bModif and is
								// rejected.
								if (iBarGraphType == eGraphType.ENUM_JAUGETYPE_AMBER && endValue - startValue != mMax - mMin && endValue - startValue <= 360)
								{
									if (angleMax != endArc)
									{
										while ((endValue - startValue) % valueNbBars != 0)
										{
											if (endangle > angleMax + valueNbBars)
											{
												endArc = endArc + 1;
											}
											else if (endangle < angleMax - valueNbBars)
											{
												endArc = endArc - 1;
											}
											else
											{
												bModif = true;
												break;
											}

											startValue = startArc;
											endValue = endArc;
											iNegCount = 0;
											while (startValue < 0)
											{
												startValue += 360;
												iNegCount += 1;
											}
											while (startValue >= endValue || iNegCount > 0)
											{
												endValue += 360;
												iNegCount -= 1;
											}
										}
									}
									else
									{
										while ((endValue - startValue) % valueNbBars != 0)
										{
											if (startangle > angleMin + valueNbBars)
											{
												startArc = startArc + 1;
											}
											else if (startangle < angleMin - valueNbBars)
											{
												startArc = startArc - 1;
											}
											else
											{
												bModif = true;
												break;
											}
											startValue = startArc;
											endValue = endArc;
											iNegCount = 0;
											while (startValue < 0)
											{
												startValue += 360;
												iNegCount += 1;
											}
											while (startValue >= endValue || iNegCount > 0)
											{
												endValue += 360;
												iNegCount -= 1;
											}
										}
									}
								}

								// Gauge acceptance requires a position inside the canvas, more
								// than 1 pixel left between the two thicknesses in each direction,
								// and a span in (0, 360]. An amber gauge also needs at least 3
								// degrees per bar under integer division, so 4 bars need a span of
								// 12. A continuous gauge needs no bar check, and other graph types
								// fail.
								if (!bModif && PosX >= 0 && PosX <= ScreenView.ObjectsCanvas.Width && PosY >= 0 && PosY <= ScreenView.ObjectsCanvas.Height &&
								   Width - (iStrokeX) * 2 > 1 && Height - (iStrokeY) * 2 > 1 &&
								   endValue - startValue <= 360 && endValue > startValue &&
								   (iBarGraphType == eGraphType.ENUM_JAUGETYPE_CONTINUOUS || ((iBarGraphType == eGraphType.ENUM_JAUGETYPE_AMBER) && ((endValue - startValue) / valueNbBars >= 3))))
								{
									// Checks the raw angles, which may have been adjusted above;
									// unlike the needle branch, the analog gauge fields are left
									// as they were.
									if (endArc <= 360 && startArc >= -360 && endArc > startArc)
									{
										angleMin = startArc;
										angleMax = endArc;
										iEpaisseurW = iStrokeX;
										iEpaisseurH = iStrokeY;
										this.bTrigo = bTrigo;

										iCenterX = PosX + Width / 2 - this.iWidthNegativeCorrectionMarge;
										iCenterY = PosY + Height / 2 - this.iHeightNegativeCorrectionMarge;

										UpdateDisplay();
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		public void SetGraphScale(string svalueMin, string svalueMax)
		{
			// Dots become commas before parsing with the current culture, so "2.5" is read as
			// "2,5". The resulting number depends on that culture's decimal and group separators.
			svalueMin = svalueMin.Replace(".", ",");
			svalueMax = svalueMax.Replace(".", ",");
			double valueMin, valueMax;

			/* rules for the graph scale :
			 * - Min < Max
			 * - valueXapData in [Min, Max]
			 */
			if (double.TryParse(svalueMin, out valueMin) && double.TryParse(svalueMax, out valueMax))
			{
				/* only applicable on barGraph, Gauge, Needle or ProgressBar */
				if (XapParent.GetType() == typeof(GalvozaBarGraph) || XapParent.GetType() == typeof(GalvozaNeedle) ||
					XapParent.GetType() == typeof(GalvozaGauge) || XapParent.GetType() == typeof(GalvozaProgressBar))
				{
					if (valueMin < valueMax)
					{
						// The limits themselves are not stored; only the data value is kept within
						// them. With min 0 and max 100, a value of 150 becomes 100 and -5 becomes
						// 0. Equal or reversed limits change nothing and skip the redraw.
						if (!(valueMin <= valueXapData && valueMax >= valueXapData))
						{
							if (valueXapData < valueMin)
							{
								valueXapData = valueMin;
							}
							else
							{
								valueXapData = valueMax;
							}
						}
						UpdateDisplay();
					}
				}
			}
		}
	}
}
