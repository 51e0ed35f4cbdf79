/*
 * A dialog that edits or deletes one logbook entry, chosen by the ID passed to Set. Save and
 * Delete each open the database through OpenBase and run one update or delete on LibGSM. Each then
 * reports any failure and closes both the connection and the form. The button and label texts
 * switch to English at construction when Local.IsUS returns true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solti;
 
 
namespace GsmLib
{
    public class LogbookForm : Form
    {
        public enum Action 
        {
            In, 
            Out, 
            Modif, 
            New
        };
        /// <summary>
        /// Holds the connection string read from gsm.ini, or the default Jet string when that value
        /// is not valid.
        /// </summary>
        private string m_Connect;
        private LibGSM m_GSM = new LibGSM();
        /// <summary>
        /// Cancel sets this to null, so code that reads it after the dialog closes must handle
        /// null.
        /// </summary>
        public CLogbook m_Logbook = new CLogbook();
        /// <summary>
        /// The row ID of the entry. Only Set assigns it, and Save and Delete use it as it is.
        /// </summary>
        private int     m_ID;
        private IContainer components;
        private Button buttonSave;
        private Button buttonCancel;
        private Button buttonDelete;
        private Label label1;
        private TextBox textBoxComment;

        public LogbookForm()
        {
            InitializeComponent();
            
            if (Local.IsUS())
                SetEnglishTexts();
        }

        private void SetEnglishTexts()
        {
            buttonCancel.Text = " Cancel";
            buttonDelete.Text = "Delete";
            buttonSave.Text = " Save";
            Text = "LogBook";
            label1.Text = "Comment";
        }

        private void LogbookForm_Load(object sender, EventArgs e)
        {            
        }

        /// <summary>
        /// Closes the database connection when focus leaves the form.
        /// </summary>
        private void LogbookForm_Leave(object sender, EventArgs e)
        {
            m_GSM.Close();
        }

        /// <summary>
        /// Copies the comment into m_Logbook. Returns 0 on success and 1 if the assignment throws.
        /// </summary>
        int UpdateData()
        {
            int i = 1;

            try
            {
                m_Logbook.Commentaire = textBoxComment.Text;
                i = 0;
            }
            catch
            {
            }
            return i;
        }

        /// <summary>
        /// Reads key BASE of section DIVERS from gsm.ini in the current directory. If that value is
        /// not valid, it falls back to a Jet 4.0 connection to GSM.mdb. Returns the code from
        /// m_GSM.Open, and callers treat 0 as success.
        /// </summary>
        int OpenBase()
        {
            CSession session = new CSession();
            session.Open(@".\gsm.ini");
            m_Connect=session.GetValue("DIVERS","BASE");
            if (!Tools.IsValidString(m_Connect))
                m_Connect="Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;";


            m_GSM.SetConnexionString(m_Connect);
            return m_GSM.Open();
        }

 
        /// <summary>
        /// The update takes its text straight from the text box, not from m_Logbook. The connection
        /// and the form are closed whether or not the update succeeded.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            int i = UpdateData();
            if (i != 0)
            {
                Local.MsgBox("Quantité incorrecte");
                return;
            }

            i = OpenBase();
            if (i == 0)
                i = m_GSM.UpdateLogbook(m_ID, textBoxComment.Text);

            if (i != 0)
            {
                Local.MsgBox("Erreur à la mise à jour du journal (1)\r\n" + m_GSM.ErrorMsg);
            }
            m_GSM.Close();
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            m_GSM.Close();
            m_Logbook = null;
            Close();
        }

        /// <summary>
        /// obj must box an int, or the cast throws InvalidCastException. Call this before the user
        /// can press Save or Delete, so they act on the right row.
        /// </summary>
        public void Set(object obj, string comment)
        {
            m_ID = (int)obj;
            textBoxComment.Text =comment;
        }


        /// <summary>
        /// Asks for confirmation first. The ID is cast to uint for LibGSM.Delete on table
        /// t_Journal.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            int i;


            if (!Tools.MyQuestion(this, "Etes-vous sûr de vouloir supprimer cette ligne du journal ?"))
                return;

            i=OpenBase();
            if (i==0)
                i=m_GSM.Delete("t_Journal",(uint)m_ID);

            if (i!=0)
            {
                Local.MsgBox("Erreur à la mise à jour du journal (2)\r\n"+m_GSM.ErrorMsg);
        
            }
            m_GSM.Close();
            Close();
        }

        /// <summary>
        /// Shows a message on every key release, telling the user that families cannot be typed in.
        /// </summary>
        private void comboBoxFamily_KeyUp(object sender, KeyEventArgs e)
        {
            Local.MsgBox("Pas de saisie manuelle\r\nModifiez la table des articles pour créer une nouvelle famille");
            return;
        }


        private void comboBoxTVA_KeyUp(object sender, KeyEventArgs e)
        {
            Local.MsgBox("Pas de saisie manuelle pour la TVA!");
            return;
        }
                
	    /** 
	    * Clean up any resources being used.
	    */
	    protected override void Dispose( bool disposing )
	    {
		    // The components container is disposed only when disposing is true, not when called
		    // from a finalizer.
		    if( disposing && (components != null) ) 
                components.Dispose();

            base.Dispose( disposing );
	    }

    #region Windows Form Designer generated code
    /// <summary>
	    /// Required method for Designer support - do not modify
	    /// the contents of this method with the code editor.
	    /// </summary>
        void InitializeComponent()
	    {
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(464, 237);
            this.buttonSave.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(144, 54);
            this.buttonSave.TabIndex = 29;
            this.buttonSave.Text = "Enregistrer";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(464, 165);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(144, 50);
            this.buttonCancel.TabIndex = 30;
            this.buttonCancel.Text = "Annuler";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDelete.Location = new System.Drawing.Point(464, 92);
            this.buttonDelete.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(144, 51);
            this.buttonDelete.TabIndex = 61;
            this.buttonDelete.Text = "Supprimer";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 34);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 20);
            this.label1.TabIndex = 64;
            this.label1.Text = "Commentaire";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(154, 29);
            this.textBoxComment.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(475, 26);
            this.textBoxComment.TabIndex = 65;
            // 
            // LogbookForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(650, 328);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "LogbookForm";
            this.Text = "Mofifier le Journal";
            this.Load += new System.EventHandler(this.LogbookForm_Load);
            this.Leave += new System.EventHandler(this.LogbookForm_Leave);
            this.ResumeLayout(false);
            this.PerformLayout();

	    }
        #endregion
    }

}
