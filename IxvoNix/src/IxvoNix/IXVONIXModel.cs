/*
 * Describes one location row stored by IXVONIXDatabase: paired codes and names for block or urban
 * body, constituency, district and panchayat or ward, all kept as strings.
 */
using SQLite;

namespace IXVONIX
{
    public class IXVONIXModel
    {
        /// <summary>
        /// SQLite fills IDs on insert, and any value set beforehand is ignored.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IDs { get; set; }

        public string AreaCode { get; set; }
        public string BlockUrbanCode { get; set; }
        public string BlockUrbanName { get; set; }
        public string ConstituencyCode { get; set; }
        public string ConstituencyName { get; set; }

        public string DistrictCode { get; set; }
        public string DistrictName { get; set; }
        public string PanchayatUrbanWardCode { get; set; }
        public string PanchayatUrbanWardName { get; set; }
        
        public string RuralUrban { get; set; }
        public string RorU { get; set; }
    }
}
