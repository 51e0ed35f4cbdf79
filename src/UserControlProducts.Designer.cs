namespace GsmLib
{
    partial class UserControlProducts
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.comboBoxFamille = new System.Windows.Forms.ComboBox();
            this.buttonFamilly = new System.Windows.Forms.Button();
            this.buttonInput = new System.Windows.Forms.Button();
            this.buttonOutput = new System.Windows.Forms.Button();
            this.buttonReference = new System.Windows.Forms.Button();
            this.comboBoxReference = new System.Windows.Forms.ComboBox();
            this.buttonModif = new System.Windows.Forms.Button();
            this.buttonFournisseur = new System.Windows.Forms.Button();
            this.comboBoxFournisseur = new System.Windows.Forms.ComboBox();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonDesignation = new System.Windows.Forms.Button();
            this.comboBoxDesignation = new System.Windows.Forms.ComboBox();
            this.buttonQuit = new System.Windows.Forms.Button();
            this.buttonAlarms = new System.Windows.Forms.Button();
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.buttonHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(4, 32);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(800, 400);
            this.dataGridView1.TabIndex = 3;
            this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            // 
            // buttonClear
            // 
            this.buttonClear.Location = new System.Drawing.Point(820, 117);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(92, 24);
            this.buttonClear.TabIndex = 8;
            this.buttonClear.Text = "Supprimer";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.Location = new System.Drawing.Point(820, 143);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(92, 24);
            this.buttonImport.TabIndex = 7;
            this.buttonImport.Text = "Import";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(820, 73);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(92, 40);
            this.buttonRefresh.TabIndex = 6;
            this.buttonRefresh.Text = "Rafraichir";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // comboBoxFamille
            // 
            this.comboBoxFamille.FormattingEnabled = true;
            this.comboBoxFamille.Location = new System.Drawing.Point(4, 6);
            this.comboBoxFamille.Name = "comboBoxFamille";
            this.comboBoxFamille.Size = new System.Drawing.Size(90, 21);
            this.comboBoxFamille.TabIndex = 9;
            // 
            // buttonFamilly
            // 
            this.buttonFamilly.Location = new System.Drawing.Point(100, 1);
            this.buttonFamilly.Name = "buttonFamilly";
            this.buttonFamilly.Size = new System.Drawing.Size(70, 30);
            this.buttonFamilly.TabIndex = 10;
            this.buttonFamilly.Text = "Famille";
            this.buttonFamilly.UseVisualStyleBackColor = true;
            this.buttonFamilly.Click += new System.EventHandler(this.buttonFamily_Click);
            // 
            // buttonInput
            // 
            this.buttonInput.BackColor = System.Drawing.SystemColors.Control;
            this.buttonInput.Location = new System.Drawing.Point(820, 221);
            this.buttonInput.Name = "buttonInput";
            this.buttonInput.Size = new System.Drawing.Size(92, 43);
            this.buttonInput.TabIndex = 11;
            this.buttonInput.Text = "Entrée";
            this.buttonInput.UseVisualStyleBackColor = true;
            this.buttonInput.Click += new System.EventHandler(this.buttonInput_Click);
            // 
            // buttonOutput
            // 
            this.buttonOutput.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOutput.Location = new System.Drawing.Point(820, 266);
            this.buttonOutput.Name = "buttonOutput";
            this.buttonOutput.Size = new System.Drawing.Size(92, 41);
            this.buttonOutput.TabIndex = 12;
            this.buttonOutput.Text = "Sortie";
            this.buttonOutput.UseVisualStyleBackColor = true;
            this.buttonOutput.Click += new System.EventHandler(this.buttonOutput_Click);
            // 
            // buttonReference
            // 
            this.buttonReference.Location = new System.Drawing.Point(300, 1);
            this.buttonReference.Name = "buttonReference";
            this.buttonReference.Size = new System.Drawing.Size(70, 30);
            this.buttonReference.TabIndex = 14;
            this.buttonReference.Text = "Référence";
            this.buttonReference.UseVisualStyleBackColor = true;
            this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
            // 
            // comboBoxReference
            // 
            this.comboBoxReference.FormattingEnabled = true;
            this.comboBoxReference.Location = new System.Drawing.Point(200, 6);
            this.comboBoxReference.Name = "comboBoxReference";
            this.comboBoxReference.Size = new System.Drawing.Size(90, 21);
            this.comboBoxReference.TabIndex = 13;
            // 
            // buttonModif
            // 
            this.buttonModif.BackColor = System.Drawing.SystemColors.Control;
            this.buttonModif.Location = new System.Drawing.Point(820, 351);
            this.buttonModif.Name = "buttonModif";
            this.buttonModif.Size = new System.Drawing.Size(92, 40);
            this.buttonModif.TabIndex = 15;
            this.buttonModif.Text = "Modifier";
            this.buttonModif.UseVisualStyleBackColor = true;
            this.buttonModif.Click += new System.EventHandler(this.buttonModif_Click);
            // 
            // buttonFournisseur
            // 
            this.buttonFournisseur.Location = new System.Drawing.Point(500, 1);
            this.buttonFournisseur.Name = "buttonFournisseur";
            this.buttonFournisseur.Size = new System.Drawing.Size(70, 30);
            this.buttonFournisseur.TabIndex = 17;
            this.buttonFournisseur.Text = "Fournisseur";
            this.buttonFournisseur.UseVisualStyleBackColor = true;
            this.buttonFournisseur.Click += new System.EventHandler(this.buttonFournisseur_Click);
            // 
            // comboBoxFournisseur
            // 
            this.comboBoxFournisseur.FormattingEnabled = true;
            this.comboBoxFournisseur.Location = new System.Drawing.Point(400, 6);
            this.comboBoxFournisseur.Name = "comboBoxFournisseur";
            this.comboBoxFournisseur.Size = new System.Drawing.Size(100, 21);
            this.comboBoxFournisseur.TabIndex = 16;
            // 
            // buttonExport
            // 
            this.buttonExport.BackColor = System.Drawing.SystemColors.Control;
            this.buttonExport.Location = new System.Drawing.Point(820, 169);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(92, 24);
            this.buttonExport.TabIndex = 18;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonNew
            // 
            this.buttonNew.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNew.Location = new System.Drawing.Point(820, 310);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(92, 40);
            this.buttonNew.TabIndex = 19;
            this.buttonNew.Text = "Nouveau";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonDesignation
            // 
            this.buttonDesignation.Location = new System.Drawing.Point(700, 1);
            this.buttonDesignation.Name = "buttonDesignation";
            this.buttonDesignation.Size = new System.Drawing.Size(70, 30);
            this.buttonDesignation.TabIndex = 21;
            this.buttonDesignation.Text = "Designation";
            this.buttonDesignation.UseVisualStyleBackColor = true;
            this.buttonDesignation.Click += new System.EventHandler(this.buttonDesignation_Click);
            // 
            // comboBoxDesignation
            // 
            this.comboBoxDesignation.FormattingEnabled = true;
            this.comboBoxDesignation.Location = new System.Drawing.Point(600, 6);
            this.comboBoxDesignation.Name = "comboBoxDesignation";
            this.comboBoxDesignation.Size = new System.Drawing.Size(100, 21);
            this.comboBoxDesignation.TabIndex = 20;
            // 
            // buttonQuit
            // 
            this.buttonQuit.BackColor = System.Drawing.SystemColors.Control;
            this.buttonQuit.Location = new System.Drawing.Point(820, 396);
            this.buttonQuit.Name = "buttonQuit";
            this.buttonQuit.Size = new System.Drawing.Size(92, 40);
            this.buttonQuit.TabIndex = 22;
            this.buttonQuit.Text = "Quitter";
            this.buttonQuit.UseVisualStyleBackColor = true;
            this.buttonQuit.Click += new System.EventHandler(this.buttonQuit_Click);
            // 
            // buttonAlarms
            // 
            this.buttonAlarms.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAlarms.Location = new System.Drawing.Point(820, 195);
            this.buttonAlarms.Name = "buttonAlarms";
            this.buttonAlarms.Size = new System.Drawing.Size(92, 24);
            this.buttonAlarms.TabIndex = 23;
            this.buttonAlarms.Text = "Alarmes";
            this.buttonAlarms.UseVisualStyleBackColor = true;
            this.buttonAlarms.Click += new System.EventHandler(this.buttonAlarms_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(820, 29);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(92, 40);
            this.buttonHelp.TabIndex = 24;
            this.buttonHelp.Text = "Aide";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // UserControlProducts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonAlarms);
            this.Controls.Add(this.buttonQuit);
            this.Controls.Add(this.buttonDesignation);
            this.Controls.Add(this.comboBoxDesignation);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonFournisseur);
            this.Controls.Add(this.comboBoxFournisseur);
            this.Controls.Add(this.buttonModif);
            this.Controls.Add(this.buttonReference);
            this.Controls.Add(this.comboBoxReference);
            this.Controls.Add(this.buttonOutput);
            this.Controls.Add(this.buttonInput);
            this.Controls.Add(this.buttonFamilly);
            this.Controls.Add(this.comboBoxFamille);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.dataGridView1);
            this.Name = "UserControlProducts";
            this.Size = new System.Drawing.Size(924, 472);
            this.Load += new System.EventHandler(this.UserControlProducts_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.BindingSource bindingSource1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ComboBox comboBoxFamille;
        private System.Windows.Forms.Button buttonFamilly;
        private System.Windows.Forms.Button buttonInput;
        private System.Windows.Forms.Button buttonOutput;
        private System.Windows.Forms.Button buttonReference;
        private System.Windows.Forms.ComboBox comboBoxReference;
        private System.Windows.Forms.Button buttonModif;
        private System.Windows.Forms.Button buttonFournisseur;
        private System.Windows.Forms.ComboBox comboBoxFournisseur;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonDesignation;
        private System.Windows.Forms.ComboBox comboBoxDesignation;
        private System.Windows.Forms.Button buttonQuit;
        private System.Windows.Forms.Button buttonAlarms;
        private System.Windows.Forms.Button buttonHelp;
    }
}
