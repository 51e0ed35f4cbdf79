/*
 * Creates an Excel workbook from a template. StartExcelDocument deletes any existing target file,
 * copies modele.xls to that name through CopyFromModel, opens the copy in a new Excel instance and
 * looks up the sheet named Feuil1. ContinueDocument opens an existing file the same way but does
 * not copy the template. WriteDocumentHeader and WriteExcelDocument then fill cells of that sheet,
 * and CloseExcelDocument saves and quits Excel. The Excel application, workbook and sheet fields
 * are shared state that the open methods set, so an open must succeed before any write or close
 * call.
 */
using System;
using System.Windows.Forms;
using Solti;
using Excel = Microsoft.Office.Interop.Excel;

namespace GsmLib
{
    internal class GsmExcelClass
    {
        /// <summary>
        /// This is a relative path, so the template is looked up in the process's current
        /// directory.
        /// </summary>
        string m_ModeleFileName = @".\modele.xls";
        private Excel.Application myExcelApp;
        private Excel.Workbooks   myExcelWorkbooks;
        private Excel.Workbook    myExcelWorkbook;
        private Excel.Worksheet   myExcelWorksheet;
        public string             m_FileName;
        /// <summary>
        /// It is passed for every optional parameter of Workbooks.Open, so Excel uses its defaults
        /// for each of them.
        /// </summary>
        object                    MSV = System.Reflection.Missing.Value;

        /// <summary>
        /// Walks the sheets from the first one through Next until it finds one named SheetName. If
        /// the list ends first, it shows a message and returns null, which later makes
        /// WriteExcelDocument return 1.
        /// </summary>
        Excel.Worksheet SearchSheet(string SheetName)
        {
            Excel.Worksheet Worksheet;
            Excel.Sheets Worksheets = myExcelWorkbook.Worksheets;
            Worksheet = Worksheets.get_Item(1) as Excel.Worksheet;
            string Name = "";
            Name = Worksheet.Name;

            while (Name != SheetName)
            {
                Worksheet = (Excel.Worksheet)Worksheet.Next;

                if (Worksheet == null)
                {
                    Local.MsgBox("Modele.xls ne contient pas la feuille : " + SheetName);
                    break;
                }
                Name = Worksheet.Name;
            }
            return Worksheet;
        }
    
        /// <summary>
        /// Returns 0 when the template was copied to Name, 1 when the template is missing, and 2
        /// when an existing Name cannot be deleted or the copy fails. Name is deleted first, so
        /// File.Copy never has to overwrite a file.
        /// </summary>
        public int CopyFromModel(Form Window, string Name)
        {
                if (System.IO.File.Exists(Name))
                {
                    try 
                    {
                        System.IO.File.Delete(Name);
                    } 
                    catch (Exception e)
                    {
                        Local.MsgBox(e.ToString());
                        return 2;
                    }
                }
                if (!System.IO.File.Exists(m_ModeleFileName))
                {
                    Local.MsgBox("Le fichier " + m_ModeleFileName + " n'existe pas");
                    return 1;
                }

                try
                {
                    System.IO.File.Copy(m_ModeleFileName, Name);
                } 
                catch
                {
                    Local.MsgBox("Le fichier " + Name + " existe déjà ou est en cours d'utilisation");
                    return 2;
                }
            return 0;
        }
   
        //WORKSHEET FUNCTION
        //FORMAT
        void Export(Excel.Worksheet Worksheet, int x, int y, string Text)
        {
            // With a sheet, Text goes to row y, column x. With no sheet, the method only shows a
            // message.
            if (Worksheet==null)
            { 
                Local.MsgBox("Procédure de traitement de la feuille excel désactivée");
                return;
            }
            Worksheet.Cells[y,x] = Text;
        }

        /// <summary>
        /// Any nonzero result from CopyFromModel is returned as 1. If opening fails, the new Excel
        /// instance is quit before returning 1. The sheet lookup result is stored even when it is
        /// null, so this can return 0 with no usable sheet.
        /// </summary>
        public int StartExcelDocument(Form Window, string FileName)
        {
            m_FileName = FileName;

            int i = CopyFromModel(Window, m_FileName);

            if (i != 0)
                return 1;

            myExcelApp = new Excel.ApplicationClass();
            myExcelWorkbooks = myExcelApp.Workbooks;

            try
            {
                myExcelWorkbook = myExcelWorkbooks.Open(m_FileName, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV);
            }
            catch (Exception e)
            {
                Local.MsgBox(e.Message);
                myExcelApp.Quit();
                return 1;
            }
            myExcelWorksheet = SearchSheet("Feuil1");

            return 0;
        }

        /// <summary>
        /// Works like StartExcelDocument, but opens FileName as it is, without deleting it or
        /// copying the template over it.
        /// </summary>
        public int ContinueDocument(Form Window, string FileName)
        {
            m_FileName = FileName;

            myExcelApp = new Excel.ApplicationClass();
            myExcelWorkbooks = myExcelApp.Workbooks;

            try
            {
                myExcelWorkbook = myExcelWorkbooks.Open(m_FileName, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV, MSV);
            }
            catch (Exception e)
            {
                Local.MsgBox(e.Message);
                myExcelApp.Quit();
                return 1;
            }
            myExcelWorksheet = SearchSheet("Feuil1");

            return 0;
        }

        public int StartExcelDocument(Form Window, int ID_Op)
        {
            // The format pads to at least four digits: 42 gives "0042" and the file becomes
            // <current directory>\0042__User.xls, while 12345 stays "12345".
            string sID = ID_Op.ToString("#0000");
            string Name = "User";
            m_FileName = Environment.CurrentDirectory + "\\" + sID + "__" + Name + ".xls";
            return StartExcelDocument(Window, m_FileName);
        }

        /// <summary>
        /// Writes the long date, short time, user and site into rows Y to Y+3 of column X. It stops
        /// at the first write that fails and returns that code.
        /// </summary>
        public int WriteDocumentHeader(int X, int Y, string User, string Site)
        {
            //en-tête du document
            int r = WriteExcelDocument(X, Y, DateTime.Now.ToLongDateString());
            if (r == 0)
                r = WriteExcelDocument(X, Y + 1, DateTime.Now.ToShortTimeString());

            if (r == 0)
                r = WriteExcelDocument(X, Y + 2, User);

            if (r == 0)
                r = WriteExcelDocument(X, Y + 3, Site);
            return r;
        }
        //FORMAT
        public int WriteExcelDocument(int X, int Y, string str)
        {
            // Returns 1 when no document was opened or the Feuil1 sheet was not found.
            if (myExcelWorksheet==null)
                return 1;

            // The leading apostrophe makes Excel keep the value as text, so dates or strings of
            // digits are not turned into numbers.
            myExcelWorksheet.Cells[Y, X] = "'" + str;

            return 0;
        }

        /// <summary>
        /// If Save throws, the workbooks are closed and Excel is quit, and 1 is returned with no
        /// preview. Otherwise ShowFile makes Excel visible and shows a print preview of the sheet
        /// before the workbooks are closed.
        /// </summary>
        public int CloseExcelDocument(bool ShowFile)
        {
            try
            {
                myExcelWorkbook.Save();
            }
            catch (Exception e)
            {
                Local.MsgBox(e.Message);
                myExcelWorkbooks.Close();
                myExcelApp.Quit();
                return 1;
            }

            if (ShowFile)
            {
                myExcelApp.Visible = true;
                myExcelWorksheet.PrintPreview();
            }
            //Then close the myExcelWorkbook ( doesn't close Excel )
            myExcelWorkbooks.Close();

            //Then quit the Excel myExcelApplication (note this closes any still-open myExcelWorkbooks)
            myExcelApp.Quit();

            return 0;
        }
    }
}
