// Stand-in for the system's dynamic search library: the filter field panels read from the XML
// that groups keep in PARAMETER_VALUES, each giving the where clause of its condition.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace r2DynamicSearch.Filters
{
    public enum DisplayState
    {
        RunGroup
    }

    public class FilterField
    {
        public string DataTable { get; set; }
        public string DataField { get; set; }
        public string DataType { get; set; }
        public string Relation { get; set; }
        public string Value { get; set; }
    }

    public class FilterFieldPanel
    {
        public FilterField FilterField { get; set; }

        /// <summary>
        /// "TABLE.FIELD relation value": numbers bare, text and dates quoted; empty when the panel
        /// has no value.
        /// </summary>
        public string GetWhereClause()
        {
            if (string.IsNullOrEmpty(FilterField.Value))
            {
                return string.Empty;
            }
            TypeCode type = Type.GetTypeCode(Type.GetType(FilterField.DataType ?? "System.String"));
            string value = type >= TypeCode.SByte && type <= TypeCode.Decimal
                ? FilterField.Value
                : "'" + FilterField.Value.Replace("'", "''") + "'";
            return string.Format("{0}.{1} {2} {3}", FilterField.DataTable, FilterField.DataField, FilterField.Relation, value);
        }
    }

    public class FilterFieldPanelFactory
    {
        private readonly SortedDictionary<int, FilterFieldPanel> panels = new SortedDictionary<int, FilterFieldPanel>();

        /// <summary>
        /// The panels in the order they were read.
        /// </summary>
        public SortedDictionary<int, FilterFieldPanel> FilterFieldPanels
        {
            get { return panels; }
        }

        /// <summary>
        /// Clears the panels; the state only matters to the panels' own display.
        /// </summary>
        public void ResetFactory(DisplayState state, object parent)
        {
            panels.Clear();
        }

        public void LoadFilterFieldsListFromXML(string xml)
        {
            foreach (XElement panel in XElement.Parse(xml).Elements("Panel"))
            {
                panels.Add(panels.Count, new FilterFieldPanel
                {
                    FilterField = new FilterField
                    {
                        DataTable = (string)panel.Element("DataTable"),
                        DataField = (string)panel.Element("DataField"),
                        DataType = (string)panel.Element("DataType"),
                        Relation = (string)panel.Element("Relation"),
                        Value = (string)panel.Element("Value")
                    }
                });
            }
        }
    }
}
