/*
 * Builds an .xlsx workbook with one sheet from column definitions and items, then writes it to
 * disk. The header row goes in row 0 in bold. Each item fills one row from row 1 on, with each
 * cell's value taken from its column's selector. Columns are then auto-sized and the file is
 * written. Values are mapped to cells by runtime type, and DateTime values get a date format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Chartplanner.Helper.Utils.Excel
{
  internal static class ExcelCreator
  {
    public static void CreateExcelFile<T>(string filePath, IList<ExcelColumn<T>> columns, IList<T> items)
    {
      var workbook = new XSSFWorkbook();
      var sheet = workbook.CreateSheet("Passage Planning");

      CreateHeaderRow(columns, sheet, workbook);
      CreateItemRows(columns, items, sheet, workbook);

      for (var colIndex = 0; colIndex < columns.Count; colIndex++)
      {
        // Runs after all rows exist, because auto-sizing measures the cells already present.
        sheet.AutoSizeColumn(colIndex);
      }

      // FileMode.Create overwrites an existing file. Because every row is built before this stream
      // opens, an unsupported value type throws before any file is touched.
      using (var fileStream = new FileStream(filePath, FileMode.Create))
      {
        workbook.Write(fileStream, false);
      }
    }

    private static void CreateHeaderRow<T>(IList<ExcelColumn<T>> columns, ISheet sheet, IWorkbook workbook)
    {
      var font = GetFont(workbook, true);

      var style = workbook.CreateCellStyle();
      style.SetFont(font);

      var headerRow = sheet.CreateRow(0);
      for (var index = 0; index < columns.Count; index++)
      {
        var column = columns[index];
        CreateCell(headerRow, index, column.Header, style);
      }
    }

    private static void CreateItemRows<T>(IList<ExcelColumn<T>> columns, IList<T> items, ISheet sheet, IWorkbook workbook)
    {
      var font = GetFont(workbook, false);

      // Styles are created once per call and shared by every cell rather than one per cell, which
      // would multiply styles stored in the workbook.
      var style = workbook.CreateCellStyle();
      style.SetFont(font);

      var dateStyle = workbook.CreateCellStyle();
      dateStyle.SetFont(font);
      // Excel stores dates as numbers; without this format a DateTime cell would display as a
      // plain serial number.
      dateStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy");

      for (var rowIndex = 0; rowIndex < items.Count; rowIndex++)
      {
        var item = items[rowIndex];
        // Offset by one because row 0 holds the headers: item 0 goes to row 1.
        var row = sheet.CreateRow(rowIndex + 1);
        for (var colIndex = 0; colIndex < columns.Count; colIndex++)
        {
          var value = columns[colIndex].GetValue(item);
          CreateCell(row, colIndex, value, value is DateTime ? dateStyle : style);
        }
      }
    }

    private static IFont GetFont(IWorkbook workbook, bool isBold)
    {
      var font = workbook.CreateFont();
      font.IsBold = isBold;
      return font;
    }

    private static void CreateCell(IRow row, int cellIndex, object value, ICellStyle style)
    {
      var cell = row.CreateCell(cellIndex);

      // A null value leaves the cell blank but still styled.
      if (value != null)
      {
        SetCellValue(cell, value);
      }

      cell.CellStyle = style;
    }

    private static void SetCellValue(ICell cell, object value)
    {
      switch (value)
      {
        case bool b:
          cell.SetCellValue(b);
          break;
        case string s:
          cell.SetCellValue(s);
          break;
        case double d:
          cell.SetCellValue(d);
          break;
        case decimal dec:
          // Converting decimal to double can lose digits beyond about 15 significant figures.
          cell.SetCellValue((double)dec);
          break;
        case int i:
          cell.SetCellValue(i);
          break;
        case float f:
          cell.SetCellValue(f);
          break;
        case DateTime dt:
          cell.SetCellValue(dt);
          break;
        // Any other type, such as long or DateTimeOffset, aborts the whole export.
        default:
          throw new NotSupportedException(
            $"Type '{value.GetType().Name}' is not supported in Excel. The only supported types are: {string.Join(", ", "string", "double", "decimal", "int", "float", "bool", "DateTime")}");
      }
    }
  }
}
