/*
 * Plain data holders that pair a CAN identifier and message with named signal fields, each
 * described by start, size, gain and offset.
 */
using System;
using System.Collections.Generic;


using Peak.Can.Basic;

namespace CanTest
{
    public class ValuesCSV
    {
        public string Id { get; set; }
        public List<dataInfos> datas { get; set; }
        public TPCANMsg CanMsg { get; set; }
        public List<string> dataNames { get; set; }
    }

    public class dataInfos
    {
        public string dataName { get; set; }
        public Int32 Start { get; set; }
        public Int32 Size { get; set; }
        public float Gain { get; set; }
        public float Offset { get; set; }
    }
}
