/*
 * Reads binary acquisition files and lap-time files and turns them into text. QuickExport and
 * QuickAcquis both walk LapTimeFileList and pick the AcquiFileList entries whose Acqui key
 * matches. insert_data writes each matching file as a ';'-separated file named from
 * fileNameSource, and get_data returns the same table as one '|'-separated string. QuickAcquis
 * also decodes each lap file into an AcquisListLap. The two acquisition decoders share the fields
 * fileNameSource, debut and fin, and they close the source streams they read, so the lists must
 * hold open streams before each call.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Dynamic;

namespace DashEditor.BL
{
	public class XapAcquisition
	{
		/// <summary>
		/// debut and fin bound the frames decoded; each decode call resets them to 0 and the file's
		/// frame count, so they hold only the last file's range.
		/// </summary>
		private int debut;
		private int fin;

		public FileStream LaptimeFile;
		public List<LapTimeSrc> LapTimeFileList = new List<LapTimeSrc>();
		public uint[] nb_log_per_freq = new uint[8];

		public List<XapAcquiSrc> AcquiFileList = new List<XapAcquiSrc>();

		/// <summary>
		/// Set by QuickExport and QuickAcquis and used as the prefix of every CSV path; it is
		/// joined to the source file name with no separator added.
		/// </summary>
		private string fileNameSource;

		/// <summary>
		/// One decoded channel: an 8-character name, calibration A and B, and one raw sample per
		/// frame; the value written is raw * A + B.
		/// </summary>
		private struct channel_t
		{
			public char[] name;
			public float A, B;
			public ushort[] data;
		}

		/// <summary>
		/// For each lap-time source, exports every acquisition file with the same Acqui key to its
		/// own CSV, then writes the elapsed milliseconds to the debug output.
		/// </summary>
		public void QuickExport(string fileNameParam)
		{
			List<XapAcquiSrc> acquiFileListFiltered;

			byte chanel;
			Stopwatch sw;

			fileNameSource = fileNameParam;
			//generate csv file for each acquisition file
			foreach (LapTimeSrc l in LapTimeFileList)
			{
				sw = Stopwatch.StartNew();
				chanel = 0;
				acquiFileListFiltered = AcquiFileList.Where(x => x.Acqui == l.Acqui).ToList();
				foreach (XapAcquiSrc val in acquiFileListFiltered)
				{
					chanel += insert_data(val, null, chanel);
				}
				sw.Stop();
				Debug.WriteLine(sw.ElapsedMilliseconds.ToString());
			}
		}

		/// <summary>
		/// Builds a comma-joined string from a fixed identifier, a blank driver name, the current
		/// time as yyyy-MM-dd_HH-mm and the comment; it does nothing when out_file is null.
		/// </summary>
		private void insert_header(FileStream out_file, string name_pilot, string comment)
		{
			if (out_file != null)
			{
				int header_ver_major = 1;
				int header_ver_minor = 1;
				int header_ver_maintenance = 2;
				char[] FileID = Enumerable.Repeat(' ', 16).ToArray();
				char[] DriverName = Enumerable.Repeat(' ', 32).ToArray();
				char[] Comment = Enumerable.Repeat(' ', 256).ToArray();
				string str;

				//FileID
				FileID[0] = 'X';
				FileID[1] = 'A';
				FileID[2] = 'P';
				FileID[3] = (char)header_ver_major;
				FileID[4] = (char)header_ver_minor;
				FileID[5] = (char)header_ver_maintenance;
				string fileID_str = FileID.ToString();

				//Driver Name
				string driver_name_str = DriverName.ToString();

				//Date
				string format = "yyyy-MM-dd_HH-mm";
				string date_string = DateTime.Now.ToString(format);

				//Comment
				Array.Copy(comment.ToArray(), Comment, comment.Length > 256 ? 256 : comment.Length);
				string comment_str = Comment.ToString();

				str = string.Format("{0},{1},{2},{3}", fileID_str, driver_name_str, date_string, comment_str);
			}
		}

		/// <summary>
		/// Layout read: a 7-byte header whose last byte is the channel count, then 16 bytes per
		/// channel (8 name characters, float A, float B), then frames of one UInt16 per channel in
		/// channel order, and a trailing UInt32 frame count. Writes a line of names and one line
		/// per frame, and returns the channel count.
		/// </summary>
		private byte insert_data(XapAcquiSrc in_file, FileStream out_file, byte actual_chanel)
		{
			int i;
			int j;
			byte nb_chanels;
			uint nb_data;
			channel_t[] chanelArray;

			BinaryReader in_stream = new BinaryReader(in_file.AcquiFile, Encoding.UTF8);
			in_stream.BaseStream.Seek(0, SeekOrigin.Begin);
			in_stream.ReadByte();
			in_stream.ReadUInt32();
			in_stream.ReadByte();
			nb_chanels = in_stream.ReadByte();
			// The frame count is the file's last 4 bytes, read as a little-endian UInt32.
			in_stream.BaseStream.Seek(-4, SeekOrigin.End);
			nb_data = in_stream.ReadUInt32();
			debut = 0;
			fin = (int)nb_data;
			chanelArray = new channel_t[nb_chanels];
			string line = string.Empty;
			in_stream.BaseStream.Seek(7, SeekOrigin.Begin);
			string trimmedLine = string.Empty;
			// Keeps the text after the last backslash, so a path ending in \run1.dat gives the
			// output fileNameSource + run1.dat.csv.
			string actuaAcqui = in_file.AcquiFile.Name.Substring(in_file.AcquiFile.Name.LastIndexOf("\\") + 1, in_file.AcquiFile.Name.Length - in_file.AcquiFile.Name.LastIndexOf("\\") - 1);
			using (StreamWriter writer = new StreamWriter(fileNameSource + actuaAcqui + ".csv"))
			{
				//get channel and calibration infos
				for (i = 0; i < nb_chanels; i++)
				{
					chanelArray[i].name = in_stream.ReadChars(8);
					chanelArray[i].A = in_stream.ReadSingle();
					chanelArray[i].B = in_stream.ReadSingle();
					chanelArray[i].data = new ushort[nb_data];
					string str = new string(chanelArray[i].name);
					line = line + str.Replace("\0", string.Empty) + ";";
				}
				//Write out frame label
				trimmedLine = line.Remove(line.Length - 1, 1);
				writer.WriteLine(trimmedLine);
				// Frames start right after the channel table: with 3 channels, at offset 7 + 16 *
				// 3 = 55.
				in_stream.BaseStream.Seek(7 + 16 * nb_chanels, SeekOrigin.Begin);
				for (i = debut; i < fin; i++)
				{
					for (j = 0; j < nb_chanels; j++)
					{
						// A read that throws is ignored, so that sample stays 0 and the loops go
						// on.
						try
						{
							chanelArray[j].data[i] = in_stream.ReadUInt16();
						}
						catch (Exception)
						{
						}
					}
				}
				// Closing the reader also closes in_file.AcquiFile, so each source can be decoded
				// only once.
				in_stream.Close();

				//Write out frame data
				for (j = debut; j < fin; j++)
				{
					line = "";
					for (i = 0; i < nb_chanels; i++)
					{
						// Example: raw 1000 with A = 0.01 and B = -5 gives 5, formatted with the
						// current culture.
						line = line + (chanelArray[i].data[j] * chanelArray[i].A + chanelArray[i].B).ToString() + ";";
					}
					writer.WriteLine(line.Remove(line.Length - 1, 1));
				}
				writer.Flush();
			}
			return nb_chanels;
		}

		/// <summary>
		/// Returns one string per matching acquisition file, in LapTimeFileList order. Laps are
		/// appended to infoLapParam, so nbLaps ends with the count of the last lap file read.
		/// </summary>
		public List<string> QuickAcquis(string fileNameParam, AcquisListLap infoLapParam)
		{
			byte chanel;

			List<string> retListChanel = new List<string>();
			List<XapAcquiSrc> acquiFileListFiltered;
			fileNameSource = fileNameParam;
			//read the data of each acquisition file
			foreach (LapTimeSrc l in LapTimeFileList)
			{
				chanel = 0;
				acquiFileListFiltered = AcquiFileList.Where(x => x.Acqui == l.Acqui).ToList();
				foreach (XapAcquiSrc val in acquiFileListFiltered)
				{
					StringBuilder retString = new StringBuilder();
					chanel += get_data(val, null, chanel, ref retString);
					retListChanel.Add(retString.ToString());
				}
				//On décode les LapTimes
				getLaptimeInfos(l.LapTimeFile, infoLapParam);
			}
			return retListChanel;
		}

		/// <summary>
		/// Decodes the same way as insert_data but appends to ret. Each record ends with '|'; the
		/// first is 'indice' plus the names and each frame starts with its index, e.g.
		/// 'indice;RPM;T|0;1500;80|1;1510;81|'.
		/// </summary>
		private byte get_data(XapAcquiSrc in_file, FileStream out_file, byte actual_chanel, ref StringBuilder ret)
		{
			int i;
			int j;
			byte nb_chanels;
			uint nb_data;
			channel_t[] chanelArray;

			BinaryReader in_stream = new BinaryReader(in_file.AcquiFile, Encoding.UTF8);
			in_stream.BaseStream.Seek(0, SeekOrigin.Begin);
			in_stream.ReadByte();
			in_stream.ReadUInt32();
			in_stream.ReadByte();
			nb_chanels = in_stream.ReadByte();
			in_stream.BaseStream.Seek(-4, SeekOrigin.End);
			nb_data = in_stream.ReadUInt32();
			debut = 0;
			fin = (int)nb_data;
			chanelArray = new channel_t[nb_chanels + 1];
			string line = string.Empty;
			in_stream.BaseStream.Seek(7, SeekOrigin.Begin);
			string trimmedLine = string.Empty;
			string indexedLine = string.Empty;
			//get channel and calibration infos
			for (i = 0; i < nb_chanels; i++)
			{
				chanelArray[i].name = in_stream.ReadChars(8);
				chanelArray[i].A = in_stream.ReadSingle();
				chanelArray[i].B = in_stream.ReadSingle();
				chanelArray[i].data = new ushort[nb_data];
				string str = new string(chanelArray[i].name);
				line = line + str.Replace("\0", string.Empty) + ";";
			}
			trimmedLine = line.Remove(line.Length - 1, 1);
			indexedLine = "indice;" + trimmedLine;
			ret.Append(indexedLine + "|");
			in_stream.BaseStream.Seek(7 + 16 * nb_chanels, SeekOrigin.Begin);
			for (i = debut; i < fin; i++)
			{
				for (j = 0; j < nb_chanels; j++)
				{
					try
					{
						chanelArray[j].data[i] = in_stream.ReadUInt16();
					}
					catch (Exception)
					{
					}
				}
			}
			in_stream.Close();

			for (j = debut; j < fin; j++)
			{
				line = "";
				for (i = 0; i < nb_chanels; i++)
				{
					line = line + (chanelArray[i].data[j] * chanelArray[i].A + chanelArray[i].B).ToString() + ";";
				}
				trimmedLine = line.Remove(line.Length - 1, 1);
				indexedLine = j.ToString() + ";" + trimmedLine;
				ret.Append(indexedLine + "|");
			}

			return nb_chanels;
		}

		/// <summary>
		/// Maps 1, 2, 5, 10, 20, 50, 100 or 200 to index 0 to 7; any other value gives 3, the index
		/// of 10.
		/// </summary>
		private int freq_to_indice(byte freq_val)
		{
			int index = 0;
			switch (freq_val)
			{
				case 1:
					index = 0;
					break;
				case 2:
					index = 1;
					break;
				case 5:
					index = 2;
					break;
				case 10:
					index = 3;
					break;
				case 20:
					index = 4;
					break;
				case 50:
					index = 5;
					break;
				case 100:
					index = 6;
					break;
				case 200:
					index = 7;
					break;
				default:
					index = 3;
					break;
			}

			return index;
		}

		/// <summary>
		/// Copies the lap records into out_file at fixed offsets: the count plus one at 596, 32
		/// zero bytes at 13056 and the records at 13120. Closes in_file and leaves out_file open.
		/// </summary>
		private void insert_laptime(FileStream in_file, FileStream out_file)
		{
			if (in_file != null && out_file != null)
			{
				BinaryReader in_stream = new BinaryReader(in_file, Encoding.UTF8);
				BinaryWriter out_stream = new BinaryWriter(out_file, Encoding.UTF8);
				int i;
				in_stream.BaseStream.Seek(-1, SeekOrigin.End);
				byte lap_number = in_stream.ReadByte();
				out_stream.Seek(596, SeekOrigin.Begin);
				// lap_number + 1 is an int, so four bytes are written; a count of 255 writes 256.
				out_stream.Write(lap_number + 1);
				byte[] laptimes = new byte[32 * lap_number];
				in_stream.BaseStream.Seek(5, SeekOrigin.Begin);
				in_stream.Read(laptimes, 0, 32 * lap_number);
				out_stream.Seek(13056, SeekOrigin.Begin);
				for (i = 0; i < 32; i++)
				{
					out_stream.Write((byte)0);
				}
				out_stream.Seek(13120, SeekOrigin.Begin);
				out_stream.Write(laptimes, 0, 32 * lap_number);
				out_stream.Flush();
				in_stream.Close();
			}
		}

		/// <summary>
		/// Each 32-byte record from offset 5 gives byte 0 as the lap number, bytes 1 to 3 as the
		/// lap time, and bytes 8 to 31 as eight 3-byte counts tagged 1 to 200; bytes 4 to 7 are not
		/// read. The stream stays open.
		/// </summary>
		public void getLaptimeInfos(FileStream in_file, AcquisListLap infoLapParam)
		{
			byte lapNumber;
			if (in_file != null)
			{
				BinaryReader in_stream = new BinaryReader(in_file, Encoding.UTF8);
				in_stream.BaseStream.Seek(-1, SeekOrigin.End);
				lapNumber = in_stream.ReadByte();
				infoLapParam.nbLaps = Convert.ToInt32(lapNumber);
				byte[] laptimes = new byte[32 * lapNumber];
				in_stream.BaseStream.Seek(5, SeekOrigin.Begin);
				// If the file is shorter, Read can return fewer bytes and the rest stay 0.
				in_stream.Read(laptimes, 0, 32 * lapNumber);

				for (int j = 0; j < infoLapParam.nbLaps; j++)
				{
					InfoLap infoLap = new InfoLap();
					infoLap.lapNum = Convert.ToInt32(laptimes[0 + j * 32]);
					byte[] lTime = new byte[3];
					Array.Copy(laptimes, 1 + j * 32, lTime, 0, 3);
					// Little-endian 24-bit value: bytes 0x10, 0x27, 0x00 give 0x002710 = 10000.
					infoLap.lapTime = (lTime[2] << 16) + (lTime[1] << 8) + lTime[0];

					LastNum lastLap = new LastNum();
					lastLap.Freq = 1;
					byte[] lTimelastLap = new byte[3];
					Array.Copy(laptimes, 8 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 2;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 11 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 5;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 14 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 10;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 17 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 20;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 20 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 50;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 23 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 100;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 26 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					lastLap = new LastNum();
					lastLap.Freq = 200;
					lTimelastLap = new byte[3];
					Array.Copy(laptimes, 29 + j * 32, lTimelastLap, 0, 3);
					lastLap.NumData = (lTimelastLap[2] << 16) + (lTimelastLap[1] << 8) + lTimelastLap[0];
					infoLap.ListLastNumData.Add(lastLap);

					infoLapParam.ListInfosLap.Add(infoLap);
				}
			}
		}
	}

	/// <summary>
	/// Acqui is the key matched against LapTimeSrc.Acqui to group acquisition files under one
	/// lap-time file.
	/// </summary>
	public class XapAcquiSrc
	{
		public FileStream AcquiFile { get; set; }

		public bool IsEnabled { get; set; }

		public int Freq { get; set; }

		public string Acqui { get; set; }

		public XapAcquiSrc(FileStream streamParam, bool EnabledParam, int FreqParam, string acquiParam)
		{
			AcquiFile = streamParam;
			IsEnabled = EnabledParam;
			Freq = FreqParam;
			Acqui = acquiParam;
		}
	}

	public class LapTimeSrc
	{
		public FileStream LapTimeFile { get; set; }

		public string Acqui { get; set; }

		public LapTimeSrc(FileStream streamParam, string acquiParam)
		{
			LapTimeFile = streamParam;
			Acqui = acquiParam;
		}
	}

	[XmlRoot("DeviceInfo")]
	public class DeviceInfo
	{
		[XmlAttribute]
		public string PilotName { get; set; }

		[XmlAttribute]
		public List<string> DownloadedList { get; set; }

		public DeviceInfo()
		{
		}

		public DeviceInfo(string PilotNameParam, List<string> DownloadedListParam)
		{
			PilotName = PilotNameParam;
			DownloadedList = DownloadedListParam;
		}
	}

	[Serializable]
	public class AcquisListLap
	{
		public int nbLaps { get; set; }

		public List<InfoLap> ListInfosLap { get; set; } = new List<InfoLap>();
	}

	[Serializable]
	public class InfoLap
	{
		public int lapNum { get; set; }

		public int lapTime { get; set; }

		/// <summary>
		/// getLaptimeInfos adds eight entries, in frequency order 1, 2, 5, 10, 20, 50, 100, 200.
		/// </summary>
		public List<LastNum> ListLastNumData { get; set; } = new List<LastNum>();
	}

	[Serializable]
	public class LastNum
	{
		public int Freq { get; set; }

		public int NumData { get; set; }
	}
}
