using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FendatraSQL;

namespace Solti
{
    /// <summary>
    /// Export of a table to an .xls file, through the Jet Excel driver.
    /// </summary>
    public class SoltiExcel
    {
        public string ErrorMsg = "";

        /// <summary>
        /// Set by UseSeparatorComa for the next export: numbers are then written with a decimal comma.
        /// </summary>
        static bool s_Coma;

        public void UseSeparatorComa()
        {
            s_Coma = true;
        }

        /// <summary>
        /// Save dialog for an .xls file, in the folder of name; 0 when a file was chosen, its name then in name.
        /// </summary>
        public int Browse(SaveFileDialog dialog, ref string name)
        {
            dialog.Filter = "Excel (*.xls)|*.xls";
            dialog.DefaultExt = "xls";
            dialog.FileName = "";
            dialog.InitialDirectory = Solti.Browse.Folder(name);
            if (dialog.ShowDialog() != DialogResult.OK)
                return 1;
            name = dialog.FileName;
            return 0;
        }

        object Value(char type, object o, bool coma)
        {
            if (o == null || o is DBNull)
                return DBNull.Value;
            switch (type)
            {
                case 'i': return SafeRead.Int(o);
                case 'f':
                    if (coma)
                        return SafeRead.Double(o).ToString(CultureInfo.GetCultureInfo("fr-FR"));
                    return SafeRead.Double(o);
                case 'd': return Convert.ToDateTime(o);
                default: return SafeRead.String(o);
            }
        }

        /// <summary>
        /// Writes every row of the table into the sheet of the .xls file: drops the sheet if Drop
        /// and it is there, creates it, inserts each row with the values typed by the letters of
        /// types (i int, s text, f number, d date). Returns 0, or 1 with ErrorMsg.
        /// </summary>
        public int ExportTable(string file, string create, string insert, string drop, string types, DataTable table, bool Drop)
        {
            bool coma = s_Coma;
            s_Coma = false;
            LibSQL sql = new LibSQL();
            sql.SetConnexionString("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file + ";Extended Properties=\"Excel 8.0;HDR=Yes\";");
            int rc = sql.Open();
            if (rc == 0)
            {
                if (Drop)
                    sql.NonQuery(drop);
                rc = sql.NonQuery(create);
                string marks = string.Join(", ", Enumerable.Repeat("?", types.Length)) + ")";
                foreach (DataRow row in table.Rows)
                {
                    if (rc != 0)
                        break;
                    object[] values = new object[types.Length];
                    for (int i = 0; i < types.Length; i++)
                        values[i] = Value(types[i], row[i], coma);
                    rc = sql.NonQuery(insert + marks, values);
                }
            }
            ErrorMsg = sql.ErrorMsg;
            sql.Close();
            return rc;
        }
    }
}
