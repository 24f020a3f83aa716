/*
 * Moves data between typed object lists and DataTables by reflection, and writes a DataTable to an
 * .xls workbook through MyXls. ToList fills new objects from rows by matching property names to
 * column names. ToDataTable does the reverse, optionally renaming and filtering columns through a
 * display-name map. Both export methods follow the same flow: fill the document properties, write
 * captions in row 1 for column names they recognise, write each data row from row 2 with a cell
 * kind chosen by the value's runtime type, then set the target name and save. The two exports
 * differ only in which column names get a caption.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using org.in2bits.MyXls;
using System.Windows;

namespace CaldeRia.Utility
{
    /// <summary>
    /// Extension methods require a static, non-nested, non-generic class. Callers use them as
    /// table.ToList&lt;T&gt;() and list.ToDataTable().
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// Builds one new TResult per row and sets only the public properties whose name matches a
        /// column. Extra columns are ignored. A property with no column keeps the value its
        /// parameterless constructor gave it. An empty table gives an empty list.
        /// </summary>
        public static List<TResult> ToList<TResult>(this DataTable dt) where TResult : class, new()
        {
            List<PropertyInfo> properties = new List<PropertyInfo>();
            Type t = typeof(TResult);
            // The matching property list is built once from the type and then reused for every
            // row, instead of looking up columns again for each row.
            Array.ForEach<PropertyInfo>(t.GetProperties(), p => { if (dt.Columns.IndexOf(p.Name) != -1) properties.Add(p); });
            List<TResult> instances = new List<TResult>();

            foreach (DataRow row in dt.Rows)
            {
                TResult instance = new TResult();
                // DBNull cells are skipped, so the property keeps its constructed value. SetValue
                // needs the cell's runtime type to be assignable to the property type, otherwise
                // it throws ArgumentException; for example, an Int64 cell going into an int
                // property throws.
                properties.ForEach(p => { if (row[p.Name] != DBNull.Value) p.SetValue(instance, row[p.Name], null); });
                instances.Add(instance);
            }
            return instances;
        }

        /// <summary>
        /// Creates the columns first and then adds one row per list item. A null list throws when
        /// the foreach starts; an empty list gives a table with columns but no rows.
        /// </summary>
        public static DataTable ToDataTable<TResult>(this List<TResult> value, Dictionary<string, string> dispalyName = null) where TResult : class
        {
            List<PropertyInfo> pList = new List<PropertyInfo>();
            Type type = typeof(TResult);
            DataTable dt = new DataTable();
            // With no map, every public property becomes a column under its own name.
            if (dispalyName == null)
            {
                // DataTable columns cannot take Nullable<T>, so a nullable property gets a column
                // of its underlying type.
                Array.ForEach<PropertyInfo>(type.GetProperties(), p => { pList.Add(p); dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType); });
            }
            else
            {
                // With a map, only properties named as keys are kept, and each column takes the
                // map's value as its name. For example, {"taskName":"Name"} gives a single column
                // called Name. Two keys mapping to the same value make Columns.Add throw
                // DuplicateNameException.
                Array.ForEach<PropertyInfo>(type.GetProperties(), p => { if (dispalyName.ContainsKey(p.Name)) { pList.Add(p); dt.Columns.Add(dispalyName[p.Name], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType); } });
            }
            foreach (TResult item in value)
            {
                DataRow row = dt.NewRow();
                if (dispalyName == null)
                {
                    // A DataRow cell takes DBNull.Value, not null, for a missing value.
                    pList.ForEach(p => { row[p.Name] = p.GetValue(item, null) ?? DBNull.Value; });
                }
                else
                {
                    // The cell is addressed by the same display name used when its column was
                    // created, so pList and the map stay in step.
                    pList.ForEach(p => { row[dispalyName[p.Name]] = p.GetValue(item, null) ?? DBNull.Value; });
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// Writes dtSource to a workbook saved as strFileName. MyXls rows and columns are 1-based,
        /// so a column with Ordinal 0 goes to sheet column 1.
        /// </summary>
        public static  void OutSceneDataToExcel(DataTable dtSource, string strFileName)
        {
            string _fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            XlsDocument xls = new XlsDocument(); //新建Excel
            xls.FileName = _fileName;
            // The document properties are fixed literals and are the same for every export.
            xls.SummaryInformation.Author = "docauthor";//文件作者
            xls.SummaryInformation.NameOfCreatingApplication = "report tool";//应用程序名称
            xls.SummaryInformation.LastSavedBy = "LastSavedBy";//文件保存者
            xls.SummaryInformation.Comments = "Comments";//备注
            xls.SummaryInformation.Title = "title";//标题
            xls.SummaryInformation.Subject = "Subject";//主题
            xls.DocumentSummaryInformation.Company = "company";//公司
            Worksheet sheet = xls.Workbook.Worksheets.Add("Sheet1");
            Cells cell = sheet.Cells;//Excel 单元集合
            foreach (DataColumn column in dtSource.Columns)
            {
                // Captions are chosen by exact, case-sensitive column name. Columns named by a
                // ToDataTable display map get a caption only if those names equal one of these
                // cases. Any unmatched column gets no cell in row 1.
                switch (column.ColumnName)
                {
                    case "taskType":
                        Cell taskTypeHeader = cell.Add(1, column.Ordinal + 1, "文件类型");
                        taskTypeHeader.Font.FontFamily = FontFamilies.Roman;
                        taskTypeHeader.Font.Bold = true;
                        break;
                    case "taskName":
                        Cell taskNameHeader = cell.Add(1, column.Ordinal + 1, "文件名称");
                        taskNameHeader.Font.FontFamily = FontFamilies.Roman;
                        taskNameHeader.Font.Bold = true;
                        break;
                    case "currStatusLable":
                        Cell currStatusLableHeader = cell.Add(1, column.Ordinal + 1, "文件状态");
                        currStatusLableHeader.Font.FontFamily = FontFamilies.Roman;
                        currStatusLableHeader.Font.Bold = true;
                        break;
                    case "RenderProgress":
                        Cell renderProgressHeader = cell.Add(1, column.Ordinal + 1, " 渲染进度");
                        renderProgressHeader.Font.FontFamily = FontFamilies.Roman;
                        renderProgressHeader.Font.Bold = true;
                        break;
                    case "taskTimeLeftSum":
                        Cell taskTimeLeftSumHeader = cell.Add(1, column.Ordinal + 1, " 剩余时间(余时)");
                        taskTimeLeftSumHeader.Font.FontFamily = FontFamilies.Roman;
                        taskTimeLeftSumHeader.Font.Bold = true;
                        break;

                    case "failedJobNum":
                        Cell failedJobNumHeader = cell.Add(1, column.Ordinal + 1, "错帧");
                        failedJobNumHeader.Font.FontFamily = FontFamilies.Roman;
                        failedJobNumHeader.Font.Bold = true;
                        break;

                    case "cpuUsage":
                        Cell cpuUsageHeader = cell.Add(1, column.Ordinal + 1, "CPU用量（核时）");
                        cpuUsageHeader.Font.FontFamily = FontFamilies.Roman;
                        cpuUsageHeader.Font.Bold = true;
                        break;

                    case "timedifference":
                        Cell timedifferenceHeader = cell.Add(1, column.Ordinal + 1, "耗时");
                        timedifferenceHeader.Font.FontFamily = FontFamilies.Roman;
                        timedifferenceHeader.Font.Bold = true;
                        break;

                    case "nodeNumber":
                        Cell nodeNumberHeader = cell.Add(1, column.Ordinal + 1, "台数");
                        nodeNumberHeader.Font.FontFamily = FontFamilies.Roman;
                        nodeNumberHeader.Font.Bold = true;
                        break;
                    case "startTime":
                        Cell startTimeHeader = cell.Add(1, column.Ordinal + 1, "开始时间");
                        startTimeHeader.Font.FontFamily = FontFamilies.Roman;
                        startTimeHeader.Font.Bold = true;
                        break;
                    case "endTime":
                        Cell endTimeHeader = cell.Add(1, column.Ordinal + 1, "完成时间");
                        endTimeHeader.Font.FontFamily = FontFamilies.Roman;
                        endTimeHeader.Font.Bold = true;
                        break;
                }
            }
            // A single XF format is created per document and shared by every date cell, so all
            // dates display as yyyy-mm-dd.
            XF xf = xls.NewXF();
            xf.Format = "yyyy-mm-dd";
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                for (int j = 0; j < dtSource.Columns.Count; j++)
                {
                    // Row 1 holds the captions, so table row i goes to sheet row i + 2. For
                    // example, the first data row (i = 0) lands in row 2, at column j + 1.
                    int rowIndex = i + 2;
                    int colIndex = j + 1;
                    // Each value is turned into text and parsed back by type below. DBNull gives
                    // an empty string here.
                    string cellText = dtSource.Rows[i][j].ToString();
                    // The branch is chosen by the full name of the cell value's runtime type, not
                    // by the column's DataType.
                    switch (dtSource.Rows[i][j].GetType().ToString())
                    {
                        case "System.String": //字符串类型 
                            cell.Add(rowIndex, colIndex, cellText);
                            break;
                        case "System.DateTime": //日期类型
                            DateTime dateV;
                            // ToString and TryParse both use the current culture. A failed parse
                            // leaves DateTime.MinValue, and that value is what gets written.
                            DateTime.TryParse(cellText, out dateV);
                            cell.Add(rowIndex, colIndex, dateV, xf);
                            break;
                        case "System.Boolean": //布尔型
                            bool boolV = false;
                            Boolean.TryParse(cellText, out boolV);
                            cell.Add(rowIndex, colIndex, boolV);
                            break;
                        case "System.Int16": //整型
                        case "System.Int32":
                        case "System.Int64":
                        case "System.Byte":
                            // Int16, Int32, Int64 and Byte are all written as int. Any parse
                            // failure writes 0.
                            int intV = 0;
                            int.TryParse(cellText, out intV);
                            cell.Add(rowIndex, colIndex, intV);
                            break;
                        case "System.Decimal": //浮点型
                        case "System.Double":
                            // Decimal and Double are both written as double. A failed parse writes
                            // 0.
                            double doubV = 0;
                            double.TryParse(cellText, out doubV);
                            cell.Add(rowIndex, colIndex, doubV);
                            break;
                        case "System.DBNull": //空值处理
                            cell.Add(rowIndex, colIndex, null);
                            break;
                        default:
                            // Any other runtime type, such as Single or Guid, gets a cell with a
                            // null value, the same as DBNull.
                            cell.Add(rowIndex, colIndex, null);
                            break;
                    }
                }
            }

            //Save
            xls.FileName = strFileName;
            // Runs only after every cell is written, and stores the workbook under the name
            // assigned just above.
            xls.Save();
        }
        /// <summary>
        /// Follows the same flow and cell rules as OutSceneDataToExcel. Only the set of column
        /// names that receive a caption differs.
        /// </summary>
        public static void OutDataToExcel(DataTable dtSource, string strFileName)
        {
            string _fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            XlsDocument xls = new org.in2bits.MyXls.XlsDocument(); //新建Excel
            xls.FileName = _fileName;
            xls.SummaryInformation.Author = "docauthor";//文件作者
            xls.SummaryInformation.NameOfCreatingApplication = "report tool";//应用程序名称
            xls.SummaryInformation.LastSavedBy = "LastSavedBy";//文件保存者
            xls.SummaryInformation.Comments = "Comments";//备注
            xls.SummaryInformation.Title = "title";//标题
            xls.SummaryInformation.Subject = "Subject";//主题
            xls.DocumentSummaryInformation.Company = "company";//公司
            Worksheet sheet = xls.Workbook.Worksheets.Add("Sheet1");
            Cells cell = sheet.Cells;//Excel 单元集合
            foreach (DataColumn column in dtSource.Columns)
            {
                // Only these six exact, case-sensitive names get a bold caption in row 1; other
                // columns get no header cell.
                switch (column.ColumnName)
                {

                    case "jobNo":
                        Cell jobNoHeader = cell.Add(1, column.Ordinal + 1, "作业号");
                        jobNoHeader.Font.FontFamily = FontFamilies.Roman;
                        jobNoHeader.Font.Bold = true;
                        break;
                    case "jobStatusName":
                        Cell jobStatusNameHeader = cell.Add(1, column.Ordinal + 1, "作业状态");
                        jobStatusNameHeader.Font.FontFamily = FontFamilies.Roman;
                        jobStatusNameHeader.Font.Bold = true;
                        break;
                    case "frameStart":
                        Cell frameStartHeader = cell.Add(1, column.Ordinal + 1, "帧号");
                        frameStartHeader.Font.FontFamily = FontFamilies.Roman;
                        frameStartHeader.Font.Bold = true;
                        break;
                    case "cpuUsage":
                        Cell cpuUsageHeader = cell.Add(1, column.Ordinal + 1, "CPU用量(核时)");
                        cpuUsageHeader.Font.FontFamily = FontFamilies.Roman;
                        cpuUsageHeader.Font.Bold = true;
                        break;

                    case "timedifference":
                        Cell timedifferenceHeader = cell.Add(1, column.Ordinal + 1, "耗时");
                        timedifferenceHeader.Font.FontFamily = FontFamilies.Roman;
                        timedifferenceHeader.Font.Bold = true;
                        break;

                    case "money":
                        Cell moneyHeader = cell.Add(1, column.Ordinal + 1, "花费");
                        moneyHeader.Font.FontFamily = FontFamilies.Roman;
                        moneyHeader.Font.Bold = true;
                        break;                
                }
            }
            XF xf = xls.NewXF();
            xf.Format = "yyyy-mm-dd";
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                for (int j = 0; j < dtSource.Columns.Count; j++)
                {
                    // Data starts at row 2 under the caption row. Table cell (0, 0) becomes sheet
                    // cell (2, 1).
                    int rowIndex = i + 2;
                    int colIndex = j + 1;
                    string cellText = dtSource.Rows[i][j].ToString();
                    // Dispatches on the value's runtime type name, as in the scene export.
                    // Null-like and unlisted types fall through to an empty cell.
                    switch (dtSource.Rows[i][j].GetType().ToString())
                    {
                        case "System.String": //字符串类型 
                            cell.Add(rowIndex, colIndex, cellText);
                            break;
                        case "System.DateTime": //日期类型
                            DateTime dateV;
                            DateTime.TryParse(cellText, out dateV);
                            cell.Add(rowIndex, colIndex, dateV, xf);
                            break;
                        case "System.Boolean": //布尔型
                            bool boolV = false;
                            Boolean.TryParse(cellText, out boolV);
                            cell.Add(rowIndex, colIndex, boolV);
                            break;
                        case "System.Int16": //整型
                        case "System.Int32":
                        case "System.Int64":
                        case "System.Byte":
                            int intV = 0;
                            int.TryParse(cellText, out intV);
                            cell.Add(rowIndex, colIndex, intV);
                            break;
                        case "System.Decimal": //浮点型
                        case "System.Double":
                            double doubV = 0;
                            double.TryParse(cellText, out doubV);
                            cell.Add(rowIndex, colIndex, doubV);
                            break;
                        case "System.DBNull": //空值处理
                            cell.Add(rowIndex, colIndex, null);
                            break;
                        default:
                            cell.Add(rowIndex, colIndex, null);
                            break;
                    }
                }
            }

            //Save
            xls.FileName = strFileName;
            // Saves the workbook only after all header and data cells have been added.
            xls.Save();
        }

    }
}
