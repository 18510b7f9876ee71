/*
 * Defines the XML form of a data-source list: each entry holds a numeric key, code and config type
 * plus a text value, all written as attributes by XmlSerializer, and the wrapper keeps the entries
 * in one public list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DashEditor.Model.Datas
{
    public class XapDataSourceKeyValueItem
    {
        [XmlAttribute]
        public UInt16 Key { get; set; }
        [XmlAttribute]
        public UInt16 Code { get; set; }
        [XmlAttribute]
        public UInt16 ConfigType { get; set; }
        [XmlAttribute]
        public string Value { get; set; } = "";

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create entries while reading.
        /// </summary>
        public XapDataSourceKeyValueItem()
        {
        }

        public XapDataSourceKeyValueItem(UInt16 KeyParam, string ValueParam, UInt16 CodeParam, UInt16 ConfigTypeParam)
        {
            this.Key = KeyParam;
            this.Value = ValueParam;
            this.Code = CodeParam;
            this.ConfigType = ConfigTypeParam;
        }

    }
    public class XapListDataSourceItems
    {
        public List<XapDataSourceKeyValueItem> ListDataSourceItems = new List<XapDataSourceKeyValueItem>();

        public XapListDataSourceItems()
        {
        }
    }
}
