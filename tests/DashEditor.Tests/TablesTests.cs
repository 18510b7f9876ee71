/*
 * Saves each table view model to XML and loads the file into a fresh view model to compare fields,
 * then exports the table and reads the binary at fixed offsets. Bin checks the shared 24-byte
 * header (4-byte magic, 16-byte export name, 4-byte count) and the total length. It then leaves
 * the reader at the first record, so each offset is the header plus a multiple of that table's
 * record size. Data and Leds build rows with distinct values so that every field can be recognised
 * after a round trip. Each test runs in its own temp folder, which is deleted on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DashEditor.Model;
using DashEditor.Model.Datas;
using DashEditor.Utils;
using DashEditor.ViewModel;
using Xunit;

namespace DashEditor.Tests
{
	/// <summary>
	/// Data, RTCM, LED, diagnostics, alert-message and enumeration tables, through the view models
	/// the table editors save with (on close) and the USB window exports with (path + ".bin").
	/// </summary>
	public class TablesTests : IDisposable
	{
		/// <summary>
		/// There is no trailing separator here, because P joins names with Path.Combine.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "tables-" + Guid.NewGuid().ToString("N"));

		public TablesTests()
		{
			Directory.CreateDirectory(dir);
			GalvozaLogger.InitGalvozaLogger();
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private string P(string name) { return Path.Combine(dir, name); }

		/// <summary>Header: int magic, 16-byte export name, int count (tables.md §2.9).</summary>
		private static BinaryReader Bin(string path, int magic, int count, long length)
		{
			// The whole file is read into memory, so no handle stays on disk. A later export can
			// then overwrite the file, and Dispose can delete the folder, even when a reader is
			// never disposed.
			BinaryReader r = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
			// The length is checked first, so a wrong record size fails here instead of as a
			// misread field further on.
			Assert.Equal(length, r.BaseStream.Length);
			Assert.Equal(magic, r.ReadInt32());
			// The export name is skipped and not checked.
			r.ReadBytes(16);
			Assert.Equal(count, r.ReadInt32());
			return r;
		}

		private static GalvozaDataVals Data(string name, ushort dataSource)
		{
			return new GalvozaDataVals { Name = name, Min = -5f, Max = 250.5f, IntPart = 3, FloatPart = 1, AL = -65536, PriorA = 7, Mx7 = 3, DataSource = dataSource, EnumSrc = 2, Value = 12.5f };
		}

		[Fact]
		public void DataTable_EncryptedSaveLoadsBack_AndExportWritesOneRecordPerRow()
		{
			XapDataTableViewModel vm = new XapDataTableViewModel();
			vm.ListeDataTable.Add(Data("RPM", 1));
			vm.ListeDataTable.Add(Data("Speed_2", 0));
			string path = P("cfg.xml");

			// SerializeDataTable returns true on success. With encryption on, the plain path is
			// only the name the encrypted file is derived from.
			Assert.True(vm.SerializeDataTable(path, true));
			// Only the encrypted file stays, under the extension the rest of the program handles.
			Assert.False(File.Exists(path));
			// The .xml extension is replaced by .galvoza.
			Assert.True(File.Exists(P("cfg.galvoza")));

			XapDataTableViewModel loaded = new XapDataTableViewModel();
			// The load is given the plain path and finds the .galvoza file from it; the plain file
			// is not recreated afterwards.
			loaded.LoadDataTable(path, true);
			Assert.Equal(new[] { "RPM", "Speed_2" }, loaded.ListeDataTable.Select(x => x.Name));
			Assert.Equal(250.5f, loaded.ListeDataTable[0].Max);
			Assert.Equal(7, loaded.ListeDataTable[0].PriorA);
			Assert.Equal(12.5f, loaded.ListeDataTable[1].Value);
			Assert.False(File.Exists(path));

			// DataSource is an index; the device gets that source's Code.
			vm.DataSourceItems.ListDataSourceItems.Add(new XapDataSourceKeyValueItem(0, "CAN", 10, 0));
			vm.DataSourceItems.ListDataSourceItems.Add(new XapDataSourceKeyValueItem(1, "GPS", 42, 0));
			Assert.True(vm.ExportBinary(P("Data")));
			// Two records of 217 bytes follow the header: 24 + 434 = 458 bytes.
			BinaryReader r = Bin(P("Data.bin"), 0x504058, 2, 24 + 2 * 217);
			Assert.Equal("RPM", System.Text.Encoding.UTF8.GetString(r.ReadBytes(16)).TrimEnd('\0'));
			Assert.Equal(-5f, r.ReadSingle());
			// The source code sits 19 bytes before the end of the first record, at offset 222.
			r.BaseStream.Position = 24 + 217 - 19;
			Assert.Equal(42, r.ReadUInt16());
			// The record ends with a ushort and then a byte, which hold values set by Data.
			r.BaseStream.Position = 24 + 217 - 3;
			Assert.Equal(3, r.ReadUInt16());
			Assert.Equal(2, r.ReadByte());

			// A name longer than its 16-byte field is cut to the whole characters that fit.
			vm.ListeDataTable[1].Name = "Température Huile";
			Assert.True(vm.ExportBinary(P("Data")));
			r = Bin(P("Data.bin"), 0x504058, 2, 24 + 2 * 217);
			r.BaseStream.Position = 24 + 217;
			// The 16-byte field is filled exactly, so no NUL padding is left to trim.
			Assert.Equal("Température Hui", System.Text.Encoding.UTF8.GetString(r.ReadBytes(16)));
		}

		[Fact]
		public void DataTable_EncryptedSaveAndLoad_KeepTheOnlyCopy()
		{
			XapDataTableViewModel vm = new XapDataTableViewModel();
			vm.ListeDataTable.Add(Data("RPM", 0));

			// Upper-case extension: the encrypted file is written beside the plain one and loads back.
			Assert.True(vm.SerializeDataTable(P("up.XML"), true));
			// The encrypted file takes a lower-case .galvoza extension even when the input
			// extension is upper-case.
			Assert.True(File.Exists(P("up.galvoza")));
			XapDataTableViewModel loaded = new XapDataTableViewModel();
			loaded.LoadDataTable(P("up.XML"), true);
			Assert.Equal("RPM", loaded.ListeDataTable.Single().Name);

			// Encrypted load when the data file is still plain: it is read and kept.
			Assert.True(vm.SerializeDataTable(P("plain.xml"), false));
			loaded = new XapDataTableViewModel();
			loaded.LoadDataTable(P("plain.xml"), true);
			Assert.Equal("RPM", loaded.ListeDataTable.Single().Name);
			// An encrypted load of a plain file keeps that file instead of deleting it.
			Assert.True(File.Exists(P("plain.xml")));
		}

		[Fact]
		public void DataTable_MissingOrEncryptedOnlyFile_LeavesTheTableAsItWas()
		{
			XapDataTableViewModel vm = new XapDataTableViewModel();
			vm.ListeDataTable.Add(Data("Kept", 0));
			string path = P("none.xml");

			// Encrypted configuration, no file on disk: nothing is loaded and nothing is thrown.
			vm.LoadDataTable(path, true);
			Assert.Equal("Kept", vm.ListeDataTable.Single().Name);

			// An unencrypted load does not read an encrypted file.
			new XapDataTableViewModel { ListeDataTable = new ObservableCollection<GalvozaDataVals> { Data("Secret", 0) } }.SerializeDataTable(path, true);
			// An unencrypted load looks only for none.xml, finds nothing, and leaves "Kept" in
			// place.
			vm.LoadDataTable(path, false);
			Assert.Equal("Kept", vm.ListeDataTable.Single().Name);
			Assert.True(File.Exists(P("none.galvoza")));
		}

		[Fact]
		public void RtcmTables_SaveLoadBackByKey_AndExportFlattensAllGroups()
		{
			XapRTCMDataTableViewModel vm = new XapRTCMDataTableViewModel();
			// ListeRTCMDataTable is keyed by group number, and the load restores each group under
			// its own key.
			vm.ListeRTCMDataTable.Add(0, new ObservableCollection<GalvozaDataVals> { Data("A", 0), Data("B", 0) });
			vm.ListeRTCMDataTable.Add(1, new ObservableCollection<GalvozaDataVals> { Data("C", 0) });
			vm.SerializeDataTable(P("rtcm.xml"));

			XapRTCMDataTableViewModel loaded = new XapRTCMDataTableViewModel();
			loaded.LoadDataTable(P("rtcm.xml"));
			Assert.Equal(new[] { "A", "B" }, loaded.ListeRTCMDataTable[0].Select(x => x.Name));
			Assert.Equal("C", loaded.ListeRTCMDataTable[1].Single().Name);

			loaded.ExportBinary(P("RTCM"));
			// The three rows from both groups are written one after another, 218 bytes each: 24 +
			// 654 = 678.
			Bin(P("RTCM.bin"), 0x504058, 3, 24 + 3 * 218).Dispose();

			// A name longer than its 16-byte field is cut to the whole characters that fit.
			loaded.ListeRTCMDataTable[1][0].Name = "Température Huile";
			loaded.ExportBinary(P("RTCM"));
			BinaryReader r = Bin(P("RTCM.bin"), 0x504058, 3, 24 + 3 * 218);
			// C is the third flattened row, so it starts at 24 + 2 * 218 = 460.
			r.BaseStream.Position = 24 + 2 * 218;
			Assert.Equal("Température Hui", System.Text.Encoding.UTF8.GetString(r.ReadBytes(16)));
		}

		private static XapLedTableViewModel Leds()
		{
			XapLedTableViewModel vm = new XapLedTableViewModel();
			// LED IDs run from 0 to 15; the load check at 338 relies on this order.
			for (int i = 0; i < 16; i++)
				vm.ListeLedTable.Add(new GalvozaLedVals { ID = i, Type = 3, BindingMsg = 2, ColorT2 = -16711936, BlinkTreshold = 1.5f, ActParam = 1 });
			vm.ListeButtonTable.Add(new GalvozaLedVals { Type = 2, Trigger1 = 100 });
			vm.ListeLedActivationTable.Add(new GalvozaLedActivationParam { Name = "Shift", Led1 = 1, Led16 = 255 });
			return vm;
		}

		[Fact]
		public void LedTables_SaveWritesThreeFilesThatLoadBack_AndExportWritesAllThree()
		{
			XapLedTableViewModel vm = Leds();
			vm.SerializeLedTable(P("cfg.xml"));
			// The companion files are named by adding _b and _Led_Act before the extension.
			Assert.True(File.Exists(P("cfg_b.xml")));
			Assert.True(File.Exists(P("cfg_Led_Act.xml")));

			XapLedTableViewModel loaded = new XapLedTableViewModel();
			loaded.LoadLedTable(P("cfg.xml"));
			Assert.Equal(Enumerable.Range(0, 16), loaded.ListeLedTable.Select(x => x.ID));
			Assert.Equal(3, loaded.ListeLedTable[15].Type);
			Assert.Equal(100, loaded.ListeButtonTable.Single().Trigger1);
			Assert.Equal(255, loaded.ListeLedActivationTable.Single().Led16);

			// Upper-case extension: the button and activation files are saved and read beside it.
			vm.SerializeLedTable(P("up.XML"));
			XapLedTableViewModel upper = new XapLedTableViewModel();
			upper.LoadLedTable(P("up.XML"));
			Assert.Equal(100, upper.ListeButtonTable.Single().Trigger1);
			Assert.Equal(255, upper.ListeLedActivationTable.Single().Led16);
			// The button file ends in a lower-case .xml even though the main file's extension is
			// upper-case.
			Assert.True(File.Exists(P("up_b.xml")));

			Assert.True(loaded.ExportBinary(P("Leds")));
			// The header count covers the 16 LEDs only. Sixteen 48-byte records are followed by 64
			// more bytes, for a total of 24 + 768 + 64 = 856.
			BinaryReader r = Bin(P("Leds.bin"), 0x504058, 16, 24 + 16 * 48 + 4 + 16 + 4 + 40);
			r.BaseStream.Position = 24 + 16 * 48;
			// The tail is an int 1, a 16-byte block whose first byte is 1, an int 1, and a 40-byte
			// block that starts with an int 2.
			Assert.Equal(1, r.ReadInt32());
			Assert.Equal(1, r.ReadByte());
			// This skips the other 15 bytes of the 16-byte block.
			r.BaseStream.Position += 15;
			Assert.Equal(1, r.ReadInt32());
			Assert.Equal(2, r.ReadInt32());
		}

		[Fact]
		public void LedTables_CompanionFilesMissing()
		{
			XapLedTableViewModel vm = Leds();
			vm.SerializeLedTable(P("cfg.xml"));

			// No activation file: the LEDs and buttons load and the activation table is emptied.
			File.Delete(P("cfg_Led_Act.xml"));
			// The view model starts with rows in every table, and its buttons are cleared, so the
			// asserts show the buttons were reloaded and the activations were emptied.
			XapLedTableViewModel loaded = Leds();
			loaded.ListeButtonTable.Clear();
			loaded.LoadLedTable(P("cfg.xml"));
			Assert.Single(loaded.ListeButtonTable);
			Assert.Empty(loaded.ListeLedActivationTable);

			// No button file: the LEDs are read, the error is only logged, activations stay.
			File.Delete(P("cfg_b.xml"));
			XapLedTableViewModel partial = new XapLedTableViewModel();
			// A row that already exists shows that a missing button file leaves the activation
			// table untouched.
			partial.ListeLedActivationTable.Add(new GalvozaLedActivationParam { Name = "Old" });
			partial.LoadLedTable(P("cfg.xml"));
			Assert.Equal(16, partial.ListeLedTable.Count);
			Assert.Empty(partial.ListeButtonTable);
			Assert.Equal("Old", partial.ListeLedActivationTable.Single().Name);
		}

		[Fact]
		public void DiagTable_SaveLoadsBack_AndExportWrites157BytesPerRecord()
		{
			XapDiagTableViewModel vm = new XapDiagTableViewModel();
			vm.ListeDiagTable.Add(new GalvozaDiagVals { Name = "Oil", Position = GalvozaEnumPosition.FULL_SCREEN, Description = "OIL PRESSURE", BackColor = -65536, Mask = 4, Channel = 3, Priority = 9 });
			vm.ListeDiagTable.Add(new GalvozaDiagVals { Name = "Water" });
			vm.SerializeDiagTable(P("diag.xml"));

			XapDiagTableViewModel loaded = new XapDiagTableViewModel();
			loaded.LoadDiagTable(P("diag.xml"));
			GalvozaDiagVals oil = loaded.ListeDiagTable[0];
			Assert.Equal(("Oil", GalvozaEnumPosition.FULL_SCREEN, "OIL PRESSURE", -65536, 9), (oil.Name, oil.Position, oil.Description, oil.BackColor, oil.Priority));
			Assert.Equal("Water", loaded.ListeDiagTable[1].Name);

			Assert.True(loaded.ExportBinary(P("Diags")));
			// Two 157-byte records follow the header: 24 + 314 = 338. The first byte of a record
			// holds Position.
			BinaryReader r = Bin(P("Diags.bin"), 0x504058, 2, 24 + 2 * 157);
			Assert.Equal((byte)GalvozaEnumPosition.FULL_SCREEN, r.ReadByte());
			// Priority is the last two bytes of the first record, read as an Int16.
			r.BaseStream.Position = 24 + 157 - 2;
			Assert.Equal(9, r.ReadInt16());
		}

		[Fact]
		public void AlertMsgTable_SaveLoadsBack_AndExportWrites149BytesPerRecord()
		{
			GalvozaAlertMsgTableViewModel vm = new GalvozaAlertMsgTableViewModel();
			vm.ListeAlertMsgTable.Add(new GalvozaAlertMsgVals { Name = "Low fuel", NbLines = 2, Line2Description = "REFUEL", TextColor = -1, BlinkPeriod = 500 });
			vm.SerializeAlertMsgTable(P("alert.xml"));

			GalvozaAlertMsgTableViewModel loaded = new GalvozaAlertMsgTableViewModel();
			loaded.LoadAlertMsgTable(P("alert.xml"));
			GalvozaAlertMsgVals a = loaded.ListeAlertMsgTable.Single();
			Assert.Equal(("Low fuel", 2, "REFUEL", -1, 500), (a.Name, a.NbLines, a.Line2Description, a.TextColor, a.BlinkPeriod));

			Assert.True(loaded.ExportBinary(P("AlertMsg")));
			// Alert messages use the magic 0x504158, not the 0x504058 of the data, RTCM, LED and
			// diagnostics exports.
			BinaryReader r = Bin(P("AlertMsg.bin"), 0x504158, 1, 24 + 149);
			// BlinkPeriod is the last four bytes of the 149-byte record.
			r.BaseStream.Position = 24 + 149 - 4;
			Assert.Equal(500, r.ReadInt32());
		}

		[Fact]
		public void EnumerationTable_SaveLoadsBack_AndExportWritesTenPairsPerRecord()
		{
			GalvozaEnumerationTableViewModel vm = new GalvozaEnumerationTableViewModel();
			vm.ListeEnumerationTable.Add(new GalvozaEnumerationVals { Name = "Gear", Value1 = -1, Text1 = "R", Value10 = 8, Text10 = "8TH" });
			vm.SerializeEnumerationTable(P("enum.xml"));

			GalvozaEnumerationTableViewModel loaded = new GalvozaEnumerationTableViewModel();
			loaded.LoadEnumerationTable(P("enum.xml"));
			GalvozaEnumerationVals g = loaded.ListeEnumerationTable.Single();
			// Text5 was never set, yet it loads back as an empty string rather than null.
			Assert.Equal(("Gear", "R", 8, "8TH", ""), (g.Name, g.Text1, g.Value10, g.Text10, g.Text5));

			Assert.True(loaded.ExportBinary(P("Enumerations")));
			// A record is ten pairs of a 4-byte value and a 16-byte text, 20 bytes each, for 200
			// bytes in all.
			BinaryReader r = Bin(P("Enumerations.bin"), 0x504158, 1, 24 + 200);
			Assert.Equal(-1, r.ReadInt32());
			Assert.Equal("R", System.Text.Encoding.UTF8.GetString(r.ReadBytes(16)).TrimEnd('\0'));
			// Value10 opens the tenth pair, at 24 + 9 * 20 = 204.
			r.BaseStream.Position = 24 + 180;
			Assert.Equal(8, r.ReadInt32());
		}
	}
}
