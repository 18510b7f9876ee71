using System.Xml.Serialization;

namespace DashEditor.Model
{
	/// <summary>
	/// One min/max record: the two values and their times, in the order of the 16-byte binary
	/// record.
	/// </summary>
	public class XapValsMinMAx
	{
		[XmlAttribute]
		public float ValMin { get; set; }
		[XmlAttribute]
		public float ValMax { get; set; }
		[XmlAttribute]
		public int TpsMin { get; set; }
		[XmlAttribute]
		public int TpsMax { get; set; }

		public XapValsMinMAx()
		{
		}

		public XapValsMinMAx(float valMin, float valMax, int tpsMin, int tpsMax)
		{
			ValMin = valMin;
			ValMax = valMax;
			TpsMin = tpsMin;
			TpsMax = tpsMax;
		}
	}
}
