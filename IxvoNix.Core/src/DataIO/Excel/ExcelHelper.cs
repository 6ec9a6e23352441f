/*
 * Looks up worksheet parts, rows and cells in an Open XML spreadsheet, and returns null when no
 * sheet, row or cell matches the request.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Linq;

namespace IxvoNix.Core.DataIO.Excel
{
    public static class ExcelHelper
    {
        public static WorksheetPart GetWorksheetPartByName(SpreadsheetDocument document, string sheetName)
        {
            // Sheet names are compared case-insensitively, so "data" finds a sheet named "Data";
            // if several match, the first one is used.
            var sheets = document.WorkbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().Where(s => string.Equals(s.Name, sheetName, System.StringComparison.OrdinalIgnoreCase));
            if (sheets.Count() == 0)
            {
                return null;
            }

            // The sheet's Id is a relationship id, and GetPartById resolves it to the part that
            // holds the sheet's contents.
            string relationshipId = sheets.First().Id.Value;
            WorksheetPart result = document.WorkbookPart.GetPartById(relationshipId) as WorksheetPart;

            return result;
        }

        public static Cell GetCell(Worksheet worksheet, string columnName, uint rowIndex)
        {
            Row row = GetRow(worksheet, rowIndex);
            if (row == null)
            {
                return null;
            }

            // A cell is matched by its full reference, the column letters joined to the row number
            // and compared case-insensitively, so column "b" with row 4 finds "B4".
            return row.Elements<Cell>().Where(c => string.Compare(c.CellReference.Value, columnName + rowIndex, true) == 0).FirstOrDefault();
        }

        public static Cell GetCell(Row row, string columnName)
        {
            // The row number comes from row.RowIndex, so the cell must belong to that row to be
            // found.
            return row.Elements<Cell>().Where(c => string.Compare(c.CellReference.Value, columnName + row.RowIndex, true) == 0).FirstOrDefault();
        }

        public static Row GetRow(Worksheet worksheet, uint rowIndex)
        {
            // The SheetData rows are scanned in order, and the first row whose RowIndex equals
            // rowIndex is returned.
            return worksheet.GetFirstChild<SheetData>().Elements<Row>().Where(r => r.RowIndex == rowIndex).FirstOrDefault();
        }
    }
}
