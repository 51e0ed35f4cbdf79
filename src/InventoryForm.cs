using System;
using System.Drawing;
using System.Windows.Forms;
using Solti;

namespace GsmLib
{
    /// <summary>
    /// Saisie de la quantité comptée d'un produit de l'inventaire.
    /// </summary>
    public class InventoryForm : Form
    {
        public enum Action
        {
            Save,
            Next,
            Exit
        };

        public decimal m_Quantity = 0;
        public Action m_Action = Action.Exit;

        private System.ComponentModel.IContainer components = null;
        private Button buttonSave;
        private Button buttonNext;
        private Button buttonQuit;
        private Label labelFamille;
        private Label labelReference;
        private Label labelDesignation;
        private Label labelQuantity;
        private TextBox textBoxFamille;
        private TextBox textBoxReference;
        private TextBox textBoxDesignation;
        private TextBox textBoxQuantity;

        public InventoryForm()
        {
            InitializeComponent();

            // The labels and buttons exist only after InitializeComponent, so the English texts
            // must be set after it; they replace the French designer texts.
            if (Local.IsUS())
                SetEnglishTexts();
        }

        private void SetEnglishTexts()
        {
            Text = "Inventory";
            labelFamille.Text = "Family";
            labelReference.Text = "Reference";
            labelDesignation.Text = "Designation";
            labelQuantity.Text = "Counted quantity";
            buttonSave.Text = "Save";
            buttonNext.Text = "Next";
            buttonQuit.Text = "Quit";
        }

        public void Init(CProduct p)
        {
            textBoxFamille.Text = p.Famille;
            textBoxReference.Text = p.Reference;
            textBoxDesignation.Text = p.Designation;
            textBoxQuantity.Text = "";
        }

        /// <summary>
        /// Returns 0 once the counted quantity is read, 1 if it is not a number.
        /// </summary>
        private int UpdateData()
        {
            try
            {
                m_Quantity = Tools.ConvToDecimal2(textBoxQuantity.Text);
            }
            catch
            {
                // On failure m_Quantity keeps its previous value, and focus goes back to the box
                // for a new entry.
                Local.MsgBox("Quantité incorrecte", "Incorrect quantity");
                textBoxQuantity.Focus();
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The form stays open when the quantity cannot be read, so a caller that gets
        /// DialogResult.OK always has m_Quantity read from the box.
        /// </summary>
        private void CloseWith(Action action)
        {
            if (UpdateData() != 0)
                return;
            m_Action = action;
            // DialogResult is set to OK before Close so that InventoryForm_FormClosing keeps the
            // chosen action instead of resetting it to Exit.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            CloseWith(Action.Save);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            CloseWith(Action.Next);
        }

        private void buttonQuit_Click(object sender, EventArgs e)
        {
            // Quit never reads the quantity, so the form can be left while the box holds text that
            // is not a number.
            m_Action = Action.Exit;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Any close that does not go through CloseWith ends as Exit, even after an earlier failed
        /// Save or Next.
        /// </summary>
        private void InventoryForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                m_Action = Action.Exit;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        void InitializeComponent()
        {
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonQuit = new System.Windows.Forms.Button();
            this.labelFamille = new System.Windows.Forms.Label();
            this.labelReference = new System.Windows.Forms.Label();
            this.labelDesignation = new System.Windows.Forms.Label();
            this.labelQuantity = new System.Windows.Forms.Label();
            this.textBoxFamille = new System.Windows.Forms.TextBox();
            this.textBoxReference = new System.Windows.Forms.TextBox();
            this.textBoxDesignation = new System.Windows.Forms.TextBox();
            this.textBoxQuantity = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelFamille
            // 
            this.labelFamille.AutoSize = true;
            this.labelFamille.Location = new System.Drawing.Point(15, 20);
            this.labelFamille.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFamille.Name = "labelFamille";
            this.labelFamille.Size = new System.Drawing.Size(59, 20);
            this.labelFamille.Text = "Famille";
            // 
            // labelReference
            // 
            this.labelReference.AutoSize = true;
            this.labelReference.Location = new System.Drawing.Point(15, 60);
            this.labelReference.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelReference.Name = "labelReference";
            this.labelReference.Size = new System.Drawing.Size(84, 20);
            this.labelReference.Text = "Référence";
            // 
            // labelDesignation
            // 
            this.labelDesignation.AutoSize = true;
            this.labelDesignation.Location = new System.Drawing.Point(15, 100);
            this.labelDesignation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDesignation.Name = "labelDesignation";
            this.labelDesignation.Size = new System.Drawing.Size(94, 20);
            this.labelDesignation.Text = "Désignation";
            // 
            // labelQuantity
            // 
            this.labelQuantity.AutoSize = true;
            this.labelQuantity.Location = new System.Drawing.Point(15, 150);
            this.labelQuantity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelQuantity.Name = "labelQuantity";
            this.labelQuantity.Size = new System.Drawing.Size(137, 20);
            this.labelQuantity.Text = "Quantité comptée";
            // 
            // textBoxFamille
            // 
            this.textBoxFamille.Location = new System.Drawing.Point(191, 17);
            this.textBoxFamille.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxFamille.Name = "textBoxFamille";
            this.textBoxFamille.ReadOnly = true;
            this.textBoxFamille.Size = new System.Drawing.Size(388, 26);
            this.textBoxFamille.TabIndex = 4;
            this.textBoxFamille.TabStop = false;
            // 
            // textBoxReference
            // 
            this.textBoxReference.Location = new System.Drawing.Point(191, 57);
            this.textBoxReference.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxReference.Name = "textBoxReference";
            this.textBoxReference.ReadOnly = true;
            this.textBoxReference.Size = new System.Drawing.Size(388, 26);
            this.textBoxReference.TabIndex = 5;
            this.textBoxReference.TabStop = false;
            // 
            // textBoxDesignation
            // 
            this.textBoxDesignation.Location = new System.Drawing.Point(191, 97);
            this.textBoxDesignation.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxDesignation.Name = "textBoxDesignation";
            this.textBoxDesignation.ReadOnly = true;
            this.textBoxDesignation.Size = new System.Drawing.Size(388, 26);
            this.textBoxDesignation.TabIndex = 6;
            this.textBoxDesignation.TabStop = false;
            // 
            // textBoxQuantity
            // 
            this.textBoxQuantity.Location = new System.Drawing.Point(191, 147);
            this.textBoxQuantity.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxQuantity.Name = "textBoxQuantity";
            this.textBoxQuantity.Size = new System.Drawing.Size(142, 26);
            this.textBoxQuantity.TabIndex = 0;
            // 
            // buttonQuit
            // 
            this.buttonQuit.Location = new System.Drawing.Point(15, 200);
            this.buttonQuit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonQuit.Name = "buttonQuit";
            this.buttonQuit.Size = new System.Drawing.Size(168, 54);
            this.buttonQuit.TabIndex = 3;
            this.buttonQuit.Text = "Quitter";
            this.buttonQuit.UseVisualStyleBackColor = true;
            this.buttonQuit.Click += new System.EventHandler(this.buttonQuit_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(213, 200);
            this.buttonNext.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(168, 54);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = "Suivant";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(411, 200);
            this.buttonSave.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(168, 54);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "Enregistrer";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // InventoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 296);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxQuantity);
            this.Controls.Add(this.textBoxDesignation);
            this.Controls.Add(this.textBoxReference);
            this.Controls.Add(this.textBoxFamille);
            this.Controls.Add(this.labelQuantity);
            this.Controls.Add(this.labelDesignation);
            this.Controls.Add(this.labelReference);
            this.Controls.Add(this.labelFamille);
            this.Controls.Add(this.buttonQuit);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonSave);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "InventoryForm";
            this.Text = "Inventaire";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InventoryForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
