/*
 * Configuration data for steering-wheel tests. Each test value has a start byte, a size, a min-max
 * range, a step and a current value, and each CAN id has a send frequency and an 8-byte frame
 * buffer. ConfigValues keeps both lists as observable collections so bound views see additions and
 * removals, and it offers lookups on the id list by id string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace CanTest
{
    public class SteeringWheelTestValues
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The DisplayName attribute gives this property the label "Start Byte" in views that read
        /// component metadata.
        /// </summary>
        [DisplayName("Start Byte")]
        public int Start { get; set; }

        public int Size { get; set; }

        public int Min { get; set; }

        public int Max { get; set; }

        public int Step { get; set; }

        public int Current { get; set; }

        public bool Activated { get; set; }

        public bool toDelete { get; set; }

        public SteeringWheelTestValues() { }

        public SteeringWheelTestValues(string idParam, string NameParam, int startParam, int sizeParam, int minParam, int maxParam, int stepParam, int currentParam, bool activatedParam, bool toDeleteParam)
        {
            this.Id = idParam;
            this.Name = NameParam;
            this.Min = minParam;
            this.Max = maxParam;
            this.Step = stepParam;
            this.Current = currentParam;
            this.Activated = activatedParam;
            this.Start = startParam;
            this.Size = sizeParam;
            this.toDelete = toDeleteParam;
        }
    }

    public class CanIds
    {
        public string Id { get; set; }
        public int Frequency { get; set; }
        /// <summary>
        /// The default buffer is 8 bytes, but setTrame replaces the array reference, so its length
        /// then depends on the caller.
        /// </summary>
        private byte[] Trame = new byte[8];

        public CanIds() { }

        public CanIds(string idParam, int freqParam)
        {
            this.Id = idParam;
            this.Frequency = freqParam;
        }

        public byte[] getTrame()
        {
            // This returns the internal array itself, so a caller that writes to it changes this
            // object's frame.
            return Trame;
        }

        public void setTrame(byte[] trameParam)
        {
            Trame = trameParam;
        }
    }

    public class ConfigValues
    {
        public List<string>getListeIdCan()
        {
            List<string> temp = new List<string>();
            // The ids come back in ListeIdCan order, and duplicate ids are kept.
            foreach(CanIds cIds in this.ListeIdCan)
            {
                temp.Add(cIds.Id);
            }
            return temp;
        }

        public CanIds getObjIdCan(string idParam)
        {
            // First throws InvalidOperationException when no entry matches; when ids repeat, the
            // earliest entry is returned.
            return ListeIdCan.First(u => u.Id == idParam);
        }

        /// <summary>
        /// The inline initialiser means a new ConfigValues starts with empty collections rather
        /// than null.
        /// </summary>
        public ObservableCollection<SteeringWheelTestValues> ConfigTestValues { get; set; } = new ObservableCollection<SteeringWheelTestValues>();

        public ObservableCollection<CanIds> ListeIdCan { get; set; } = new ObservableCollection <CanIds>();
    }
}
