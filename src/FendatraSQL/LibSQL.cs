using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace FendatraSQL
{
    /// <summary>
    /// Data access over ADO.NET. int results are 0 for success and above 0 for an error, with the
    /// reason in ErrorMsg. A call made while the connection is closed opens one for itself.
    /// </summary>
    public class LibSQL
    {
        /// <summary>
        /// Where the connections come from: OLE DB (Jet), or a replacement handed in by the host.
        /// </summary>
        public static DbProviderFactory Factory = System.Data.OleDb.OleDbFactory.Instance;

        public string ErrorMsg = "";
        string m_ConnexionString = "";
        DbConnection m_Connexion;

        public int SetConnexionString(string s)
        {
            m_ConnexionString = s;
            return 0;
        }

        public string GetConnexionString()
        {
            return m_ConnexionString;
        }

        public int Open()
        {
            Close();
            try
            {
                m_Connexion = Factory.CreateConnection();
                m_Connexion.ConnectionString = m_ConnexionString;
                m_Connexion.Open();
                ErrorMsg = "";
                return 0;
            }
            catch (Exception e)
            {
                ErrorMsg = e.Message;
                Close();
                return 1;
            }
        }

        public int Close()
        {
            if (m_Connexion != null)
                m_Connexion.Dispose();
            m_Connexion = null;
            return 0;
        }

        int Exec(string sql, object[] values, Action<DbCommand> work)
        {
            bool own = m_Connexion == null;
            if (own && Open() > 0)
                return 1;
            try
            {
                using (DbCommand cmd = m_Connexion.CreateCommand())
                {
                    cmd.CommandText = sql;
                    foreach (object v in values)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.Value = v ?? DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    work(cmd);
                }
                ErrorMsg = "";
                return 0;
            }
            catch (Exception e)
            {
                ErrorMsg = e.Message;
                return 1;
            }
            finally
            {
                if (own)
                    Close();
            }
        }

        /// <summary>
        /// Runs a statement; values fill its ? parameters in order.
        /// </summary>
        public int NonQuery(string sql, params object[] values)
        {
            return Exec(sql, values, c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// The first column of the first row, null when there is no row, the error text on an error.
        /// </summary>
        public object GetValue(string sql)
        {
            object value = null;
            if (Exec(sql, new object[0], c => value = c.ExecuteScalar()) > 0)
                return ErrorMsg;
            return value;
        }

        /// <summary>
        /// The first row into values (n at most); they stay null when there is no row.
        /// </summary>
        public int ExecReadLine(string sql, object[] values, int n)
        {
            return Exec(sql, new object[0], c =>
            {
                using (DbDataReader r = c.ExecuteReader())
                {
                    if (r.Read())
                        for (int i = 0; i < Math.Min(n, r.FieldCount); i++)
                            values[i] = r.GetValue(i);
                }
            });
        }

        public int LoadTable(string sql, DataTable table)
        {
            return Exec(sql, new object[0], c =>
            {
                using (DbDataReader r = c.ExecuteReader())
                {
                    for (int i = 0; i < r.FieldCount; i++)
                        table.Columns.Add(r.GetName(i), r.GetFieldType(i));
                    object[] row = new object[r.FieldCount];
                    while (r.Read())
                    {
                        for (int i = 0; i < row.Length; i++)
                            row[i] = r.GetValue(i);
                        table.Rows.Add(row);
                    }
                }
            });
        }

        /// <summary>
        /// The first column's values become the combo's items.
        /// </summary>
        public int FillComboBox(ComboBox combo, string sql)
        {
            combo.Items.Clear();
            return Exec(sql, new object[0], c =>
            {
                using (DbDataReader r = c.ExecuteReader())
                {
                    while (r.Read())
                        if (!r.IsDBNull(0))
                            combo.Items.Add(r.GetValue(0).ToString());
                }
            });
        }

        public int DropTable(string name)
        {
            return NonQuery("DROP TABLE " + name);
        }

        public int Delete(string table, uint id)
        {
            return NonQuery("DELETE FROM " + table + " WHERE Id = ?", (int)id);
        }
    }
}
