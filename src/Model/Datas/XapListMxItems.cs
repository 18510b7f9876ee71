/*
 * Defines the XML form of a multiplexing list, where each entry pairs a numeric key with a text
 * value stored as attributes, held in a public list by the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DashEditor.Model.Datas
{
    public class XapMultiplexingKeyValueItem
    {
        [XmlAttribute]
        public UInt16 Key { get; set; }
        [XmlAttribute]
        public string Value { get; set; } = "";

        public XapMultiplexingKeyValueItem()
        {
        }

        public XapMultiplexingKeyValueItem(UInt16 KeyParam, string ValueParam)
        {
            this.Key = KeyParam;
            this.Value = ValueParam;
        }

    }
    public class XapListMxItems
    {
        public List<XapMultiplexingKeyValueItem> ListMxItems = new List<XapMultiplexingKeyValueItem>();

        public XapListMxItems()
        {
        }
    }
}
