/*
 * A modal dialog that records one stock movement on a product: an input, an output, an edit or a
 * new product. The caller passes the product and the mode to Set. Set enables the fields for that
 * mode and fills the combo lists from the database named in gsm.ini. Load copies the product into
 * the fields. Save converts the entries and, for a new product, only fills the product object. For
 * the other modes it reloads the product by Id, applies the movement, updates the row and writes
 * logbook entries. GetProduct afterwards returns the saved product, or null when the dialog did
 * not end with OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Solti;
using GsmLib;
using Action = GsmLib.Action;

namespace GsmMvt
{
    public class MovementForm : System.Windows.Forms.Form, FormInterface
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label labelReference;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelQuantite;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label labelMini;
        private System.Windows.Forms.Label labelPUA;
        private System.Windows.Forms.Label labelPUV;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxFamily;
        private System.Windows.Forms.TextBox textBoxReference;
        private System.Windows.Forms.ComboBox comboBoxDesignation;
        private System.Windows.Forms.ComboBox comboBoxFournisseur;
        private System.Windows.Forms.ComboBox comboBoxPlacing;
        private System.Windows.Forms.TextBox textBoxQuantity;
        private System.Windows.Forms.TextBox textBoxCurrent;
        private System.Windows.Forms.TextBox textBoxMini;
        private System.Windows.Forms.TextBox textBoxPUA;
        private System.Windows.Forms.TextBox textBoxPUV;
        private System.Windows.Forms.TextBox textBoxComment;

        /// <summary>
        /// One LibGSM is reused for the whole dialog and opened and closed around each piece of
        /// work. Its connection string is only set in FillCombo, so Set must run before the family
        /// handler or Save can reach the base.
        /// </summary>
        private LibGSM m_GSM = new LibGSM();
        /// <summary>
        /// The product handed to Set. It is replaced by the saved version on success and set to
        /// null on cancel or on any close without OK.
        /// </summary>
        private CProduct m_Product = new CProduct();
        private Action m_Mode;
        private bool m_CUMP = false;
        private string m_Connect;
        /// <summary>
        /// Stays false until Load has filled the fields, so family changes raised during setup do
        /// not rebuild the designation list.
        /// </summary>
        private bool m_InitDone = false;

        //---------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.labelReference = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelQuantite = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelMini = new System.Windows.Forms.Label();
            this.labelPUA = new System.Windows.Forms.Label();
            this.labelPUV = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFamily = new System.Windows.Forms.ComboBox();
            this.textBoxReference = new System.Windows.Forms.TextBox();
            this.comboBoxDesignation = new System.Windows.Forms.ComboBox();
            this.comboBoxFournisseur = new System.Windows.Forms.ComboBox();
            this.comboBoxPlacing = new System.Windows.Forms.ComboBox();
            this.textBoxQuantity = new System.Windows.Forms.TextBox();
            this.textBoxCurrent = new System.Windows.Forms.TextBox();
            this.textBoxMini = new System.Windows.Forms.TextBox();
            this.textBoxPUA = new System.Windows.Forms.TextBox();
            this.textBoxPUV = new System.Windows.Forms.TextBox();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(422, 470);
            this.buttonSave.Margin = new System.Windows.Forms.Padding(5);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(157, 63);
            this.buttonSave.TabIndex = 12;
            this.buttonSave.Text = "Enregistrer";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(220, 470);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(168, 63);
            this.buttonCancel.TabIndex = 13;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 20);
            this.label10.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(59, 20);
            this.label10.Text = "Famille";
            // 
            // labelReference
            // 
            this.labelReference.AutoSize = true;
            this.labelReference.Location = new System.Drawing.Point(15, 60);
            this.labelReference.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelReference.Name = "labelReference";
            this.labelReference.Size = new System.Drawing.Size(84, 20);
            this.labelReference.Text = "Référence";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 100);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 20);
            this.label3.Text = "Désignation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 140);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(93, 20);
            this.label4.Text = "Fournisseur";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 180);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(107, 20);
            this.label2.Text = "Emplacement";
            // 
            // labelQuantite
            // 
            this.labelQuantite.AutoSize = true;
            this.labelQuantite.Location = new System.Drawing.Point(15, 220);
            this.labelQuantite.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelQuantite.Name = "labelQuantite";
            this.labelQuantite.Size = new System.Drawing.Size(70, 20);
            this.labelQuantite.Text = "Quantité";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 260);
            this.label5.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 20);
            this.label5.Text = "Actuel";
            // 
            // labelMini
            // 
            this.labelMini.AutoSize = true;
            this.labelMini.Location = new System.Drawing.Point(15, 300);
            this.labelMini.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelMini.Name = "labelMini";
            this.labelMini.Size = new System.Drawing.Size(37, 20);
            this.labelMini.Text = "Mini";
            // 
            // labelPUA
            // 
            this.labelPUA.AutoSize = true;
            this.labelPUA.Location = new System.Drawing.Point(15, 340);
            this.labelPUA.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelPUA.Name = "labelPUA";
            this.labelPUA.Size = new System.Drawing.Size(41, 20);
            this.labelPUA.Text = "PUA";
            // 
            // labelPUV
            // 
            this.labelPUV.AutoSize = true;
            this.labelPUV.Location = new System.Drawing.Point(15, 380);
            this.labelPUV.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelPUV.Name = "labelPUV";
            this.labelPUV.Size = new System.Drawing.Size(41, 20);
            this.labelPUV.Text = "PUV";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 420);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 20);
            this.label1.Text = "Commentaire";
            // 
            // comboBoxFamily
            // 
            this.comboBoxFamily.FormattingEnabled = true;
            this.comboBoxFamily.Location = new System.Drawing.Point(191, 17);
            this.comboBoxFamily.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxFamily.Name = "comboBoxFamily";
            this.comboBoxFamily.Size = new System.Drawing.Size(288, 28);
            this.comboBoxFamily.TabIndex = 0;
            this.comboBoxFamily.SelectedValueChanged += new System.EventHandler(this.comboBoxFamily_SelectedValueChanged);
            // 
            // textBoxReference
            // 
            this.textBoxReference.Location = new System.Drawing.Point(191, 57);
            this.textBoxReference.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxReference.Name = "textBoxReference";
            this.textBoxReference.Size = new System.Drawing.Size(288, 26);
            this.textBoxReference.TabIndex = 1;
            // 
            // comboBoxDesignation
            // 
            this.comboBoxDesignation.FormattingEnabled = true;
            this.comboBoxDesignation.Location = new System.Drawing.Point(191, 97);
            this.comboBoxDesignation.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxDesignation.Name = "comboBoxDesignation";
            this.comboBoxDesignation.Size = new System.Drawing.Size(388, 28);
            this.comboBoxDesignation.TabIndex = 2;
            // 
            // comboBoxFournisseur
            // 
            this.comboBoxFournisseur.FormattingEnabled = true;
            this.comboBoxFournisseur.Location = new System.Drawing.Point(191, 137);
            this.comboBoxFournisseur.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxFournisseur.Name = "comboBoxFournisseur";
            this.comboBoxFournisseur.Size = new System.Drawing.Size(288, 28);
            this.comboBoxFournisseur.TabIndex = 3;
            // 
            // comboBoxPlacing
            // 
            this.comboBoxPlacing.FormattingEnabled = true;
            this.comboBoxPlacing.Location = new System.Drawing.Point(191, 177);
            this.comboBoxPlacing.Margin = new System.Windows.Forms.Padding(5);
            this.comboBoxPlacing.Name = "comboBoxPlacing";
            this.comboBoxPlacing.Size = new System.Drawing.Size(288, 28);
            this.comboBoxPlacing.TabIndex = 4;
            // 
            // textBoxQuantity
            // 
            this.textBoxQuantity.Location = new System.Drawing.Point(191, 217);
            this.textBoxQuantity.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxQuantity.Name = "textBoxQuantity";
            this.textBoxQuantity.Size = new System.Drawing.Size(142, 26);
            this.textBoxQuantity.TabIndex = 5;
            this.textBoxQuantity.Text = "1";
            // 
            // textBoxCurrent
            // 
            this.textBoxCurrent.Location = new System.Drawing.Point(191, 257);
            this.textBoxCurrent.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxCurrent.Name = "textBoxCurrent";
            this.textBoxCurrent.ReadOnly = true;
            this.textBoxCurrent.Size = new System.Drawing.Size(142, 26);
            this.textBoxCurrent.TabIndex = 6;
            this.textBoxCurrent.TabStop = false;
            this.textBoxCurrent.Text = "0";
            // 
            // textBoxMini
            // 
            this.textBoxMini.Location = new System.Drawing.Point(191, 297);
            this.textBoxMini.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxMini.Name = "textBoxMini";
            this.textBoxMini.Size = new System.Drawing.Size(142, 26);
            this.textBoxMini.TabIndex = 7;
            this.textBoxMini.Text = "0";
            // 
            // textBoxPUA
            // 
            this.textBoxPUA.Location = new System.Drawing.Point(191, 337);
            this.textBoxPUA.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxPUA.Name = "textBoxPUA";
            this.textBoxPUA.Size = new System.Drawing.Size(142, 26);
            this.textBoxPUA.TabIndex = 8;
            this.textBoxPUA.Text = "0";
            // 
            // textBoxPUV
            // 
            this.textBoxPUV.Location = new System.Drawing.Point(191, 377);
            this.textBoxPUV.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxPUV.Name = "textBoxPUV";
            this.textBoxPUV.Size = new System.Drawing.Size(142, 26);
            this.textBoxPUV.TabIndex = 9;
            this.textBoxPUV.Text = "0";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(191, 417);
            this.textBoxComment.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(388, 26);
            this.textBoxComment.TabIndex = 10;
            // 
            // MovementForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 572);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.textBoxPUV);
            this.Controls.Add(this.textBoxPUA);
            this.Controls.Add(this.textBoxMini);
            this.Controls.Add(this.textBoxCurrent);
            this.Controls.Add(this.textBoxQuantity);
            this.Controls.Add(this.comboBoxPlacing);
            this.Controls.Add(this.comboBoxFournisseur);
            this.Controls.Add(this.comboBoxDesignation);
            this.Controls.Add(this.textBoxReference);
            this.Controls.Add(this.comboBoxFamily);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelPUV);
            this.Controls.Add(this.labelPUA);
            this.Controls.Add(this.labelMini);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.labelQuantite);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelReference);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "MovementForm";
            this.Text = "Mouvement";
            this.Load += new System.EventHandler(this.MovementForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MovementForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //---------------------------------------------
        public MovementForm()
        {
            InitializeComponent();
            // The English texts are applied after InitializeComponent, so they overwrite the
            // French designer texts.
            StartPosition = FormStartPosition.CenterParent;
            if (Local.IsUS())
                SetEnglishTexts();
        }

        //---------------------------------------------
        private void SetEnglishTexts()
        {
            Text = "Movement";
            buttonSave.Text = "Save";
            buttonCancel.Text = "Cancel";
            label10.Text = "Family";
            labelReference.Text = "Reference";
            label3.Text = "Designation";
            label4.Text = "Supplier";
            label2.Text = "Location";
            labelQuantite.Text = "Quantity";
            label5.Text = "Current";
            labelMini.Text = "Minimum";
            label1.Text = "Comment";
        }

        //---------------------------------------------
        private static string Txt(string fr, string en)
        {
            return Local.IsUS() ? en : fr;
        }

        //---------------------------------------------
        public void SetComment(string str)
        {
            textBoxComment.Text = str;
        }

        //---------------------------------------------
        public string GetComment()
        {
            return textBoxComment.Text;
        }

        //---------------------------------------------
        public void SetCUMP(bool CU)
        {
            m_CUMP = CU;
            // Recomputed here because whether PUA is enabled depends on both the mode and this
            // flag, whichever of SetCUMP and Set runs last.
            SetPUAField();
        }

        //---------------------------------------------
        public CProduct GetProduct()
        {
            return m_Product;
        }

        //---------------------------------------------
        private void SetPUAField()
        {
            // The purchase price can be typed for an edit, a new product, or an input with
            // weighted average cost, where it is the price of the incoming lot. Outputs and plain
            // inputs keep the stored price.
            bool Lot = (m_Mode == Action.In) && m_CUMP;
            textBoxPUA.Enabled = Lot || (m_Mode == Action.Modif) || (m_Mode == Action.New);
            labelPUA.Text = Lot ? Txt("PUA du lot", "Lot price") : Txt("PUA", "Purchase price");
            labelPUV.Text = Txt("PUV", "Sale price");
        }

        //---------------------------------------------
        public void Set(CProduct Prod, Action Mode)
        {
            m_Product = Prod;
            m_Mode = Mode;

            bool Edit = (Mode == Action.Modif) || (Mode == Action.New);
            comboBoxFamily.Enabled = Edit;
            textBoxReference.Enabled = Edit;
            comboBoxDesignation.Enabled = Edit;
            comboBoxFournisseur.Enabled = Edit;
            comboBoxPlacing.Enabled = Edit;
            textBoxMini.Enabled = Edit;
            textBoxPUV.Enabled = Edit;
            SetPUAField();

            // Movements default to a quantity of 1. In Modif mode the field holds the absolute new
            // quantity, so it starts at the current stock. A new product starts at 0.
            textBoxQuantity.Text = "1";
            labelQuantite.Text = Txt("Quantité", "Quantity");
            if ((Mode == Action.In) || (Mode == Action.NextIn))
            {
                Text = Txt("Entrée de stock", "Stock input");
                labelQuantite.Text = Txt("Quantité à rentrer", "Quantity in");
            }
            if ((Mode == Action.Out) || (Mode == Action.NextOut))
            {
                Text = Txt("Sortie de stock", "Stock output");
                labelQuantite.Text = Txt("Quantité à sortir", "Quantity out");
            }
            if (Mode == Action.Modif)
            {
                Text = Txt("Modification de produit", "Product modification");
                labelQuantite.Text = Txt("Nouvelle quantité", "New quantity");
                if (Prod != null)
                    textBoxQuantity.Text = Prod.Quantite.ToString();
            }
            if (Mode == Action.New)
            {
                Text = Txt("Nouveau produit", "New product");
                textBoxQuantity.Text = "0";
            }

            // Runs last because the designation list is filtered by the family of m_Product, which
            // is assigned at the start of Set.
            FillCombo();
        }

        //---------------------------------------------
        private void FillCombo()
        {
            CSession Session = new CSession();
            Session.Open(@".\gsm.ini");
            // The connection string comes from the BASE key of the DIVERS section in gsm.ini in
            // the working folder. When that is not a valid string, it falls back to the Jet string
            // for GSM.mdb.
            m_Connect = Session.GetValue("DIVERS", "BASE");
            if (Tools.IsValidString(m_Connect) == false)
            {
                m_Connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;";
            }
            m_GSM.SetConnexionString(m_Connect);
            // On failure the user sees the error and every combo is left empty.
            int Rc = m_GSM.Open();
            if (Rc != 0)
            {
                Local.MsgBox("Impossible d'ouvrir la base\n" + m_GSM.ErrorMsg, "Cannot open data base\n" + m_GSM.ErrorMsg);
                return;
            }
            m_GSM.FillComboBox(comboBoxFamily, "select distinct Famille from t_Produits ORDER by Famille ASC");
            m_GSM.FillComboBox(comboBoxFournisseur, "select distinct Societe from t_Fournisseurs ORDER by Societe ASC");
            m_GSM.FillComboBox(comboBoxPlacing, "select distinct Emplacement from t_Produits ORDER by Emplacement ASC");
            FillComboDesignation(m_Product != null ? m_Product.Famille : "");
            m_GSM.Close();
        }

        //---------------------------------------------
        private void FillComboDesignation(string Famille)
        {
            // Single quotes are doubled so the family name stays inside the SQL string literal. A
            // null family is treated as an empty one.
            string req = "select distinct Designation from t_Produits WHERE (Famille = '" + (Famille ?? "").Replace("'", "''") + "') ORDER by Designation ASC";
            m_GSM.FillComboBox(comboBoxDesignation, req);
        }

        //---------------------------------------------
        private void comboBoxFamily_SelectedValueChanged(object sender, EventArgs e)
        {
            if (m_InitDone == false) return;
            // The typed designation is kept and put back after the list is rebuilt for the new
            // family.
            string Designation = comboBoxDesignation.Text;
            // The connection is closed between calls, so it is reopened just for this refill.
            if (m_GSM.Open() == 0)
            {
                FillComboDesignation(comboBoxFamily.Text);
                m_GSM.Close();
            }
            comboBoxDesignation.Text = Designation;
        }

        //---------------------------------------------
        private void MovementForm_Load(object sender, EventArgs e)
        {
            if (m_Product != null)
            {
                comboBoxFamily.Text = m_Product.Famille;
                textBoxReference.Text = m_Product.Reference;
                comboBoxDesignation.Text = m_Product.Designation;
                comboBoxFournisseur.Text = m_Product.Fournisseur;
                comboBoxPlacing.Text = m_Product.Emplacement;
                textBoxCurrent.Text = m_Product.Quantite.ToString();
                textBoxMini.Text = m_Product.Mini.ToString();
                textBoxPUA.Text = m_Product.PUA.ToString();
                textBoxPUV.Text = m_Product.PUV.ToString();
            }
            m_InitDone = true;
            // Focus goes to the quantity with its text selected, so typing replaces the default
            // value.
            textBoxQuantity.Select();
            textBoxQuantity.SelectAll();
        }

        //---------------------------------------------
        private void MovementForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_GSM.Close();
            // Any close without OK, not only Cancel, leaves GetProduct returning null.
            if (DialogResult != DialogResult.OK)
                m_Product = null;
        }

        //---------------------------------------------
        private void FillProduct(CProduct P, decimal Quantite, decimal Mini, decimal PUA, decimal PUV)
        {
            P.Famille = comboBoxFamily.Text;
            P.Reference = textBoxReference.Text;
            P.Designation = comboBoxDesignation.Text;
            P.Fournisseur = comboBoxFournisseur.Text;
            P.Emplacement = comboBoxPlacing.Text;
            P.Quantite = Quantite;
            P.Mini = Mini;
            P.PUA = PUA;
            P.PUV = PUV;
            P.Comment = textBoxComment.Text;
        }

        //---------------------------------------------
        private int SaveProduct()
        {
            // If any of the four conversions fails, the same message is shown and 1 is returned,
            // so the dialog stays open.
            decimal Quantite, Mini, PUA, PUV;
            try
            {
                Quantite = Tools.ConvToDecimal2(textBoxQuantity.Text);
                Mini = Tools.ConvToDecimal2(textBoxMini.Text);
                PUA = Tools.ConvToDecimal2(textBoxPUA.Text);
                PUV = Tools.ConvToDecimal2(textBoxPUV.Text);
            }
            catch
            {
                Local.MsgBox("Quantité incorrecte", "Incorrect quantity");
                return 1;
            }
            string Comment = textBoxComment.Text;

            // Nouveau : le produit est enregistré par l'appelant
            if (m_Mode == Action.New)
            {
                // New products are not written here; the filled object is returned through
                // GetProduct for the caller to store.
                if (m_Product == null) m_Product = new CProduct();
                FillProduct(m_Product, Quantite, Mini, PUA, PUV);
                return 0;
            }

            int Rc = m_GSM.Open();
            if (Rc != 0)
            {
                Local.MsgBox("Impossible d'ouvrir la base.\r\n" + m_GSM.ErrorMsg, "Cannot open data base.\r\n" + m_GSM.ErrorMsg);
                return 2;
            }
            m_GSM.m_Tellavia = 0;
            // The product is reread by Id, so the movement applies to the stored quantity rather
            // than the one shown when the dialog opened.
            CProduct Prod = (m_Product == null) ? null : m_GSM.GetProductById(m_Product.Id);
            if (Prod == null)
            {
                m_GSM.Close();
                Local.MsgBox("Produit introuvable en base", "Product not found");
                return 3;
            }
            Prod.Date = DateTime.Now;

            // For inputs and outputs P is the same object as Prod, so Prod changes too. For edits
            // P is a new object, so Prod keeps the earlier state that is logged as "Avant".
            CProduct P = Prod;
            string Operation = "Modif";
            decimal Mouvement = Quantite;
            if ((m_Mode == Action.In) || (m_Mode == Action.NextIn))
            {
                Operation = "Entrée";
                decimal Stock = Prod.Quantite + Quantite;
                if (m_CUMP)
                    P.PUA = (Stock != 0) ? (Prod.Quantite * Prod.PUA + Quantite * PUA) / Stock : PUA;
                P.Quantite = Stock;
            }
            else if ((m_Mode == Action.Out) || (m_Mode == Action.NextOut))
            {
                Operation = "Sortie";
                // The logbook records outputs as a negative movement.
                Mouvement = -Quantite;
                P.Quantite = Prod.Quantite - Quantite;
            }
            else
            {
                // An edit rebuilds the product from the fields and keeps only the Id and Date of
                // the stored row.
                P = new CProduct();
                P.Id = Prod.Id;
                P.Date = Prod.Date;
                FillProduct(P, Quantite, Mini, PUA, PUV);
            }
            P.Comment = Comment;
            // The totals are recomputed from the final quantity and prices. Example: 15 units at
            // PUA 5 gives TotalAchat 75.
            P.TotalAchat = P.Quantite * P.PUA;
            P.TotalVente = P.Quantite * P.PUV;

            Rc = m_GSM.UpdateProduct(P);
            if (Rc != 0)
            {
                Local.MsgBox("Erreur à la modification du produit\r\n" + m_GSM.ErrorMsg, "Cannot update the product\r\n" + m_GSM.ErrorMsg);
                m_GSM.Close();
                return 4;
            }
            // An edit logs the previous state with a movement of 0 before the new state. Inputs
            // and outputs get a single entry with a signed movement.
            if (Operation == "Modif")
            {
                Rc = m_GSM.InsertOperationInLogbook("Avant", Prod, 0, Comment);
            }
            if (Rc == 0)
            {
                Rc = m_GSM.InsertOperationInLogbook(Operation, P, Mouvement, Comment);
            }
            // A logbook failure only shows a message. The product row is already updated, so 0 is
            // still returned and the dialog closes with OK.
            if (Rc != 0)
            {
                Local.MsgBox("Erreur à la mise à jour du journal\r\n" + m_GSM.ErrorMsg, "Cannot update the logbook\r\n" + m_GSM.ErrorMsg);
            }
            m_GSM.Close();
            m_Product = P;
            return 0;
        }

        //---------------------------------------------
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // The dialog closes only when the save returns 0; on any other code it stays open for
            // correction.
            if (SaveProduct() == 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        //---------------------------------------------
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            m_Product = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region FormInterface Membres

        /// <summary>
        /// Explicit interface member that shows the form modally and returns the DialogResult that
        /// the button handlers set.
        /// </summary>
        DialogResult FormInterface.ShowDialog()
        {
            return this.ShowDialog();
        }

        #endregion
    }
}
