/*
 * Defines the XML form of an ECU list: each entry pairs a numeric key with a text value and a
 * directory, all serialized as attributes, and the wrapper holds the entries in a public list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DashEditor.Model.Datas
{
    public class XapECUKeyValueItem
    {
        [XmlAttribute]
        public UInt16 Key { get; set; }
        [XmlAttribute]
        public string Value { get; set; } = "";
        [XmlAttribute]
        public string Directory { get; set; } = "";

        /// <summary>
        /// Required by XmlSerializer when it reads entries back.
        /// </summary>
        public XapECUKeyValueItem()
        {
        }

        public XapECUKeyValueItem(UInt16 KeyParam, string ValueParam,string DirectoryParam)
        {
            this.Key = KeyParam;
            this.Value = ValueParam;
            this.Directory = DirectoryParam;
        }

    }
    public class XapListECUItems
    {
        public List<XapECUKeyValueItem> ListECUItems = new List<XapECUKeyValueItem>();

        public XapListECUItems()
        {
        }
    }
}
