/*
 * Lets the user edit one color field of a row held in one of four value objects (data, LED, diag
 * or alert message) and writes the choice straight back into that object. Each constructor stores
 * the target object, the opening editor and a column key, then fills the palette and decides which
 * of three color pickers to show. It then loads the field's packed ARGB integer into that picker.
 * Each picker's change handler packs the chosen color back into the field named by `_column`. The
 * OK button asks the opener, cast to the editor type that matches the non-null values, to refresh,
 * and then closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using DashEditor.Model;
using Xceed.Wpf.Toolkit;
using Color = System.Windows.Media.Color;

namespace DashEditor.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для XapColor.xaml
    /// </summary>
    public partial class XapColor
	{
		/// <summary>
		/// Ten opaque colors filled by ColorsInit; only the first constructor hands them to the LED
		/// picker as its palette.
		/// </summary>
		private ObservableCollection<ColorItem> MarshallingColors = new ObservableCollection<ColorItem>();

		private GalvozaDataVals      _dataVals;
		private GalvozaLedVals       _ledVals;
		private GalvozaDiagVals      _diagVals;
		private GalvozaAlertMsgVals  _alertMsgVals;
		/// <summary>
		/// The editor that opened this window; btnOK_Click casts it to the editor type that matches
		/// whichever value object is non-null.
		/// </summary>
		private object _sender;
		/// <summary>
		/// Field key shared by the constructors' load switches and the change handlers; an unknown
		/// key leaves the picker unset and writes nothing back.
		/// </summary>
		private string _column;
		
		/// <summary>
		/// Used for data rows or LED rows. If the data values are null, the LED picker is shown; if
		/// the LED values are null, cpColor is shown. When both are given, neither branch runs and
		/// the XAML visibility stays as it is.
		/// </summary>
		public XapColor(GalvozaDataVals dataValsParam, GalvozaLedVals ledValsParam, object senderParam, string columnParam)
        {
			InitializeComponent();

			_sender	   = senderParam;
			_dataVals  = dataValsParam;
			_ledVals   = ledValsParam;
			_column    = columnParam;
			
			ColorsInit();

			// Palette mode shows only the entries in AvailableColors, so LED colors are limited to
			// the ten colors from ColorsInit.
			cpLedColor.ColorMode = ColorMode.ColorPalette;
			cpLedColor.DisplayColorAndName = false;

			cpLedColor.AvailableColors = this.MarshallingColors;

			if (_dataVals == null)
			{
				this.cpLedColor.Visibility =  Visibility.Visible;
				this.cpColor.Visibility    =  Visibility.Hidden;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}

			if (_ledVals == null)
            {
				this.cpLedColor.Visibility = Visibility.Hidden;
				this.cpColor.Visibility    = Visibility.Visible;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}
			
			// The key must belong to the non-null object: BG through Fault read _dataVals, and
			// ColorT0 to ColorT2 read _ledVals.
			switch (_column)
			{
				case "BG":
					// GetBytes returns the lowest byte first on a little-endian machine, so index
					// 3 is alpha and index 0 is blue. For example, 0xFF00FF00 gives bytes [00, FF,
					// 00, FF], which yields A=255, R=0, G=255, B=0.
					byte[] byteBg = BitConverter.GetBytes(_dataVals.BG);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteBg[3], byteBg[2], byteBg[1], byteBg[0]);
					break;
				case "AL":
					byte[] byteAl = BitConverter.GetBytes(_dataVals.AL);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteAl[3], byteAl[2], byteAl[1], byteAl[0]);
					break;
				case "WL":
					byte[] byteWl = BitConverter.GetBytes(_dataVals.WL);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteWl[3], byteWl[2], byteWl[1], byteWl[0]);
					break;
				case "N":
					byte[] byteN = BitConverter.GetBytes(_dataVals.N);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteN[3], byteN[2], byteN[1], byteN[0]);
					break;
				case "WH":
					byte[] byteWh = BitConverter.GetBytes(_dataVals.WH);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteWh[3], byteWh[2], byteWh[1], byteWh[0]);
					break;
				case "AH":
					byte[] byteAh = BitConverter.GetBytes(_dataVals.AH);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteAh[3], byteAh[2], byteAh[1], byteAh[0]);
					break;
				case "Fault":
					byte[] byteFault = BitConverter.GetBytes(_dataVals.Fault);
					cpColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteFault[3], byteFault[2], byteFault[1], byteFault[0]);
					break;
				case "ColorT0":
					byte[] byteT0 = BitConverter.GetBytes(_ledVals.ColorT0);
					cpLedColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteT0[3], byteT0[2], byteT0[1], byteT0[0]);
					break;
				case "ColorT1":
					byte[] byteT1 = BitConverter.GetBytes(_ledVals.ColorT1);
					cpLedColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteT1[3], byteT1[2], byteT1[1], byteT1[0]);
					break;
				case "ColorT2":
					byte[] byteT2 = BitConverter.GetBytes(_ledVals.ColorT2);
					cpLedColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteT2[3], byteT2[2], byteT2[1], byteT2[0]);
					break;
			}
        }

		/// <summary>
		/// Used for diag rows; the visibility checks below run in order and the last matching one
		/// wins, so non-null diag values always show cpDiagColor.
		/// </summary>
		public XapColor(GalvozaDiagVals diagValsParam, GalvozaDataVals dataValsParam, GalvozaLedVals ledValsParam,
			object senderParam, string columnParam)
		{
			InitializeComponent();

			_sender    = senderParam;
			_diagVals  = diagValsParam;
			_ledVals   = ledValsParam;
			_column    = columnParam;
			
			ColorsInit();
			
			if (_dataVals != null)
			{
				this.cpLedColor.Visibility  = Visibility.Hidden;
				this.cpColor.Visibility     = Visibility.Visible;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}

			if (_ledVals != null)
			{
				this.cpLedColor.Visibility  = Visibility.Visible;
				this.cpColor.Visibility     = Visibility.Hidden;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}

			if (_diagVals != null)
			{
				this.cpDiagColor.Visibility = Visibility.Visible;
				this.cpColor.Visibility     = Visibility.Hidden;
				this.cpLedColor.Visibility  = Visibility.Hidden;
			}

			// Only BC and TC are read here, both from _diagVals, with the same byte order as in
			// the first constructor.
			switch (_column)
			{
				case "BC":
					byte[] byteBg = BitConverter.GetBytes(_diagVals.BackColor);
					cpDiagColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteBg[3], byteBg[2], byteBg[1], byteBg[0]);
					break;
				case "TC":
					byte[] byteTc = BitConverter.GetBytes(_diagVals.TextColor);
					cpDiagColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteTc[3], byteTc[2], byteTc[1], byteTc[0]);
					break;
			}
		}
		
		/// <summary>
		/// Used for alert-message rows. _diagVals is cleared so that the diag branches in the
		/// change handler and in btnOK_Click do not run.
		/// </summary>
		public XapColor(GalvozaAlertMsgVals alertMsgValsParam, GalvozaDataVals dataValsParam, GalvozaLedVals ledValsParam,
			object senderParam, string columnParam)
		{
			InitializeComponent();

			_sender		 = senderParam;
			_alertMsgVals = alertMsgValsParam;
			_ledVals	 = ledValsParam;
			_column		 = columnParam;
			_diagVals	 = null;

			ColorsInit();
			
			if (_dataVals != null)
            {
				this.cpLedColor.Visibility  = Visibility.Hidden;
				this.cpColor.Visibility     = Visibility.Visible;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}

			if (_ledVals != null)
			{
				this.cpLedColor.Visibility  = Visibility.Visible;
				this.cpColor.Visibility     = Visibility.Hidden;
				this.cpDiagColor.Visibility = Visibility.Hidden;
			}

			if (_diagVals != null)
			{
				this.cpDiagColor.Visibility = Visibility.Visible;
				this.cpColor.Visibility     = Visibility.Hidden;
				this.cpLedColor.Visibility  = Visibility.Hidden;
			}

			// Alert messages reuse cpDiagColor. This block runs last, so it overrides any
			// visibility set by the LED block above.
			if (_alertMsgVals != null)
			{
				this.cpDiagColor.Visibility = Visibility.Visible;
				this.cpColor.Visibility     = Visibility.Hidden;
				this.cpLedColor.Visibility  = Visibility.Hidden;
			}

			switch (_column)
			{
				case "BC":
					byte[] byteBg = BitConverter.GetBytes(_alertMsgVals.BackColor);
					cpDiagColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteBg[3], byteBg[2], byteBg[1], byteBg[0]);
					break;
				case "TC":
					byte[] byteTc = BitConverter.GetBytes(_alertMsgVals.TextColor);
					cpDiagColor.SelectedColor = System.Windows.Media.Color.FromArgb(byteTc[3], byteTc[2], byteTc[1], byteTc[0]);
					break;
			}
		}
		
		/// <summary>
		/// Rebuilds the color as a System.Drawing.Color so that ToArgb packs it as A&lt;&lt;24 |
		/// R&lt;&lt;16 | G&lt;&lt;8 | B, the inverse of the constructor's unpacking. For example,
		/// A=255, R=255, G=192, B=0 gives 0xFFFFC000, which is -16384 as an int.
		/// </summary>
		private void CpColor_OnSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
		{
			// The picker can fire while a non-data row is being edited, for example when its
			// SelectedColor is set during construction; this return keeps the handler from writing
			// into data values that are absent.
			if (_dataVals == null)
			{
				return;
			}

			System.Drawing.Color color = System.Drawing.Color.FromArgb(cpColor.SelectedColor.Value.A,
														cpColor.SelectedColor.Value.R,
														cpColor.SelectedColor.Value.G,
														cpColor.SelectedColor.Value.B);
			
			// Each write happens as soon as the color changes, so the value object already holds
			// the new color before OK is pressed.
			switch (_column)
			{
				case "BG":
					_dataVals.BG = color.ToArgb();
					break;
				case "AL":
					_dataVals.AL = color.ToArgb();
					break;
				case "WL":
					_dataVals.WL = color.ToArgb();
					break;
				case "N":
					_dataVals.N = color.ToArgb();
					break;
				case "WH":
					_dataVals.WH = color.ToArgb();
					break;
				case "AH":
					_dataVals.AH = color.ToArgb();
					break;
				case "Fault":
					_dataVals.Fault = color.ToArgb();
					break;
				case "BC":// Только в тэге AlarmMessage (диагностика)
					_diagVals.BackColor = color.ToArgb();
					break;
				case "TC":// Только в тэге AlarmMessage (диагностика)
					_diagVals.TextColor = color.ToArgb();
					break;
			}
		}

		/// <summary>
		/// The handlers have already stored the color, so this method only asks the opening editor
		/// to refresh its display. Each check uses the same field that decided the editor type, so
		/// the cast matches the opener used for that case.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (_dataVals != null)
			{
				(_sender as DataTableEditor).UpdateColor();
			}
			
			if (_ledVals != null)
			{
				(_sender as LedTableEditor).UpdateColor();
			}
			
			if (_diagVals != null)
			{
				(_sender as DiagTableEditor).UpdateColor();
			}
			
			if (_alertMsgVals != null)
			{
				(_sender as AlertMsgTableEditor).UpdateColor();
			}

			// Closing the window any other way skips UpdateColor, but any color already picked
			// stays written into the value object.
			this.Close();
		}

		/// <summary>
		/// Writes the LED picker's choice back to ColorT0, ColorT1 or ColorT2 using the same ARGB
		/// packing as CpColor_OnSelectedColorChanged. It returns early when no LED values are being
		/// edited.
		/// </summary>
		private void cpLedColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
		{
			if (_ledVals == null)
			{
				return;
			}

			System.Drawing.Color color = System.Drawing.Color.FromArgb(cpLedColor.SelectedColor.Value.A,
														cpLedColor.SelectedColor.Value.R,
														cpLedColor.SelectedColor.Value.G,
														cpLedColor.SelectedColor.Value.B);
			
			switch (_column)
			{
				case "ColorT0":
					_ledVals.ColorT0 = color.ToArgb();
					break;
				case "ColorT1":
					_ledVals.ColorT1 = color.ToArgb();
					break;
				case "ColorT2":
					_ledVals.ColorT2 = color.ToArgb();
					break;
			}
		}

		/// <summary>
		/// Appends ten fully opaque colors. Each one is named by WPF Color.ToString, which gives
		/// the "#AARRGGBB" text, such as "#FFFF0000" for red. Each constructor calls it once, on a
		/// new window with an empty collection, so no entries repeat.
		/// </summary>
		private void ColorsInit()
		{
			Color colorBlack = new Color { A = 255, R = 0, G = 0, B = 0 };
			MarshallingColors.Add(new ColorItem(colorBlack, colorBlack.ToString()));
			
			Color colorBlue = new Color { A = 255, R = 0, G = 0, B = 255 };
			MarshallingColors.Add(new ColorItem(colorBlue, colorBlue.ToString()));

			Color colorLime = new Color { A = 255, R = 0, G = 255, B = 0 };
			MarshallingColors.Add(new ColorItem(colorLime, colorLime.ToString()));

			Color colorTurquoise = new Color { A = 255, R = 0, G = 255, B = 255 };
			MarshallingColors.Add(new ColorItem(colorTurquoise, colorTurquoise.ToString()));

			Color colorGray = new Color { A = 255, R = 128, G = 128, B = 128 };
			MarshallingColors.Add(new ColorItem(colorGray, colorGray.ToString()));

			Color colorGold = new Color { A = 255, R = 255, G = 192, B = 0 };
			MarshallingColors.Add(new ColorItem(colorGold, colorGold.ToString()));

			Color colorRed = new Color { A = 255, R = 255, G = 0, B = 0 };
			MarshallingColors.Add(new ColorItem(colorRed, colorRed.ToString()));

			Color colorMagenta = new Color { A = 255, R = 255, G = 0, B = 255 };
			MarshallingColors.Add(new ColorItem(colorMagenta, colorMagenta.ToString()));

			Color colorYellow = new Color { A = 255, R = 255, G = 255, B = 0 };
			MarshallingColors.Add(new ColorItem(colorYellow, colorYellow.ToString()));

			Color colorWhite = new Color { A = 255, R = 255, G = 255, B = 255 };
			MarshallingColors.Add(new ColorItem(colorWhite, colorWhite.ToString()));
		}
		
		/// <summary>
		/// Shared by diag and alert-message rows, since both use cpDiagColor. Alert values are
		/// checked first and return early, so diag values are written only when no alert object is
		/// present.
		/// </summary>
		private void cpDiagColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
		{
			System.Drawing.Color color = System.Drawing.Color.FromArgb(cpDiagColor.SelectedColor.Value.A,
														cpDiagColor.SelectedColor.Value.R,
														cpDiagColor.SelectedColor.Value.G,
														cpDiagColor.SelectedColor.Value.B);

			if (_alertMsgVals != null)
            {
				switch (_column)
				{
					case "BC": // Только в тэге AlarmMessage (диагностика)
						_alertMsgVals.BackColor = color.ToArgb();
						break;
					case "TC": // Только в тэге AlarmMessage (диагностика)
						_alertMsgVals.TextColor = color.ToArgb();
						break;
				}
				return;
			}

			if (_diagVals != null)
			{
				switch (_column)
				{
					case "BC": // Только в тэге AlarmMessage (диагностика)
						_diagVals.BackColor = color.ToArgb();
						break;
					case "TC": // Только в тэге AlarmMessage (диагностика)
						_diagVals.TextColor = color.ToArgb();
						break;
				}
			}
		}
    }
}
