// Stands in for the in-house ExcelUtility library (not in the tree): fills an Excel template with
// formatters and saves the workbook, on NPOI. In the template, "$[Tag]" inside a cell's text is
// replaced by a part formatter's value, a cell whose text is "$Tag" takes a cell formatter's value,
// and the row holding "$Key" of a table formatter is repeated for each item, its "$Column" cells
// taking the item's values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelUtility.Base;
using NPOI.SS.UserModel;

namespace ExcelUtility
{
    public static class Export
    {
        /// <summary>
        /// Fills sheetName of the template (the first sheet when the workbook has none of that
        /// name) and saves it to saveFile, or to a file the user picks when saveFile is null.
        /// Returns the saved file, or "" when the user cancels.
        /// </summary>
        public static string ToExcelWithTemplate(string templateFile, string sheetName, SheetFormatterContainer container, string saveFile = null)
        {
            if (saveFile == null)
            {
                using (var dialog = new SaveFileDialog { Filter = "Excel(*" + Path.GetExtension(templateFile) + ")|*" + Path.GetExtension(templateFile), FileName = Path.GetFileName(templateFile) })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return "";
                    saveFile = dialog.FileName;
                }
            }
            IWorkbook workbook;
            using (var input = new FileStream(templateFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                workbook = WorkbookFactory.Create(input);
            ISheet sheet = workbook.GetSheet(sheetName) ?? workbook.GetSheetAt(0);
            foreach (IFormatterBuilder builder in container.Builders)
                builder.Apply(sheet);
            using (var output = new FileStream(saveFile, FileMode.Create, FileAccess.Write))
                workbook.Write(output);
            return saveFile;
        }

        internal static IEnumerable<ICell> Cells(ISheet sheet)
        {
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                    continue;
                foreach (ICell cell in row.Cells.Where(c => c.CellType == CellType.String).ToList())
                    yield return cell;
            }
        }

        internal static void SetValue(ICell cell, object value)
        {
            if (value is double || value is int || value is long || value is decimal || value is float)
                cell.SetCellValue(Convert.ToDouble(value));
            else
                cell.SetCellValue(value == null ? "" : value.ToString());
        }
    }
}

namespace ExcelUtility.Base
{
    public interface IFormatterBuilder
    {
        void Apply(ISheet sheet);
    }

    /// <summary>The formatters of one sheet, applied in the order they were appended.</summary>
    public class SheetFormatterContainer
    {
        internal readonly List<IFormatterBuilder> Builders = new List<IFormatterBuilder>();

        public void AppendFormatterBuilder(IFormatterBuilder builder)
        {
            Builders.Add(builder);
        }
    }

    /// <summary>Replaces "$[Tag]" inside cell texts.</summary>
    public class PartFormatterBuilder : IFormatterBuilder
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PartFormatterBuilder AddFormatter(string tag, object value)
        {
            values[tag] = value;
            return this;
        }

        public void Apply(ISheet sheet)
        {
            foreach (ICell cell in Export.Cells(sheet))
            {
                string text = cell.StringCellValue;
                foreach (var pair in values)
                    text = text.Replace("$[" + pair.Key + "]", pair.Value?.ToString() ?? "");
                if (text != cell.StringCellValue)
                    cell.SetCellValue(text);
            }
        }
    }

    /// <summary>Gives a cell whose text is "$Tag" the value of Tag.</summary>
    public class CellFormatterBuilder : IFormatterBuilder
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public CellFormatterBuilder AddFormatter(string tag, object value)
        {
            values[tag] = value;
            return this;
        }

        public void Apply(ISheet sheet)
        {
            foreach (ICell cell in Export.Cells(sheet))
            {
                string text = cell.StringCellValue.Trim();
                if (text.StartsWith("$") && values.TryGetValue(text.Substring(1), out object value))
                    Export.SetValue(cell, value);
            }
        }
    }

    /// <summary>Repeats the row that holds "$Key" once per item, filling its "$Column" cells.</summary>
    public class TableFormatterBuilder<T> : IFormatterBuilder
    {
        private readonly IEnumerable<T> items;
        private readonly string key;
        private readonly Dictionary<string, Func<T, object>> columns = new Dictionary<string, Func<T, object>>();

        public TableFormatterBuilder(IEnumerable<T> items, string key)
        {
            this.items = items;
            this.key = key;
        }

        public TableFormatterBuilder<T> AddFormatters(Dictionary<string, Func<T, object>> formatters)
        {
            foreach (var pair in formatters)
                columns[pair.Key] = pair.Value;
            return this;
        }

        public void Apply(ISheet sheet)
        {
            ICell keyCell = Export.Cells(sheet).FirstOrDefault(c => c.StringCellValue.Trim() == "$" + key);
            if (keyCell == null)
                return;
            int templateRow = keyCell.RowIndex;
            List<T> list = (items ?? Enumerable.Empty<T>()).ToList();
            if (list.Count > 1 && templateRow < sheet.LastRowNum)
                sheet.ShiftRows(templateRow + 1, sheet.LastRowNum, list.Count - 1);
            for (int i = 1; i < list.Count; i++)
                sheet.GetRow(templateRow).CopyRowTo(templateRow + i);
            for (int i = 0; i < list.Count; i++)
            {
                foreach (ICell cell in sheet.GetRow(templateRow + i).Cells.Where(c => c.CellType == CellType.String).ToList())
                {
                    string text = cell.StringCellValue.Trim();
                    if (text.StartsWith("$") && columns.TryGetValue(text.Substring(1), out Func<T, object> column))
                        Export.SetValue(cell, column(list[i]));
                }
            }
            if (list.Count == 0)
                sheet.RemoveRow(sheet.GetRow(templateRow));
        }
    }
}
