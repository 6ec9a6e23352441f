/*
 * Variant exporter whose MPW step writes two fixed power-loss input rows instead of reading MPW
 * models; all other exports and the row bookkeeping come from the base class.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace IxvoNix.Core.DataIO.Excel
{
    public class SC16_IECPointsExporter : IECPointsExporter
    {


        public SC16_IECPointsExporter(string filePath) : base(filePath) { 
        
        
        }

        public override void ExportTracks(ConfigurationObject confObj) {

            ExportMweTracks(confObj);
            ExportMaiTracks(confObj);
            ExportMpwTracks(confObj);
            ExportSolvatixTracks(confObj);

            _lastWrittenRowOfTracks = _writtenPointsIndex + FIRST_POINT_ROW - 1;

        }
        protected override void ExportMpwTracks(ConfigurationObject confObj) {
            // Both rows use Fun 6, with Inf 3 and 2, and continue the shared Lp counter.
            WritePoint((int)_writtenPointsIndex + 1, "Z1-3-4", 6, 3, "Zanik zasilania 1", "WE");
            WritePoint((int)_writtenPointsIndex + 1, "Z1-5-6", 6, 2, "Zanik zasilania 2", "WE");
        }
    }
}
