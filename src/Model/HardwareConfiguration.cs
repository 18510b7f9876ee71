using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using DashEditor.Utils;

namespace DashEditor.Model
{
    /// <summary>
    /// One pull-up of the dash inputs. The editor shows ID read-only.
    /// </summary>
    public class GalvozaPullUp
    {
        public ushort ID { get; set; }
        public bool Activated { get; set; }

        public GalvozaPullUp()
        {
        }
    }

    /// <summary>
    /// One device reached over the network. Name also heads the CAN TX frame Dest columns. The
    /// ushort values are the keys of the editor's combo columns.
    /// </summary>
    public class GalvozaTcpDevice
    {
        public string Name { get; set; } = "";
        public string IP { get; set; } = "";
        public ushort Port { get; set; }
        public ushort ConnType { get; set; }
        public ushort ConnMode { get; set; }
        public ushort Transfer { get; set; }
        public ushort DeviceType { get; set; }
        public ushort Protocol { get; set; }

        public GalvozaTcpDevice()
        {
        }
    }

    /// <summary>
    /// Hardware settings of the dash: backlight, GPS offsets, radio, pull-ups and network devices.
    /// The combo values are the keys of the editor's dictionaries, so their types match those keys.
    /// </summary>
    public class HardwareConfiguration
    {
        public uint DayNightMode { get; set; }
        public ushort DayNightSource { get; set; }
        public ushort Threshold { get; set; }
        public ushort Hysteresis { get; set; }
        public ushort DayDimming { get; set; }
        public ushort NightDimming { get; set; }

        public float XImuToAnt { get; set; }
        public float YImuToAnt { get; set; }
        public float ZImuToAnt { get; set; }
        public float XImuToVrp { get; set; }
        public float YImuToVrp { get; set; }
        public float ZImuToVrp { get; set; }

        public uint RadioActivation { get; set; }
        public string SSID { get; set; } = "";
        public string Password { get; set; } = "";

        public ObservableCollection<GalvozaPullUp> ListePullUp { get; set; } = new ObservableCollection<GalvozaPullUp>();
        public ObservableCollection<GalvozaTcpDevice> ListeTcpDevice { get; set; } = new ObservableCollection<GalvozaTcpDevice>();

        public HardwareConfiguration()
        {
        }

        /// <summary>
        /// Writes folder + "HardwareConfig.bin": magic word, the settings, then the pull-ups and the
        /// devices each after their count. Texts are zero-padded into 32 bytes. The GPS offsets go
        /// to GPSConfig.bin instead.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            byte[] desc = new byte[32];
            try
            {
                if (filePathParam == null)
                    return false;

                if (filePathParam.Equals(""))
                    return false;

                using (var fileStream = File.Open(filePathParam + "HardwareConfig.bin", FileMode.Create))
                {
                    var writer = new BinaryWriter(fileStream, Encoding.UTF8);

                    //Write Magic word
                    writer.Write(0x504158);

                    //Backlight
                    writer.Write(DayNightMode);
                    writer.Write(DayNightSource);
                    writer.Write(Threshold);
                    writer.Write(Hysteresis);
                    writer.Write(DayDimming);
                    writer.Write(NightDimming);

                    //Radio and connection
                    writer.Write(RadioActivation);
                    Encoding.UTF8.GetBytes(SSID).CopyTo(desc, 0);
                    writer.Write(desc);
                    Array.Clear(desc, 0, desc.Length);
                    Encoding.UTF8.GetBytes(Password).CopyTo(desc, 0);
                    writer.Write(desc);
                    Array.Clear(desc, 0, desc.Length);

                    //Pull-ups
                    writer.Write(ListePullUp.Count);
                    foreach (GalvozaPullUp p in ListePullUp)
                    {
                        writer.Write(p.ID);
                        writer.Write(Convert.ToByte(p.Activated));
                    }

                    //TCP devices
                    writer.Write(ListeTcpDevice.Count);
                    foreach (GalvozaTcpDevice d in ListeTcpDevice)
                    {
                        Encoding.UTF8.GetBytes(d.Name).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);
                        Encoding.UTF8.GetBytes(d.IP).CopyTo(desc, 0);
                        writer.Write(desc);
                        Array.Clear(desc, 0, desc.Length);
                        writer.Write(d.Port);
                        writer.Write(d.ConnType);
                        writer.Write(d.ConnMode);
                        writer.Write(d.Transfer);
                        writer.Write(d.DeviceType);
                        writer.Write(d.Protocol);
                    }
                    writer.Close();
                }

                return true;
            }
            catch (Exception exc)
            {
                //Log exception
                GalvozaLogger.Log("[HardwareConfiguration].ExportBinary() : " + exc.Message);
                return false;
            }
        }
    }
}
