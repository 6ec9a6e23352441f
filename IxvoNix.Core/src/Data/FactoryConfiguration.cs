/*
 * Maps a database row describing a device configuration onto properties: TargetName is bound to
 * the Name column, Name to Description, TargetId to Device_id, and Path carries no column
 * attribute.
 */
using Common.Library.Attributes;
using System;

namespace IxvoNix.Core.Data
{
    [DatabaseObject]
    public class FactoryConfiguration
    {
        [DatabaseColumn("Name")]
        public string TargetName { get; set; }

        [DatabaseColumn("Description")]
        public string Name { get; set; }

        [DatabaseColumn("Device_id")]
        public int TargetId { get; set; }

        [DatabaseColumn("Version")]
        public int Version { get; set; }

        public string Path { get; set; }
    }
}
