/*
 * Shows an inventory table in a grid where each row compares a recorded quantity with a counted
 * one, and lets the user filter, edit, export, rebuild and write the counts back to stock. Load
 * runs Init, which reads gsm.ini, opens the database, fills the filter combos and closes it again,
 * then loads the grid through RefreshFromDB. Each database action opens the connection held by
 * m_GSM, works, and closes it, so no connection stays open between events. Every grid reload goes
 * through RefreshFromDB, which stores the query in m_LastCmd and recomputes the difference column.
 * Clicking a row opens an edit dialog that can step through later rows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace GsmLib
{
    public partial class UserControlInventory : UserControl
    {
        /// <summary>
        /// Shared database helper; callers must Open it before a query or update and Close it
        /// afterwards.
        /// </summary>
        LibGSM   m_GSM = new LibGSM();
        string   NAME_TABLE = "t_Inventaire";
        string   MSG_QUIT   = "Voulez-vous quitter l'application ? ";

        string   m_FileComboBoxFamille      = @".\ComboFamille.txt";
        string   m_FileComboReference       = @".\ComboReference.txt";
        string   m_FileComboDesignation     = @".\ComboDesignation.txt";
        string   m_FileComboEmplacement     = @".\ComboEmplacement.txt";

        string   m_Connect;
        Solti.CSession m_Session = new Solti.CSession();
        public static bool DeleteProduct = false;

        /// <summary>
        /// Widths for the first nine grid columns, applied by position on the first successful load
        /// only.
        /// </summary>
        int[]   m_ColWidth = { 40, 150, 200, 200, 100, 80, 80, 80, 80 };
        /// <summary>
        /// Cleared after the first successful load so widths and alignments set there survive later
        /// reloads.
        /// </summary>
        bool    m_FirstRefresh = true;
        /// <summary>
        /// Set only when Init succeeds; RefreshAll and RefreshInventaire do nothing while it is
        /// false.
        /// </summary>
        bool    m_InitOK;
        /// <summary>
        /// Query behind the current grid contents, replayed after a row edit so the same filter
        /// stays in place.
        /// </summary>
        string  m_LastCmd;

        public UserControlInventory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 0 on success and 1 when gsm.ini cannot be opened or the database cannot be
        /// opened, showing a message in both failure cases; m_InitOK stays false on failure.
        /// </summary>
        private int Init()
        {
            // Lecture du gsm.ini
            int n = m_Session.Open(@".\gsm.ini");
            if (n != 0)
            {
                Solti.Local.MsgBox("Le fichier gsm.ini est mal installé");
                return 1;
            }

            Solti.DGV.ChangeColor(dataGridView1, m_Session.GetColor("Produits"));

            // An empty or invalid BASE entry in the DIVERS section falls back to a Jet connection
            // on GSM.mdb in the working folder.
            m_Connect = m_Session.GetValue("DIVERS", "BASE");
            if ( !Solti.Tools.IsValidString(m_Connect))
            {
                m_Connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;";
            }

            m_GSM.SetConnexionString(m_Connect);
            n = m_GSM.Open();
            if (n > 0)
            {
                Solti.Local.MsgBox("Impossible d'ouvrir la base", "Cannot open data base");
                return 1;
            }

            // Family and location combos get the distinct values from the table while the
            // connection is open; each combo is then loaded from its own text file.
            string s = "select distinct famille from " + NAME_TABLE + " order by famille ASC";
            m_GSM.FillComboBox(comboBoxFamille, s);
            Solti.Tools.LoadComboBox(comboBoxFamille, m_FileComboBoxFamille);
            Solti.Tools.LoadComboBox(comboBoxReference, m_FileComboReference);

            s = "select distinct emplacement from " + NAME_TABLE + " order by emplacement ASC";
            m_GSM.FillComboBox(comboBoxEmplacement, s);
            Solti.Tools.LoadComboBox(comboBoxEmplacement, m_FileComboEmplacement);

            Solti.Tools.LoadComboBox(comboBoxDesignation, m_FileComboDesignation);

            // Closed here because every later action opens its own connection.
            m_GSM.Close();

            m_InitOK = true;


            return 0;
        }

        private void SetEnglishTexts()
        {
            MSG_QUIT = "Do you want to exit application ? ";

            buttonDesignation.Text = "Designation";
            buttonFamilly.Text     = "Family";
            buttonReference.Text   = "Reference";
            buttonEmplacement.Text = "Location";
            buttonHelp.Text        = "Help";
            buttonRefresh.Text     = "Refresh";
            buttonClear.Text       = "Clear";
            buttonExport.Text      = "Export";
            buttonRecord.Text      = "Save";
            buttonNewInventory.Text = "New";
            buttonQuit.Text        = "Quit";
        }

        /// <summary>
        /// A failed Init returns before any query runs, leaving the grid empty.
        /// </summary>
        private void UserControlInventory_Load(object sender, EventArgs e)
        {
            int r = Init();
            if (r != 0) return;

            RefreshFromDB("select * from " + NAME_TABLE);
            ToolTips();

            if ( Solti.Local.IsUS() )
            { 
                // The headers renamed below go up to index 7, so fewer than 8 columns skips the
                // renaming and also the English button texts after it.
                if (dataGridView1.Columns.Count < 8) return;
                dataGridView1.Columns[1].HeaderText = "Family";
                dataGridView1.Columns[4].HeaderText = "Location";
                dataGridView1.Columns[5].HeaderText = "Quantity";
                dataGridView1.Columns[6].HeaderText = "Real";
                dataGridView1.Columns[7].HeaderText = "Diference";
            }

            if ( Solti.Local.IsUS() )  SetEnglishTexts();

        }

        private bool LicenseOK()
        {
            return true;
        }

        /// <summary>
        /// Builds one balloon tooltip shared by every button, choosing English or French text from
        /// Solti.Local.IsUS.
        /// </summary>
        private void ToolTips()
        {
            ToolTip toolTip1 = new ToolTip();

            // Set up the delays for the ToolTip.
            toolTip1.IsBalloon = true;
            toolTip1.UseAnimation = true;
            toolTip1.UseFading = true;
            toolTip1.InitialDelay = 500;

            if (Solti.Local.IsUS())
            {
                toolTip1.SetToolTip(this.buttonDesignation, "Displays designations containing specified characters");
                toolTip1.SetToolTip(this.buttonReference, "Displays references containing specified characters");
                toolTip1.SetToolTip(this.buttonFamilly, "Displays families containing specified characters");
                toolTip1.SetToolTip(this.buttonEmplacement, "Displays suppliers containing specified characters");
                toolTip1.SetToolTip(this.buttonHelp, "Technical support web site");
                toolTip1.SetToolTip(this.buttonRefresh, "Display all operations form the logs");
                toolTip1.SetToolTip(this.buttonClear, "Updates from real stock");
                toolTip1.SetToolTip(this.buttonNewInventory, "Replaces all products with stock data");
                toolTip1.SetToolTip(this.buttonRecord, "Save all real quantities to stock");
                toolTip1.SetToolTip(this.buttonClear, "Delete all products quantities");
                toolTip1.SetToolTip(this.buttonExport, "Export data to Excel file");
                toolTip1.SetToolTip(this.buttonQuit, "Exit application");
            }
            else
            {
                toolTip1.SetToolTip(this.buttonDesignation, "Affiche les désignations qui contiennent ces caractères");
                toolTip1.SetToolTip(this.buttonReference, "Affiche les références qui contiennent ces caractères");
                toolTip1.SetToolTip(this.buttonFamilly, "Affiche les familles qui contiennent ces caractères");
                toolTip1.SetToolTip(this.buttonEmplacement, "Affiche les fournisseurs qui contiennent ces caractères");
                toolTip1.SetToolTip(this.buttonHelp, "Affiche le site Web de support technique");
                toolTip1.SetToolTip(this.buttonRefresh, "Affiche toutes les opérations du journal");
                toolTip1.SetToolTip(this.buttonClear, "Remplace tous les produits par ceux du stock");
                toolTip1.SetToolTip(this.buttonNewInventory, "Remplace tous les produits par ceux du stock");
                toolTip1.SetToolTip(this.buttonRecord, "Enregistre les quantités constatées dans le stock");
                toolTip1.SetToolTip(this.buttonClear, "Supprime toutes les opérations");
                toolTip1.SetToolTip(this.buttonExport, "Exporte les données vers un fichier Excel");
                toolTip1.SetToolTip(this.buttonQuit, "Quitte l'application");
            }

        }

        /// <summary>
        /// True only for a boxed Int32; a null or any other type gives false.
        /// </summary>
        private bool ValidInt(object obj)
        {
            if (obj == null) return false;
            if (!(obj is Int32)) return false;
            return true;
        }

        /// <summary>
        /// Accepts boxed decimal, double or int values; a DBNull from an empty database cell is
        /// rejected because it matches none of these types.
        /// </summary>
        private bool ValidDecimal(object obj)
        {
            if (obj == null) return false;
            if (obj is decimal) return true;
            if (obj is double) return true;
            if (obj is int) return true;

            return false;
        }

        /// <summary>
        /// Writes counted minus recorded into the difference cell and returns 0 when equal, 1 when
        /// negative, 2 when positive, 4 when either cell is not numeric (the difference cell is
        /// then left untouched), and 5 when reading or writing throws.
        /// </summary>
        private int CalculeDifference(DataGridViewCell MyCellQuantity, DataGridViewCell MyCellInventaire, DataGridViewCell MyCellDifference)
        {
            try
            {
                if (ValidDecimal(MyCellQuantity.Value))
                {
                    if (ValidDecimal(MyCellInventaire.Value))
                    {
                        double q = Solti.SafeRead.Double(MyCellQuantity.Value);
                        double i = Solti.SafeRead.Double(MyCellInventaire.Value);
                        // Rounding to three places turns tiny floating residues into 0, so a row
                        // whose values differ only by such a residue returns 0; for example
                        // recorded 10 and counted 7.5 give -2.5 and return 1.
                        double x = Math.Round(i - q, 3);

                        MyCellDifference.Value = x;

                        if (x < 0) return 1;
                        if (x > 0) return 2;

                        return 0;
                    }
                }
                return 4;

            }
            catch
            {
                return 5;
            }
        }

        public void RefreshAll()
        {
            if (!m_InitOK) return;
            RefreshFromDB("select * from " + NAME_TABLE);
        }

        public void RefreshInventaire()
        {
            if (!m_InitOK) return;
            RefreshFromDB("select * from " + NAME_TABLE);
        }

       /// <summary>
       /// Returns 0 after a successful load and 1 when LoadTable reports an error, in which case
       /// the message is shown and the difference column is not recomputed.
       /// </summary>
       private int RefreshFromDB(string Cmd)
        {
            m_LastCmd = Cmd;
            DataTable table = new DataTable();
            int n = m_GSM.LoadTable(Cmd, table);

            // The table is bound even when loading failed, so the grid always reflects the last
            // attempt.
            bindingSource1.DataSource = table;
            dataGridView1.DataSource = bindingSource1;

            if ( n > 0 )
            {
                Solti.Local.MsgBox(m_GSM.ErrorMsg);
                return 1;
            }

            if (m_FirstRefresh)
            {
                m_FirstRefresh = false;
                int n2 = dataGridView1.Columns.Count;
                for (int i = 0; i < n2; i++)
                {
                    dataGridView1.Columns[i].Width = m_ColWidth[i];
                }

                // Columns 5 and 6 hold the recorded and counted quantities, so they are
                // right-aligned like numbers.
                if (n2 > 5) dataGridView1.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (n2 > 6) dataGridView1.Columns[6].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                // Column 0 holds the row Id used to update the database, so it cannot be edited in
                // the grid.
                if ( n2 > 0 ) dataGridView1.Columns[0].ReadOnly = true;
            }

            RefreshInventory();
            return n;
        }

        /// <summary>
        /// Asks twice before dropping and recreating the inventory table; a refusal at the first
        /// question still reloads the grid, while a refusal at the second returns without
        /// reloading.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e)
        {
            bool b = Solti.Tools.MyQuestion(Form.ActiveForm, "Etes-vous sûr de vouloir effacer l'inventaire?\nPensez à faire une sauvegarde auparavant !");
            if (b)
            {
                b =  Solti.Tools.MyQuestion(Form.ActiveForm, "Tous les produits vont être supprimés de l'inventaire!");
                if (!(b))
                {
                    return;
                }

                int n = m_GSM.Open();
                if ( n > 0 )
                {
                    Solti.Local.MsgBox("Impossible d'ouvrir la base", "Cannot open data base");
                    return;
                }

                // A failed drop is reported but the create step still runs, and both steps run
                // before the connection closes.
                n = m_GSM.DropTable(NAME_TABLE);
                if (n > 0)
                {
                    Solti.Local.MsgBox("Impossible de supprimer les tables", "Cannot delete tables");
                }

                n = m_GSM.CreateTable(NAME_TABLE);
                if (n > 0)
                {
                    Solti.Local.MsgBox("Impossible de créer les tables", "Cannot create tables");
                }

                m_GSM.Close();
            }
            RefreshFromDB("select * from " + NAME_TABLE);
        }

        /// <summary>
        /// Recomputes column 7 from columns 5 and 6 for every row, painting it red when the count
        /// is below the record and yellow when above; other results leave its color as is.
        /// </summary>
        private void RefreshInventory()
        {
            int n = dataGridView1.Rows.Count;
            for (int i = 0; i < n; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                int r = CalculeDifference(row.Cells[5], row.Cells[6], row.Cells[7]);

                if (r == 1)
                {
                    row.Cells[7].Style.BackColor = Color.Red;
                }
                if (r == 2)
                {
                    row.Cells[7].Style.BackColor = Color.Yellow;
                }
            }
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            RefreshInventory();
        }

        /// <summary>
        /// Shows rows whose family contains the combo text; single quotes are doubled so text such
        /// as l'eau becomes the literal '%l''eau%'.
        /// </summary>
        private void buttonFamily_Click(object sender, EventArgs e)
        {
            RefreshFromDB("select * from t_Inventaire where Famille like '%" + comboBoxFamille.Text.Replace("'", "''") + "%'");
            // The typed text is passed to UpdateCombo and the combo saved to its file after the
            // query, so the search is kept for later sessions.
            Solti.Tools.UpdateCombo(comboBoxFamille);
            Solti.Tools.SaveComboBox(comboBoxFamille, m_FileComboBoxFamille);
        }

        /// <summary>
        /// Same pattern as the family filter, applied to the location column and its own file.
        /// </summary>
        private void buttonEmplacement_Click(object sender, EventArgs e)
        {
            RefreshFromDB("select * from t_Inventaire where Emplacement like '%" + comboBoxEmplacement.Text.Replace("'", "''") + "%'");
            Solti.Tools.UpdateCombo(comboBoxEmplacement);
            Solti.Tools.SaveComboBox(comboBoxEmplacement, m_FileComboEmplacement);
        }

        /// <summary>
        /// Same pattern as the family filter, applied to the designation column and its own file.
        /// </summary>
        private void buttonDesignation_Click(object sender, EventArgs e)
        {
            RefreshFromDB("select * from t_Inventaire where Designation like '%" + comboBoxDesignation.Text.Replace("'", "''") + "%'");
            Solti.Tools.UpdateCombo(comboBoxDesignation);
            Solti.Tools.SaveComboBox(comboBoxDesignation, m_FileComboDesignation);
        }

        /// <summary>
        /// Same pattern as the family filter, applied to the reference column and its own file.
        /// </summary>
        private void buttonReference_Click(object sender, EventArgs e)
        {
            RefreshFromDB("select * from t_Inventaire where Reference like '%" + comboBoxReference.Text.Replace("'", "''") + "%'");
            Solti.Tools.UpdateCombo(comboBoxReference);
            Solti.Tools.SaveComboBox(comboBoxReference, m_FileComboReference);
        }

        /// <summary>
        /// Returns the file chosen in the save dialog, or null after showing a message when Browse
        /// returns nonzero.
        /// </summary>
        private string SaveFile()
        {
            Solti.SoltiExcel excel = new Solti.SoltiExcel();
            string s = @".\";

            if (excel.Browse(saveFileDialog1, ref s) != 0)
            {
                Solti.Local.MsgBox("Le fichier " + s + " n'est pas accessible");
                return null;
            }
            return saveFileDialog1.FileName;
        }
 
        /// <summary>
        /// Exports the grid's current DataTable, so an active filter limits the exported rows.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            int n = 0;
            string filename = SaveFile();
            if (string.IsNullOrEmpty(filename)) return;

            // The option and the error message belong to the exporter that ExportInventaire uses.
            Solti.SoltiExcel excel = m_GSM.m_FendatraExcel;

            DataTable t = bindingSource1.DataSource as DataTable;
            if (t == null) return;

            // A nonzero VirguleExcel value in the DIVERS section switches the exporter to the
            // comma separator before the export runs.
            if (m_Session.GetIntValue("DIVERS", "VirguleExcel") != 0) excel.UseSeparatorComa();
            n = m_GSM.ExportInventaire(filename, NAME_TABLE, t);
            if (n > 0)
            {
                Solti.Local.MsgBox("Impossible de créer le fichier excel\r\n" + excel.ErrorMsg);
                return;
            }
            Solti.Local.MsgBox("Le fichier " + filename + " a été créé");
        }

        /// <summary>
        /// Ends the whole application after confirmation, not just this control.
        /// </summary>
        private void buttonQuit_Click(object sender, EventArgs e)
        {
            bool b = Solti.Tools.MyQuestion(this, MSG_QUIT);
            if (!b) return;

            Application.Exit();
        }

        /// <summary>
        /// Rebuilds the inventory: drop and recreate the table, load it with LoadInventory, run
        /// ClearInventory, then reload the grid.
        /// </summary>
        private void CreateInventory()
        {
            m_GSM.Open();
            int n = m_GSM.DropTable(NAME_TABLE);
            n = m_GSM.CreateTable(NAME_TABLE);

            // A create error is only reported; the load is still attempted.
            if (n != 0)
            {
                Solti.Local.MsgBox(m_GSM.ErrorMsg);
            }

            n = m_GSM.LoadInventory();

            // When loading fails the connection is closed and the grid is not reloaded.
            if (n != 0)
            {
                Solti.Local.MsgBox("Impossible de créer l'inventaire\n" + m_GSM.ErrorMsg);
                m_GSM.Close();
                return;
            }
            n = m_GSM.ClearInventory();
            m_GSM.Close();
            RefreshAll();
      }
        private void buttonNewInventory_Click(object sender, EventArgs e)
        {
            CreateInventory();
        }

        /// <summary>
        /// Builds a product from a grid row, or returns null for a negative index or when column 6
        /// cannot be converted to decimal (a DBNull value throws there).
        /// </summary>
        private CProduct GetSelectedProduct(int RowIndex)
        {
            if (RowIndex < 0) return null;

            DataGridViewRow row = dataGridView1.Rows[RowIndex];

            Decimal d = 0;

            try
            {
                d = System.Convert.ToDecimal(row.Cells[6].Value);
            }
            catch
            {
                return null;
            }

            CProduct p       = new CProduct();
            p.Famille        = Solti.SafeRead.String(row.Cells[1].Value);  
            p.Reference      = Solti.SafeRead.String(row.Cells[2].Value);  
            p.Designation    = Solti.SafeRead.String(row.Cells[3].Value);
            // The cast requires column 0 to hold a boxed Int32.
            p.Id             = (int)row.Cells[0].Value;

            return p;
        }

        /// <summary>
        /// Opens the edit dialog for a row, saves the entered quantity, and when the dialog ends
        /// with Next repeats for the following row; for example clicking row 3 and choosing Next
        /// saves row 3, reloads, then opens row 4.
        /// </summary>
        private void Open_InventoryForm(int RowIndex)
        {
            // Highest valid row index; the grid does not allow a new-row placeholder, so every
            // counted row holds data.
            int n = dataGridView1.RowCount - 1;
            for (; ; )
            {
                if (RowIndex > n) return;

                CProduct p = GetSelectedProduct(RowIndex);
                if (p == null) return;

                InventoryForm formInventory = new InventoryForm();
                formInventory.StartPosition = FormStartPosition.CenterParent;
                formInventory.Init(p);
                formInventory.ShowDialog();
                // The quantity is copied before Dispose, and the action is read afterwards from
                // the same object.
                p.Quantite = formInventory.m_Quantity;
                formInventory.Dispose();

                // Exit leaves without writing anything for the current row.
                if (formInventory.m_Action == InventoryForm.Action.Exit)
                {
                    return;
                }

                int r = m_GSM.Open();

                // The update runs only when Open succeeded, but Close runs either way; any nonzero
                // code stops the loop after a message.
                if (r == 0)
                {
                    r = m_GSM.UpdateInventoryQuantity(p);
                }

                m_GSM.Close();
                if (r != 0)
                {
                    Solti.Local.MsgBox("Impossible d'écrire dans la base\r\n" + m_GSM.ErrorMsg);
                    return;
                }
                // Reloads the grid with its last query after each save, so the next RowIndex
                // refers to the same filtered rows.
                RefreshFromDB(m_LastCmd);

                if (formInventory.m_Action == InventoryForm.Action.Next)
                {
                    RowIndex = RowIndex + 1;
                    continue;
                }

                return;
            }
        }
      
        /// <summary>
        /// A negative row index comes from a header click and is ignored.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            Open_InventoryForm(e.RowIndex);
        }

        private void comboBoxFamille_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// After confirmation writes each row's column 6 value into stock, keyed by the Id in
        /// column 0.
        /// </summary>
        private void buttonRecord_Click(object sender, EventArgs e)
        {
            bool b = Solti.Tools.MyQuestion(this, "Voulez-vous mettre à jour les quantités dans le stock ? ");
            if (!b) return;

            int n = m_GSM.Open();
            if (n != 0)
            {
                Solti.Local.MsgBox("Impossible d'accéder à la base");
                return;
            }

            int iRow = dataGridView1.Rows.Count;
            for (int iproduct = 0; iproduct < iRow; iproduct++)
            {
                DataGridViewRow row = dataGridView1.Rows[iproduct];
                int ip = (int)row.Cells[0].Value;

                Decimal q = Solti.SafeRead.Decimal(row.Cells[6].Value);
                // Rows where SafeRead.Decimal returns -1 are skipped and not written.
                if (q == -1) continue;

                n = m_GSM.UpdateStockQuantity(ip, q);
                // The first failed write stops the loop; rows already written keep their new
                // quantities.
                if (n != 0) 
                {
                    Solti.Local.MsgBox("Impossible d'écrire dans la base\r\n" + m_GSM.ErrorMsg);
                    break;
                }
            }
            m_GSM.Close();
        }

        /// <summary>
        /// Opens the support site with the system's default handler and shows the exception message
        /// when that fails.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("http://www.stock-support.example");
            }
            catch (Exception ex)
            {          
                Solti.Local.MsgBox("Impossible de lancer ","Cannot start explorer ",ex.Message);
            }                                             

        }

    }
}
