/*
 * Plain data record of a memory location: address strings, byte and bit numbers and a description.
 * ParsingManager builds its SymbolTable from an array of these.
 */
using Common.Library.Attributes;
using System;

namespace IxvoNix.Logic.Models
{
    [DatabaseObject]
    public class Memory
    {
        /// <summary>
        /// Each column name is the property's own name via nameof, so renaming a property changes
        /// the name given to its attribute.
        /// </summary>
        [DatabaseColumn(nameof(ByteAddr_1))]
        public string ByteAddr_1 { get; set; }

        [DatabaseColumn(nameof(ByteAddr_2))]
        public string ByteAddr_2 { get; set; }
        
        [DatabaseColumn(nameof(WordAddr))]
        public string WordAddr { get; set; }
        
        [DatabaseColumn(nameof(DwordAddr))]
        public string DwordAddr { get; set; }
        
        [DatabaseColumn(nameof(Byte))]
        public int Byte { get; set; }

        [DatabaseColumn(nameof(Bit))]
        public int Bit { get; set; }

        [DatabaseColumn(nameof(Description))]
        public string Description { get; set; }
    }
}
