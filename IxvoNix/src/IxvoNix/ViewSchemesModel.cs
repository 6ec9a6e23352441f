/*
 * Holds one scheme record as a SQLite row for ViewSchemesDatabase: identifiers, location from
 * district down to village, amount and date sanctioned, agency, status and year. Every field
 * except the key is stored as text.
 */
using SQLite;

namespace IXVONIX
{
    public class ViewSchemesModel
    {
        /// <summary>
        /// IDs is a local key filled by SQLite on insert, separate from SchemeID.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IDs { get; set; }

        public string AmountSanctioned { get; set; }
        public string Area { get; set; }
        public string AreaCode { get; set; }
        public string BlockUrbanAreaName { get; set; }
        public string Constituency { get; set; }

        public string District { get; set; }
        public string ExecutingAgency { get; set; }
        public string PanchayatUrbanWard { get; set; }
        public string SanctionDate { get; set; }
        public string SchemeHead { get; set; }
        public string SchemeID { get; set; }

        public string SchemeName { get; set; }
        public string Status { get; set; }
        public string SubHead { get; set; }
        public string Village { get; set; }
        public string WebMethodStatus { get; set; }

        public string WorkType { get; set; }
        public string Year { get; set; }
    }
}
