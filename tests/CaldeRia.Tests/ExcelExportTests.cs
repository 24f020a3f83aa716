/*
 * Tests the spreadsheet export helpers. Each export test writes a small DataTable to a temporary
 * .xls file, reads the first sheet back with NPOI, checks the header and data cells, then deletes
 * the file. The list test checks the DataTable that list conversion returns, with and without
 * column names.
 */
using System;
using System.Data;
using System.IO;
using CaldeRia.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace CaldeRia.Tests
{
    public class ExcelExportTests
    {
        /// <summary>
        /// Loads the file as a binary-format workbook and returns its first sheet. The workbook is
        /// built from the stream before the using block closes it.
        /// </summary>
        private static ISheet ReadBack(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return new HSSFWorkbook(stream).GetSheetAt(0);
            }
        }

        [Fact]
        public void SceneListExportWritesHeadersAndTypedValues()
        {
            DataTable table = new DataTable();
            table.Columns.Add("taskName", typeof(string));
            table.Columns.Add("failedJobNum", typeof(int));
            table.Columns.Add("cpuUsage", typeof(double));
            table.Columns.Add("startTime", typeof(DateTime));
            table.Columns.Add("note", typeof(string));
            table.Rows.Add("scene.max", 3, 1.5, new DateTime(2026, 1, 2), DBNull.Value);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");

            ExcelHelper.OutSceneDataToExcel(table, file);

            ISheet sheet = ReadBack(file);
            IRow header = sheet.GetRow(0);
            Assert.Equal("文件名称", header.GetCell(0).StringCellValue);
            Assert.True(header.GetCell(0).CellStyle.GetFont(sheet.Workbook).IsBold);
            // The fifth column gets no header cell. The test expects a missing header there, yet a
            // blank cell in the data row for its DBNull value.
            Assert.Null(header.GetCell(4));
            IRow row = sheet.GetRow(1);
            Assert.Equal("scene.max", row.GetCell(0).StringCellValue);
            Assert.Equal(3, row.GetCell(1).NumericCellValue);
            Assert.Equal(1.5, row.GetCell(2).NumericCellValue);
            Assert.Equal(new DateTime(2026, 1, 2), row.GetCell(3).DateCellValue);
            // The date must come back as a real date cell with this display format, not as text.
            Assert.Equal("yyyy-mm-dd", row.GetCell(3).CellStyle.GetDataFormatString());
            Assert.Equal(CellType.Blank, row.GetCell(4).CellType);
            File.Delete(file);
        }

        /// <summary>
        /// The nullable int property shows how conversion treats Nullable&lt;int&gt;: the column
        /// type is expected to be plain int, and nulls become DBNull.
        /// </summary>
        private class ExportRow
        {
            public string jobNo { get; set; }
            public int? frame { get; set; }
        }

        [Fact]
        public void ListToTableTakesNullValues()
        {
            var list = new System.Collections.Generic.List<ExportRow> { new ExportRow { jobNo = null, frame = null }, new ExportRow { jobNo = "J-2", frame = 5 } };

            DataTable all = ExcelHelper.ToDataTable(list);
            // The dictionary maps property names to column names, so cells are looked up below by
            // the mapped names.
            DataTable named = ExcelHelper.ToDataTable(list, new System.Collections.Generic.Dictionary<string, string> { { "jobNo", "作业号" }, { "frame", "帧号" } });

            Assert.Equal(typeof(int), all.Columns["frame"].DataType);
            Assert.Equal(DBNull.Value, all.Rows[0]["jobNo"]);
            Assert.Equal(DBNull.Value, named.Rows[0]["帧号"]);
            Assert.Equal(5, named.Rows[1]["帧号"]);
        }

        [Fact]
        public void JobCostExportWritesJobHeaders()
        {
            DataTable table = new DataTable();
            table.Columns.Add("jobNo", typeof(string));
            table.Columns.Add("money", typeof(decimal));
            table.Rows.Add("J-1", 12.25m);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");

            ExcelHelper.OutDataToExcel(table, file);

            ISheet sheet = ReadBack(file);
            Assert.Equal("作业号", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("J-1", sheet.GetRow(1).GetCell(0).StringCellValue);
            // The decimal column must be written as a numeric cell, so 12.25m reads back as the
            // double 12.25.
            Assert.Equal(12.25, sheet.GetRow(1).GetCell(1).NumericCellValue);
            File.Delete(file);
        }
    }
}
