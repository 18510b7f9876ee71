/*
 * Checks the acquisition-to-CSV path on small files built in a temporary folder. WriteAcq and
 * WriteLap write binary .acq and .lap files. Each test opens them as read-only streams, registers
 * them with XapAcquisition under a session name, and compares the CSV files or rows that come
 * back. The constructor switches the current culture to invariant. Dispose restores that culture
 * and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using DashEditor.BL;
using Xunit;

namespace DashEditor.Tests
{
	/// <summary>
	/// Acquisitions to CSV (BL/XapAcquisition.cs), fed the way GalvozaAcquisToCsvWindow.SendCsvFile feeds it.
	/// On Linux FileStream.Name has no '\', so with the prefix "" each CSV is written as "&lt;acq path&gt;.csv".
	/// </summary>
	public class AcquisitionTests : IDisposable
	{
		/// <summary>
		/// A fresh GUID-named folder per instance; xUnit builds a new instance for each test, so
		/// tests do not share files.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "acq-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Saved before the constructor changes it, so Dispose can put it back.
		/// </summary>
		private readonly CultureInfo culture = CultureInfo.CurrentCulture;

		public AcquisitionTests()
		{
			Directory.CreateDirectory(dir);
			// Expected text such as "5.5" depends on the decimal separator, so number formatting
			// is pinned to the invariant culture for the test.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		public void Dispose()
		{
			CultureInfo.CurrentCulture = culture;
			Directory.Delete(dir, true);
		}

		/// <summary>.acq as in transfer.md §5: 7-byte head (count at 6), 16-byte channel records, UInt16 rows, UInt32 count.</summary>
		private string WriteAcq(string name, (string name, float a, float b)[] channels, ushort[][] rows)
		{
			string path = Path.Combine(dir, name);
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// Six head bytes (a byte, a 4-byte uint, a byte), so the channel count written
				// next lands at offset 6.
				w.Write((byte)0); w.Write(0u); w.Write((byte)0);
				w.Write((byte)channels.Length);
				foreach (var c in channels)
				{
					// Name padded with NUL characters to 8 bytes, then the floats A and B, giving
					// the 16-byte channel record; the names used here fit in 8 bytes.
					w.Write(Encoding.UTF8.GetBytes(c.name.PadRight(8, '\0')));
					w.Write(c.a);
					w.Write(c.b);
				}
				// Data rows follow as one UInt16 per channel, row after row, in channel order.
				foreach (ushort[] row in rows)
					foreach (ushort v in row)
						w.Write(v);
				// The row count comes after the data, as a UInt32.
				w.Write((uint)rows.Length);
			}
			return path;
		}

		/// <summary>.lap: 5 unread bytes, 32-byte lap records, lap count in the last byte.</summary>
		private string WriteLap(string name, params byte[][] laps)
		{
			string path = Path.Combine(dir, name);
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// Five leading bytes that the reader skips; each lap record is then zero-padded to
				// 32 bytes.
				w.Write(new byte[5]);
				foreach (byte[] lap in laps)
				{
					byte[] rec = new byte[32];
					lap.CopyTo(rec, 0);
					w.Write(rec);
				}
				w.Write((byte)laps.Length);
			}
			return path;
		}

		private static FileStream Open(string path)
		{
			return new FileStream(path, FileMode.Open, FileAccess.Read);
		}

		private string Rpm(string name)
		{
			// Two channels and three rows. With value = raw * A + B, RPM gives 1*2+1=3, 5 and 7,
			// and SPEED gives 11*0.5=5.5, 10 and 15.
			return WriteAcq(name, new[] { ("RPM", 2f, 1f), ("SPEED", 0.5f, 0f) },
				new[] { new ushort[] { 1, 11 }, new ushort[] { 2, 20 }, new ushort[] { 3, 30 } });
		}

		[Fact]
		public void QuickExport_WritesEveryRateOfASessionThatHasALapEntry_AndNothingForOneWithout()
		{
			string s10 = Rpm("S1_acqui_10hz.acq");
			string s50 = WriteAcq("S1_acqui_50hz.acq", new[] { ("GEAR", 1f, 0f) },
				new[] { new ushort[] { 4 }, new ushort[] { 5 }, new ushort[] { 0 } });
			string other = Rpm("S2_acqui_10hz.acq");
			XapAcquisition acquis = new XapAcquisition();
			acquis.AcquiFileList.Add(new XapAcquiSrc(Open(s10), false, 10, "S1"));
			acquis.AcquiFileList.Add(new XapAcquiSrc(Open(s50), false, 50, "S1"));
			acquis.AcquiFileList.Add(new XapAcquiSrc(Open(other), false, 10, "S2"));
			acquis.LapTimeFileList.Add(new LapTimeSrc(Open(WriteLap("S1_laptimes.lap")), "S1"));

			// With an empty prefix, each CSV is written beside its .acq file.
			acquis.QuickExport("");

			// value = raw * A + B; every counted row is written
			Assert.Equal(new[] { "RPM;SPEED", "3;5.5", "5;10", "7;15" }, File.ReadAllLines(s10 + ".csv"));
			Assert.Equal(new[] { "GEAR", "4", "5", "0" }, File.ReadAllLines(s50 + ".csv"));
			// Session S2 has no LapTimeSrc entry, so its acquisition gets no CSV.
			Assert.False(File.Exists(other + ".csv"));
		}

		[Fact]
		public void QuickAcquis_ReturnsIndexedRows_AndDecodesLapsOnlyWhenALapFileIsThere()
		{
			// Byte 0 holds the lap number, and bytes 1..3 hold a little-endian 24-bit lap time
			// (0x002710 = 10000). 24-bit counts start at byte 8: 7 there, and 0x003039 = 12345 at
			// byte 17, the fourth count.
			byte[] lap1 = { 1, 0x10, 0x27, 0x00, 0, 0, 0, 0, 7, 0, 0, 0, 0, 0, 0, 0, 0, 0x39, 0x30, 0x00 };
			byte[] lap2 = { 2, 0x20, 0x4E, 0x00 };
			XapAcquisition withLaps = new XapAcquisition();
			withLaps.AcquiFileList.Add(new XapAcquiSrc(Open(Rpm("S1_acqui_10hz.acq")), false, 10, "S1"));
			withLaps.LapTimeFileList.Add(new LapTimeSrc(Open(WriteLap("S1_laptimes.lap", lap1, lap2)), "S1"));
			AcquisListLap laps = new AcquisListLap();

			List<string> rows = withLaps.QuickAcquis("", laps);

			Assert.Equal(new[] { "indice;RPM;SPEED|0;3;5.5|1;5;10|2;7;15|" }, rows);
			Assert.Equal(2, laps.nbLaps);
			Assert.Equal(new[] { 1, 2 }, laps.ListInfosLap.ConvertAll(l => l.lapNum));
			Assert.Equal(new[] { 10000, 20000 }, laps.ListInfosLap.ConvertAll(l => l.lapTime));
			// eight 24-bit counts from byte 8, for 1, 2, 5, 10 ... 200 Hz
			Assert.Equal(new[] { 1, 2, 5, 10, 20, 50, 100, 200 }, laps.ListInfosLap[0].ListLastNumData.ConvertAll(n => n.Freq));
			Assert.Equal(7, laps.ListInfosLap[0].ListLastNumData[0].NumData);
			Assert.Equal(12345, laps.ListInfosLap[0].ListLastNumData[3].NumData);

			XapAcquisition noLaps = new XapAcquisition();
			noLaps.AcquiFileList.Add(new XapAcquiSrc(Open(Rpm("S2_acqui_1hz.acq")), false, 1, "S2"));
			// A LapTimeSrc with a null stream: rows still come back, but no laps are decoded.
			noLaps.LapTimeFileList.Add(new LapTimeSrc(null, "S2"));
			AcquisListLap none = new AcquisListLap();

			Assert.Equal(new[] { "indice;RPM;SPEED|0;3;5.5|1;5;10|2;7;15|" }, noLaps.QuickAcquis("", none));
			Assert.Equal(0, none.nbLaps);
			Assert.Empty(none.ListInfosLap);
		}
	}
}
