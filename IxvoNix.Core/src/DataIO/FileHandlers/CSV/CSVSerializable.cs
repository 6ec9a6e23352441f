/*
 * Marks a class as CSV-serializable and a property as a CSV column, carrying the column's
 * position, a name, and a format string that CSVSerializer applies when writing and reading
 * DateTime values.
 */
using System;

namespace IxvoNix.Core.DataIO.FileHandlers.CSV
{
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Property)]
    public class CSVSerializable : Attribute
    {
        public int OrderNum { get; set; }
        public string Name { get; set; }
        public string Format { get; set; }

        /// <summary>
        /// OrderNum stays 0 here, so a property marked this way takes the first column slot.
        /// </summary>
        public CSVSerializable(string format = "")
        {
            Format = format;
        }

        public CSVSerializable(int columnOrder, string format = "")
        {
            OrderNum = columnOrder;
            Format = format;
        }

        public CSVSerializable(int columnOrder, string columnName, string format = "")
        {
            OrderNum = columnOrder;
            Name = columnName;
            Format = format;
        }

    }
}
