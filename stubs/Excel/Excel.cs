// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): Excel cannot be had here,
// so the few members GsmLib calls open, write and save real .xls files with NPOI (HSSF).
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }
        bool Visible { get; set; }
        void Quit();
    }

    /// <summary>
    /// No Excel window: Visible is only kept, Quit does nothing.
    /// </summary>
    public class ApplicationClass : Application
    {
        private Workbooks m_Workbooks = new Workbooks();

        public Workbooks Workbooks { get { return m_Workbooks; } }
        public bool Visible { get; set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        private List<Workbook> m_Open = new List<Workbook>();

        /// <summary>
        /// Reads the .xls file with NPOI; the fourteen other arguments are ignored. Throws when the
        /// file is missing or is not an .xls workbook.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            HSSFWorkbook book;
            using (FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                book = new HSSFWorkbook(stream);
            Workbook workbook = new Workbook(book, Filename);
            m_Open.Add(workbook);
            return workbook;
        }

        /// <summary>
        /// Closes every open workbook; what was not saved is lost.
        /// </summary>
        public void Close()
        {
            foreach (Workbook workbook in m_Open)
                workbook.m_Book.Close();
            m_Open.Clear();
        }
    }

    public class Workbook
    {
        internal HSSFWorkbook m_Book;
        private string m_FileName;
        private Sheets m_Sheets;

        internal Workbook(HSSFWorkbook book, string fileName)
        {
            m_Book = book;
            m_FileName = fileName;
            List<Worksheet> list = new List<Worksheet>();
            for (int i = 0; i < book.NumberOfSheets; i++)
                list.Add(new Worksheet(book.GetSheetAt(i), list, i));
            m_Sheets = new Sheets(list);
        }

        public Sheets Worksheets { get { return m_Sheets; } }

        /// <summary>
        /// Writes the workbook back to the file it was opened from.
        /// </summary>
        public void Save()
        {
            using (FileStream stream = new FileStream(m_FileName, FileMode.Create, FileAccess.Write))
                m_Book.Write(stream);
        }
    }

    public class Sheets
    {
        private List<Worksheet> m_List;

        internal Sheets(List<Worksheet> list)
        {
            m_List = list;
        }

        /// <summary>
        /// 1-based index.
        /// </summary>
        public object get_Item(object index)
        {
            return m_List[Convert.ToInt32(index) - 1];
        }
    }

    public class Worksheet
    {
        private ISheet m_Sheet;
        private List<Worksheet> m_List;
        private int m_Position;
        private Range m_Cells;

        internal Worksheet(ISheet sheet, List<Worksheet> list, int position)
        {
            m_Sheet = sheet;
            m_List = list;
            m_Position = position;
            m_Cells = new Range(sheet);
        }

        public string Name { get { return m_Sheet.SheetName; } }

        /// <summary>
        /// The next sheet, or null after the last one.
        /// </summary>
        public object Next { get { return m_Position + 1 < m_List.Count ? m_List[m_Position + 1] : null; } }

        public Range Cells { get { return m_Cells; } }

        /// <summary>
        /// No printer and no Excel window: shows nothing.
        /// </summary>
        public void PrintPreview()
        {
        }
    }

    public class Range
    {
        private ISheet m_Sheet;

        internal Range(ISheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>
        /// Cells[row, column] = value, both 1-based. The value is stored as text; a leading
        /// apostrophe (Excel's "keep as text" prefix) is dropped.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set
            {
                int r = Convert.ToInt32(RowIndex) - 1;
                int c = Convert.ToInt32(ColumnIndex) - 1;
                IRow row = m_Sheet.GetRow(r) ?? m_Sheet.CreateRow(r);
                ICell cell = row.GetCell(c) ?? row.CreateCell(c);
                string text = Convert.ToString(value);
                if (text.StartsWith("'"))
                    text = text.Substring(1);
                cell.SetCellValue(text);
            }
        }
    }
}
