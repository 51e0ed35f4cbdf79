/*
 * Builds SQL text by concatenation for a stock database of products, a journal of stock
 * operations, suppliers and an inventory, and runs it through NonQuery, GetValue and ExecReadLine
 * inherited from LibSQL. Two public fields steer the schema. m_Tellavia picks the column set, and
 * m_Facturation adds an invoicing date to the journal. The same settings must be in force when
 * tables are created and when they are written or read, because readers such as GetProduct map
 * columns by position. Lookups go through GetFromLabel or GetFromLabelInt, then a positional
 * mapper that builds a CProduct, CSupplier or CLogbook.
 */
using System;
using Fendatra = Solti;

namespace GsmLib
{
    /// <summary>
    /// Inherits statement execution (NonQuery, GetValue, ExecReadLine), GetConnexionString and
    /// ErrorMsg from FendatraSQL.LibSQL.
    /// </summary>
    public class LibGSM : FendatraSQL.LibSQL
    {
        /// <summary>
        /// Ouverture de la BDD
        /// </summary>
        public new int Open()
        {
            // An empty connection string only raises a message; the base Open still runs and its
            // result is returned. Because Open is declared with new, a call made through a LibSQL
            // reference skips this check.
            if (GetConnexionString() == "")
            {
                Fendatra.Local.MsgBox("Erreur 1");
            }

            return base.Open();
        }

        /// <summary>
        /// Zero selects the layout with Reference, Mini, Emplacement, PUA and PUV; any other value
        /// selects Utilisateur and Chantier instead. Table creation, inserts, updates and the
        /// positional readers all branch on it, so it must not change between creating the tables
        /// and using them.
        /// </summary>
        public int m_Tellavia;

        private static string SqlText(string s)
        {
            // Doubles every single quote so the value fits inside a quoted SQL literal, e.g.
            // l'atelier becomes l''atelier. Null is returned as null, and concatenating null in C#
            // adds nothing, so the literal ends up as ''.
            return s == null ? s : s.Replace("'", "''");
        }

        /// <summary>
        /// Modify Supplier data
        /// </summary>
        public int UpdateSupplier(CSupplier Sup)
        {
            // Code is numeric and goes in unquoted, so each quoted field's closing quote is
            // emitted at the start of the next fragment. The trailing where clause limits the
            // update to the row whose Id equals Sup.Id.
            string StrSql = "UPDATE t_Fournisseurs SET ";
            StrSql += " Societe='" + SqlText(Sup.Societe);
            StrSql += "', Sigle='" + SqlText(Sup.Sigle);
            StrSql += "', Adresse='" + SqlText(Sup.Adresse);
            StrSql += "', Code=" + Sup.Code;
            StrSql += ", Ville='" + SqlText(Sup.Ville);
            StrSql += "', Nom='" + SqlText(Sup.Nom);
            StrSql += "', Prenom='" + SqlText(Sup.Prenom);
            StrSql += "', Poste='" + SqlText(Sup.Poste);
            StrSql += "', Tel1='" + SqlText(Sup.Tel1);
            StrSql += "', Tel2='" + SqlText(Sup.Tel2);
            StrSql += "', Mail='" + SqlText(Sup.Mail);
            StrSql += "', Fax='" + SqlText(Sup.Fax);
            StrSql += "' where Id =" + Sup.Id + ";";
            return base.NonQuery(StrSql);
        }

        /// <summary>
        /// When true, CreateTableJournal adds a Facturation DATE column and every journal insert
        /// appends the product's Facturation date. It must match how t_Journal was actually
        /// created, or the column count of the inserts will not fit the table.
        /// </summary>
        public bool m_Facturation;

        /// <summary>
        /// enregistrement du fournisseur
        /// </summary>
        public int InsertSupplier(CSupplier Sup)
        {
            // The column list and the value list follow the same order, and Code is the only
            // unquoted value. Id is left to the table's AUTOINCREMENT and is not set on Sup.
            string StrSql = "INSERT INTO t_Fournisseurs ";
            StrSql += "(";
            StrSql += "Societe, Sigle, Adresse,   Code,  Ville, Nom, Prenom, Poste, Tel1, Tel2, Mail, Fax";
            StrSql += ") VALUES (";
            StrSql += "'" + SqlText(Sup.Societe) + "'";
            StrSql += ",'" + SqlText(Sup.Sigle) + "'";
            StrSql += ",'" + SqlText(Sup.Adresse) + "'";
            StrSql += "," + Sup.Code.ToString() + "";
            StrSql += ",'" + SqlText(Sup.Ville) + "'";
            StrSql += ",'" + SqlText(Sup.Nom) + "'";
            StrSql += ",'" + SqlText(Sup.Prenom) + "'";
            StrSql += ",'" + SqlText(Sup.Poste) + "'";
            StrSql += ",'" + SqlText(Sup.Tel1) + "'";
            StrSql += ",'" + SqlText(Sup.Tel2) + "'";
            StrSql += ",'" + SqlText(Sup.Mail) + "'";
            StrSql += ",'" + SqlText(Sup.Fax) + "'";
            StrSql += ");";
            return base.NonQuery(StrSql);
        }

        /// <summary>
        /// Enregistrement d'une opération dans la table journal
        /// </summary>
        public int InsertOperationInLogbook(string Operation, CProduct Prod, decimal Mouvement, string Comment)
        {
            // Writes one journal row for an operation on Prod, taking the comment from the Comment
            // argument rather than from Prod.Comment. Dates comes from Prod.Date, so callers must
            // set it first, as InsertNewInLogbook does.
            DateTime Dates = Prod.Date;
            DateTime Facturation = Prod.Facturation;

            string StrSql = "INSERT INTO t_Journal ";
            StrSql += "(";
            StrSql += "Dates, Type, Commentaire, Famille, ID_prod,";
            // The column list and the value list use the same m_Tellavia and m_Facturation
            // branches at the same positions, so any change to one list must be mirrored in the
            // other. Reference, or Utilisateur and Chantier, sits right after ID_prod, as in the
            // CreateTableJournal layout.
            if (m_Tellavia == 0) { StrSql += "Reference,"; }
            else { StrSql += "Utilisateur,Chantier,"; }
             StrSql += "Designation, Fournisseur,";
            StrSql += "Quantite, Mouvement";
            if (m_Tellavia == 0)
            {
                StrSql += ",Mini, Emplacement, PUA, PUV";
            }
            if (m_Facturation) { StrSql += ", Facturation"; }
            StrSql += ") VALUES (";
            // Dates go through Fendatra.Tools.DateSharpToSQL and decimals through DecimalToSQL.
            // Only text values pass through SqlText.
            StrSql += "'" + Fendatra.Tools.DateSharpToSQL(Dates) + "'";
            StrSql += ",'" + SqlText(Operation) + "'";
            StrSql += ",'" + SqlText(Comment) + "'";
            StrSql += ",'" + SqlText(Prod.Famille) + "'";
            StrSql += ", " + Prod.Id.ToString() + "";
            if (m_Tellavia == 0) { StrSql += ",'" + SqlText(Prod.Reference) + "'"; }
            else { StrSql += ",'" + SqlText(Prod.User) + "','" + SqlText(Prod.Site) + "'"; }
            StrSql += ", '" + SqlText(Prod.Designation) + "'";
            StrSql += ", '" + SqlText(Prod.Fournisseur) + "'";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.Quantite) + "";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Mouvement) + "";
            if (m_Tellavia == 0)
            {
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.Mini) + "";
                StrSql += ", '" + SqlText(Prod.Emplacement) + "'";
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.PUA) + "";
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.PUV) + "";
            }
            // Facturation is appended only when its column was listed, so the number of values
            // stays equal to the number of columns.
            if (m_Facturation) { StrSql += ",'" + Fendatra.Tools.DateSharpToSQL(Facturation) + "'"; }
            StrSql += ");";
            return base.NonQuery(StrSql);
        }

        /// <summary>
        /// Enregistrement d'une opération dans la table journal
        /// </summary>
        public int InsertOperationInLogbook(string Operation, CProduct Prod, decimal Mouvement)
        {
            // Same journal insert as the four-argument overload, but the comment comes from
            // Prod.Comment. The schema-dependent columns are listed after Mouvement instead of
            // after ID_prod. Because the columns are named explicitly, their order in the
            // statement does not have to follow the table order.
            DateTime Dates = Prod.Date;
            DateTime Facturation = Prod.Facturation;

            string StrSql = "INSERT INTO t_Journal ";
            StrSql += "(";
            StrSql += "Dates, Type, Commentaire, Famille, ID_prod,  Designation, Fournisseur, Quantite, Mouvement, ";
            if (m_Tellavia == 0) { StrSql += "Reference, Mini, Emplacement, PUA, PUV"; }
            else { StrSql += "Utilisateur, Chantier"; }
            if (m_Facturation) { StrSql += ", Facturation"; }
            StrSql += ") VALUES (";
            StrSql += "'" + Fendatra.Tools.DateSharpToSQL(Dates) + "'";
            StrSql += ",'" + SqlText(Operation) + "'";
            StrSql += ",'" + SqlText(Prod.Comment) + "'";
            StrSql += ",'" + SqlText(Prod.Famille) + "'";
            StrSql += ", " + Prod.Id.ToString() + "";
            StrSql += ", '" + SqlText(Prod.Designation) + "'";
            StrSql += ", '" + SqlText(Prod.Fournisseur) + "'";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.Quantite) + "";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Mouvement) + "";
            if (m_Tellavia == 0)
            {
                StrSql += ",'" + SqlText(Prod.Reference) + "'";
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.Mini) + "";
                StrSql += ", '" + SqlText(Prod.Emplacement) + "'";
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.PUA) + "";
                StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.PUV) + "";
            }
            else
            {
                StrSql += ",'" + SqlText(Prod.User) + "'";
                StrSql += ",'" + SqlText(Prod.Site) + "'";
            }
            if (m_Facturation) { StrSql += ",'" + Fendatra.Tools.DateSharpToSQL(Facturation) + "'"; }
            StrSql += ");";
            return base.NonQuery(StrSql);
        }

        /// <summary>
        /// Methode depreciée
        /// </summary>
        public int InsertInLogbook(string Operation, CProduct Prod, decimal Mouvement)
        {
            // Always writes Utilisateur and Chantier, and never Reference, Mini, Emplacement or
            // prices, whatever m_Tellavia holds. Dates is stamped with DateTime.Now instead of
            // Prod.Date. Facturation still follows m_Facturation.
            DateTime Facturation = Prod.Facturation;

            string StrSql = "INSERT INTO t_Journal ";
            StrSql += "(";
            StrSql += "Dates, Type, Commentaire, Famille, ID_prod, Utilisateur, Chantier, Designation, Fournisseur,";
            StrSql += "Quantite, Mouvement";
            if (m_Facturation) { StrSql += ", Facturation"; }
            StrSql += ") VALUES (";
            StrSql += "'" + Fendatra.Tools.DateSharpToSQL(DateTime.Now) + "'";
            StrSql += ",'" + SqlText(Operation) + "'";
            StrSql += ",'" + SqlText(Prod.Comment) + "'";
            StrSql += ",'" + SqlText(Prod.Famille) + "'";
            StrSql += ", " + Prod.Id.ToString() + "";
            StrSql += ",'" + SqlText(Prod.User) + "'";
            StrSql += ",'" + SqlText(Prod.Site) + "'";
            StrSql += ", '" + SqlText(Prod.Designation) + "'";
            StrSql += ", '" + SqlText(Prod.Fournisseur) + "'";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Prod.Quantite) + "";
            StrSql += ", " + Fendatra.Tools.DecimalToSQL(Mouvement) + "";
            if (m_Facturation) { StrSql += ",'" + Fendatra.Tools.DateSharpToSQL(Facturation) + "'"; }
            StrSql += ");";
            return base.NonQuery(StrSql);
        }
        
        /// <summary>
        /// enregistrement du produit
        /// </summary>
        public int UpdateProduct(CProduct Pro)
        {
            // Overwrites the stored fields of the row whose Id equals Pro.Id. TotalAchat and
            // TotalVente are written as they are on Pro and, unlike in InsertProduct, are not
            // recomputed. Mini and Emplacement are updated under both schemas.
            string StrSql="UPDATE t_Produits SET ";
            StrSql += " Quantite=" + Fendatra.Tools.DecimalToSQL(Pro.Quantite) ;
            StrSql += ", Famille='" + SqlText(Pro.Famille) + "'";
            StrSql += ", Emplacement='" + SqlText(Pro.Emplacement) + "'";
            StrSql += ", Designation='" + SqlText(Pro.Designation) + "'";
            StrSql += ", Fournisseur='" + SqlText(Pro.Fournisseur) + "'";
            StrSql += ", Mini=" + Fendatra.Tools.DecimalToSQL(Pro.Mini) + "";
            if (m_Tellavia == 0)
            {
                StrSql += ", Reference='" + SqlText(Pro.Reference) + "'";
                StrSql += ", PUA=" + Fendatra.Tools.DecimalToSQL(Pro.PUA) + "";
                StrSql += ", TotalAchat=" + Fendatra.Tools.DecimalToSQL(Pro.TotalAchat) + "";
                StrSql += ", PUV=" + Fendatra.Tools.DecimalToSQL(Pro.PUV) + "";
                StrSql += ", TotalVente=" + Fendatra.Tools.DecimalToSQL(Pro.TotalVente) + "";
            }
            StrSql += " where Id =" + Pro.Id + ";";
            return base.NonQuery(StrSql);
        }

        public int InsertProduct(CProduct Prod)
        {
            // The totals are derived before the statement is built and stored back on Prod, e.g.
            // Quantite 4 and PUA 2.50 give TotalAchat 10.00. The totals are computed under either
            // schema but written only when m_Tellavia is 0.
            Prod.TotalAchat = Prod.Quantite * Prod.PUA;
            Prod.TotalVente= Prod.Quantite * Prod.PUV;
            string StrSql = "INSERT INTO t_Produits ";
            StrSql += "(";
            StrSql += "Famille,Designation,Fournisseur,Quantite,Mini,Emplacement";
            // Same split as in CreateTableProducts: Reference and the four price columns exist
            // only when m_Tellavia is 0.
            if(m_Tellavia==0) {StrSql += ",Reference, PUA,TotalAchat,PUV,TotalVente";}
            StrSql += ") VALUES (";
            StrSql += "'"+SqlText(Prod.Famille)+"'";
            StrSql += ",'" + SqlText(Prod.Designation) + "'";
            StrSql += ",'" + SqlText(Prod.Fournisseur) + "'";
            StrSql += ","+Fendatra.Tools.DecimalToSQL(Prod.Quantite) +"";
            StrSql += "," + Fendatra.Tools.DecimalToSQL(Prod.Mini) +"";
            StrSql += ",'" + SqlText(Prod.Emplacement) + "'";
            if (m_Tellavia == 0)
            {
                StrSql += ",'" + SqlText(Prod.Reference) + "'";
                StrSql += "," + Fendatra.Tools.DecimalToSQL(Prod.PUA) + "";
                StrSql += "," + Fendatra.Tools.DecimalToSQL(Prod.TotalAchat) + "";
                StrSql += "," + Fendatra.Tools.DecimalToSQL(Prod.PUV) + "";
                StrSql += "," + Fendatra.Tools.DecimalToSQL(Prod.TotalVente) + "";
            }
            StrSql +=");";
            return base.NonQuery(StrSql);
        }
        /// <summary>
        /// Per-instance counter that starts at 0. Only GetLastLog uses it, and it is never read
        /// from or stored in the database.
        /// </summary>
        int count;

        /// <summary>
        /// Calcule un nouveau id
        /// </summary>
        public int GetLastLog()
        {
            // Post-increment, so the current value is returned before it is raised: the first call
            // gives 0 and the next gives 1. The numbering starts again for each new LibGSM
            // instance.
            return count++;
        }

        public int InsertNewInLogbook(DateTime Date, CProduct Prod, decimal Mouvement)
        {
            // Reads @@IDENTITY, the last autoincrement value produced on the connection, so this
            // belongs right after InsertProduct if the journal row is to carry the new product's
            // Id. The unboxing cast throws if GetValue returns anything but an int.
            Prod.Id = (int)GetValue("SELECT @@IDENTITY FROM t_Produits;");
            Prod.Date = Date;
            // The operation type is the fixed text Nouveau, and Mouvement is written exactly as
            // passed.
            return InsertOperationInLogbook("Nouveau", Prod, Mouvement);
        }

        /// <summary>
        /// mise a jour d'un commentaire
        /// </summary>
        public int UpdateLogbook(int ID, string str)
        {
            string StrSql = "UPDATE t_Journal SET ";
            // Only the Commentaire of the journal row with the given Id changes; str is escaped
            // and quoted.
            StrSql += " Commentaire='" + SqlText(str);
            StrSql += "' where Id =" + ID + ";";
           return base.NonQuery(StrSql);
        }

        public int InsertNewInLogbook(DateTime Date, CProduct Prod, decimal Mouvement, string Comment)
        {
            // Unlike the three-argument overload, this one also sets Facturation to the same date.
            // As a result, the invoicing date written when m_Facturation is true equals Date.
            Prod.Id = (int)GetValue("SELECT @@IDENTITY FROM t_Produits;");
            Prod.Date = Date;
            Prod.Facturation = Prod.Date;
            return InsertOperationInLogbook("Nouveau", Prod, Mouvement, Comment);
        }

        /// <summary>
        /// Lire le nombre d'enregistrements d'une table
        /// </summary>
        public int GetCount(string Table)
        {
            object Id;
            // The scalar is tested as int, then uint, then long, and narrowed to int. A string
            // result is shown through MsgBox. Every other result, null included, gives -1, so
            // callers can tell a real count from a failure.
            Id = GetValue("SELECT COUNT(*) FROM " +Table);
            if (Id is int) { return (int)Id; }
            if (Id is uint) { return (int)(uint)Id; }
            if (Id is long) { return (int)(long)Id; }
            if (Id is String) { Fendatra.Local.MsgBox((string)Id); }
            return -1;
        }

        public int CreateTableProducts()
        {
            // Builds t_Produits for the current m_Tellavia. GetProduct reads the columns in
            // exactly this order: Id, Famille, optional Reference, Designation, Fournisseur,
            // Quantite, Mini, Emplacement, then the optional PUA, TotalAchat, PUV and TotalVente.
            int Err = 0;
            string StrSql = "CREATE TABLE `t_Produits` (";
            StrSql += " Id AUTOINCREMENT PRIMARY KEY, Famille VARCHAR(255) NOT NULL,";
            if (m_Tellavia == 0) { StrSql += " Reference VARCHAR(255) NOT NULL,"; }
            StrSql += " Designation VARCHAR(255) NOT NULL, Fournisseur VARCHAR(255) NOT NULL, Quantite DOUBLE, Mini DOUBLE, Emplacement VARCHAR(255)";
            if (m_Tellavia == 0) { StrSql += ", PUA DOUBLE, TotalAchat DOUBLE, PUV DOUBLE, TotalVente DOUBLE);"; }
            else { StrSql += ");"; }
            Err = NonQuery(StrSql);
            // A positive NonQuery result is treated as an error: the statement and ErrorMsg are
            // shown. Both branches return Err, so callers receive the same code either way.
            if (Err > 0)
            {
                Fendatra.Local.MsgBox(StrSql + "\n" + ErrorMsg);
                return Err;
            }
            return Err;
        }

        public int CreateTableInventaire()
        {
            int Err = 0;
            // Fixed layout that ignores m_Tellavia. ClearInventory resets Reel and
            // UpdateInventoryQuantity sets it; no method here writes Difference.
            string StrSql = "CREATE TABLE `t_Inventaire` ( Id AUTOINCREMENT PRIMARY KEY, Famille VARCHAR(255) NOT NULL, Reference VARCHAR(255) NOT NULL, Designation VARCHAR(255) NOT NULL, Emplacement VARCHAR(255), Quantite DOUBLE, Reel DOUBLE, Difference DOUBLE);";
            Err = NonQuery(StrSql);
            if (Err > 0)
            {
                Fendatra.Local.MsgBox(StrSql + "\n" + ErrorMsg);
                return Err;
            }
            return Err;
        }

        /// <summary>
        /// Met a jour la base de données inventaire
        /// </summary>
        public int LoadInventory()
        {
            int Err = 0;
            // Copies six columns from every product row with no target column list. The insert
            // therefore relies on the first six columns of t_Inventaire lining up with them: Id,
            // Famille, Reference, Designation, Emplacement, Quantite. The product table must have
            // a Reference column, which is the case only when m_Tellavia is 0.
            string StrSql = "INSERT INTO t_Inventaire SELECT ";
            StrSql += "Id, Famille, Reference, Designation, Emplacement, Quantite ";
            StrSql += " FROM t_produits;";
            Err = NonQuery(StrSql);
            if (Err > 0)
            {
                Fendatra.Local.MsgBox(StrSql + "\n" + ErrorMsg);
            }
            return Err;
        }

        public int CreateTableJournal()
        {
            int Err = 0;
            string StrSql = "CREATE TABLE `t_Journal` (";
            // Column order is Id, Dates, Type, Commentaire, Famille, ID_prod, then Reference or
            // Utilisateur and Chantier, then Designation, Fournisseur, Quantite and Mouvement,
            // then the m_Tellavia 0 extras, then Facturation. GetLogbookAll reads in this order,
            // so the two must change together. Type holds up to 10 characters and Commentaire up
            // to 64.
            StrSql += " Id AUTOINCREMENT PRIMARY KEY, Dates DATE, Type VARCHAR(10) NOT NULL, Commentaire VARCHAR(64), Famille VARCHAR(255) NOT NULL, ID_prod INTEGER,";
            if (m_Tellavia == 0) { StrSql += " Reference VARCHAR(255) NOT NULL,"; }
            else { StrSql += " Utilisateur VARCHAR(255) NOT NULL, Chantier VARCHAR(255) NOT NULL,"; }
            StrSql += " Designation VARCHAR(255) NOT NULL, Fournisseur VARCHAR(255) NOT NULL, Quantite DOUBLE, Mouvement DOUBLE";
            if (m_Tellavia == 0)
            {
                StrSql += ", Mini DOUBLE, Emplacement VARCHAR(255), PUA DOUBLE, PUV DOUBLE";
            }
            if (m_Facturation) { StrSql += ", Facturation DATE"; }
            StrSql += ");";
            Err = NonQuery(StrSql);
            if (Err > 0)
            {
                Fendatra.Local.MsgBox(StrSql + "\n" + ErrorMsg);
                return Err;
            }
            return Err;
        }

        public int CreateTableSuppliers()
        {
            int Err = 0;
            // Fixed layout whose column order GetSupplierAll reads by position and
            // ExportFournisseurs repeats: Id, Societe, Sigle, Adresse, Code, Ville, Nom, Prenom,
            // Poste, Tel1, Tel2, Mail, Fax.
            string StrSql = "CREATE TABLE `t_Fournisseurs` ( Id AUTOINCREMENT PRIMARY KEY, Societe VARCHAR(255) NOT NULL, Sigle VARCHAR(255), Adresse VARCHAR(255), Code INTEGER, Ville VARCHAR(64), Nom VARCHAR(64), Prenom VARCHAR(64), Poste VARCHAR(64), Tel1 VARCHAR(64), Tel2 VARCHAR(64), Mail VARCHAR(64), Fax VARCHAR(64));";
            Err = NonQuery(StrSql);
            if (Err > 0)
            {
                Fendatra.Local.MsgBox(StrSql + "\n" + ErrorMsg);
                return Err;
            }
            return Err;
        }

        /// <summary>
        /// Creation d'une table
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns>O si pas d'erreur</returns>
        public int CreateTable(string TableName)
        {
            // Dispatches on the exact, case-sensitive table name. Any other name creates nothing
            // and returns 1, the same non-zero result the creators give on error.
            if (TableName == "t_Produits") { return CreateTableProducts(); }
            if (TableName == "t_Journal") { return CreateTableJournal(); }
            if (TableName == "t_Fournisseurs") { return CreateTableSuppliers(); }
            if (TableName == "t_Inventaire") { return CreateTableInventaire(); }
            return 1;
        }
        /// <summary>
        /// Rechercher un enregistrement par son label
        /// </summary>
        public object[] GetFromLabel(string table, string val, string  Label)
        {
            // ExecReadLine is handed a 20-slot buffer. A positive return, or an empty first slot
            // (no Id), means nothing was found and yields null. Label is inserted as a column name
            // as it stands, and val is escaped and quoted.
            const int NB = 20;
            object[] MyObj = new object[NB];
            int Ret;
            Ret = ExecReadLine("select * from " + table + " where " + Label + "='" + SqlText(val) + "'", MyObj, NB);
            if (Ret > 0) { return null; }
            if (MyObj == null) { return null; }
            if (MyObj[0] == null) { return null; }
            return MyObj;
        }
        /// <summary>
        /// Rechercher un enregistrement par un label entier
        /// </summary>
        /// <param name="val">int</param>
        public object[] GetFromLabelInt(string table, int val, string Label)
        {
            const int NB = 20;
            object[] MyObj = new object[NB];
            int Ret;
            // Same lookup as GetFromLabel, but the value is written as an unquoted integer.
            Ret = ExecReadLine("select * from " + table + " where " + Label + "=" + val, MyObj, NB);
            if (Ret > 0) { return null; }
            if (MyObj == null) { return null; }
            if (MyObj[0] == null) { return null; }
            return MyObj;
        }
        /// <summary>
        /// Convert object[] to product
        /// </summary>
        CProduct GetProduct(object[] MyObj)
        {
            // Maps a row by position following the CreateTableProducts layout for the current
            // m_Tellavia; TotalVente is not read. info and i track the field being read so the
            // catch can name it, and the partly filled product is still returned.
            if (MyObj == null) { return null; }
            String info="OK";
            CProduct Prod = new CProduct();
            int i = 0;
            try
            {
                // len is the buffer length, which GetFromLabel and GetFromLabelInt fix at 20. The
                // guards therefore stop reads past slot 19, not past the table's last column.
                int len = MyObj.Length;
                info = "ID ";
                Prod.Id = Fendatra.SafeRead.Int(MyObj[i++]);
                info = "Famille ";
                Prod.Famille = Fendatra.SafeRead.String(MyObj[i++]);
                if (m_Tellavia == 0)
                {
                    info = "Reference ";
                    if (len > i) { Prod.Reference = Fendatra.SafeRead.String(MyObj[i++]); }
                }
                info = "Designation";
                if (len > i) { Prod.Designation = Fendatra.SafeRead.String(MyObj[i++]); }
                info = "Fournisseur ";
                if (len > i) { Prod.Fournisseur = Fendatra.SafeRead.String(MyObj[i++]); }
                info = "Quantite ";
                if (len > i) { Prod.Quantite = Fendatra.SafeRead.Decimal(MyObj[i++]); }
                info = "Mini ";
                if (len > i) { Prod.Mini = Fendatra.SafeRead.Decimal(MyObj[i++]); }
                info = "Emplacement ";
                if (len > i) { Prod.Emplacement = Fendatra.SafeRead.String(MyObj[i++]); }
                if (m_Tellavia == 0)
                {
                    info = "Prix unitaire d'achat ";
                    if (len > i) { Prod.PUA = Fendatra.SafeRead.Decimal(MyObj[i++]); }
                    info = "Prix total d'achat ";
                    if (len > i) { Prod.TotalAchat = Fendatra.SafeRead.Decimal(MyObj[i++]); }
                    info = "Prix de vente ";
                    if (len > i) { Prod.PUV = Fendatra.SafeRead.Decimal(MyObj[i++]); }
                }
            }
            catch
            {
                // MyObj[i++] raises i before SafeRead runs, so the number shown is one past the
                // failing slot: a bad Famille in slot 1 reports "Famille 2".
                Fendatra.Local.MsgBox("Donnée incorrecte paramètre " + info + i.ToString());
            }            
            return Prod;
        }
        /// <summary>
        /// Get product v2
        /// </summary>
        public CProduct GetProductById(int Id)
        {
            object[] MyObj = GetFromLabelInt("t_Produits", Id, "Id");
            return GetProduct(MyObj);
        }

        public CProduct GetProductByReference(string txt)
        {
            object[] MyObj = GetFromLabel("t_Produits", txt, "Reference");
            return GetProduct(MyObj);
        }

        public CProduct GetProductByDesignation(string txt)
        {
            object[] MyObj = GetFromLabel("t_Produits", txt, "Designation");
            return GetProduct(MyObj);
        }

        /// <summary>
        /// Reads all 13 supplier fields by position with no length checks, relying on the
        /// CreateTableSuppliers order. On failure it shows a generic message and returns the
        /// supplier filled up to that point.
        /// </summary>
        CSupplier GetSupplierAll(object[] MyObj)
        {
            if (MyObj == null) { return null; }
            CSupplier Sup = new CSupplier();
            try
            {
                int i = 0;
                Sup.Id = Fendatra.SafeRead.Int(MyObj[i++]);
                Sup.Societe = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Sigle = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Adresse = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Code = Fendatra.SafeRead.Int(MyObj[i++]);
                Sup.Ville = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Nom = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Prenom = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Poste = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Tel1 = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Tel2 = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Mail = Fendatra.SafeRead.String(MyObj[i++]);
                Sup.Fax = Fendatra.SafeRead.String(MyObj[i++]);
             }
            catch
             {
                Fendatra.Local.MsgBox("Donnée incorrecte");
             }
            return Sup;
        }

        public CSupplier GetSupplierById(int Id)
        {
            object[] MyObj = GetFromLabelInt("t_Fournisseurs", Id, "Id");
            return GetSupplierAll(MyObj);
        }
        
        /// <summary>
        /// Rechercher un fournisseur par son nom
        /// </summary>
        public CSupplier GetSupplier(string txt)
        {
            // Matches the exact Societe text; null comes back when no row matches.
            object[] MyObj = GetFromLabel("t_Fournisseurs", txt, "Societe");
            if (MyObj == null) { return null; }
            return GetSupplierAll(MyObj);
        }

        CLogbook GetLogbookAll(object[] MyObj)
        {
            if (MyObj == null) { return null; }
            CLogbook MyLogbook = new CLogbook();
            try
            {
                int i = 0;
                // Dates is read as text and the numeric fields as double. Facturation is never
                // read, even when m_Facturation added that column.
                MyLogbook.Id = Fendatra.SafeRead.Int(MyObj[i++]); 
                MyLogbook.Dates = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.Type = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.Commentaire = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.Famille = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.ID_prod = Fendatra.SafeRead.Int(MyObj[i++]);
                // The Tellavia journal has Utilisateur and Chantier in place of Reference, and no
                // Mini, Emplacement or prices.
                if (m_Tellavia == 0) { MyLogbook.Reference = Fendatra.SafeRead.String(MyObj[i++]); }
                else { i += 2; }
                // With m_Tellavia 0, Designation is slot 7. Otherwise slots 6 and 7 hold
                // Utilisateur and Chantier, and Designation is slot 8.
                MyLogbook.Designation = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.Fournisseur = Fendatra.SafeRead.String(MyObj[i++]);
                MyLogbook.Quantite = Fendatra.SafeRead.Double(MyObj[i++]);
                MyLogbook.Mouvement = Fendatra.SafeRead.Double(MyObj[i++]);
                if (m_Tellavia == 0)
                {
                    MyLogbook.Mini = Fendatra.SafeRead.Double(MyObj[i++]);
                    MyLogbook.Emplacement = Fendatra.SafeRead.String(MyObj[i++]);
                    MyLogbook.PUA = Fendatra.SafeRead.Double(MyObj[i++]);
                    MyLogbook.PUV = Fendatra.SafeRead.Double(MyObj[i++]);
                }
            }
            catch
            {
                Fendatra.Local.MsgBox("Donnée incorrecte");
            }
            return MyLogbook;
        }        

        public CLogbook GetLogbookById(int Id)
        {
            object[] MyObj = GetFromLabelInt("t_Journal", Id, "Id");
            return GetLogbookAll(MyObj);
        }

        public int ClearInventory()
        {
            // Sets Reel to -1 on every inventory row at once; UpdateInventoryQuantity later
            // overwrites it row by row.
            string StrSql = "UPDATE t_Inventaire SET Reel = -1;";
            return NonQuery(StrSql);
        }

        /// <summary>
        /// One SoltiExcel instance, created with LibGSM and shared by the four Export methods.
        /// </summary>
        internal Fendatra.SoltiExcel m_FendatraExcel = new Fendatra.SoltiExcel();

        public int ExportProduits(string FileName,string TableName, System.Data.DataTable MyTable)
        {
            // ExportTable receives three statements for the table named TableName: its creation,
            // the opening of an insert to which values are appended, and its drop. It also gets a
            // format string with one letter per column. Each i sits under an int column, s under
            // char and f under double: 12 letters for 12 columns.
            string StrSql1, StrSql2, StrSql3;
            string format;
            StrSql1 = "CREATE TABLE " + TableName + " (Id int, Famille char(255), Reference char(255), Designation char(255), Fournisseur char(255), Quantite double, Mini double, Emplacement char(255), PUAHT double, TotalAchat double, PUVHT double, TotalVente double)";
            StrSql2 = "INSERT INTO " + TableName + " (Id, Famille, Reference, Designation, Fournisseur, Quantite, Mini, Emplacement, PUAHT, TotalAchat, PUVHT, TotalVente) values (";
            StrSql3 = "DROP table " + TableName;
            //col  0    1                   2                   3                           4                       5               6               7                       8                9                   10                  11              
            format = "issssffsffff";

            return m_FendatraExcel.ExportTable(FileName, StrSql1, StrSql2, StrSql3, format, MyTable, true);
        }

        public int ExportInventaire(string FileName, string TableName, System.Data.DataTable MyTable)
        {
            // Eight columns and eight letters, following the t_Inventaire layout including Reel
            // and Difference.
            string StrSql1, StrSql2, StrSql3;
            string format;

            StrSql1 = "CREATE TABLE " + TableName + " (Id int, Famille char(255), Reference char(255), Designation char(255), Emplacement char(255), Quantite double, Reel double, Difference double)";
            StrSql2 = "INSERT INTO " + TableName + " (Id, Famille, Reference, Designation, Emplacement, Quantite, Reel, Difference) values (";
            StrSql3 = "DROP table " + TableName;
            //col  0    1                   2                   3                           4                       5               6               7               
            format = "issssfff";

            return m_FendatraExcel.ExportTable(FileName, StrSql1, StrSql2, StrSql3, format, MyTable, true);
        }

        public int ExportFournisseurs(string FileName, string TableName, System.Data.DataTable MyTable)
        {
            // Thirteen letters; Code is the only numeric column after Id, hence the i in fifth
            // place.
            string StrSql1, StrSql2, StrSql3;
            string format;
            // Id, Societe, Sigle, Adresse, Code, Ville, Nom, Prenom, Poste, Tel1, Tel2, Mail, Fax
            StrSql1 = "CREATE TABLE " + TableName + " (Id int, Societe char(255), Sigle char(255), Adresse char(255), Code int, Ville char(64), Nom char(64), Prenom char(64), Poste char(64), Tel1 char(64), Tel2 char(64), Mail char(64), Fax char(64))";
            StrSql2 = "INSERT INTO " + TableName + " (Id, Societe, Sigle, Adresse, Code, Ville, Nom, Prenom, Poste, Tel1, Tel2, Mail, Fax) values (";
            StrSql3 = "DROP table " + TableName;
            format = "isssissssssss";

            return m_FendatraExcel.ExportTable(FileName, StrSql1, StrSql2, StrSql3, format, MyTable, true);
        }

        public int ExportJournal(string FileName, string TableName, System.Data.DataTable MyTable)
        {
            // Fifteen letters, with d under the Dates column. The layout is the m_Tellavia 0
            // journal with Reference, Mini, Emplacement, PUA and PUV, and it has no Facturation
            // column.
            string StrSql1, StrSql2, StrSql3;
            string format;

            StrSql1 = "CREATE TABLE " + TableName + " (Id int, Dates date, Type char(10), Commentaire char(200), Famille char(255), ID_prod int, Reference char(255), Designation char(255), Fournisseur char(255), Quantite double, Mouvement double, Mini double, Emplacement char(255), PUA double, PUV double)";
            StrSql2 = "INSERT INTO " + TableName + " (Id, Dates, Type, Commentaire, Famille, ID_prod, Reference, Designation, Fournisseur, Quantite, Mouvement, Mini, Emplacement, PUA, PUV) values (";
            StrSql3 = "DROP table " + TableName;
            //col  0        1                2                   3                           4                       5               6               7               8          9          10         11              12                  13      14
            format = "idsssisssfffsff";
            return m_FendatraExcel.ExportTable(FileName, StrSql1, StrSql2, StrSql3, format, MyTable, true);
        }


        /// <summary>
        /// Mise a jour de la quantité d'achat dans l'inventaire
        /// spécifiée la quantité dans le journal
        /// </summary>
        public int UpdateInventoryQuantity(CProduct Prod)
        {
            // Writes Prod.Quantite into Reel of the inventory row whose ID equals Prod.Id. The key
            // can be shared because LoadInventory copied the product Ids into t_Inventaire.
            string StrSql;
            StrSql = "UPDATE t_Inventaire SET Reel=";
            StrSql += Fendatra.Tools.DecimalToSQL(Prod.Quantite);
            StrSql += " WHERE ID = ";
            StrSql += Prod.Id.ToString();
            StrSql += ";";
            return NonQuery(StrSql);
        }

        /// <summary>
        /// Mise a jour du stock, uniquement dans le cas ou le stock
        /// est inférieur a la quantité achetée (quantité demandée)
        /// </summary>
        public int UpdateStockQuantity(int ID, decimal Qty)
        {
            // Replaces Quantite with Qty rather than adding to it: a stored 3 and a Qty of 10
            // leave 10, not 13. Any comparison with the current stock has to happen before the
            // call.
            string StrSql;
            StrSql = "UPDATE t_Produits SET Quantite=";
            StrSql += Fendatra.Tools.DecimalToSQL(Qty);
            StrSql += " WHERE ID = ";
            StrSql += ID.ToString();
            StrSql += ";";
            return NonQuery(StrSql);
        }

    }
}
