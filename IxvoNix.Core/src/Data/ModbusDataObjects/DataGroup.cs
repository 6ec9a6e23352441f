/*
 * Builds named groups of Modbus memory sectors. Callers go through the static Create overloads,
 * each of which starts from the protected constructor, sets the name and fills a new list from one
 * sector, two sectors, one sequence or two sequences.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    public class DataGroup
    {
        private const int DEFAULT_SECTORS_CAPACITY = 16;
        public string Name { get; private set; }
        public List<MemorySector> MemorySectors { get; private set; }
        /// <summary>
        /// Json.NET uses this parameterless constructor when deserializing. Called on its own it
        /// leaves MemorySectors null, so other code should go through Create.
        /// </summary>
        [JsonConstructor]
        protected DataGroup()
        {
        }
        public static DataGroup Create(string name)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            dGroup.MemorySectors = new List<MemorySector>();
            return dGroup;
        }

        public static DataGroup Create(string name, IEnumerable<MemorySector> sectors)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            // The list is a new copy of the sequence, so later changes to the source collection do
            // not reach the group, though the sector objects themselves are shared; a null
            // sequence makes the List constructor throw.
            dGroup.MemorySectors = new List<MemorySector>(sectors);
            return dGroup;
        }

        public static DataGroup Create(string name, IEnumerable<MemorySector> sectors, MemorySector sector)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            dGroup.MemorySectors = new List<MemorySector>(sectors);
            dGroup.MemorySectors.Add(sector);

            return dGroup;
        }

        public static DataGroup Create(string name, IEnumerable<MemorySector> sectorsOne, IEnumerable<MemorySector> sectorsTwo)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            // Sectors from the first sequence come before those from the second.
            dGroup.MemorySectors = new List<MemorySector>(sectorsOne.Concat(sectorsTwo));
            return dGroup;
        }

        public static DataGroup Create(string name, MemorySector sector)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            dGroup.MemorySectors = new List<MemorySector>(1);
            dGroup.MemorySectors.Add(sector);
            return dGroup;
        }

        public static DataGroup Create(string name, MemorySector sectorOne, MemorySector sectorTwo)
        {
            var dGroup = new DataGroup();
            dGroup.Name = name;
            dGroup.MemorySectors = new List<MemorySector>(2);
            dGroup.MemorySectors.Add(sectorOne);
            dGroup.MemorySectors.Add(sectorTwo);
            return dGroup;
        }
    }
}
