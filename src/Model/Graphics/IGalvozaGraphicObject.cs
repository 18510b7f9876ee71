/*
 * Defines the members every graphic object shares: a read-only ObjectType, an Id, unsigned 16-bit
 * position and size, a Data string, BGColor and FGColor plus int BG and FG, a ZIndex and a
 * PropertyChanged event.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace DashEditor.Model.Graphics
{
    [XmlRoot("IGalvozaGraphicObject")]
    public interface IGalvozaGraphicObject
    {
        ObjectType Type { get; }
        int Id { get; set; }

        /// <summary>
        /// Because these are ushort, PosX, PosY, Width and Height each range from 0 to 65535, so
        /// negatives cannot be stored.
        /// </summary>
        ushort PosX { get; set; }

        ushort PosY { get; set; }

        ushort Width { get; set; }

        ushort Height { get; set; }

        string Data { get; set; }

        Color BGColor { get; set; }

        Color FGColor { get; set; }

        int BG { get; set; }

        int FG { get; set; }

        int ZIndex { get; set; }

        event PropertyChangedEventHandler PropertyChanged;
    }

    public enum ObjectType
    {
        Label,
        Digit,
        BarGraph,
        Gauge,
        ProgressBar,
        Needle,
        Mask,
        Frame,
        Logo,
        Gmeter,
        Map,
        Null,
        Composite
    }
}
