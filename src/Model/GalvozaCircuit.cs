/*
 * Plain data for GPS lap timing: a GalvozaCircuit holds one start line and four split lines, each
 * a GalvozaChronoPoint, plus minimum and maximum lap times. The objects carry no logic, and the
 * parameterless constructors leave every coordinate at 0 and IsValid false.
 */
namespace DashEditor.Model
{
    /// <summary>
    /// A timing line: a point and a heading point, in degrees. IsValid tells whether the line is
    /// used.
    /// </summary>
    public class GalvozaChronoPoint
    {
        public double startPointLat { get; set; }
        public double startPointLong { get; set; }
        public double headPointLat { get; set; }
        public double headPointLong { get; set; }
        public bool IsValid { get; set; }

        public GalvozaChronoPoint()
        {
        }

        /// <summary>
        /// Arguments are positional, in the order latitude, longitude, heading latitude, heading
        /// longitude, validity, so swapping two doubles compiles without warning.
        /// </summary>
        public GalvozaChronoPoint(double latParam, double longParam, double headLatParam, double headLongParam, bool isValidParam)
        {
            this.startPointLat = latParam;
            this.startPointLong = longParam;
            this.headPointLat = headLatParam;
            this.headPointLong = headLongParam;
            this.IsValid = isValidParam;
        }
    }

    /// <summary>
    /// A track: its start line, four splits and the lap time limits in minutes and seconds.
    /// </summary>
    public class GalvozaCircuit
    {
        public string Name { get; set; } = "";
        public GalvozaChronoPoint StartLine { get; set; }
        public GalvozaChronoPoint Inter1 { get; set; }
        public GalvozaChronoPoint Inter2 { get; set; }
        public GalvozaChronoPoint Inter3 { get; set; }
        public GalvozaChronoPoint Inter4 { get; set; }
        /// <summary>
        /// Each limit is split in two fields; a minimum of 1 min 45 s is LapTimeMinMn = 1 and
        /// LapTimeMinSec = 45.
        /// </summary>
        public ushort LapTimeMinMn { get; set; }
        public ushort LapTimeMinSec { get; set; }
        public ushort LapTimeMaxMn { get; set; }
        public ushort LapTimeMaxSec { get; set; }

        /// <summary>
        /// Name is left empty, and StartLine and the four splits stay null until assigned.
        /// </summary>
        public GalvozaCircuit()
        {
        }

        /// <summary>
        /// The four lap time limits are not set here and stay 0 unless assigned afterwards.
        /// </summary>
        public GalvozaCircuit(string nameParam, GalvozaChronoPoint startLineParam, GalvozaChronoPoint inter1Param, GalvozaChronoPoint inter2Param, GalvozaChronoPoint inter3Param, GalvozaChronoPoint inter4Param)
        {
            this.Name = nameParam;
            this.StartLine = startLineParam;
            this.Inter1 = inter1Param;
            this.Inter2 = inter2Param;
            this.Inter3 = inter3Param;
            this.Inter4 = inter4Param;
        }
    }
}
