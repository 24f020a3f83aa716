// Stand-in for the org.in2bits.MyXls library, which no package registry serves: only the members
// that CaldeRia's ExcelHelper calls. The document is kept in memory and written as a real .xls
// (BIFF8) workbook through NPOI on Save.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace org.in2bits.MyXls
{
    public class XlsDocument
    {
        private readonly List<XF> xfs = new List<XF>();

        public XlsDocument()
        {
            SummaryInformation = new SummaryInformation();
            DocumentSummaryInformation = new DocumentSummaryInformation();
            Workbook = new Workbook();
        }

        /// <summary>
        /// Path of the file that Save writes; a relative name is taken from the current directory.
        /// </summary>
        public string FileName { get; set; }

        public SummaryInformation SummaryInformation { get; private set; }

        public DocumentSummaryInformation DocumentSummaryInformation { get; private set; }

        public Workbook Workbook { get; private set; }

        /// <summary>
        /// A new cell format of this document.
        /// </summary>
        public XF NewXF()
        {
            XF xf = new XF();
            xfs.Add(xf);
            return xf;
        }

        public void Save()
        {
            HSSFWorkbook book = new HSSFWorkbook();
            book.CreateInformationProperties();
            book.SummaryInformation.Author = SummaryInformation.Author;
            book.SummaryInformation.ApplicationName = SummaryInformation.NameOfCreatingApplication;
            book.SummaryInformation.LastAuthor = SummaryInformation.LastSavedBy;
            book.SummaryInformation.Comments = SummaryInformation.Comments;
            book.SummaryInformation.Title = SummaryInformation.Title;
            book.SummaryInformation.Subject = SummaryInformation.Subject;
            book.DocumentSummaryInformation.Company = DocumentSummaryInformation.Company;

            Dictionary<XF, ICellStyle> xfStyles = new Dictionary<XF, ICellStyle>();
            foreach (XF xf in xfs)
            {
                ICellStyle style = book.CreateCellStyle();
                // Only an XF's number format reaches the file here, unlike MyXls, whose XF also
                // carries alignment, borders and fill.
                style.DataFormat = book.CreateDataFormat().GetFormat(xf.Format);
                xfStyles.Add(xf, style);
            }
            foreach (Worksheet worksheet in Workbook.Worksheets)
            {
                ISheet sheet = book.CreateSheet(worksheet.Name);
                foreach (Cell cell in worksheet.Cells)
                {
                    IRow row = sheet.GetRow(cell.Row - 1) ?? sheet.CreateRow(cell.Row - 1);
                    ICell target = row.CreateCell(cell.Column - 1);
                    WriteValue(target, cell.Value);
                    if (cell.XF != null)
                        target.CellStyle = xfStyles[cell.XF];
                    // Only Bold and the Roman family of a cell's Font are written, with Roman
                    // mapped to Times New Roman. This differs from MyXls, whose Font also carries
                    // size, italics and colour.
                    if (cell.Font.Bold || cell.Font.FontFamily == FontFamilies.Roman)
                    {
                        IFont font = book.CreateFont();
                        font.IsBold = cell.Font.Bold;
                        if (cell.Font.FontFamily == FontFamilies.Roman)
                            font.FontName = "Times New Roman";
                        ICellStyle style = book.CreateCellStyle();
                        if (cell.XF != null)
                            style.CloneStyleFrom(xfStyles[cell.XF]);
                        style.SetFont(font);
                        target.CellStyle = style;
                    }
                }
            }
            using (FileStream stream = new FileStream(Path.GetFullPath(FileName), FileMode.Create, FileAccess.Write))
            {
                book.Write(stream);
            }
        }

        private static void WriteValue(ICell target, object value)
        {
            if (value == null)
                return;
            if (value is string)
                target.SetCellValue((string)value);
            else if (value is DateTime)
                target.SetCellValue((DateTime)value);
            else if (value is bool)
                target.SetCellValue((bool)value);
            else
                target.SetCellValue(Convert.ToDouble(value));
        }
    }

    public class SummaryInformation
    {
        public string Author { get; set; }
        public string NameOfCreatingApplication { get; set; }
        public string LastSavedBy { get; set; }
        public string Comments { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
    }

    public class DocumentSummaryInformation
    {
        public string Company { get; set; }
    }

    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new Worksheets();
        }

        public Worksheets Worksheets { get; private set; }
    }

    public class Worksheets : List<Worksheet>
    {
        public Worksheet Add(string name)
        {
            Worksheet sheet = new Worksheet(name);
            base.Add(sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
            Cells = new Cells();
        }

        public string Name { get; private set; }

        public Cells Cells { get; private set; }
    }

    /// <summary>
    /// The cells of a sheet; rows and columns are numbered from 1.
    /// </summary>
    public class Cells : List<Cell>
    {
        public Cell Add(int row, int column, object value)
        {
            return Add(row, column, value, null);
        }

        public Cell Add(int row, int column, object value, XF xf)
        {
            Cell cell = new Cell(row, column, value, xf);
            base.Add(cell);
            return cell;
        }
    }

    public class Cell
    {
        public Cell(int row, int column, object value, XF xf)
        {
            Row = row;
            Column = column;
            Value = value;
            XF = xf;
            Font = new Font();
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public object Value { get; private set; }
        public XF XF { get; private set; }
        public Font Font { get; private set; }
    }

    public class Font
    {
        public FontFamilies FontFamily { get; set; }
        public bool Bold { get; set; }
    }

    public enum FontFamilies
    {
        None,
        Roman
    }

    /// <summary>
    /// A cell format; Format is an Excel number format such as "yyyy-mm-dd".
    /// </summary>
    public class XF
    {
        public string Format { get; set; }
    }
}
