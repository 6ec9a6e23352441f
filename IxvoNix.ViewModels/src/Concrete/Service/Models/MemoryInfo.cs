/*
 * Holds one memory page: its number, its raw bytes and a category, which defaults to OTHER.
 */
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Service.Models
{
    public class MemoryInfo
    {
        public int PageNum { get; set; }
        public byte[] Data { get; set; }
        public MEMORY_TYPE Type { get; set; }

        public MemoryInfo(int pageNum, byte[] data, MEMORY_TYPE type = MEMORY_TYPE.OTHER)
        {
            this.PageNum = pageNum;
            this.Data = data;
            this.Type = type;
        }

        /// <summary>
        /// Copies the byte array with ToArray, so the clone's Data can change without touching this
        /// page.
        /// </summary>
        public MemoryInfo Clone()
        {
            return new MemoryInfo(this.PageNum, this.Data.ToArray(), this.Type);
        }

        public enum MEMORY_TYPE { OTHER, CONFIGURATION, LABELS };
    }
}
