/*
 * Runs the stock-movement dialog, which records a product entry or exit, a chain of further
 * entries or exits, a product edit or a deletion. Set takes the product and an Action, clears and
 * raises the mode flags, enables the fields that mode allows and fills the combos from the
 * database. On Load, InitForm copies the product into the fields and arms the combo change
 * handlers. Saving copies the fields into m_Product, reloads the stored product, writes a journal
 * entry and then the product, and can also write a print slip to an Excel document. m_GSM is
 * opened and closed around each operation rather than held open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using Solti;
using GsmLib;
using Action = GsmLib.Action;

namespace GsmMvt
{
    /// <summary>
    /// Callers read the result back through GetProduct, GetComment, GetUserName, GetSiteName and
    /// the public m_NextIn and m_NextOut flags. GetProduct returns null after Cancel.
    /// </summary>
    public class TellaviaForm : System.Windows.Forms.Form, FormInterface
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxFamily;
        private System.Windows.Forms.ComboBox comboBoxUser;
        private System.Windows.Forms.TextBox textBoxQuantity;
        private System.Windows.Forms.Label labelQuantite;
        private System.Windows.Forms.ComboBox comboBoxFournisseur;
        private System.Windows.Forms.TextBox textBoxMini;
        private System.Windows.Forms.Label labelMini;
        private System.Windows.Forms.ComboBox comboBoxSite;
        private System.Windows.Forms.Label labelChantier;
        private System.Windows.Forms.Button buttonNextDelete;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxComment;
        private System.Windows.Forms.ComboBox comboBoxDesignation;
        private System.Windows.Forms.ComboBox comboBoxPlacing;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxPrint;

        /// <summary>
        /// One LibGSM instance is shared by every handler. Its connection string is given only in
        /// FillCombo, so every Open elsewhere relies on Set having run first.
        /// </summary>
        private LibGSM m_GSM = new LibGSM();
        /// <summary>
        /// This value is copied into m_GSM.m_Tellavia before a save or a delete.
        /// </summary>
        public int m_Tellavia = 1;
        /// <summary>
        /// Replaced by Set and filled from the fields by UpdateData. After a chained save it also
        /// holds the stored quantity shown in the Actuel field.
        /// </summary>
        public CProduct m_Product = new CProduct();
        private string m_Comment = "";

        private bool m_CUMP = false;
        /// <summary>
        /// Set clears all six mode flags and raises at most one, matching the Action. The rest of
        /// the form branches on these flags, not on m_Mode.
        /// </summary>
        private bool m_Input = false;
        private bool m_Output = false;
        public bool m_NextIn = false;
        public bool m_NextOut = false;
        private bool m_Modif = false;
        private bool m_New = false;

        /// <summary>
        /// Read from the DIVERS/BASE entry of .\gsm.ini in FillCombo.
        /// </summary>
        private string m_Connect;

        private Action m_Mode;

        public string m_ExcelFile;
        /// <summary>
        /// Name of the print slip created by CreateExcel. It is recorded only when the whole slip
        /// was written. While it is empty, ContinueExcel writes nothing.
        /// </summary>
        private string m_ExcelFileName = "";

        /// <summary>
        /// The family and designation handlers do nothing until InitForm sets this. It is never
        /// cleared, so the combo changes made by a later Set call do reach those handlers.
        /// </summary>
        bool m_InitDone = false;
        /// <summary>
        /// Row for the next chained item on the slip. CreateExcel resets it to 17 and ContinueExcel
        /// adds one after each item.
        /// </summary>
        private int m_ExcelCurrentLine = 0;
        private System.Windows.Forms.TextBox textBoxCurrent;
        private System.Windows.Forms.Label label5;

        //---------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the Save, Cancel and Next/Delete clicks, the family and
        /// designation change handlers, and the form Load and Leave events. The quantity and
        /// current-stock fields start at "1".
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelUser = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxFamily = new System.Windows.Forms.ComboBox();
            this.comboBoxUser = new System.Windows.Forms.ComboBox();
            this.textBoxQuantity = new System.Windows.Forms.TextBox();
            this.labelQuantite = new System.Windows.Forms.Label();
            this.comboBoxFournisseur = new System.Windows.Forms.ComboBox();
            this.textBoxMini = new System.Windows.Forms.TextBox();
            this.labelMini = new System.Windows.Forms.Label();
            this.comboBoxSite = new System.Windows.Forms.ComboBox();
            this.labelChantier = new System.Windows.Forms.Label();
            this.buttonNextDelete = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.comboBoxDesignation = new System.Windows.Forms.ComboBox();
            this.comboBoxPlacing = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxPrint = new System.Windows.Forms.CheckBox();
            this.textBoxCurrent = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(422, 465);
            this.buttonSave.Margin = new System.Windows.Forms.Padding(5);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(157, 63);
            this.buttonSave.TabIndex = 29;
            this.buttonSave.Text = "Enregistrer";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(220, 465);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(168, 63);
            this.buttonCancel.TabIndex = 30;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 134);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(93, 20);
            this.label4.TabIndex = 35;
            this.label4.Text = "Fournisseur";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 57);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 20);
            this.label3.TabIndex = 34;
            this.label3.Text = "Designation";
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(15, 174);
            this.labelUser.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(80, 20);
            this.labelUser.TabIndex = 33;
            this.labelUser.Text = "Utilisateur";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 17);
            this.label10.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(59, 20);
            this.label10.TabIndex = 32;
            this.label10.Text = "Famille";
            // 
            // comboBoxFamily
            // 
            this.comboBoxFamily.FormattingEnabled = true;
            this.comboBoxFamily.Location = new System.Drawing.Point(191, 17);
            this.comboBoxFamily.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxFamily.Name = "comboBoxFamily";
            this.comboBoxFamily.Size = new System.Drawing.Size(288, 28);
            this.comboBoxFamily.TabIndex = 51;
            this.comboBoxFamily.SelectedValueChanged += new System.EventHandler(this.comboBoxFamily_SelectedValueChanged);
            // 
            // comboBoxUser
            // 
            this.comboBoxUser.FormattingEnabled = true;
            this.comboBoxUser.Location = new System.Drawing.Point(191, 175);
            this.comboBoxUser.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxUser.Name = "comboBoxUser";
            this.comboBoxUser.Size = new System.Drawing.Size(288, 28);
            this.comboBoxUser.TabIndex = 52;
            // 
            // textBoxQuantity
            // 
            this.textBoxQuantity.Location = new System.Drawing.Point(191, 292);
            this.textBoxQuantity.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxQuantity.Name = "textBoxQuantity";
            this.textBoxQuantity.Size = new System.Drawing.Size(142, 26);
            this.textBoxQuantity.TabIndex = 54;
            this.textBoxQuantity.Text = "1";
            // 
            // labelQuantite
            // 
            this.labelQuantite.AutoSize = true;
            this.labelQuantite.Location = new System.Drawing.Point(15, 288);
            this.labelQuantite.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelQuantite.Name = "labelQuantite";
            this.labelQuantite.Size = new System.Drawing.Size(70, 20);
            this.labelQuantite.TabIndex = 53;
            this.labelQuantite.Text = "Quantité";
            // 
            // comboBoxFournisseur
            // 
            this.comboBoxFournisseur.FormattingEnabled = true;
            this.comboBoxFournisseur.Location = new System.Drawing.Point(191, 134);
            this.comboBoxFournisseur.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxFournisseur.Name = "comboBoxFournisseur";
            this.comboBoxFournisseur.Size = new System.Drawing.Size(288, 28);
            this.comboBoxFournisseur.TabIndex = 55;
            // 
            // textBoxMini
            // 
            this.textBoxMini.Location = new System.Drawing.Point(191, 367);
            this.textBoxMini.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxMini.Name = "textBoxMini";
            this.textBoxMini.Size = new System.Drawing.Size(142, 26);
            this.textBoxMini.TabIndex = 58;
            // 
            // labelMini
            // 
            this.labelMini.AutoSize = true;
            this.labelMini.Location = new System.Drawing.Point(15, 370);
            this.labelMini.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelMini.Name = "labelMini";
            this.labelMini.Size = new System.Drawing.Size(37, 20);
            this.labelMini.TabIndex = 57;
            this.labelMini.Text = "Mini";
            // 
            // comboBoxSite
            // 
            this.comboBoxSite.FormattingEnabled = true;
            this.comboBoxSite.Location = new System.Drawing.Point(191, 216);
            this.comboBoxSite.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxSite.Name = "comboBoxSite";
            this.comboBoxSite.Size = new System.Drawing.Size(288, 28);
            this.comboBoxSite.TabIndex = 60;
            // 
            // labelChantier
            // 
            this.labelChantier.AutoSize = true;
            this.labelChantier.Location = new System.Drawing.Point(15, 214);
            this.labelChantier.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelChantier.Name = "labelChantier";
            this.labelChantier.Size = new System.Drawing.Size(69, 20);
            this.labelChantier.TabIndex = 59;
            this.labelChantier.Text = "Chantier";
            // 
            // buttonNextDelete
            // 
            this.buttonNextDelete.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNextDelete.Location = new System.Drawing.Point(14, 465);
            this.buttonNextDelete.Margin = new System.Windows.Forms.Padding(5);
            this.buttonNextDelete.Name = "buttonNextDelete";
            this.buttonNextDelete.Size = new System.Drawing.Size(166, 63);
            this.buttonNextDelete.TabIndex = 61;
            this.buttonNextDelete.Text = "Supprimer";
            this.buttonNextDelete.UseVisualStyleBackColor = true;
            this.buttonNextDelete.Click += new System.EventHandler(this.buttonNextDelete_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 255);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 20);
            this.label1.TabIndex = 64;
            this.label1.Text = "Commentaire";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(191, 256);
            this.textBoxComment.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(388, 26);
            this.textBoxComment.TabIndex = 65;
            // 
            // comboBoxDesignation
            // 
            this.comboBoxDesignation.FormattingEnabled = true;
            this.comboBoxDesignation.Location = new System.Drawing.Point(191, 58);
            this.comboBoxDesignation.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxDesignation.Name = "comboBoxDesignation";
            this.comboBoxDesignation.Size = new System.Drawing.Size(288, 28);
            this.comboBoxDesignation.TabIndex = 66;
            this.comboBoxDesignation.SelectedIndexChanged += new System.EventHandler(this.comboBoxDesignation_SelectedIndexChanged);
            // 
            // comboBoxPlacing
            // 
            this.comboBoxPlacing.FormattingEnabled = true;
            this.comboBoxPlacing.Location = new System.Drawing.Point(191, 96);
            this.comboBoxPlacing.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxPlacing.Name = "comboBoxPlacing";
            this.comboBoxPlacing.Size = new System.Drawing.Size(288, 28);
            this.comboBoxPlacing.TabIndex = 67;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 95);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(107, 20);
            this.label2.TabIndex = 68;
            this.label2.Text = "Emplacement";
            // 
            // checkBoxPrint
            // 
            this.checkBoxPrint.AutoSize = true;
            this.checkBoxPrint.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxPrint.Location = new System.Drawing.Point(14, 401);
            this.checkBoxPrint.Name = "checkBoxPrint";
            this.checkBoxPrint.Size = new System.Drawing.Size(190, 24);
            this.checkBoxPrint.TabIndex = 69;
            this.checkBoxPrint.Text = "Imprimer                         ";
            this.checkBoxPrint.UseVisualStyleBackColor = true;
            // 
            // textBoxCurrent
            // 
            this.textBoxCurrent.Location = new System.Drawing.Point(191, 332);
            this.textBoxCurrent.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxCurrent.Name = "textBoxCurrent";
            this.textBoxCurrent.Size = new System.Drawing.Size(142, 26);
            this.textBoxCurrent.TabIndex = 71;
            this.textBoxCurrent.Text = "1";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 328);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 20);
            this.label5.TabIndex = 70;
            this.label5.Text = "Actuel";
            // 
            // TellaviaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 542);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxCurrent);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkBoxPrint);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxPlacing);
            this.Controls.Add(this.comboBoxDesignation);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonNextDelete);
            this.Controls.Add(this.comboBoxSite);
            this.Controls.Add(this.labelChantier);
            this.Controls.Add(this.textBoxMini);
            this.Controls.Add(this.labelMini);
            this.Controls.Add(this.comboBoxFournisseur);
            this.Controls.Add(this.textBoxQuantity);
            this.Controls.Add(this.labelQuantite);
            this.Controls.Add(this.comboBoxUser);
            this.Controls.Add(this.comboBoxFamily);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "TellaviaForm";
            this.Text = "Mouvement";
            this.Load += new System.EventHandler(this.TellaviaForm_Load);
            this.Leave += new System.EventHandler(this.TellaviaForm_Leave);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        

        //---------------------------------------------
        public TellaviaForm()
        {
            InitializeComponent();
            // Centres the dialog on the form that shows it.
            StartPosition = FormStartPosition.CenterParent;
        }

        //---------------------------------------------
        public void SetComment(string str)
        {
            m_Comment = str;
        }

        //---------------------------------------------
        public string GetComment()
        {
            return m_Comment;
        }

        //---------------------------------------------
        public void SetCUMP(bool CU)
        {
            m_CUMP = CU;
        }

        //---------------------------------------------
        public CProduct GetProduct()
        {
            return m_Product;
        }

        //---------------------------------------------
        // A la fermeture de la fenêtre, on se déconnecte
        //---------------------------------------------
        private void TellaviaForm_Leave(object sender, EventArgs e)
        {
            m_GSM.Close();
        }

        //---------------------------------------------
        private void InitForm()
        {
            // Without a product, designation, placing and quantity keep whatever Set put there,
            // and current stock and minimum become "0".
            if (m_Product != null)
            {
                textBoxMini.Text = m_Product.Mini.ToString();
                // Actuel shows the stored quantity. textBoxQuantity holds the amount typed for
                // this move, and Set initialises it.
                textBoxCurrent.Text = m_Product.Quantite.ToString(); 
                comboBoxDesignation.Text = m_Product.Designation;
                comboBoxFamily.Text = m_Product.Famille;
                comboBoxFournisseur.Text = m_Product.Fournisseur;
                comboBoxPlacing.Text = m_Product.Emplacement;
                comboBoxSite.Text = m_Product.Site;
                comboBoxUser.Text = m_Product.User;
            }
            else
            {
                textBoxCurrent.Text = "0";
                textBoxMini.Text = "0";
                comboBoxFamily.Text = "";
                comboBoxUser.Text = "";
                comboBoxFournisseur.Text = "";
                comboBoxSite.Text = "";
            }
            m_InitDone = true;
            // The print choice is restored from .\Impression.txt. Save, Cancel and Next/Delete
            // write it back.
            checkBoxPrint.Checked = Solti.Persistant.GetBool(@".\Impression.txt");
        }

        //---------------------------------------------
        private void TellaviaForm_Load(object sender, EventArgs e)
        {
            // buttonNextDelete_Click calls InitForm again after switching to NextOut, so the
            // fields are refreshed from the product just saved.
            InitForm();
        }

        //---------------------------------------------
        public string GetUserName()
        {
            return comboBoxUser.Text;
        }

        //---------------------------------------------
        public string GetSiteName()
        {
            return comboBoxSite.Text;
        }

        //---------------------------------------------
        protected void FillComboFamille()
        {
            string req = "select distinct Famille from t_produits ORDER by Famille ASC";
            m_GSM.FillComboBox(comboBoxFamily, req);
        }

        //---------------------------------------------
        protected void FillComboSite()
        {
            string req = "select distinct Chantier from t_Journal ORDER by Chantier ASC";
            m_GSM.FillComboBox(comboBoxSite, req);
        }

        //---------------------------------------------
        protected void FillComboUser()
        {
            string req = "select distinct Utilisateur from t_journal ORDER by Utilisateur ASC";
            m_GSM.FillComboBox(comboBoxUser, req);
        }

        //---------------------------------------------
        protected void FillComboFournisseur()
        {
            string req = "select distinct Societe from t_Fournisseurs ORDER by Societe ASC";
            m_GSM.FillComboBox(comboBoxFournisseur, req);
        }

        //---------------------------------------------
        protected void FillComboEmplacement()
        {
            string req = "select distinct Emplacement from t_Journal ORDER by Emplacement ASC";
            m_GSM.FillComboBox(comboBoxPlacing, req);
        }

        //---------------------------------------------
        protected void FillComboDesignation()
        {
            // The designation list is limited to the current family text. Single quotes are
            // doubled so the SQL literal stays closed: A'B is sent as 'A''B'.
            string req = "select distinct Designation from t_Produits WHERE (Famille = '" + comboBoxFamily.Text.Replace("'", "''") + "') ORDER by Designation ASC";
            m_GSM.FillComboBox(comboBoxDesignation, req);
        }

        //---------------------------------------------
        private void comboBoxFamily_SelectedValueChanged(object sender, EventArgs e)
        {
            // Opens the connection only for the refill and closes it straight after.
            if (m_InitDone == false) return;
            m_GSM.Open();
            FillComboDesignation();
            m_GSM.Close();
        }

        //---------------------------------------------
        private void comboBoxDesignation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_InitDone == false) return;
            string req = "";
            m_GSM.Open();
            // Supplier and placing are looked up by designation alone, using the same quote
            // doubling as the family filter.
            req = "SELECT Fournisseur FROM t_Produits WHERE Designation='" + comboBoxDesignation.Text.Replace("'", "''") + "';";
            comboBoxFournisseur.Text = Convert.ToString(m_GSM.GetValue(req));
            req = "SELECT Emplacement FROM t_Produits WHERE Designation='" + comboBoxDesignation.Text.Replace("'", "''") + "';";
            comboBoxPlacing.Text = Convert.ToString(m_GSM.GetValue(req));
            m_GSM.Close();
        }

        //---------------------------------------------
        //---------------------------------------------
        public void Set(CProduct Prod, Action Mode)
        {
            // The steps run in a fixed order and later blocks override earlier ones. First a base
            // state locks everything except user, comment and quantity. Then the title and
            // quantity label are set per mode, then grouped adjustments are applied. For NextOut,
            // the Out/NextOut block enables the button as "Suivant", and the chained block unlocks
            // family and designation, locks user, comment and site, and puts "?" in the quantity.
            m_Product = Prod;
            m_Mode = Mode;
            m_Input = false;
            m_Output = false;
            m_Modif = false;
            m_New = false;
            m_NextIn = false;
            m_NextOut = false;

            textBoxCurrent.Enabled = false;
            textBoxMini.Enabled = false;
            textBoxQuantity.Text = "1";
            comboBoxFamily.Enabled = false;
            comboBoxDesignation.Enabled = false;
            comboBoxFournisseur.Enabled = false;
            comboBoxPlacing.Enabled = false;
            buttonNextDelete.Enabled = false;
            comboBoxUser.Enabled = true;
            textBoxComment.Enabled = true;
            textBoxQuantity.Enabled = true;

            // Ajustement des boutons et des mouvements à effectuer
            if (m_Mode == Action.In)
            {
                m_Input = true;
                this.Text = "Entrée de stock";
                labelQuantite.Text = "Quantité à rentrer";
            }
            if (m_Mode == Action.Out)
            {
                m_Output = true;
                this.Text = "Sortie de stock";
                labelQuantite.Text = "Quantité à sortir";
            }
            if (m_Mode == Action.Modif)
            {
                m_Modif = true;
                this.Text = "Modification de produit";
                labelQuantite.Text = "Nouvelle quantité";
            }
            if (m_Mode == Action.New)
            {
                m_New = true;
                this.Text = "Nouveau produit";
            }
            if (m_Mode == Action.NextIn)
            {
                m_NextIn = true;
                this.Text = "Entrée de stock (suite)";
                labelQuantite.Text = "Quantité à rentrer";
            }
            if (m_Mode == Action.NextOut)
            {
                m_NextOut = true;
                this.Text = "Sortie de stock (suite)";
                labelQuantite.Text = "Quantité à sortir";
            }

            // Les boutons
            if ((m_Output == true) || (m_NextOut == true))
            {
                buttonNextDelete.Text = "Suivant";
                buttonNextDelete.Enabled = true;
            }
            if ((m_NextIn == true) || (m_NextOut == true))
            {
                comboBoxFamily.Enabled = true;
                comboBoxDesignation.Enabled = true;
                comboBoxUser.Enabled = false;
                textBoxComment.Enabled = false;
                comboBoxSite.Enabled = false;
                // "?" cannot be converted, so saving without typing a number stops in UpdateData
                // with "Quantité incorrecte".
                textBoxQuantity.Text = "?";
            }
            if ((m_New == true) || (m_Modif == true))
            {
                comboBoxUser.Enabled = true;
                comboBoxSite.Enabled = false;
                comboBoxDesignation.Enabled = true;
                comboBoxPlacing.Enabled = true;
                comboBoxFamily.Enabled = true;
                textBoxMini.Enabled = true;
                comboBoxFournisseur.Enabled = true;
                buttonNextDelete.Visible = false;
            }
            if (m_New == true)
            {
                buttonSave.Text = "Enregistrer et quitter";
                textBoxCurrent.Enabled = false;
            }
            if (m_Modif == true)
            {
                buttonNextDelete.Text = "Supprimer";
                // In Modif the quantity field starts at the stored quantity. SaveProduct then
                // stores the typed value as it is, instead of adding it to the stock.
                textBoxQuantity.Text = Prod.Quantite.ToString();
                textBoxCurrent.Enabled = true;
            }

            // choix de la famille et de la désignation
            if (Prod != null)
            {
                // Family is set before FillCombo, so the designation list filled there is filtered
                // by this product's family.
                comboBoxFamily.Text = Prod.Famille;
                comboBoxDesignation.Text = Prod.Designation;
            }

            FillCombo(Prod);
        }

        //---------------------------------------------
        public void FillCombo(CProduct Prod)
        {
            // Builds the connection string each time Set runs and falls back to a Jet OLE DB
            // source on GSM.mdb when the ini value is not valid. If Open fails, the error is shown
            // but the fills still run.
            CSession Session = new CSession();
            Session.Open(@".\gsm.ini");
            m_Connect = Session.GetValue("DIVERS", "BASE");
            if (Tools.IsValidString(m_Connect) == false)
            {
                m_Connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;";
            }
            m_GSM.SetConnexionString(m_Connect);
            int Rc = m_GSM.Open();
            if (Rc != 0)
            {
                Local.MsgBox("Impossible d'ouvrir la base\n" + m_GSM.ErrorMsg);
            }

            FillComboFamille();
            FillComboUser();
            FillComboFournisseur();
            FillComboEmplacement();
            FillComboSite();
            // Designation is filled last because its query reads the family text.
            FillComboDesignation();

            m_GSM.Close();
        }

        //---------------------------------------------
        private int UpdateData()
        {
            // Rc stays 1 unless every assignment runs. The fields copied before a failing
            // conversion stay assigned. Example: with Quantity "abc", family, placing and
            // designation are already copied, Quantite keeps its old value and 1 is returned. An
            // empty Mini field fails in the same way.
            int Rc = 1;
            try
            {
                m_Product.Famille = comboBoxFamily.Text;
                m_Product.Emplacement = comboBoxPlacing.Text;
                m_Product.Designation = comboBoxDesignation.Text;
                // In the movement modes this is briefly the typed amount. SaveProduct replaces it
                // with the stored quantity plus that amount.
                m_Product.Quantite = Convert.ToDecimal(textBoxQuantity.Text);
                m_Product.Mini = Convert.ToDecimal(textBoxMini.Text);
                m_Product.Fournisseur = comboBoxFournisseur.Text;
                m_Product.User = comboBoxUser.Text;
                m_Product.Site = comboBoxSite.Text;
                m_Product.Comment = textBoxComment.Text;
                Rc = 0;
            }
            catch
            { }

            return Rc;
        }

        //---------------------------------------------
        private int AddExcel(GsmExcelClass GSM_Excel, int LineNb, bool ShowFile)
        {
            // Columns 2 to 5 are quantity, family, designation and comment; each write runs only
            // if the one before returned 0. The document is shown only when all four succeeded,
            // and closed either way.
            int Rc = GSM_Excel.WriteExcelDocument(2, LineNb, textBoxQuantity.Text);
            if (Rc == 0)
            {
                Rc = GSM_Excel.WriteExcelDocument(3, LineNb, m_Product.Famille);
            }
            if (Rc == 0)
            {
                Rc = GSM_Excel.WriteExcelDocument(4, LineNb, m_Product.Designation);
            }
            if (Rc == 0)
            {
                Rc = GSM_Excel.WriteExcelDocument(5, LineNb, m_Product.Comment);
            }
            if (Rc == 0)
            {
                Rc = GSM_Excel.CloseExcelDocument(ShowFile);
            }
            else
            {
                GSM_Excel.CloseExcelDocument(false);
            }
            if (Rc != 0)
            {
                Local.MsgBox("Erreur à la création du fichier d'impression");
            }
            return Rc;
        }

        //---------------------------------------------
        private void CreateExcel(bool ShowFile)
        {
            GsmExcelClass GSM_Excel = new GsmExcelClass();
            // The slip starts from the last journal entry logged by m_GSM. Its header carries the
            // user and site shown in the dialog.
            int Rc = GSM_Excel.StartExcelDocument(this, m_GSM.GetLastLog());
            if (Rc == 0)
            {
                Rc = GSM_Excel.WriteDocumentHeader(3, 10, comboBoxUser.Text, comboBoxSite.Text);
            }
            // The header goes in from line 10 and the first item is always on line 16; later
            // chained items start on line 17 and go down one line each.
            // The item is written only when the document started and its header was written.
            if (Rc == 0)
            {
                Rc = AddExcel(GSM_Excel, 16, ShowFile);
            }
            if (Rc == 0)
            {
                m_ExcelFileName = GSM_Excel.m_FileName;
            }
            m_ExcelCurrentLine = 17;
        }

        //---------------------------------------------
        private void ContinueExcel(bool ShowFile)
        {
            GsmExcelClass GSM_Excel = new GsmExcelClass();
            // Appends the current item to the slip named by CreateExcel. The row advances even
            // when the write fails, so the next item lands one row further down.
            if (Tools.IsValidString(m_ExcelFileName) == true)
            {
                int Rc = GSM_Excel.ContinueDocument(this, m_ExcelFileName);
                if (Rc == 0)
                {
                    Rc = AddExcel(GSM_Excel, m_ExcelCurrentLine, ShowFile);
                }
                m_ExcelCurrentLine++;
            }
        }

        //---------------------------------------------
        private int SaveProduct(bool ShowFile)
        {
            // Les vérifs
            if ((comboBoxUser.Enabled == true) && (Tools.IsValidString(comboBoxUser.Text) == false))
            {
                Local.MsgBox("Il faut saisir un utilisateur");
                return 1;
            }
            if ((comboBoxSite.Enabled == true) && (Tools.IsValidString(comboBoxSite.Text) == false))
            {
                Local.MsgBox("Il faut saisir un chantier");
                return 2;
            }
            // Les données
            int Rc = UpdateData();
            if (Rc != 0)
            {
                Local.MsgBox("Quantité incorrecte");
                return 3;
            }

            // Connexion à la base de données et gestion du produit
            Rc = m_GSM.Open();
            if (Rc != 0)
            {
                Local.MsgBox("Impossible d'ouvrir la base.\r\n" + m_GSM.ErrorMsg);
                return 4;
            }
            m_GSM.m_Tellavia = m_Tellavia;
            // A chained move works on the product whose designation was chosen in the dialog.
            CProduct Prod = (m_NextIn || m_NextOut) ? m_GSM.GetProductByDesignation(m_Product.Designation) : m_GSM.GetProductById(m_Product.Id);
            // When the product is not found the dialog closes itself, and the callers' checks
            // for 0 skip saving the print preference and chaining.
            if (Prod == null)
            {
                m_GSM.Close();
                Close();
                return 5;
            }
            m_Product.Id = Prod.Id;
            if (m_NextIn || m_NextOut)
            {
                // The Mini field still shows the previous product; the chosen one keeps its own.
                m_Product.Mini = Prod.Mini;
            }
            // Example for an exit: stored 10, typed 3. Quantite becomes -3, the journal gets
            // "Sortie" with -3, and the product is saved with 10 + -3 = 7.
            decimal Quantite = Tools.ConvToDecimal2(textBoxQuantity.Text);
            Rc = 0;
            // Setting the comment on Prod as well makes it part of the "Avant" entry and of the
            // record that New mode saves.
            Prod.Comment = textBoxComment.Text;
            m_Product.Comment = textBoxComment.Text;
            if (m_Output || m_NextOut)
            {
                Quantite = -Quantite;
                Rc = m_GSM.InsertInLogbook("Sortie", m_Product, Quantite);
            }
            if (m_Input  || m_NextIn)
            {
                Rc = m_GSM.InsertInLogbook("Entrée", m_Product, Quantite);
            }
            if (m_Modif)
            {
                // Rc from the "Avant" entry is overwritten, so only the result of the "Modif"
                // entry decides whether the save goes on. New mode writes no entry and keeps Rc at
                // 0.
                Rc = m_GSM.InsertInLogbook("Avant", Prod, 0);
                Rc = m_GSM.InsertInLogbook("Modif", m_Product, Quantite);
            }
            // A journal failure stops the save before the product is changed.
            if (Rc != 0)
            {
                Local.MsgBox("Erreur à la mise à jour du journal\r\n" + m_GSM.ErrorMsg);
                m_GSM.Close();
                return 6;
            }

            // Si modification on remplace tout, sinon on ajoute la différence
            if (m_New == true)
            {
                // New mode saves the record loaded by Id, carrying the comment set above. The
                // other modes save m_Product, which holds the edited fields.
                Rc = m_GSM.UpdateProduct(Prod);
            }
            else
            {
                if (m_Modif == false)
                {
                    m_Product.Quantite = Prod.Quantite + Quantite;
                }
                Rc = m_GSM.UpdateProduct(m_Product);
            }
            if (Rc != 0)
            {
                Local.MsgBox("Erreur à la modification du produit\r\n" + m_GSM.ErrorMsg);
            }
            // Only a first entry or exit starts a new slip. NextOut appends to it and NextIn
            // prints nothing. The Next button passes ShowFile false, so the slip is not shown
            // until a save with ShowFile true.
            if (checkBoxPrint.Checked == true)
            {
                if (m_Output || m_Input)
                {
                    CreateExcel(ShowFile);
                }
                if (m_NextOut)
                {
                    ContinueExcel(ShowFile);
                }
            }
            m_GSM.Close();

            // A failed product update is returned, so callers neither close the dialog nor chain
            // the next move; a failed print slip is only reported.
            return Rc;
        }

        //---------------------------------------------
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Any non-zero code leaves the dialog open with its fields as they are.
            int Rc = SaveProduct(true);
            if (Rc == 0)
            {
                Solti.Persistant.SetBool(@".\Impression.txt", checkBoxPrint.Checked);
                // The chained flags are public, so they are cleared before closing after a
                // successful save.
                if (m_NextOut)
                {
                    m_NextOut = false;
                }
                if (m_NextIn)
                {
                    m_NextIn = false;
                }
                Close();
            }
        }

        //---------------------------------------------
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Drops the product so that GetProduct returns null, while still saving the print
            // choice.
            m_GSM.Close();
            m_Product = null;
            Solti.Persistant.SetBool(@".\Impression.txt", checkBoxPrint.Checked);
            m_NextOut = false;
            Close();
        }

        //---------------------------------------------
        private void buttonNextDelete_Click(object sender, EventArgs e)
        {
            // The same button means "next item" in the exit modes and "delete" in Modif. After a
            // successful exit it re-runs Set in NextOut mode on the saved product. That refills
            // the combos, and InitForm then shows that product's values as the starting point for
            // the next item.
            if ((m_Output == true) || (m_NextOut == true))
            {
                int Rc = SaveProduct(false);
                if (Rc == 0)
                {
                    Solti.Persistant.SetBool(@".\Impression.txt", checkBoxPrint.Checked);
                    Set(m_Product, Action.NextOut);
                    InitForm();
                }
            }
            if ((m_Modif == true))
            {
                // The connection is opened before the confirmation. The form closes whether or not
                // the deletion was confirmed.
                m_GSM.Open();
                m_GSM.m_Tellavia = m_Tellavia;
                if (Tools.MyQuestion(this, "Etes-vous sûr de vouloir supprimer ce produit ?"))
                {
                    // Before the row is deleted by Id, a static flag on UserControlProducts is
                    // raised. The deletion is then journalled with quantity 0.
                    UserControlProducts.DeleteProduct = true;
                    m_GSM.Delete("t_Produits", (uint)m_Product.Id);
                    m_GSM.InsertInLogbook("Suppression", m_Product, 0);
                }
                m_GSM.Close();
                Solti.Persistant.SetBool(@".\Impression.txt", checkBoxPrint.Checked);
                Close();
            }
        }

        #region FormInterface Membres

        /// <summary>
        /// Implemented explicitly so callers that hold a FormInterface can show this dialog
        /// modally.
        /// </summary>
        DialogResult FormInterface.ShowDialog()
        {
            return this.ShowDialog();
        }

        #endregion
    }
}
