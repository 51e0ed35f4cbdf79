/*
 * A WinForms user control that shows the product table of a stock database in a grid, filters it
 * by family, reference, supplier or designation, imports products from a CSV file, exports the
 * shown rows to Excel, and opens dialogs for stock input, output, modification and creation. On
 * Load, Init reads settings from gsm.ini, opens the database to fill the filter combo boxes and
 * closes it again; each later handler opens and closes the connection around its own work. Every
 * query result passes through RefreshFromDB, which binds a new DataTable to the grid through
 * bindingSource1 and sizes the columns on the first success. The m_Tellavia field switches between
 * the standard layout and a shorter one with no reference or price columns, which changes column
 * widths, insert statements, export schemas, the dialog type and the colored column. Input, output
 * and new-product actions first check the product count against license keys held in the ini file.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace GsmLib
{

    public partial class UserControlProducts : UserControl
    {
        /// <summary>
        /// Database access object shared by every handler; it is opened and closed around each
        /// operation rather than held open.
        /// </summary>
        private LibGSM m_GSM = new LibGSM();
        /// <summary>
        /// Table name used by most queries; the four filter handlers and LicenseOK write
        /// "t_Produits" directly, so a rename must touch them too.
        /// </summary>
        private string NAME_TABLE = "t_Produits";
        /// <summary>
        /// Each of these four text files keeps the entries of one filter combo box: Init loads them
        /// and the matching filter button saves them back.
        /// </summary>
        private string m_FileComboBoxFamille = ".\\ComboFamille.txt";
        private string m_FileComboReference = ".\\ComboReference.txt";
        private string m_FileComboDesignation = ".\\ComboDesignation.txt";
        private string m_FileComboFournisseur = ".\\ComboFournisseur.txt";
        /// <summary>
        /// Ini session reopened by Init, Autorisation and MessageLicence before use; Export also
        /// reads a setting from it.
        /// </summary>
        private Solti.CSession m_Session = new Solti.CSession();

        /// <summary>
        /// Connection string from the ini key DIVERS/BASE, or the Jet default chosen in Init.
        /// </summary>
        private string m_Connect;
        private string m_INI = ".\\GSM.ini";

        /// <summary>
        /// Static flag cleared by Action after a modification dialog returns a product.
        /// </summary>
        public static bool DeleteProduct;
        private bool m_InitOK = false;
        /// <summary>
        /// Passed to the movement dialog through SetCUMP each time Action builds one.
        /// </summary>
        public bool m_CUMP = false;

        private string MSG_QUIT = "Voulez-vous quitter l'application ? ";
        /// <summary>
        /// Header texts for grid columns 7, 10 and 11; Init always overwrites these initial values,
        /// with the ini value or its own default.
        /// </summary>
        private string m_Column7 = "AAA_Emplacement";
        private string m_Column10 = "PUV";
        private string m_Column11 = "PVTotal";

        /// <summary>
        /// SetColumns gives column i the width m_ColWidth[i] for every grid column, so this array
        /// needs at least as many entries as the standard table has columns (20 here). The Tellavia
        /// array below needs 13.
        /// </summary>
        private int[] m_ColWidth = { 40, 120, 130, 290, 80, 60, 40, 100, 60, 80, 80, 80, 80, 50, 50, 50, 50, 50, 50, 50 };
        /// <summary>
        /// Widths for the Tellavia layout, swapped into m_ColWidth by Init when m_Tellavia is
        /// non-zero.
        /// </summary>
        private int[] m_ColWidthTellavia = { 40, 240, 240, 200, 80, 80, 140, 100, 80, 80, 80, 80, 80 };
        /// <summary>
        /// True until the first successful refresh, so SetColumns sizes and aligns columns only
        /// once.
        /// </summary>
        private bool m_FirstRefresh = true;
        /// <summary>
        /// During an import this is one more than the number of products already inserted.
        /// </summary>
        private int m_ImportCount = 0;

        /// <summary>
        /// Upper limit of products inserted by a single CSV import.
        /// </summary>
        private int MAX_IMPORT = 600;
        /// <summary>
        /// 0 selects the standard layout; any other value selects the Tellavia layout, and values
        /// below 2 also hide the Clear button.
        /// </summary>
        public int m_Tellavia = 0;
        public bool m_Facturation = false;
        /// <summary>
        /// Autorisation lets a count below 41, that is up to this many products, through without
        /// any key.
        /// </summary>
        private const int MAX_PRODUCTS_FREE = 40;
        private const int MAX_PRODUCTS_USER = 200;

        public UserControlProducts()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 0 on success and 1 on any failure; on failure m_InitOK stays false, so
        /// RefreshAll does nothing and Load skips its first query.
        /// </summary>
        private int Init()
        {
            // m_Tellavia is read here, before any column is sized. The host must set it, and
            // m_Facturation, before Load, or the standard layout is used.
            if (m_Tellavia != 0)
                m_ColWidth = m_ColWidthTellavia;
            // A non-zero result from Open is treated as a missing or broken ini file and stops
            // initialisation before the database is touched.
            int rc = m_Session.Open(".\\gsm.ini");
            if (rc != 0)
            {
                Solti.Local.MsgBox("Le fichier gsm.ini est mal installé");
                return 1;
            }

            // Each header text falls back to a fixed default when the ini key is missing or
            // invalid.
            m_Column7 = m_Session.GetValue("Produits", "COLONNE7");
            if (!Solti.Tools.IsValidString(m_Column7))
                m_Column7 = "Emplacement";
            m_Column10 = m_Session.GetValue("Produits", "COLONNE10");
            if (!Solti.Tools.IsValidString(m_Column10))
                m_Column10 = "PUV";
            m_Column11 = m_Session.GetValue("Produits", "COLONNE11");
            if (!Solti.Tools.IsValidString(m_Column11))
                m_Column11 = "PVTotal";

            // The grid color comes from the Produits section of the ini file.
            Solti.DGV.ChangeColor(dataGridView1, m_Session.GetColor("Produits"));

            // Without a valid DIVERS/BASE entry, the Jet provider on GSM.mdb in the working
            // directory is used.
            m_Connect = m_Session.GetValue("DIVERS", "BASE");
            if (!Solti.Tools.IsValidString(m_Connect))
                m_Connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;";

            m_GSM.SetConnexionString(m_Connect);
            rc = m_GSM.Open();
            if (rc > 0)
            {
                Solti.Local.MsgBox("Impossible d'ouvrir la base", "Cannot open data base");
                return 1;
            }
            // The layout flags are copied into m_GSM once here; changing m_Tellavia or
            // m_Facturation after Load does not reach m_GSM.
            m_GSM.m_Tellavia = m_Tellavia;
            m_GSM.m_Facturation = m_Facturation;
            // The family and supplier combos first receive the distinct values from the table,
            // then the entries saved in their text files; the reference and designation combos
            // come only from their files.
            string cmd = "select distinct famille from " + NAME_TABLE + " order by famille ASC";
            m_GSM.FillComboBox(comboBoxFamille, cmd);
            Solti.Tools.LoadComboBox(comboBoxFamille, m_FileComboBoxFamille);
            Solti.Tools.LoadComboBox(comboBoxReference, m_FileComboReference);

            cmd = "select distinct fournisseur from " + NAME_TABLE + " order by fournisseur ASC";
            m_GSM.FillComboBox(comboBoxFournisseur, cmd);
            Solti.Tools.LoadComboBox(comboBoxFournisseur, m_FileComboFournisseur);

            Solti.Tools.LoadComboBox(comboBoxDesignation, m_FileComboDesignation);

            // The connection is closed here; every later handler opens its own.
            m_GSM.Close();

            // Texts are switched to English once, during initialisation, when the local setting is
            // US.
            if (Solti.Local.IsUS())
                SetEnglishTexts();

            m_InitOK = true;
            return 0;
        }

        private void SetEnglishTexts()
        {
            MSG_QUIT = "Do you want to exit application ? ";
            buttonDesignation.Text = "Designation";
            buttonFamilly.Text = "Family";
            buttonFournisseur.Text = "Supplier";
            buttonReference.Text = "Reference";
            buttonHelp.Text = "Help";
            buttonRefresh.Text = "Refresh";
            buttonClear.Text = "Clear";
            buttonImport.Text = "Import";
            buttonExport.Text = "Export";
            buttonAlarms.Text = "Alarms";
            buttonInput.Text = "Input";
            buttonOutput.Text = "Output";
            buttonModif.Text = "Modif";
            buttonNew.Text = "New"; 
            buttonQuit.Text = "Quit";
        }

        private void ToolTips()
        {
            // A new ToolTip is created on each call; Load calls this once after the first query.
            System.Windows.Forms.ToolTip ToolTip1 = new System.Windows.Forms.ToolTip();
            ToolTip1.IsBalloon = true; // Give it a balloon style.
            ToolTip1.UseAnimation = true;
            ToolTip1.UseFading = true;
            ToolTip1.InitialDelay = 500;
            if (Solti.Local.IsUS())
            {
                ToolTip1.SetToolTip(this.buttonDesignation, "Displays designations containing specified characters");
                ToolTip1.SetToolTip(this.buttonReference, "Displays references containing specified characters");
                ToolTip1.SetToolTip(this.buttonFamilly, "Displays families containing specified characters");
                ToolTip1.SetToolTip(this.buttonFournisseur, "Displays suppliers containing specified characters");
                ToolTip1.SetToolTip(this.buttonHelp, "Technical support web site");

                ToolTip1.SetToolTip(this.buttonRefresh, "Displays all products in stock");
                ToolTip1.SetToolTip(this.buttonClear, "Delete all articles from stock");
                ToolTip1.SetToolTip(this.buttonImport, "Import data from Excel CSV file");
                ToolTip1.SetToolTip(this.buttonExport, "Export data to Excel file");
                ToolTip1.SetToolTip(this.buttonAlarms, "Display all products quantities under minimum threshold");
                ToolTip1.SetToolTip(this.buttonInput, "Insert products to the stock (buy)");
                ToolTip1.SetToolTip(this.buttonOutput, "Output products from the stock (sale)");
                ToolTip1.SetToolTip(this.buttonModif, "Modification of selected product");
                ToolTip1.SetToolTip(this.buttonNew, "Create a new product");
                ToolTip1.SetToolTip(this.buttonQuit, "Quit this application");
                return;
            }

            ToolTip1.SetToolTip(this.buttonDesignation, "Affiche les désignations qui contiennent ces caractères");
            ToolTip1.SetToolTip(this.buttonReference, "Affiche les références qui contiennent ces caractères");
            ToolTip1.SetToolTip(this.buttonFamilly, "Affiche les familles qui contiennent ces caractères");
            ToolTip1.SetToolTip(this.buttonFournisseur, "Affiche les fournisseurs qui contiennent ces caractères");
            ToolTip1.SetToolTip(this.buttonHelp, "Affiche le site Web de support technique");

            ToolTip1.SetToolTip(this.buttonRefresh, "Affiche tous les produits du stock");
            ToolTip1.SetToolTip(this.buttonClear, "Supprime tous les articles");
            ToolTip1.SetToolTip(this.buttonImport, "Importe des données depuis un fichier Excel CSV");
            ToolTip1.SetToolTip(this.buttonExport, "Exporte les données vers un fichier Excel");
            ToolTip1.SetToolTip(this.buttonAlarms, "Affiche la liste des produits en dessous du minimum");
            ToolTip1.SetToolTip(this.buttonInput, "Ajoute un produit au stock (achat)");
            ToolTip1.SetToolTip(this.buttonOutput, "Sort un produit du stock (vente)");
            ToolTip1.SetToolTip(this.buttonModif, "Modifie le produit sélectionné");
            ToolTip1.SetToolTip(this.buttonNew, "Crée un nouveau produit");
            ToolTip1.SetToolTip(this.buttonQuit, "Quitte l'application");
        }

        private void UserControlProducts_Load(object sender, EventArgs e)
        {
            // When Init fails, Load stops before querying the table and before setting tooltips.
            int rc = Init();
            if (rc != 0)
                return;

            string Cmd = "select * from " + NAME_TABLE;
            RefreshFromDB(Cmd);
            ToolTips();
        }

        /// <summary>
        /// Shows how to obtain a license for more than max products, then optionally asks for a
        /// code and stores it in the ini file; max is the product count passed by Autorisation.
        /// </summary>
        private void MessageLicence(int max)
        {
            string LIB_MSG = "You can remove this popup (above " + max.ToString() + " products).\n";
            LIB_MSG += "Get a license # at www.vendor.example info@vendor.example\n\n";
            LIB_MSG += "Your serial number: " + Solti.Pro.GetSerial();

            string MSG1 = "Pour gérer plus de " + max.ToString() + " produits,\n";
            MSG1 += " achetez une licence auprès de www.vendor.example\r\n\r\n";
            MSG1 += "Envoyez votre numéro de série : " + Solti.Pro.GetSerialAsym() + "\n\nà l'adresse : info@vendor.example\r\n";

            Solti.Local.MsgBox(MSG1, LIB_MSG);
            bool rep = false;
            // The question box returns true only when the user answers yes, which opens the code
            // entry dialog.
            rep = Solti.Tools.MyQuestion(this, "Vous avez déja un No de licence ?", "You already have a licence number ?");
            if (rep)
            {
                InputCodeForm error = new InputCodeForm();
                error.ShowDialog();
                // A code of 0 is not written to the ini file.
                if (error.m_Code != 0)
                {
                    m_Session.Open(".\\" + m_INI);
                    // The key choice mirrors Autorisation: a count above MAX_PRODUCTS_USER is
                    // checked against Licence keys, any other against User keys, and the code is
                    // written to slot 1 of that set.
                    if (max > MAX_PRODUCTS_USER)
                        m_Session.Set("Divers", "Licence1", error.m_Code.ToString());
                    else
                        m_Session.Set("Divers", "User1", error.m_Code.ToString());
                    m_Session.Save();
                }
                // The dialog is disposed here whether or not a code was entered.
                error.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the product count is small, a temporary license is still accepted, one
        /// of four stored keys passes SerialOK, or the last fixed key check matches; otherwise it
        /// shows MessageLicence and returns false.
        /// </summary>
        private bool Autorisation(int Count)
        {
            m_Session.Open(".\\" + m_INI);
            if (Count < 41)
                return true;
            // A non-zero Test value grants access in months 1 to 6 with a notice; from July on it
            // shows a notice and falls through to the key checks.
            int nb = m_Session.GetIntValue("Divers", "Test");
            if (nb != 0)
            {
                int month = DateTime.Now.Month;
                if (month < 7)
                {
                    Solti.Local.MsgBox("Cette licence temporaire expire en Juin 2013! \r\ninfo@vendor.example");
                    return true;
                }
                else
                    Solti.Local.MsgBox("Cette licence est expirée. Contactez info@vendor.example");
            }

            // Example: a count of 150 checks User1 to User4, while a count of 250 checks Licence1
            // to Licence4.
            string param = "User";
            if (Count > MAX_PRODUCTS_USER)
                param = "Licence";

            string s1 = m_Session.GetValue("Divers", param+"1");
            if (Solti.Pro.SerialOK(s1))
                return true;

            s1 = m_Session.GetValue("Divers", param + "2");
            if (Solti.Pro.SerialOK(s1))
                return true;

            s1 = m_Session.GetValue("Divers", param + "3");
            if (Solti.Pro.SerialOK(s1))
                return true;

            s1 = m_Session.GetValue("Divers", param + "4");
            if (Solti.Pro.SerialOK(s1))
                return true;


            // Last check before refusing: an ini key compared with a fixed value.
            int rc = m_Session.GetIntValue("Divers", "1566");
            if (rc == 33255)
                return true;
            // The message lets the user enter a code, but this call still returns false, so the
            // requested action is skipped this time.
            MessageLicence(Count);
            return false;
        }

        /// <summary>
        /// Opens the database only to count products and closes it before Autorisation, so no
        /// connection is held while license dialogs are shown.
        /// </summary>
        private bool LicenseOK()
        {
            m_GSM.Open();
            int Count = m_GSM.GetCount("t_Produits");
            m_GSM.Close();

            return Autorisation(Count);
        }

        /// <summary>
        /// Accepts only a boxed Int32; null, DBNull and every other numeric type give false.
        /// </summary>
        private bool ValidInt(object obj)
        {
            if (obj == null) return false;
            if (obj is Int32) return true;
            return false;
        }
        
        /// <summary>
        /// Accepts boxed Decimal, Double or Int32; null, DBNull, strings and other numeric types
        /// such as Single give false.
        /// </summary>
        private bool ValidDecimal(object obj)
        {
            if (obj == null) return false;
            if (obj is Decimal) return true;
            if (obj is Double) return true;
            if (obj is Int32) return true;
            return false;
        }

        /// <summary>
        /// Returns 1 when the numeric quantity is below the numeric minimum, 0 otherwise. Example:
        /// Quantite 3 and Mini 5 give 1; 5 and 5 give 0; a non-numeric Mini gives 0.
        /// </summary>
        private int AnalyseRow(DataGridViewRow MyRow)
        {
            DataGridViewCell cell = MyRow.Cells["Quantite"];
            if (cell != null && ValidDecimal(cell.Value))
            {
                double Q = Solti.SafeRead.Double2(cell.Value);
                DataGridViewCell mini = MyRow.Cells["Mini"];
                if (ValidDecimal(mini.Value))
                {
                    double M = Solti.SafeRead.Double2(mini.Value);
                    if (Q < M)
                        return 1;       // color red
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes Inventaire minus Quantite into the Difference cell and returns 1 when negative, 2
        /// when positive, 0 when zero, and 4 when a value is not numeric or reading the cells
        /// throws.
        /// </summary>
        private int CalculeDifference(DataGridViewRow MyRow)
        {
            DataGridViewCell cellQuantity = MyRow.Cells["Quantite"];
            try
            {
                DataGridViewCell cellCount = MyRow.Cells["Inventaire"];
                DataGridViewCell cellDifference = MyRow.Cells["Difference"];
                bool b1 = ValidDecimal(cellQuantity.Value);
                bool b2 = ValidDecimal(cellCount.Value);
                if (b1 && b2)
                {
                    double Q = Solti.SafeRead.Double(cellQuantity.Value);
                    double C = Solti.SafeRead.Double(cellCount.Value);
                    // Rounding to three decimals drops floating point noise: counting 8.1 against
                    // a quantity of 8 gives 0.1 and not 0.0999999999999996.
                    double V = Math.Round(C - Q, 3);
                    cellDifference.Value = V;
                    if (V < 0)
                        return 1;       // color red
                    if(V > 0)
                        return 2;       // color green
                    return 0;           // color transparent
                }
            }
            catch
            {
                return 4;       // color yellow, error
            }

            return 4;       // color yellow, error
        }



        /// <summary>
        /// Public reload used by Action; it does nothing before a successful Init and always
        /// reloads the whole table, dropping any active filter.
        /// </summary>
        public void RefreshAll()
        {
            if (!m_InitOK)
                return;
            RefreshFromDB("select * from " + NAME_TABLE);
        }

        private void ReadSavedColumns()
        {
        }

        // Update Size for each column
        private void SetColumns(int Tellavia)
        {
            // After the first successful refresh, later refreshes leave widths, alignments and
            // headers alone.
            if (!m_FirstRefresh)
                return;
            m_FirstRefresh = false;
            int iMax = this.dataGridView1.Columns.Count;
            for (int i = 0; i < iMax; i++)
                dataGridView1.Columns[i].Width = m_ColWidth[i];

            // In the Tellavia layout, column 4 holds the quantity and is right-aligned; the
            // standard layout right-aligns its quantity and price columns instead.
            if (m_Tellavia != 0)
            {
                if (m_Tellavia < 2)
                    buttonClear.Visible = false;
                if (iMax > 0) dataGridView1.Columns[0].ReadOnly = true;
                if (iMax > 4) dataGridView1.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 5) dataGridView1.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            else
            {

                if (iMax > 5) dataGridView1.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 6) dataGridView1.Columns[6].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 8) dataGridView1.Columns[8].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 9) dataGridView1.Columns[9].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 10) dataGridView1.Columns[10].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (iMax > 11) dataGridView1.Columns[11].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                // Column 7 takes the header read from COLONNE7, and columns 10 and 11 take
                // COLONNE10 and COLONNE11 when the grid has at least 12 columns.
                if (iMax > 7)
                    dataGridView1.Columns[7].HeaderText = m_Column7;

                if (iMax > 11)
                {
                    dataGridView1.Columns[10].HeaderText = m_Column10;
                    dataGridView1.Columns[11].HeaderText = m_Column11;
                }
            }

            // Column 0 is read-only in both layouts; Action reads it from the selected row to find
            // the product.
            if (iMax > 0) dataGridView1.Columns[0].ReadOnly = true;

            // English headers replace the COLONNE7/10/11 texts from the ini. They name the columns
            // of the standard layout, so the shorter Tellavia layout keeps its own headers.
            if (Solti.Local.IsUS() && iMax > 11)
            {
                dataGridView1.Columns[1].HeaderText = "Family";

                dataGridView1.Columns[4].HeaderText = "Supplier";
                dataGridView1.Columns[5].HeaderText = "Quantity";
                dataGridView1.Columns[7].HeaderText = "Location";
                dataGridView1.Columns[8].HeaderText = "U-Buy";
                dataGridView1.Columns[9].HeaderText = "T-Buy";
                dataGridView1.Columns[10].HeaderText = "U-Sell";
                dataGridView1.Columns[11].HeaderText = "T-Sell";
            }

            return;
        }

        /// <summary>
        /// Binds the result even when loading fails, so the grid then shows whatever the table
        /// holds; returns 1 on error after showing the message, else the LoadTable code.
        /// </summary>
        private int RefreshFromDB(string Cmd)
        {
            DataTable ret = new DataTable();
            int rc = m_GSM.LoadTable(Cmd, ret);
            bindingSource1.DataSource = ret;
            dataGridView1.DataSource = bindingSource1;
            // On error SetColumns is skipped, so m_FirstRefresh stays true and the next successful
            // refresh does the sizing.
            if (rc > 0)
            {
                Solti.Local.MsgBox(m_GSM.ErrorMsg);
                return 1;
            }
            SetColumns(m_Tellavia);
            return rc;
        }

        /// <summary>
        /// Two confirmations are needed before the table is dropped and recreated empty; the grid
        /// is refreshed whatever the answers.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e)
        {
            bool Yes = Solti.Tools.MyQuestion(Form.ActiveForm, "Etes-vous sûr de vouloir tout effacer ?\nPensez à faire une sauvegarde auparavant !");
            if (Yes)
            {
                Yes = Solti.Tools.MyQuestion(Form.ActiveForm, "Tous les produits vont être supprimés!");
                if (!Yes)
                    return;

                int rc = m_GSM.Open();
                if (rc > 0)
                {
                    Solti.Local.MsgBox("Impossible d'ouvrir la base", "Cannot open data base");
                    return;
                }
                // Creation is attempted even when the drop fails, and each failure shows its own
                // message.
                rc = m_GSM.DropTable(NAME_TABLE);       // must be drop before creation
                if (rc > 0)
                    Solti.Local.MsgBox("Impossible de supprimer les tables", "Cannot delete tables");
                rc = m_GSM.CreateTable(NAME_TABLE);
                if (rc > 0)
                    Solti.Local.MsgBox("Impossible de créer les tables", "Cannot create tables");
                m_GSM.Close();
            }

            string Cmd = "select * from " + NAME_TABLE;
            RefreshFromDB(Cmd);
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            string Cmd = "select * from " + NAME_TABLE;
            RefreshFromDB(Cmd);
        }

        /// <summary>
        /// Doubles each single quote so text can sit inside a quoted SQL literal: O'Neil becomes
        /// O''Neil. Null stays null, and concatenating null in C# yields an empty string, so the
        /// literal becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        // No CLose of DB connexion
        private int InsertProduct(CProduct Prod)
        {
            // Column names and values are appended in the same order; the caller must already have
            // the connection open.
            string Cmd = "INSERT INTO " + NAME_TABLE;
            Cmd += "(";
            Cmd += "Famille,Designation,Fournisseur,";
            Cmd += "Quantite,Mini,Emplacement";
            // The Tellavia layout has no Reference or price columns, so only the first six fields
            // are written.
            if (m_Tellavia == 0)
                Cmd += ",Reference, PUA,TotalAchat,PUV,TotalVente";
            Cmd += ") VALUES (";
            Cmd += "'" + EscapeSql(Prod.Famille) + "'";
            Cmd += ",'" + EscapeSql(Prod.Designation) + "'";
            Cmd += ",'" + EscapeSql(Prod.Fournisseur) + "'";
            Cmd += "," + Prod.Quantite.ToString();
            Cmd += "," + Prod.Mini.ToString();
            Cmd += ",'" + EscapeSql(Prod.Emplacement) + "'";
            if (m_Tellavia == 0)
            {
                Cmd += ",'" + EscapeSql(Prod.Reference) + "'";
                // Totals are computed here from unit price and quantity: PUA 2.5 and Quantite 4
                // give TotalAchat 10.
                Cmd += "," + Solti.Tools.DecimalToSQL(Prod.PUA);
                Cmd += "," + Solti.Tools.DecimalToSQL(Prod.PUA * Prod.Quantite);
                Cmd += "," + Solti.Tools.DecimalToSQL(Prod.PUV);
                Cmd += "," + Solti.Tools.DecimalToSQL(Prod.PUV * Prod.Quantite);
            }
            Cmd += ");";

            // Returns the NonQuery code; the import loop treats any value above 0 as a failed
            // insert.
            return m_GSM.NonQuery(Cmd);
        }

        /// <summary>
        /// Reads the file line by line, turns each line into a CProduct and inserts it, stopping
        /// after repeated parse errors, on the first failed insert or at MAX_IMPORT; returns 1 only
        /// when an exception is caught.
        /// </summary>
        private int LoadProductFromFile(string Name)
        {
            int retMsg = 0;
            int ret = 0;
            m_ImportCount = 1;
            System.IO.StreamReader srrd = null;
            try
            {
                // The file is decoded as UTF-7.
                srrd = new System.IO.StreamReader(Name, System.Text.Encoding.UTF7);
                while (true)
                {
                    string Line = srrd.ReadLine();
                    if (Line == null)
                        break;
                    // Before the first stored product, any line whose text contains "famille" or
                    // "code", in any case, is treated as a header and skipped.
                    if (m_ImportCount == 1 && Line.ToUpper().Contains("FAMILLE"))
                        continue;
                    if (m_ImportCount == 1 && Line.ToUpper().Contains("CODE"))
                        continue;

                    Line = Line.Replace("\0x0B", " ");
                    // Single and double quotes are replaced by spaces before parsing, so imported
                    // text never contains them.
                    Line = Line.Replace("'", " ");
                    Line = Line.Replace("\"", " ");

                    // The number passed as the line number is the count of stored products plus
                    // one, not the position in the file; a null result without ErrorMsg skips the
                    // line with no message.
                    CProduct Prod = CProduct.FromText(Line, m_ImportCount, m_Tellavia);

                    if (Prod == null && CProduct.ErrorMsg != null)
                    {
                        Solti.Local.MsgBox(CProduct.ErrorMsg);
                        // The counter is post-incremented, so errors one to four compare 0 to 3
                        // and continue; the fifth compares 4 and stops the loop.
                        if (retMsg++ > 3) // Stop at 3 erreurs
                            break;
                    }
                    if (Prod != null)
                    {
                        ret = InsertProduct(Prod);
                        // A failed insert ends the import; products already inserted stay in the
                        // table.
                        if (ret > 0)
                        {
                            Solti.Local.MsgBox("Erreur sur la ligne " + m_ImportCount.ToString() + "\r\n", "Error line\r\n", Line);
                            Solti.Local.MsgBox(m_GSM.ErrorMsg);
                            break;
                        }
                        // The check runs after the insert. With MAX_IMPORT = 600, the loop stops
                        // once the 600th product is stored, and 600 is reported.
                        if (m_ImportCount++ >= MAX_IMPORT)
                        {
                            Solti.Local.MsgBox("Importer au maximum " + MAX_IMPORT.ToString() + " produits s'il vous plaît.\r\n", "Import " + MAX_IMPORT.ToString() + " products maximum please.\r\n", "");
                            break;
                        }
                    }
                }
                srrd.Close();
                // Reaching this point the method returns 0, however the loop ended.
                ret = 0;
            }
            catch (Exception ex)
            {
                if (srrd != null)
                    srrd.Close();
                Solti.Local.MsgBox("Erreur ", "Error ", ex.Message);
                ret = 1;
            }
            // Turns the counter into the number inserted: after three products it holds 4 and
            // reports 3. The report is also shown after an exception.
            m_ImportCount --;
            Solti.Local.MsgBox(m_ImportCount.ToString() + " produits importés", m_ImportCount.ToString() + "products imported", "");
            return ret;
        }

        /// <summary>
        /// Keeps one connection open for the whole import, since InsertProduct does not open one; a
        /// failed Open returns its code with no import and no message here.
        /// </summary>
        private int InputCSV(string FileName)
        {
            int rc = m_GSM.Open();      // close must be done
            if (rc > 0)
                return rc;

            rc = LoadProductFromFile(FileName);
            m_GSM.Close();
            return rc;
        }

        private void buttonFamily_Click(object sender, EventArgs e)
        {
            // Substring match on the combo text; an empty text gives LIKE '%%', which matches
            // every non-null family. The combo entries are then saved to the file that Init reads
            // back.
            string cmd = "select * from t_Produits where Famille like '%" + EscapeSql(comboBoxFamille.Text) + "%'";
            RefreshFromDB(cmd);
            Solti.Tools.UpdateCombo(comboBoxFamille);
            Solti.Tools.SaveComboBox(comboBoxFamille, m_FileComboBoxFamille);
        }

        private void buttonFournisseur_Click(object sender, EventArgs e)
        {
            // Same substring filter on supplier, with its own history file.
            string cmd = "select * from t_Produits where Fournisseur like '%" + EscapeSql(comboBoxFournisseur.Text) + "%'";
            RefreshFromDB(cmd);
            Solti.Tools.UpdateCombo(comboBoxFournisseur);
            Solti.Tools.SaveComboBox(comboBoxFournisseur, m_FileComboFournisseur);
        }

        private void buttonDesignation_Click(object sender, EventArgs e)
        {
            // Same substring filter on designation, with its own history file.
            string cmd = "select * from t_Produits where Designation like '%" + EscapeSql(comboBoxDesignation.Text) + "%'";
            RefreshFromDB(cmd);
            Solti.Tools.UpdateCombo(comboBoxDesignation);
            Solti.Tools.SaveComboBox(comboBoxDesignation, m_FileComboDesignation);
        }

        private void buttonReference_Click(object sender, EventArgs e)
        {
            // Same substring filter on reference, with its own history file.
            string cmd = "select * from t_Produits where Reference like '%" + EscapeSql(comboBoxReference.Text) + "%'";
            RefreshFromDB(cmd);
            Solti.Tools.UpdateCombo(comboBoxReference);
            Solti.Tools.SaveComboBox(comboBoxReference, m_FileComboReference);
        }

        /// <summary>
        /// Type 1 is input, 2 output, 3 modification, 4 new product; each opens the movement dialog
        /// for the product and reloads the full table afterwards.
        /// </summary>
        private void Action(int Type)
        {
            int rc = 0;
            // The product id is read from column 0 of the selected row; only a new product may
            // proceed without a selection.
            Object Id = Solti.DGV.DGV_GetSelectedObject(dataGridView1, 0);
            if (Id == null && Type != 4)        // not for new product
            {
                Solti.Local.MsgBox("Selectionnez une ligne en cliquant à gauche", "Clic on the left to select a line");
                return;
            }

            int IdProduct = 1;
            try
            {
                IdProduct = (int)Id;
            }
            catch {}

            m_GSM.Open();
            CProduct Prod = new CProduct();
            // Id is null here only for Type 4, which then starts from an empty CProduct.
            if (Id == null)
            {
                Id = Prod;
            }
            else
            {
                Prod = m_GSM.GetProductById(IdProduct);
            }
            
            // A selected id not found in the database stops the action after closing the
            // connection.
            if (Prod == null)
            {
                Solti.Local.MsgBox("Produit introuvable en base : " + IdProduct);
                m_GSM.Close();
                return;
            }

            // Both dialog types go through FormInterface, so the switch below works the same for
            // either layout.
            FormInterface Form = null;
            if (m_Tellavia != 0)
                Form = new GsmMvt.TellaviaForm();
            else
                Form = new GsmMvt.MovementForm();
            Form.SetCUMP(m_CUMP);
            switch (Type)
            {
                case 1:     // Input
                    Form.Set(Prod, GsmLib.Action.In);
                    Form.ShowDialog();
                    break;
                case 2:     // Output
                    Form.Set(Prod, GsmLib.Action.Out);
                    Form.ShowDialog();
                    break;
                case 3:     // Modif
                    Form.Set(Prod, GsmLib.Action.Modif);
                    Form.ShowDialog();
                    // After a modification, the static DeleteProduct flag is cleared when the
                    // dialog returns a product.
                    if (Form.GetProduct() != null)
                        UserControlProducts.DeleteProduct = false;
                    break;
                case 4:     // New Product
                    Form.Set(Prod, GsmLib.Action.New);
                    Form.ShowDialog();      // New product quantity is enter in ShowDialog
                    // The product is inserted only when the dialog returns one, then a logbook
                    // entry is written with the dialog's comment.
                    if (Form.GetProduct() != null)
                    {
                        Prod = Form.GetProduct();
                        rc = m_GSM.InsertProduct(Prod);
                        if (rc != 0)
                            Solti.Local.MsgBox("Erreur : " + m_GSM.ErrorMsg);
                        else
                        {
                            rc = m_GSM.InsertNewInLogbook(DateTime.Now, Prod, 0, Form.GetComment());
                            if (rc != 0)
                                Solti.Local.MsgBox("Erreur : " + m_GSM.ErrorMsg);
                        }
                    }
                    break;
            }
            ((IDisposable)Form).Dispose();

            // Only the new-product branch sets rc, so a failed insert or logbook write shows this
            // message after its own error message.
            if (rc != 0)
                Solti.Local.MsgBox("Ecriture dans le journal impossible : " + m_GSM.ErrorMsg);
            // The connection stays open while the dialog is shown and is closed only here.
            m_GSM.Close();

            // Refresh databin if needed
            RefreshAll();
        }

        /// <summary>
        /// A non-zero result from the file browser or an invalid file name cancels the import;
        /// after an import attempt the whole table is reloaded, whatever InputCSV returned.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            string typeFile = ".\\*.csv";
            int rc = Solti.Browse.CSVRead(openFileDialog1, typeFile);
            if (rc != 0)
                return;
            
            string FileName = openFileDialog1.FileName;
            if (!Solti.Tools.IsValidString(FileName))
                return;

            rc = InputCSV(FileName);
            
            if (rc != 0)
                Solti.Local.MsgBox("Erreur à l'importation de " + FileName);

            string Cmd = "select * from " + NAME_TABLE;
            RefreshFromDB(Cmd);
        }

        /// <summary>
        /// Only opens and closes the database to show whether the connection string works.
        /// </summary>
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            m_GSM.SetConnexionString(m_Connect);
            int rc = m_GSM.Open();
            if (rc != 0)
            {
                Solti.Local.MsgBox("Connexion à la base impossible\n" + m_GSM.ErrorMsg);
                return;
            }
            m_GSM.Close();
        }

        private void buttonInput_Click(object sender, EventArgs e)
        {
            // Input, output and new product are gated by LicenseOK; modification is not.
            if (!LicenseOK())
                return;
            this.Action(1);
        }

        private void buttonOutput_Click(object sender, EventArgs e)
        {
            if (!LicenseOK())
                return;
            this.Action(2);
        }

        private void buttonModif_Click(object sender, EventArgs e)
        {
            this.Action(3);
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            if (!LicenseOK())
                return;
            this.Action(4);
        }

        private void buttonQuit_Click(object sender, EventArgs e)
        {
            bool Yes = Solti.Tools.MyQuestion(this, MSG_QUIT);
            if(!Yes)
                return;
            // Application.Exit ends the whole application, not only this control.
            Application.Exit();
        }

        private void buttonAlarms_Click(object sender, EventArgs e)
        {
            // Uses the same condition as AnalyseRow, so every row shown has its quantity cell
            // painted red.
            string Cmd = "select * from " + NAME_TABLE + " WHERE (Mini > Quantite);";
            RefreshFromDB(Cmd);
        }

        /// <summary>
        /// Returns the chosen file name, or null when the browser reports a failure; the caller
        /// treats null or empty as cancel.
        /// </summary>
        private string SaveFile()
        {
            Solti.SoltiExcel Excel = new Solti.SoltiExcel();
            string OutFile = ".\\";
            int rc = Excel.Browse(saveFileDialog1, ref OutFile);
            if (rc != 0)
            {
                Solti.Local.MsgBox("Le fichier " + OutFile + " n'est pas accessible");
                return null;
            }

            return saveFileDialog1.FileName;
        }

        //create excel export table
        public int ExportProduitsTellavia(string FileName, string TableName, DataTable MyTable)
        {
            Solti.SoltiExcel Solti_Excel = new Solti.SoltiExcel();
            string CreateTable = "CREATE TABLE " + TableName + " (Id int, Famille char(255), Designation char(255), Fournisseur char(255), Quantite double, Mini double, Emplacement char(255))";
            string InsertInto = "INSERT INTO " + TableName + " (Id, Famille, Designation, Fournisseur, Quantite, Mini, Emplacement) values (";
            string DropTable = "DROP table " + TableName;
            // One letter per column, in column order, matching the CREATE TABLE types: i for int,
            // s for char(255), f for double; changing the schema means editing all four strings
            // together.
            string StringType = "isssffs";

            return Solti_Excel.ExportTable(FileName, CreateTable, InsertInto, DropTable, StringType, MyTable, true);
        }

        //create excel export table
        public int ExportProduitsStandard(string FileName, string TableName, DataTable MyTable)
        {
            Solti.SoltiExcel Solti_Excel = new Solti.SoltiExcel();
            string CreateTable = "CREATE TABLE " + TableName + " (Id int, Famille char(255), Reference char(255), Designation char(255), Fournisseur char(255), Quantite double, Mini double, Emplacement char(255), PUA double, TotalAchat double, PUV double, TotalVente double)";
            string InsertInto = "INSERT INTO " + TableName + " (Id, Famille, Reference, Designation, Fournisseur, Quantite, Mini, Emplacement, PUA, TotalAchat, PUV, TotalVente) values (";
            string DropTable = "DROP table " + TableName;
            // Twelve type letters for the twelve columns of the standard export.
            string StringType = "issssffsffff";

            return Solti_Excel.ExportTable(FileName, CreateTable, InsertInto, DropTable, StringType, MyTable, true);
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            int rc = 0;

            string FileName = SaveFile();
            if (string.IsNullOrEmpty(FileName))
                return;
            Solti.SoltiExcel Excel = new Solti.SoltiExcel();
            // Exports the table currently bound to the grid, so an active filter limits what is
            // written.
            DataTable MyTable = (DataTable)bindingSource1.DataSource;
            if (MyTable == null)
                return;

            if (m_Session.GetIntValue("DIVERS", "VirguleExcel") != 0)
                Excel.UseSeparatorComa();

            // The export schema follows the layout, so its columns must match the columns of the
            // bound table.
            if (m_Tellavia == 0)
                rc = ExportProduitsStandard(FileName, NAME_TABLE, MyTable);
            else
                rc = ExportProduitsTellavia(FileName, NAME_TABLE, MyTable);

            if (rc > 0)
            {
                Solti.Local.MsgBox("Impossible de créer le fichier excel \r\n" + FileName);
                return;
            }
            Solti.Local.MsgBox("Le fichier " + FileName + " a été créé");
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;
            // Row index -1 is the header row, which is never colored.
            if (row == -1)      // Header
                return;
            bool good = false;
            // The quantity column is index 4 in the Tellavia layout and index 5 in the standard
            // one. Only that cell is coloured.
            if (m_Tellavia != 0 && col == 4)
                good = true;
            if (m_Tellavia == 0 && col == 5)
                good = true;
            if (good)
            {
                DataGridViewRow MyRow = dataGridView1.Rows[row];
                // Guard against rows with too few cells before AnalyseRow reads the quantity and
                // minimum by name.
                if (MyRow != null && MyRow.Cells.Count > 3)
                {
                    // A quantity below the minimum paints only the quantity cell red.
                    int Alarm = AnalyseRow(MyRow);
                    if (Alarm == 1)
                        e.CellStyle.BackColor = Color.Red;
                    if (Alarm == 2)
                        e.CellStyle.BackColor = Color.Orange;
                }
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the support page with the system's default handler; a failure to start it
                // is reported instead of thrown.
                System.Diagnostics.Process.Start("http://www.helpdesk.example");
            }
            catch (Exception ex)
            {
                Solti.Local.MsgBox("Impossible de lancer ", "Cannot start explorer ", ex.Message);
            }
        }

    }   // class
}   // namespace
