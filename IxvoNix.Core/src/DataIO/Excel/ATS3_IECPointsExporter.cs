/*
 * Builds the ATS3 point list: each track of the MWE, MAI and SOLVATIX models becomes one point
 * through the inherited WritePoint, and two constant MPW points are added. Each number is a letter
 * prefix, a module ordinal and the pin digits that _pinsNumberRegex finds in the track name. Every
 * point goes to the row after the shared _writtenPointsIndex, read anew at each call, so the call
 * order in ExportTracks is the row order.
 */
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using System;
using System.Linq;

namespace IxvoNix.Core.DataIO.Excel
{
    /// <summary>
    /// Point-list exporter for the ATS3 controller: writes MWE, MAI, fixed MPW, then SOLVATIX points in
    /// that order.
    /// </summary>
    public class ATS3_IECPointsExporter : IECPointsExporter
    {
        public ATS3_IECPointsExporter(string filePath) : base(filePath)
        {
        }

        public override void ExportTracks(ConfigurationObject confObj)
        {
            ExportMweTracks(confObj);
            ExportMaiTracks(confObj);
            ExportMpwTracks(confObj);
            ExportSolvatixTracks(confObj);

            // This must stay after all four exports because it is derived from the final
            // _writtenPointsIndex: with 10 points written it is 10 + 7 - 1 = 16.
            _lastWrittenRowOfTracks = _writtenPointsIndex + 7u - 1u;
        }

        protected override void ExportMaiTracks(ConfigurationObject confObj)
        {
            // Only the first MAI_Model is exported; without one, no P points are written.
            var mai = confObj.FindChildrenOfType<MAI_Model>().FirstOrDefault();
            if (mai != null)
            {
                foreach (var track in mai.Tracks)
                {
                    // Regex.Match does not return null, so when the name has no match Value is
                    // empty and the number ends at the dash, as in "P1-".
                    string pinNum = _pinsNumberRegex.Match(track.Name)?.Value;
                    // The interpolated {1} is the constant 1, so every MAI point is numbered
                    // P1-<pin>, and its module argument is also 1.
                    string number = $"P{1}-{pinNum}";
                    WritePoint((int)_writtenPointsIndex + 1,
                        number,
                        1,
                        track.Address,
                        track.Header,
                        "WE");
                }
            }
        }

        protected override void ExportMweTracks(ConfigurationObject confObj)
        {
            var mwes = confObj.FindChildrenOfType<MWE_Model>();
            foreach (var mwe in mwes)
            {
                // The position is the model's index among the direct Children of this type, and
                // the list is rebuilt for each model. For example, the second MWE with pin "7"
                // gives "A2-7" and module 3.
                int position = confObj.Children.OfType<MWE_Model>().ToList().IndexOf(mwe);
                foreach (var track in mwe.Tracks)
                {
                    string pinNum = _pinsNumberRegex.Match(track.Name)?.Value;
                    string number = $"A{position + 1}-{pinNum}";
                    WritePoint((int)_writtenPointsIndex + 1,
                        number,
                        2 + position,
                        track.Address,
                        track.Header,
                        "WE");
                }
            }
        }

        protected override void ExportMpwTracks(ConfigurationObject confObj)
        {
            // These two points are written whatever the configuration holds, both with module 6
            // and with addresses 3 and 2.
            WritePoint((int)_writtenPointsIndex + 1, "Z1-3-4", 6, 3, "Zanik zasilania 1", "WE");
            WritePoint((int)_writtenPointsIndex + 1, "Z1-5-6", 6, 2, "Zanik zasilania 2", "WE");
        }

        protected override void ExportSolvatixTracks(ConfigurationObject confObj)
        {
            var mwys = confObj.FindChildrenOfType<SOLVATIX_Model>();
            foreach (var solvatix in mwys)
            {
                // This works the same way as the MWE export, but with prefix Y, module 4 +
                // position and tag "WY". For example, the first SOLVATIX with pin "12" gives
                // "Y1-12" and module 4.
                int position = confObj.Children.OfType<SOLVATIX_Model>().ToList().IndexOf(solvatix);
                foreach (var track in solvatix.Tracks)
                {
                    string pinNum = _pinsNumberRegex.Match(track.Name)?.Value;
                    string number = $"Y{position + 1}-{pinNum}";
                    WritePoint((int)_writtenPointsIndex + 1,
                        number,
                        4 + position,
                        track.Address,
                        track.Header,
                        "WY");
                }
            }
        }
    }
}
