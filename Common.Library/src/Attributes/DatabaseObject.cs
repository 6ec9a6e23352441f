/*
 * Marker attribute for classes; it carries no data.
 */
using System;

namespace Common.Library.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DatabaseObject : Attribute
    {
        public DatabaseObject()
        {
        }
    }
}
