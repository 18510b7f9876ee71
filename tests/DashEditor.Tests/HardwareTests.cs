/*
 * Round-trips a hardware configuration and GPS lap circuits through their view models' XML save
 * and load, then reads back the binary files the exports write. Each test runs in a fresh temp
 * folder. The constructor creates the folder and starts the logger before any view model is used,
 * and Dispose deletes the folder with everything written into it. Circuit builds a fixture whose
 * start line is always valid and whose Inter3 is always invalid; Inter1, Inter2 and Inter4 follow
 * the splits flag. Its lap times are bounded at 1:30 and 2:05.
 */
using System;
using System.IO;
using System.Linq;
using DashEditor.Model;
using DashEditor.Utils;
using DashEditor.ViewModel;
using Xunit;

namespace DashEditor.Tests
{
	/// <summary>
	/// Hardware configuration and GPS lap circuits, through the view models the two editors save with
	/// and the USB window exports with.
	/// </summary>
	public class HardwareTests : IDisposable
	{
		/// <summary>
		/// The trailing separator is needed because file names are appended with + rather than
		/// Path.Combine, and ExportBinary is handed the bare folder.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "hw-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		public HardwareTests()
		{
			Directory.CreateDirectory(dir);
			GalvozaLogger.InitGalvozaLogger();
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static GalvozaCircuit Circuit(string name, bool splits)
		{
			// Each point's arguments are start latitude, start longitude, head latitude, head
			// longitude and validity. The test at 81 reads 45.5 back as the start latitude and
			// -1.3 as the head longitude. The points go to the start line, then Inter1 to Inter4.
			var c = new GalvozaCircuit(name, new GalvozaChronoPoint(45.5, -1.25, 45.6, -1.3, true),
				new GalvozaChronoPoint(46, 2, 47, 3, splits), new GalvozaChronoPoint(0, 0, 0, 0, splits),
				new GalvozaChronoPoint(0, 0, 0, 0, false), new GalvozaChronoPoint(12, 13, 14, 15, splits));
			// These are minute and second pairs; the export turns them into milliseconds, as
			// checked at 103.
			c.LapTimeMinMn = 1;
			c.LapTimeMinSec = 30;
			c.LapTimeMaxMn = 2;
			c.LapTimeMaxSec = 5;
			return c;
		}

		[Fact]
		public void HardwareConfigurationSavesAndLoadsBack()
		{
			var vm = new GalvozaHardwareConfigurationViewModel();
			vm.HardConfig.DayNightMode = 2;
			vm.HardConfig.DayNightSource = 3;
			vm.HardConfig.DayDimming = 7;
			vm.HardConfig.ZImuToVrp = 1.5f;
			vm.HardConfig.SSID = "pits";
			vm.HardConfig.ListePullUp.Add(new GalvozaPullUp { ID = 4, Activated = true });
			vm.HardConfig.ListeTcpDevice.Add(new GalvozaTcpDevice { Name = "RTCM", IP = "10.0.0.2", Port = 5000, DeviceType = 1 });
			vm.SerializeHardwareConfiguration(dir + "Hardware.xml");

			var loaded = new GalvozaHardwareConfigurationViewModel();
			loaded.LoadHardwareConfiguration(dir + "Hardware.xml");
			HardwareConfiguration h = loaded.HardConfig;
			// The casts give the expected tuple the same element types as the properties, so the
			// two tuples compare field by field.
			Assert.Equal((2u, (ushort)3, (ushort)7, 1.5f, "pits"), (h.DayNightMode, h.DayNightSource, h.DayDimming, h.ZImuToVrp, h.SSID));
			Assert.True(Assert.Single(h.ListePullUp).Activated);
			GalvozaTcpDevice d = Assert.Single(h.ListeTcpDevice);
			Assert.Equal(("RTCM", "10.0.0.2", (ushort)5000, (ushort)1), (d.Name, d.IP, d.Port, d.DeviceType));

			// The USB "CONFIG" export: magic, 6 settings, radio, SSID, password, 1 pull-up, 1 device.
			loaded.ExportBinary(dir);
			byte[] bin = File.ReadAllBytes(dir + "HardwareConfig.bin");
			Assert.Equal(0x504158, BitConverter.ToInt32(bin, 0));
			// These field sizes add up to 173 bytes, so resizing or adding any exported field
			// changes this total.
			Assert.Equal(4 + 4 + 5 * 2 + 4 + 64 + 4 + 3 + 4 + 64 + 6 * 2, bin.Length);
		}

		[Fact]
		public void CircuitsSaveAndLoadBack()
		{
			var vm = new GalvozaConfigGPSLapViewModel();
			vm.CircuitConfig.Add(Circuit("Nogaro", true));
			vm.SerializeCircuitConfiguration(dir + "LapConfig.xml");

			var loaded = new GalvozaConfigGPSLapViewModel();
			loaded.LoadCircuitConfiguration(dir + "LapConfig.xml");
			GalvozaCircuit c = Assert.Single(loaded.CircuitConfig);
			Assert.Equal(("Nogaro", 45.5, -1.3, true, false), (c.Name, c.StartLine.startPointLat, c.StartLine.headPointLong, c.Inter1.IsValid, c.Inter3.IsValid));
			Assert.Equal((1, 30, 2, 5), (c.LapTimeMinMn, c.LapTimeMinSec, c.LapTimeMaxMn, c.LapTimeMaxSec));
		}

		[Fact]
		public void CircuitsExportWritesHeaderCountAndOneRecordPerCircuit()
		{
			var vm = new GalvozaConfigGPSLapViewModel();
			vm.CircuitConfig.Add(Circuit("Nogaro", true));
			// Missing splits: their flags are written 0 and the record keeps its size.
			vm.CircuitConfig.Add(Circuit("Pau", false));
			// The index is zero-based, so 1 selects Pau, which is the circuit LapConfig.bin holds
			// at 108.
			vm.CurrentCircuit = 1;
			vm.ExportBinary(dir);

			byte[] list = File.ReadAllBytes(dir + "ListLapConfig.bin");
			// A 4-byte magic and a 4-byte count are followed by a fixed 132-byte record per
			// circuit: 8 + 2 * 132 = 272.
			Assert.Equal(4 + 4 + 2 * 132, list.Length);
			Assert.Equal((0x504158, 2), (BitConverter.ToInt32(list, 0), BitConverter.ToInt32(list, 4)));
			int second = 8 + 132;
			Assert.Equal("Pau", System.Text.Encoding.UTF8.GetString(list, second, 32).TrimEnd('\0'));
			// start flag, Inter1..Inter4 flags
			Assert.Equal(new[] { 1, 0, 0, 0, 0 }, new[] { 32, 52, 72, 92, 112 }.Select(o => BitConverter.ToInt32(list, second + o)));
			// Nogaro's flags read 1, 1, 0, 1 because its Inter3 is built invalid even when splits
			// is true.
			Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { 52, 72, 92, 112 }.Select(o => BitConverter.ToInt32(list, 8 + o)));
			// The lap-time bounds are at record offsets 124 and 128: 1 * 60000 + 30 * 1000 = 90000
			// ms, and 2 * 60000 + 5 * 1000 = 125000 ms.
			Assert.Equal((90000, 125000), (BitConverter.ToInt32(list, second + 124), BitConverter.ToInt32(list, second + 128)));

			// The selected circuit alone, split 4 with its head point.
			byte[] one = File.ReadAllBytes(dir + "LapConfig.bin");
			// The file is a 4-byte header followed by one 140-byte record, which is 8 bytes more
			// than a list record.
			Assert.Equal(4 + 140, one.Length);
			Assert.Equal("Pau", System.Text.Encoding.UTF8.GetString(one, 4, 32).TrimEnd('\0'));
		}
	}
}
