/*
 * Property attribute that may name a database column; the parameterless constructor leaves
 * ColumnName null.
 */
using System;

namespace Common.Library.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DatabaseColumn : System.Attribute
    {
        public string ColumnName { get; }

        public DatabaseColumn()
        {
        }

        public DatabaseColumn(string columnName)
        {
            ColumnName = columnName;
        }
    }
}
