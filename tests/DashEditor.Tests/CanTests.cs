/*
 * Exercises the CAN layer through the PCAN-Basic API. Each test connects a new cCANInterface at
 * 500 kbit/s and registers cTrameCAN frames in TramesCAN, with cCANDataConfig signals laid over
 * their bytes. It then puts frames on the bus with Arrive or Send and polls until the decoded
 * values appear. Dispose disconnects after every test. The last test instead round-trips the
 * shipped CAN configuration through XmlSerializer and checks its binary export.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using CanTest;
using DashEditor.Model;
using Peak.Can.Basic;
using Xunit;

namespace DashEditor.Tests
{
	/// <summary>
	/// The e-Race bench: cCANInterface on the PCAN-Basic stand-in bus, its signals and logger; and the
	/// CAN configuration file.
	/// </summary>
	public class CanTests : IDisposable
	{
		/// <summary>
		/// One interface per test instance, connected in the constructor and disconnected in
		/// Dispose.
		/// </summary>
		private readonly cCANInterface can = new cCANInterface();

		public CanTests()
		{
			Assert.Equal(TPCANStatus.PCAN_ERROR_OK, can.Connect(cXAPCAN.Baudrates[(int)eCanSpeed.CanSpeed_500K]));
		}

		public void Dispose()
		{
			can.Disconnect();
		}

		/// <summary>
		/// Writes a frame of the given id with up to 8 data bytes, zero-padded. The tests rely on a
		/// written frame coming back to the same interface, where it is decoded as if received.
		/// </summary>
		private void Arrive(uint id, params byte[] data)
		{
			TPCANMsg msg = new TPCANMsg();
			msg.ID = id;
			msg.LEN = (byte)data.Length;
			msg.DATA = new byte[8];
			data.CopyTo(msg.DATA, 0);
			Assert.Equal(TPCANStatus.PCAN_ERROR_OK, can.Write(msg));
		}

		/// <summary>
		/// As the window's Send: the value's raw bytes into its frame, then the frame on the bus.
		/// </summary>
		private void Send(cCANDataConfig signal, float value)
		{
			// Encoding goes through Valeur and GetCANVal, and each raw byte is placed at the
			// signal's pos + i within its frame.
			signal.Valeur = value;
			byte[] raw = signal.GetCANVal();
			for (int i = 0; i < raw.Length; i++)
			{
				signal.Trame.PutData(raw[i], (byte)(signal.pos + i));
			}
			Assert.Equal(TPCANStatus.PCAN_ERROR_OK, can.Write(signal.Trame.ToTrame()));
		}

		/// <summary>
		/// Polls for up to 5000 ms and fails the test if the condition never holds.
		/// </summary>
		private static void WaitFor(Func<bool> condition)
		{
			Assert.True(SpinWait.SpinUntil(condition, 5000));
		}

		[Fact]
		public void ReceivedFrameDecodesSignedUnsignedBothOrdersWithGainAndOffset()
		{
			cTrameCAN frame = new cTrameCAN(0x100, 8);
			can.TramesCAN.Add(frame);
			// Arguments as used here: name, frame, byte size, byte position, gain, offset, signed,
			// big-endian.
			cCANDataConfig s8 = new cCANDataConfig("s8", frame, 1, 0, 1, 0, true, false, 0);
			cCANDataConfig u8 = new cCANDataConfig("u8", frame, 1, 0, 1, 0, false, false, 0);
			cCANDataConfig u16be = new cCANDataConfig("u16be", frame, 2, 1, 0.1f, -40, false, true, 0);
			cCANDataConfig s16le = new cCANDataConfig("s16le", frame, 2, 3, 1, 0, true, false, 0);
			cCANDataConfig s16be = new cCANDataConfig("s16be", frame, 2, 3, 0.5f, 10, true, true, 0);
			string changed = null;
			s8.PropertyChanged += (o, e) => changed = e.PropertyName;

			// Worked decode. Byte 0 0xFF gives s8 = -1 and u8 = 255. Bytes 1..2 read big-endian
			// give 0x028A = 650, and 650*0.1-40 = 25. Bytes 3..4 read little-endian give 0xFEFF =
			// -257. The same bytes read big-endian give 0xFFFE = -2, and -2*0.5+10 = 9.
			Arrive(0x100, 0xFF, 0x02, 0x8A, 0xFF, 0xFE, 0, 0, 0);
			WaitFor(() => changed != null);

			Assert.Equal("Valeur", changed);
			Assert.Equal(-1f, s8.Valeur);
			Assert.Equal(-1, ((cCANData)s8).ValeurBrute);
			Assert.Equal(255f, u8.Valeur);
			Assert.Equal(25f, u16be.Valeur, 3);
			Assert.Equal(25f, ((cCANData)u16be).Valeur, 3);
			Assert.Equal(-257f, s16le.Valeur);
			Assert.Equal(-257, ((cCANData)s16le).ValeurBrute);
			Assert.Equal(-2 * 0.5f + 10, s16be.Valeur);
		}

		[Fact]
		public void FrameWithUnknownIdIsIgnoredAndReadingGoesOn()
		{
			cTrameCAN frame = new cTrameCAN(0x100, 8);
			can.TramesCAN.Add(frame);
			cCANData value = new cCANDataConfig("v", frame, 1, 0, 1, 0, false, false, 0);

			// The id 0x7FF matches no frame in TramesCAN; the next frame must still be decoded.
			Arrive(0x7FF, 9, 9, 9, 9, 9, 9, 9, 9);
			Arrive(0x100, 42, 0, 0, 0, 0, 0, 0, 0);

			WaitFor(() => value.ValeurBrute == 42);
		}

		[Fact]
		public void SignedValuesWrittenComeBackDecoded()
		{
			cTrameCAN rx = new cTrameCAN(0x441, 4);
			can.TramesCAN.Add(rx);
			// Receive-side signals on rx, with identical layouts declared on tx for sending. Both
			// frames use the id 0x441, so what is sent is decoded into the rx signals.
			cCANData gear = new cCANDataConfig("gear", rx, 1, 0, 1, 0, true, false, 0);
			cCANData temp = new cCANDataConfig("temp", rx, 2, 2, 0.01f, 1, true, true, 0);
			cTrameCAN tx = new cTrameCAN(0x441, 4);
			cCANDataConfig gearTx = new cCANDataConfig("gear", tx, 1, 0, 1, 0, true, false, 0);
			cCANDataConfig tempTx = new cCANDataConfig("temp", tx, 2, 2, 0.01f, 1, true, true, 0);

			// Gear is sent as 5 and then -3, and temp as 2.5 and then -1.5, covering positive and
			// negative signed values.
			foreach (float value in new[] { 2.5f, -1.5f })
			{
				Send(gearTx, value * 2);
				Send(tempTx, value);
				WaitFor(() => Math.Abs(temp.Valeur - value) < 0.001f);
				Assert.Equal(value * 2, gear.Valeur);
			}
		}

		[Fact]
		public void LoggerOnNegativeTriggerWaitsRunsRecordsTransitionsAndStops()
		{
			cTrameCAN f440 = new cTrameCAN(0x440, 8);
			cTrameCAN f441 = new cTrameCAN(0x441, 8);
			can.TramesCAN.Add(f440);
			can.TramesCAN.Add(f441);
			// The trigger is the signed byte 0 of 0x440. rpm is big-endian bytes 0..1 of 0x441,
			// times 10.
			cCANData trigger = new cCANDataConfig("trigger", f440, 1, 0, 1, 0, true, false, 0);
			cCANData rpm = new cCANDataConfig("rpm", f441, 2, 0, 10, 0, false, true, 0);
			// Starting values before the logger is armed: trigger 0xFB = -5 and rpm raw 1.
			Arrive(0x440, 0xFB, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 1, 0, 0, 0, 0, 0, 0);
			WaitFor(() => rpm.ValeurBrute == 1);

			can.Logger.AddLogItem(rpm);
			can.Logger.SetTrigger(trigger);
			can.Logger.InitLog();
			Assert.Equal(cLogger.LoggerState.WAITING, can.Logger.LogState);

			// The trigger stays at -5, then changes to -6 (0xFA). The test expects the logger to
			// be running after that, with one point recorded: raw 3, giving 30.
			Arrive(0x440, 0xFB, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 2, 0, 0, 0, 0, 0, 0);
			Arrive(0x440, 0xFA, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 3, 0, 0, 0, 0, 0, 0);
			WaitFor(() => can.Logger.nbPoints() == 1);
			Assert.Equal(cLogger.LoggerState.RUNNING, can.Logger.LogState);

			// The expected end: points 40 and 50 are added (raw 4 and 5), and raw 6 is not
			// recorded once the state is DONE. Two transitions are kept: -5 to -6 at index 0, and
			// -6 to -7 at index 1/200.
			Arrive(0x440, 0xF9, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 4, 0, 0, 0, 0, 0, 0);
			Arrive(0x440, 0xFB, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 5, 0, 0, 0, 0, 0, 0);
			Arrive(0x440, 0xFA, 0, 0, 0, 0, 0, 0, 0);
			Arrive(0x441, 0, 6, 0, 0, 0, 0, 0, 0);
			WaitFor(() => rpm.ValeurBrute == 6);

			Assert.Equal(cLogger.LoggerState.DONE, can.Logger.LogState);
			Assert.Equal(3, can.Logger.nbPoints());
			Assert.Equal(new[] { 30f, 40f, 50f }, new[] { can.Logger.GetPoint(0, 0), can.Logger.GetPoint(0, 1), can.Logger.GetPoint("rpm", 2) });
			Assert.Equal(2, can.Logger.Transitions.Count);
			Assert.Equal(((short)-5, (short)-6, 0f), ((short)can.Logger.Transitions[0].from_val, (short)can.Logger.Transitions[0].act_val, can.Logger.Transitions[0].index));
			Assert.Equal(((short)-6, (short)-7, 1 / 200f), ((short)can.Logger.Transitions[1].from_val, (short)can.Logger.Transitions[1].act_val, can.Logger.Transitions[1].index));
		}

		[Fact]
		public void CanConfigurationSavesAndLoadsBackFromTheShippedDefault()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CanConfiguration));
			CanConfiguration config;
			// NEWCAN.xml is read from the test output folder.
			using (StreamReader r = new StreamReader(Path.Combine(AppContext.BaseDirectory, "NEWCAN.xml")))
			{
				config = (CanConfiguration)serializer.Deserialize(r);
			}
			config.Multiplexing = "20";
			config.CanIsExtended = true;
			config.STLapStart = 1.5f;
			config.ListeRxFrames.Add(new GalvozaRxFrame { ID = "18FF10" });
			config.ListeTxFrames.Add(new GalvozaTxFrame { ID = "440", Channel02 = 3, Dest2 = true });
			config.ListeTxTable.Add(new GalvozaTxTable { IDTx = 0, Shift = (ushort)eCan_Tx_Shift.Shift_12, Mask = "FF00" });
			config.ListeRequests.Add(new GalvozaRequest { ID = "7E0", isExtended = true, B0 = "02", B7 = "AB", DataAck = 4 });
			config.ListeGears.Add(new GalvozaGear { Value = 1, Display = 'N' });
			config.ListeBindValues.Add(new GalvozaBindValue("RPM", 2));
			config.ListeActions.Add(new GalvozaAction("PIT", 1));

			StringWriter w = new StringWriter();
			serializer.Serialize(w, config);
			CanConfiguration back = (CanConfiguration)serializer.Deserialize(new StringReader(w.ToString()));

			// The speed comes from the shipped file, which the test expects to be the 500K
			// setting.
			Assert.Equal((ushort)eCanSpeed.CanSpeed_500K, back.Speed);
			Assert.Equal(("20", true, 1.5f), (back.Multiplexing, back.CanIsExtended, back.STLapStart));
			// The hex string "18FF10" is read back as the integer 0x18FF10.
			Assert.Equal(0x18FF10u, Assert.Single(back.ListeRxFrames).IntegerID);
			GalvozaTxFrame tx = Assert.Single(back.ListeTxFrames);
			Assert.Equal((0x440u, (ushort)3, true, false), (tx.IntegerID, tx.Channel02, tx.Dest2, tx.Dest1));
			// Shift_12 is stored as the number 12.
			Assert.Equal(("FF00", (ushort)12), (back.ListeTxTable[0].Mask, back.ListeTxTable[0].Shift));
			GalvozaRequest rq = Assert.Single(back.ListeRequests);
			Assert.Equal((true, "02", "AB", 4u), (rq.isExtended, rq.B0, rq.B7, rq.DataAck));
			Assert.Equal('N', Assert.Single(back.ListeGears).Display);
			Assert.Equal(("RPM", (ushort)2), (back.ListeBindValues[0].BindId, back.ListeBindValues[0].Channel));
			Assert.Equal(("PIT", (ushort)1), (back.ListeActions[0].Name, back.ListeActions[0].Channel));

			// The path ends with a separator because the export is read back as dir +
			// "CanConfig.bin".
			string dir = Path.Combine(Path.GetTempPath(), "can-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dir);
			try
			{
				Assert.True(back.ExportBinary(dir));
				byte[] bin = File.ReadAllBytes(dir + "CanConfig.bin");
				Assert.Equal(0x504158, BitConverter.ToInt32(bin, 0));
				// The 32-bit value at offset 24 carries Multiplexing, parsed from "20" to 20.
				Assert.Equal(20, BitConverter.ToInt32(bin, 24));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
