using System;
using System.Xml.Linq;

namespace PrileVan.core
{
    internal partial class XmlManager
    {
        private void AddColumnIfNotNull(XElement row, String name, String value)
        {
            if (value != null)
            {
                row.Add(CreateColumn(name, value));
            }
        }

        private void AddColumnIfNotNull(XElement row, String name, Nullable<int> value)
        {
            AddColumnIfNotNull(row, name, value?.ToString());
        }

        private void AddColumnIfNotNull(XElement row, String name, Nullable<DateTime> value)
        {
            AddColumnIfNotNull(row, name, value?.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
