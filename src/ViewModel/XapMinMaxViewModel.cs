/*
 * Loads, holds and saves a list of min/max records for view binding. LoadMinMaxFile reads
 * fixed-size binary records into ListeMinMax, SaveMinMaxBinFile writes the list back to that same
 * file, and SerializeMinMax exports it as XML. The collection is the shared state, and loading
 * appends to it rather than replacing what is already there.
 */
using DashEditor.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace DashEditor.ViewModel
{
	public class XapMinMaxViewModel : INotifyPropertyChanged
	{
		public ObservableCollection<XapValsMinMAx> ListeMinMax { get; set; } = new ObservableCollection<XapValsMinMAx>();
		public event PropertyChangedEventHandler PropertyChanged;

		public void LoadMinMaxFile()
		{
			if (File.Exists(@"D:\Projets XAP\MinMaxcreated.bin"))
			{
				Stream streaminput = File.OpenRead(@"D:\Projets XAP\MinMaxcreated.bin");
				byte[] tamponlect = new byte[16];
				int taille;
				float venmin = 0f;
				float venmax = 0f;
				int tenmin = 0;
				int tenmax = 0;

				// Each record is 16 bytes: two floats (min, max) at offsets 0 and 4, then two ints
				// at offsets 8 and 12; a short read, such as a truncated final record, is skipped.
				while ((taille = streaminput.Read(tamponlect, 0, 16)) > 0)
				{
					if (taille == 16)
					{
						venmin = BitConverter.ToSingle(tamponlect, 0);
						venmax = BitConverter.ToSingle(tamponlect, 4);
						tenmin = BitConverter.ToInt32(tamponlect, 8);
						tenmax = BitConverter.ToInt32(tamponlect, 12);
						ListeMinMax.Add(new XapValsMinMAx(venmin, venmax, tenmin, tenmax));
					}
				}
				streaminput.Close();
			}
		}
		public void SerializeMinMax()
		{
			// Passing false overwrites any existing file instead of appending.
			StreamWriter sw = new StreamWriter(@"D:\Projets XAP\testSaveMinMax.xml", false);
			XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<XapValsMinMAx>));
			xs.Serialize(sw, ListeMinMax);
			sw.Close();
		}

		public void SaveMinMaxBinFile()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			// Fields are written in the order LoadMinMaxFile reads them back.
			for (int i = 0; i < ListeMinMax.Count; i++)
			{
				writer.Write(ListeMinMax[i].ValMin);
				writer.Write(ListeMinMax[i].ValMax);
				writer.Write(ListeMinMax[i].TpsMin);
				writer.Write(ListeMinMax[i].TpsMax);
			}
			// Rewinds the stream so that CopyTo starts from the first byte written.
			ms.Seek(0, SeekOrigin.Begin);

			// 3- we write binary file
			FileStream fs = new FileStream(@"D:\Projets XAP\MinMaxcreated.bin", FileMode.Create);
			ms.CopyTo(fs);
			fs.Close();
			writer.Close();
			ms.Close();
		}
	}
}
