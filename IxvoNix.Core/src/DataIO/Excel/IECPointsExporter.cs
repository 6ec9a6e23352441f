/*
 * Fills a named worksheet of an existing spreadsheet through the Open XML SDK with a device
 * header, up to six communication port tables and numbered lists of track and logic points, then
 * trims the template and saves it. Open must run first, because every write method throws until it
 * has loaded the worksheet; Close or Dispose finishes the job. The shared counter
 * _writtenPointsIndex picks each point's row as FIRST_POINT_ROW plus the counter and supplies the
 * running Lp number. ExportTracks fills the table from row 7, and ExportLogicPoints moves the
 * counter to the logic table. Close uses the last rows recorded by those two calls to delete
 * unused template rows, renumbers every remaining row and saves the sheet.
 */
using Common.Library;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConnectionPorts.Enums;
using IxvoNix.Core.ConnectionPorts.Standard;
using CommPort = IxvoNix.Core.ConnectionPorts.Standard.CommPort;
using ComboCommPort = IxvoNix.Core.ConnectionPorts.Standard.ComboCommPort;
using SerialCommPort = IxvoNix.Core.ConnectionPorts.Standard.SerialCommPort;
using EthernetCommPort = IxvoNix.Core.ConnectionPorts.Standard.EthernetCommPort;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;



namespace IxvoNix.Core.DataIO.Excel
{
    public class IECPointsExporter : IDisposable
    {
        protected const string WORKSHEET_NAME = "KODY IEC_SSIN";
        /// <summary>
        /// The track table fills rows 7 to 512 and the logic point table starts at row 515 and ends
        /// at 772; Close deletes whatever part of both ranges stays unwritten.
        /// </summary>
        protected const int FIRST_POINT_ROW = 7;
        protected const int TRACKS_TABLE_END = 512;
        protected const int LOGIC_POINTS_TABLE_START = 515;
        protected const int LOGIC_POINTS_TABLE_END = 772;
        /// <summary>
        /// Written to the Fun column of every logic point in place of a model address.
        /// </summary>
        protected const int LOGIC_POINTS_FUN = 250;

        protected const string LP_COLUMN = "B";
        protected const string PINS_COLUMN = "C";
        protected const string FUN_COLUMN = "D";
        protected const string INF_COLUMN = "E";
        protected const string DESCRIPTION_COLUMN = "F";
        protected const string TYPE_COLUMN = "G";
        protected const string NEGATION_COLUMN = "H";

        protected readonly string _filePath;

        protected SpreadsheetDocument _spreadSheet;
        protected WorksheetPart _worksheetPart;
        protected Worksheet _worksheet;
        protected SheetData _sheet;
        /// <summary>
        /// Number of points written to the current table; WritePoint puts the next one on row
        /// FIRST_POINT_ROW plus this value, then increments it.
        /// </summary>
        protected uint _writtenPointsIndex;
        protected bool _opened;
        /// <summary>
        /// Row of the last track point, set by ExportTracks; it stays 0 when tracks are never
        /// exported.
        /// </summary>
        protected uint _lastWrittenRowOfTracks;



        /// <summary>
        /// Picks the first pin pair, such as 3-4 or 12-13, out of a track name; a name without one
        /// yields an empty pin label.
        /// </summary>
        protected readonly Regex _pinsNumberRegex = new Regex(@"\d{1,2}-\d{1,2}");

        /// <summary>
        /// Top-left corner, as column letter and row, of each of the six port tables; each table is
        /// four columns wide and nine rows tall, as ClearUnusedPortsSlots and the writers assume.
        /// </summary>
        protected readonly (char, uint)[] _portsConfigTablesPointers = new[] {
            ('L', 4u), ('Q', 4u), ('V', 4u),
            ('L', 14u), ('Q', 14u), ('V', 14u) };

        // concentrat's definition file doesnt have logic import points
        protected uint _lastWrittenRowOfLogicPoints = TRACKS_TABLE_END;

        /// <summary>
        /// Only validates the path; the file is not read until Open is called.
        /// </summary>
        public IECPointsExporter(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Filepath to spreadsheet file cannot be null");
            }
            if (!System.IO.File.Exists(filePath))
            {
                throw new ArgumentException("Spreadsheet file on path does not exist.");
            }
            _filePath = filePath;
        }

        public void Open()
        {
            // Opens the package for editing, so saving writes back into the same file; ExcelHelper
            // finds the worksheet by its tab name.
            _spreadSheet = SpreadsheetDocument.Open(_filePath, true);
            _worksheetPart = ExcelHelper.GetWorksheetPartByName(_spreadSheet, WORKSHEET_NAME);
            _worksheet = _worksheetPart.Worksheet;
            _sheet = new SheetData();
            _opened = true;
        }

        public virtual void WriteDeviceName(string name, string header)
        {
            if (!_opened)
            {
                throw new InvalidOperationException("Could not write to not opened exporter.");
            }

            // Strips Unicode control, format, surrogate, private-use and unassigned characters; a
            // null name throws here.
            string filteredName = Regex.Replace(name, @"\p{C}+", String.Empty);

            Cell cell = ExcelHelper.GetCell(_worksheet, "B", 3); // NO B 3
            // Example: name X1 with header Main gives 'Urządzenie X1 - Main'; a blank header
            // leaves just 'Urządzenie X1'.
            var headerOrEmpty = string.IsNullOrWhiteSpace(header) ? string.Empty : $" - {header}";
            cell.CellValue = new CellValue($"Urządzenie {filteredName}{headerOrEmpty}");
            cell.DataType = new EnumValue<CellValues>(CellValues.String);
        }

        public virtual void WriteGeneralInfo(string serialNumber)
        {
            if (!_opened)
            {
                throw new InvalidOperationException("Could not write to not opened exporter.");
            }

            Cell cell = ExcelHelper.GetCell(_worksheet, "B", 4); // NO B 4
            // A blank serial number is shown as the placeholder ' ---- ' so the sentence keeps its
            // shape.
            string requiredSN = string.IsNullOrWhiteSpace(serialNumber) ? " ---- " : serialNumber;
            // The date part is the current local month and year formatted as MM.yyyy, followed by
            // 'r'.
            string textToSheet = "LOKALIZACJA …………………………………………………………………………       Numer seryjny: " + requiredSN + "       Aktualne od " + DateTime.Now.ToString("MM.yyyy") + "r";
            cell.CellValue = new CellValue(textToSheet);
            cell.DataType = new EnumValue<CellValues>(CellValues.String);
        }


        public virtual void WriteCommunicationPortsInfo(CommPort[] ports)
        {
            if (!_opened)
            {
                throw new InvalidOperationException("Could not write to not opened exporter.");
            }

            int portsWrittenCounter = 0;
            foreach (var port in ports)
            {
                // Other port kinds are skipped and use no table slot, so written tables stay
                // packed from the first slot.
                if (port is ComboCommPort || port is SerialCommPort || port is EthernetCommPort)
                {
                    CommPort portToTable = port;
                    if (port is ComboCommPort)
                    {
                        ComboCommPort comboPort = port as ComboCommPort;
                        // A combo port is written as whichever sub-port its mode selects: Ethernet
                        // for ETHERNET, serial for any other mode.
                        portToTable = comboPort.ComboMode == COMBO_PORT_MODE.ETHERNET ? comboPort.EthernetPort : comboPort.SerialPort;
                    }

                    // The n-th qualifying port goes to slot n, so at most six such ports fit the
                    // six-entry slot table.
                    WriteCommunicationPortConfigToTable(portToTable, _portsConfigTablesPointers[portsWrittenCounter].Item1, _portsConfigTablesPointers[portsWrittenCounter].Item2);
                    portsWrittenCounter++;
                }
            }

            // Blanks every slot from the first unused one onward; for example, with two ports
            // written, slots 2 to 5 lose their values and styles.
            ClearUnusedPortsSlots(portsWrittenCounter);
        }

        public virtual void ExportTracks(ConfigurationObject confObj)
        {
            if (!_opened) {
                throw new InvalidOperationException("Could not write to not opened exporter.");
            }

            // The order fixes the row order and the Lp numbering: each call continues the same
            // counter, so MAI points follow all MWE points, and so on.
            ExportMweTracks(confObj);
            ExportMaiTracks(confObj);
            ExportMpwTracks(confObj);
            ExportSolvatixTracks(confObj);

            // Last written row: with 3 points the counter is 3, rows 7 to 9 were used, and this
            // gives 3 + 7 - 1 = 9.
            _lastWrittenRowOfTracks = _writtenPointsIndex + FIRST_POINT_ROW - 1;

        }

        public virtual void ExportLogicPoints(IList<LogicPointDefinition> outputLogicPoints)
        {
            if (!_opened)
            {
                throw new InvalidOperationException("Could not write to not opened exporter.");
            }

            // Sets the counter to 509, so the first logic point lands on row 7 + 509 = 516, just
            // below the table's start row 515; any track count left in the counter is replaced.
            _writtenPointsIndex = LOGIC_POINTS_TABLE_START - FIRST_POINT_ROW + 1;

            outputLogicPoints.Indexed((definition, i) =>
            {
                // Lp restarts at 1 from the list position, the pins cell stays empty, Fun is fixed
                // at 250 and Inf is the definition number plus one, e.g. Number 0 gives Inf 1.
                WritePoint(i + 1, "", LOGIC_POINTS_FUN, definition.Number + 1, definition.Description,"LP");
            });
            // With two logic points the counter ends at 511, giving 511 + 7 - 1 = 517, the row of
            // the second point; with none it is 515.
            _lastWrittenRowOfLogicPoints = _writtenPointsIndex + FIRST_POINT_ROW - 1;
        }


        protected static void UpdateRowIndexes(Worksheet worksheet)
        {
            // Renumbers the rows in document order as 1, 2, 3 and so on, which closes the gaps
            // left by RemoveEmptyRows: when rows 1 to 9 all exist and rows 10 to 512 were deleted,
            // the former row 513 becomes row 10.
            var rows = worksheet.Descendants<Row>().ToArray();
            for (uint rowIndex = 0; rowIndex < rows.Length; rowIndex++)
            {
                Row row = rows[rowIndex];
                uint newRowIndex = rowIndex + 1;
                string oldIndex = row.RowIndex.ToString();
                string newIndex = newRowIndex.ToString();

                // Update the references for the rows cells.
                foreach (Cell cell in row.Elements<Cell>())
                {
                    // References are rewritten by replacing the old row number text with the new
                    // one, e.g. F513 becomes F10; column letters hold no digits, so only the row
                    // part changes.
                    cell.CellReference = new StringValue(cell.CellReference.Value.Replace(oldIndex, newIndex));
                }
                row.RowIndex = newRowIndex;
            }
        }

        protected void ClearUnusedPortsSlots(int portsWrittenCounter)
        {
            // For each unused slot, walks its four columns by character code (L to O for the first
            // slot) and its nine rows, emptying each cell and resetting its style to index 0.
            for (int i = portsWrittenCounter; i < _portsConfigTablesPointers.Length; i++)
            {
                for (int column = _portsConfigTablesPointers[i].Item1; column < _portsConfigTablesPointers[i].Item1 + 4; column++)
                {
                    for (uint row = _portsConfigTablesPointers[i].Item2; row < _portsConfigTablesPointers[i].Item2 + 9; row++)
                    {
                        // Turns the character code back into a one-letter column name; this covers
                        // only single-letter columns, and every slot stays within them.
                        var currColumnLetter = Encoding.ASCII.GetString(new byte[] { (byte)column });
                        Cell cell = ExcelHelper.GetCell(_worksheet, currColumnLetter, row);
                        cell.CellValue = new CellValue();
                        cell.DataType = new EnumValue<CellValues>(CellValues.String);
                        cell.StyleIndex = 0;
                    }
                }
            }
        }



        /// <summary>
        /// Writes labels down the slot's first column, with the port name on the top row, and the
        /// matching values two columns to the right, e.g. labels in L and values in N.
        /// </summary>
        protected void WriteCommunicationPortConfigToTable(CommPort portToWrite, char column, uint row)
        {
            if (portToWrite is SerialCommPort serialPort)
            {
                WriteToCell(serialPort.Name, column, row);
                WriteToCell("Protokół:", column, (row + 1));
                WriteToCell("Adres:", column, (row + 2));
                WriteToCell("Prędkość:", column, (row + 3));
                WriteToCell("Parzystość:", column, (row + 4));
                WriteToCell("Bity stopu:", column, (row + 5));
                WriteToCell("Bity danych:", column, (row + 6));

                WriteToCell(serialPort.ProtocolType.Description(), column + 2, (row + 1));
                WriteToCell(serialPort.DevicePhysicalAddress.ToString(), column + 2, (row + 2));
                WriteToCell(serialPort.Bitrate.ToString(), column + 2, (row + 3));
                WriteToCell(serialPort.Parity.Description(), column + 2, (row + 4));
                WriteToCell(serialPort.StopBits.Description(), column + 2, (row + 5));
                WriteToCell(serialPort.DataBits.ToString(), column + 2, (row + 6));

                // A serial table uses only seven of the nine rows, so the two spare rows are
                // tidied into the table's closing style.
                RemoveUnusedCells(column, row);
            }
            if (portToWrite is EthernetCommPort ethernetPort)
            {
                WriteToCell(ethernetPort.Name, column, row);
                WriteToCell("Protokół:", column, (row + 1));
                WriteToCell("Adres:", column, (row + 2));
                WriteToCell("Adres IP:", column, (row + 3));
                WriteToCell("Maska podsieci:", column, (row + 4));
                WriteToCell("Brama domyślna:", column, (row + 5));
                WriteToCell("Port:", column, (row + 6));
                WriteToCell("Adres MAC:", column, (row + 7));
                WriteToCell("Przydzielanie IP:", column, (row + 8));

                WriteToCell(ethernetPort.ProtocolType.Description(), column + 2, (row + 1));
                WriteToCell(ethernetPort.DevicePhysicalAddress.ToString(), column + 2, (row + 2));
                // The stored address values are turned into dotted text by IPAddress.
                WriteToCell(new System.Net.IPAddress(ethernetPort.IPAddr).ToString(), column + 2, (row + 3));
                WriteToCell(new System.Net.IPAddress(ethernetPort.SubnetMask).ToString(), column + 2, (row + 4));
                WriteToCell(new System.Net.IPAddress(ethernetPort.DefaultGateway).ToString(), column + 2, (row + 5));
                WriteToCell(ethernetPort.Port.ToString(), column + 2, (row + 6));
                // PhysicalAddress.ToString gives the MAC as hex digits without separators.
                WriteToCell(new System.Net.NetworkInformation.PhysicalAddress(ethernetPort.MACAddr).ToString(), column + 2, (row + 7));
                WriteToCell(ethernetPort.IpAlloc.Description(), column + 2, (row + 8));
            }
        }


        protected void RemoveUnusedCells(char column, uint row)
        {
            int range = 4;
            // Collects the four cells of the slot's seventh, eighth and ninth rows (offsets 6, 7
            // and 8).
            var cellsToEdit_1 = Enumerable.Range(0, range).Select(i => GetCellWithColumnAndRowIndexes(column + i, (row + 6))).ToArray();
            var cellsToEdit_2 = Enumerable.Range(0, range).Select(i => GetCellWithColumnAndRowIndexes(column + i, (row + 7))).ToArray();
            var cellsToCopy = Enumerable.Range(0, range).Select(i => GetCellWithColumnAndRowIndexes(column + i, (row + 8))).ToArray();

            for (int i = 0; i < range; i++)
            {
                // The last used row takes the styles of the slot's bottom row and keeps its
                // written value, while rows 8 and 9 are emptied and unstyled; the style is copied
                // before the bottom row is reset, and swapping these steps would copy style 0.
                cellsToEdit_1[i].StyleIndex = cellsToCopy[i].StyleIndex;
                cellsToEdit_2[i].CellValue = new CellValue();
                cellsToEdit_2[i].StyleIndex = 0;
                cellsToCopy[i].CellValue = new CellValue();
                cellsToCopy[i].StyleIndex = 0;
            }

        }

        /// <summary>
        /// Column is a character code, so callers can pass a char or a char plus an offset.
        /// </summary>
        protected void WriteToCell(string value, int column, uint row)
        {
            Cell cell = GetCellWithColumnAndRowIndexes(column, row);
            cell.CellValue = new CellValue(value);
            cell.DataType = new EnumValue<CellValues>(CellValues.String);
        }

        protected Cell GetCellWithColumnAndRowIndexes(int column, uint row)
        {
            var currColumnLetter = Encoding.ASCII.GetString(new byte[] { (byte)column });
            return ExcelHelper.GetCell(_worksheet, currColumnLetter, row);
        }

        public void Close()
        {
            if (!_opened)
            {
                throw new InvalidOperationException("Could not close not opened exporter.");
            }

            // The logic table is trimmed before the track table, and both calls use row numbers
            // from before renumbering, because UpdateRowIndexes runs afterwards. With no logic
            // points exported, the first call starts at row 512, so row 512 takes the styles of
            // row 772 and rows 513 to 772, the whole logic table, are removed.
            RemoveEmptyRows(_lastWrittenRowOfLogicPoints, LOGIC_POINTS_TABLE_END);
            RemoveEmptyRows(_lastWrittenRowOfTracks, TRACKS_TABLE_END);

            UpdateRowIndexes(_worksheet);

            // Puts the selection on A1, appended to the worksheet element, before the worksheet
            // part is saved.
            var worksheetVars = new Selection()
            {
                ActiveCell = "A1",
                SequenceOfReferences = new ListValue<StringValue>() { InnerText = "A1" }
            };

            _worksheetPart.Worksheet.Append(worksheetVars);
            _worksheetPart.Worksheet.Save();
            // Later write calls throw until Open is called again.
            _opened = false;
        }

        /// <summary>
        /// Fills columns B to H of one point row: Lp, Fun and Inf as numbers; pins, description and
        /// type as text; and a fixed '-' in the negation column.
        /// </summary>
        protected void WritePoint(int lp, string pins, int fun, int inf, string description, string type = "WE")
        {
            // Example: with the counter at 2 the point lands on row 9.
            Row row = ExcelHelper.GetRow(_worksheet, FIRST_POINT_ROW + _writtenPointsIndex);

            Cell cellWithLp = ExcelHelper.GetCell(row, LP_COLUMN);
            cellWithLp.CellValue = new CellValue(lp);
            cellWithLp.DataType = new EnumValue<CellValues>(CellValues.Number);

            Cell cellWithPins = ExcelHelper.GetCell(row, PINS_COLUMN);
            cellWithPins.CellValue = new CellValue(pins);
            cellWithPins.DataType = new EnumValue<CellValues>(CellValues.String);

            Cell cellWithFun = ExcelHelper.GetCell(row, FUN_COLUMN);
            cellWithFun.CellValue = new CellValue(fun);
            cellWithFun.DataType = new EnumValue<CellValues>(CellValues.Number);

            Cell cellWithInf = ExcelHelper.GetCell(row, INF_COLUMN);
            cellWithInf.CellValue = new CellValue(inf);
            cellWithInf.DataType = new EnumValue<CellValues>(CellValues.Number);

            Cell cellWithDescription = ExcelHelper.GetCell(row, DESCRIPTION_COLUMN);
            cellWithDescription.CellValue = new CellValue(description);
            cellWithDescription.DataType = new EnumValue<CellValues>(CellValues.String);

            Cell cellWithType = ExcelHelper.GetCell(row, TYPE_COLUMN);
            cellWithType.CellValue = new CellValue(type);
            cellWithType.DataType = new EnumValue<CellValues>(CellValues.String);

            Cell cellWithNegation = ExcelHelper.GetCell(row, NEGATION_COLUMN);
            cellWithNegation.CellValue = new CellValue("-");
            cellWithNegation.DataType = new EnumValue<CellValues>(CellValues.String);

            // Advancing here moves the next point one row down and raises the Lp the exporters
            // pass next.
            _writtenPointsIndex++;
        }


        protected virtual void ExportSolvatixTracks(ConfigurationObject confObj)
        {
            string formatPinsNumber;
            foreach (var solvatixModel in confObj.FindChildrenOfType<SOLVATIX_Model>()) {
                // The label number is the model's position among the configuration's direct
                // children of the same type, plus one; a model not found there gets -1, so its
                // label number is 0.
                var solvatixModelIndex = confObj.Children.OfType<SOLVATIX_Model>().ToList().IndexOf(solvatixModel);

                foreach (var track in solvatixModel.Tracks) {
                    // Match never returns null; without a pin pair, Value is empty and the label
                    // ends in a dash, e.g. 'Y1-'.
                    string trackPinsNumber = _pinsNumberRegex.Match(track.Name)?.Value;
                    formatPinsNumber = $"Y{solvatixModelIndex + 1}-{trackPinsNumber}";

                    // Solvatix tracks are the only ones typed as outputs, WY; Fun is the model
                    // address and Inf the track address.
                    WritePoint((int)_writtenPointsIndex + 1, formatPinsNumber, solvatixModel.Address, track.Address, track.Header, "WY");
                }
            }
        }



        protected virtual void ExportMpwTracks(ConfigurationObject confObj)
        {
            string formatPinsNumber;
            foreach (var mpwModel in confObj.FindChildrenOfType<MPW_Model>()) {
                var mpwModelIndex = confObj.Children.OfType<MPW_Model>().ToList().IndexOf(mpwModel);
                // The first two tracks get fixed pin labels; the model needs at least two tracks,
                // or the indexing throws.
                WritePoint((int)_writtenPointsIndex + 1, $"E1Z{mpwModelIndex+1}-1-2", mpwModel.Address, mpwModel.Tracks[0].Address, mpwModel.Tracks[0].Header, "WE");
                WritePoint((int)_writtenPointsIndex + 1, $"E1Z{mpwModelIndex+1}-3-4", mpwModel.Address, mpwModel.Tracks[1].Address, mpwModel.Tracks[1].Header, "WE");

                // Only tracks three to seven take pin numbers from their names; any further tracks
                // are not exported.
                foreach (var track in mpwModel.Tracks.Skip(2).Take(5)) {
                    string trackPinsNumber = _pinsNumberRegex.Match(track.Name)?.Value;
                    formatPinsNumber = $"Z{mpwModelIndex + 1}-{trackPinsNumber}";

                    WritePoint((int)_writtenPointsIndex + 1, formatPinsNumber, mpwModel.Address, track.Address, track.Header, "WE");
                }

            }
        }


        protected virtual void ExportMaiTracks(ConfigurationObject confObj)
        {
            string formatPinsNumber;
            foreach (var maiModel in confObj.FindChildrenOfType<MAI_Model>()) {
                var maiModelIndex = confObj.Children.OfType<MAI_Model>().ToList().IndexOf(maiModel);

                foreach (var track in maiModel.Tracks) {
                    string trackPinsNumber = _pinsNumberRegex.Match(track.Name)?.Value;
                    formatPinsNumber = $"P{maiModelIndex + 1}-{trackPinsNumber}";

                    WritePoint((int)_writtenPointsIndex + 1, formatPinsNumber, maiModel.Address, track.Address, track.Header, "WE");
                }
            }
        }

        protected virtual void ExportMweTracks(ConfigurationObject confObj)
        {
            string formatPinsNumber;
            foreach (var mweModel in confObj.FindChildrenOfType<MWE_Model>()) {
                // Numer ogólny eksportowanego MWE (wybrany na podstawie indeksu MWE).
                var mweModelIndex = confObj.Children.OfType<MWE_Model>().ToList().IndexOf(mweModel);
                // W pętli eksportujemy wszystkie zdarzenia z danego MWE.
                foreach (var track in mweModel.Tracks) {
                    string trackPinsNumber = _pinsNumberRegex.Match(track.Name)?.Value;
                    // Example: a track name containing 3-4 on the second MWE child gives pins
                    // 'A2-3-4'.
                    formatPinsNumber = $"A{mweModelIndex+1}-{trackPinsNumber}";

                    WritePoint((int)_writtenPointsIndex + 1, formatPinsNumber, mweModel.Address, track.Address, track.Header, "WE");
                }
            }
        }

        protected void RemoveEmptyRows(uint from, uint to)
        {
            // from is the last written row and to the table's end row; e.g. with tracks ending on
            // row 9, row 9 takes the styles of row 512 and rows 10 to 512 are removed.
            var sheetData = _worksheet.GetFirstChild<SheetData>();
            Row rowWithLastPoint = ExcelHelper.GetRow(_worksheet, to);
            Row existingLogicPointRow = ExcelHelper.GetRow(_worksheet, from);
            if (existingLogicPointRow is null) {
                //means we didnt generete any logic points
                return;
            }
            //This action is to remove "logicPointRowCellCollection" in the spreadsheet,
            //with which the title row and the row with the last logic point have no
            //conflicts with styles and are different from the rows with logic points.
            ForEach.Double(rowWithLastPoint.Elements<Cell>(), existingLogicPointRow.Elements<Cell>(),
                (cellFromLast, cellFromLastPoint) =>
                {
                    // Cells are paired in element order, so a cell takes the style of the cell at
                    // the same position in the end row.
                    cellFromLastPoint.StyleIndex = cellFromLast.StyleIndex;
                }
            );


            // Materialised with ToList before removal, so deleting rows does not disturb the
            // enumeration; rows after from, up to and including to, are removed.
            var rowsWithEmptyPoints = sheetData.Elements<Row>().Where(r => r.RowIndex > from && r.RowIndex <= to).ToList();
            foreach (var row in rowsWithEmptyPoints) {
                row.Remove();
            }
        }

        #region Dispose pattern
        /// <summary>
        /// Dispose closes the exporter when it is open, which saves the sheet. Close resets
        /// _opened, so a manual Close followed by Dispose doesn't close again.
        /// </summary>
        public void Dispose()
        {
            if (_opened)
            {
                Close();
            }
            // The package is released even after a manual Close, which saves it but does not
            // dispose it.
            _spreadSheet?.Dispose();
        }
        #endregion
    }
}
