/*
 * Reads printer label rows from the first worksheet of an .xlsx workbook and writes their text
 * into configuration objects. ReadAllLabels reads rows from row 2 down until column A is blank,
 * then splits them into runs that share a module id, and yields each run as a LabelInfoGroup.
 * InsertLabelsIntoObject takes one group and, only when its ModuleId equals the object's ID,
 * copies header, track, LED, LED group and other labels according to which interfaces the object
 * implements. The workbook stays open from construction until Dispose, so labels must be read
 * before disposing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Common.Library;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.DataIO.Labels
{
    public class LabelsImporter : IDisposable
    {
        private readonly XLWorkbook _workbook;

        /// <summary>
        /// These predicates compare TypeNumber with a LABEL_TYPE value, so a group's labels can be
        /// filtered by kind.
        /// </summary>
        private readonly Func<LabelInfo, bool> isHeaderType = x => x.TypeNumber == (int)LABEL_TYPE.HEADER;

        private readonly Func<LabelInfo, bool> isTrackType = x => x.TypeNumber == (int)LABEL_TYPE.TRACK;

        private readonly Func<LabelInfo, bool> isLedType = x => x.TypeNumber == (int)LABEL_TYPE.LED;

        private readonly Func<LabelInfo, bool> isLedGroupType = x => x.TypeNumber == (int)LABEL_TYPE.LED_GROUP;

        private readonly Func<LabelInfo, bool> isOtherType = x => x.TypeNumber == (int)LABEL_TYPE.OTHER;


        /// <exception cref="ArgumentException"></exception>
        public LabelsImporter(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("Filepath cannot be null");
            // The check uses Contains on the extension, so ".xlsx" passes while ".xls" or ".csv"
            // throw.
            if(!Path.GetExtension(filePath).Contains("xlsx")) throw new ArgumentException("Invalid file extension");
            
            _workbook = new XLWorkbook(filePath);
        }

        /// <summary>
        /// Getting all information about printers labels in enumeration, where every next object is modules to wich labels should belong.
        /// Should be used in a foreach loop to get label data.
        /// </summary>
        public IEnumerable<LabelInfoGroup> ReadAllLabels()
        {
            var worksheet = _workbook.Worksheet(1);
            // ToArray reads every row before grouping starts, so the grouping loop can walk and
            // shrink an in-memory list.
            var labels = DeserializeLabelsFromExcelTable(worksheet.Row(2)).ToArray();

            foreach (var group in GroupLabelsByType(labels))
            {
                yield return @group;
            }
        }

        private IEnumerable<LabelInfoGroup> GroupLabelsByType(IList<LabelInfo> labels)
        {
            // The input is an array, whose fixed size makes Remove impossible, so a List copy is
            // built to shrink as groups are taken off the front.
            var remainingLabels = labels.ToList();
            
            while (remainingLabels.Count > 0)
            {
                var labelsGroup = GetLabelsInfoForSameModule(remainingLabels).ToArray();

                if (labelsGroup.Length != 0)
                {
                    foreach (var label in labelsGroup)
                    {
                        // Removing the run makes the next pass start at the first label of the
                        // following run.
                        remainingLabels.Remove(label);
                    }

                    yield return new LabelInfoGroup
                    {
                        ModuleId = labelsGroup[0].IdentificatorNumber,
                        Infos = labelsGroup
                    };
                }
                else break;
            }
        }

        /// <summary>
        /// Reads columns 1 to 7 of each row, starting at the given row; the start row is always
        /// read, and reading stops before the first row whose column A is empty or whitespace, e.g.
        /// rows 2 to 5 filled and row 6 blank yields four labels.
        /// </summary>
        private static IEnumerable<LabelInfo> DeserializeLabelsFromExcelTable(IXLRow row)
        {
            var currentRow = row;
            var cells = currentRow.Cells(1, 7).ToArray();

            do
            {
                var label = new LabelInfo
                {
                    Index = cells[0].GetValue<int>(),
                    IdentificatorNumber = cells[1].GetValue<int>(),
                    Identificator = cells[2].GetValue<string>(),
                    Address = cells[3].GetValue<int>(),
                    TypeNumber = cells[4].GetValue<int>(),
                    Type = cells[5].GetValue<string>(),
                    Content = cells[6].GetValue<string>()
                };

                yield return label;

                currentRow = currentRow.RowBelow();
                cells = currentRow.Cells(1, 7).ToArray();

            } while (!string.IsNullOrWhiteSpace(cells[0].GetValue<string>()));

        }

        /// <summary>
        /// Map and insert the labels from the group into the module.
        /// </summary>
        public bool InsertLabelsIntoObject(ConfigurationObject confObj, LabelInfoGroup group)
        {
            // On a mismatch the object is left untouched and false tells the caller to try another
            // object.
            if(confObj.ID != group.ModuleId)
                return false;

            // FirstOrDefault gives null when the group has no header row, and the helper then
            // keeps the existing Header.
            InsertHeaderIntoObject(confObj, group.Infos.FirstOrDefault(isHeaderType));

            if(confObj is IHasTracks confObjWithTracks)
                InsertTracksLabelsIntoObject(confObjWithTracks, group.Infos.Where(isTrackType));

            if (confObj is IHasLEDs confObjWithLeds)
                InsertLedsLabelsIntoObject(confObjWithLeds, group.Infos.Where(isLedType), group.Infos.Where(isLedGroupType));

            if (confObj is IHasAdditionalLabels confObjWithInfos)
                InsertOtherLabelsIntoObject(confObjWithInfos, group.Infos.Where(isOtherType));

            return true;
        }

        public void Dispose()
        {
            _workbook.Dispose();
        }

        /// <summary>
        /// A run ends at the first label with another module id, or with an Index not above the
        /// first label's Index; e.g. (1,A),(2,A),(3,A),(1,A) gives a run of three, and the repeated
        /// Index 1 starts the next run.
        /// </summary>
        private IEnumerable<LabelInfo> GetLabelsInfoForSameModule(IList<LabelInfo> labels)
        {
            // Being an iterator, this throws only when enumeration begins; GroupLabelsByType calls
            // it only with a non-empty list.
            if(labels == null || labels.Count <= 0)
                throw new ArgumentException("Collection is empty");
            

            var start = labels[0];
            var moduleId = start.IdentificatorNumber;
            var headerIndex = start.Index;

            yield return start;
            foreach (var label in labels.Skip(1))
            {
                if(label.IdentificatorNumber != moduleId)
                    break;
                if(label.Index <= headerIndex)
                    break;

                yield return label;
            }
        }

        private void InsertHeaderIntoObject(ConfigurationObject confObj, LabelInfo label)
        {
            if (label == null)
                return;

            confObj.Header = label.Content;
        }

        private void InsertTracksLabelsIntoObject(IHasTracks confObj, IEnumerable<LabelInfo> labels)
        {
            labels.Double(confObj.GetTracks(), (label, track) => track.Header = label.Content);
        }

        private void InsertLedsLabelsIntoObject(IHasLEDs hasLeds, IEnumerable<LabelInfo> leds, IEnumerable<LabelInfo> ledGroupsLabels)
        {
            // One shared cursor runs over all LED labels in order, across every LED group, rather
            // than restarting per group.
            var ledsLabels = leds.ToArray();
            var ledsIndex = 0;

            //Must be double, because LEDGroup contains fields like Default, which UI expects to be provided.
            ledGroupsLabels.Double(hasLeds.LEDGroups, (label, ledGroup) =>
            {
                ledGroup.Label = label.Content;

                for (var i = 0; i < ledGroup.LEDs.Count; i++)
                {
                    // With groups of 2 and 3 LEDs and four LED labels, the first group gets labels
                    // 0 and 1, the second gets 2 and 3, and its last LED gets an empty header.
                    ledGroup.LEDs[i].Header = ledsIndex >= ledsLabels.Length ? string.Empty : ledsLabels[ledsIndex++].Content;
                }
            });
        }

        private void InsertOtherLabelsIntoObject(IHasAdditionalLabels hasLabels, IEnumerable<LabelInfo> labelInfos)
        {
            // Only each label's Content text is passed on, in the group's order.
            hasLabels.InsertAdditionalLabels(labelInfos.Select(x => x.Content));
        }
    }
}
