/*
 * Checks GsmLib's data calls, LogbookForm and the Excel exports against a working base, and one
 * case where the base is missing. Most tests build an App in a using block, call app.Gsm.Open,
 * work through inserts, reads and updates, call Close, then assert on the stored values. Suppliers
 * and products are also parsed from semicolon-separated text; a bad field sets the class's
 * ErrorMsg, and for products it makes FromText return null. Journal ids are read back with SELECT
 * @@IDENTITY right after each insert.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using GsmLib;
using Xunit;

namespace GsmTests
{
    /// <summary>
    /// LibGSM's calls, the journal dialog and the exports, on a base made by the example.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void SuppliersAreReadFromTextStoredAndUpdated()
        {
            Ui.Run(() =>
            {
                using (App app = new App())
                {
                    CSupplier sup = CSupplier.FromText("Acme;AC;1 rue Haute;75001;Paris;Durand;Marc;Achats;0102;0304;m@acme.fr;0506", 1);
                    app.Gsm.Open();
                    // InsertSupplier gives 0 on success, the same convention that UpdateSupplier,
                    // LoadTable and the exports follow below.
                    Assert.Equal(0, app.Gsm.InsertSupplier(sup));
                    sup = app.Gsm.GetSupplierById(1);
                    // The postal code field "75001" comes back as the number 75001, and the
                    // twelfth field ends up in Fax.
                    Assert.Equal(75001, sup.Code);
                    Assert.Equal("0506", sup.Fax);
                    sup.Ville = "Lyon";
                    Assert.Equal(0, app.Gsm.UpdateSupplier(sup));
                    Assert.Equal("Lyon", app.Gsm.GetSupplierById(1).Ville);
                    Assert.Equal("Lyon", app.Gsm.GetSupplier("Acme").Ville);
                    // A name that was never stored gives null rather than an exception.
                    Assert.Null(app.Gsm.GetSupplier("Bolt"));
                    app.Gsm.Close();

                    // "750A1" is not a number, so ErrorMsg must mention the code; FromText's
                    // return value is not checked here.
                    CSupplier.FromText("Bolt;B;2 rue Basse;750A1;Paris", 2);
                    Assert.Contains("Code incorrect", CSupplier.ErrorMsg);
                }
            });
        }

        [Fact]
        public void ProductsAreFoundByReferenceAndPricesReadWithEitherSeparator()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    app.Gsm.Open();
                    CProduct p = app.Gsm.GetProductByReference("R-Vis 4x40");
                    Assert.Equal(1, p.Id);
                    Assert.Equal(10m, p.Quantite);
                    Assert.Equal(3m, p.PUV);
                    Assert.Null(app.Gsm.GetProductByReference("R-none"));
                    app.Gsm.Close();

                    // The purchase price "1,5" uses a comma and the sale price "2.5" a dot; both
                    // must read as the same kind of decimal, 1.5 and 2.5.
                    p = CProduct.FromText("Vis;V1;Vis;Acme;12;5;A1;1,5;18;2.5;30", 1, 0);
                    Assert.Equal(1.5m, p.PUA);
                    Assert.Equal(2.5m, p.PUV);
                    // The word "un" in the purchase-price field makes FromText return null and
                    // leaves the reason in ErrorMsg.
                    Assert.Null(CProduct.FromText("Vis;V1;Vis;Acme;12;5;A1;un;18;2.5;30", 3, 0));
                    Assert.Contains("Prix unitaire achat incorrect", CProduct.ErrorMsg);
                }
            });
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void NewProductJournalLineIsWrittenAndReadBackInEitherLayout(int tellavia)
        {
            Ui.Run(() =>
            {
                using (App app = new App(tellavia))
                {
                    CProduct p = new CProduct();
                    p.Init(tellavia);
                    p.Famille = "Outils";
                    p.Reference = "P1";
                    p.Designation = "Perceuse";
                    p.Fournisseur = "Acme";
                    p.User = "Marc";
                    p.Site = "Chantier A";
                    p.Quantite = 3;
                    app.Gsm.Open();
                    app.Gsm.InsertProduct(p);
                    Assert.Equal(0, app.Gsm.InsertNewInLogbook(new DateTime(2026, 3, 2), p, 3));
                    // The id is read right after the insert on the same open connection, and the
                    // cast needs an Int32 result.
                    CLogbook line = app.Gsm.GetLogbookById((int)app.Gsm.GetValue("SELECT @@IDENTITY FROM t_Journal"));
                    app.Gsm.Close();

                    // Mouvement is compared with 3.0, a double, and ID_prod is 1 because this is
                    // the only product inserted.
                    Assert.Equal(new object[] { "Nouveau", 1, "Perceuse", "Acme", 3.0 },
                        new object[] { line.Type, line.ID_prod, line.Designation, line.Fournisseur, line.Mouvement });
                    // Only the day is compared, after Dates is parsed from text.
                    Assert.Equal(new DateTime(2026, 3, 2), DateTime.Parse(line.Dates).Date);
                }
            });
        }

        /// <summary>
        /// Loads product 1, stamps it with the current time, logs an "Entrée" of 2 with the given
        /// comment and returns the new journal id.
        /// </summary>
        static int Journal(App app, string comment)
        {
            CProduct p = app.Gsm.GetProductById(1);
            p.Date = DateTime.Now;
            app.Gsm.InsertOperationInLogbook("Entrée", p, 2, comment);
            return (int)app.Gsm.GetValue("SELECT @@IDENTITY FROM t_Journal");
        }

        [Fact]
        public void LogbookFormSavesDeletesOrCancels()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    app.Gsm.Open();
                    int first = Journal(app, "a");
                    int second = Journal(app, "b");
                    // UpdateLogbook changes only the comment, which is why the movement read back
                    // afterwards is still 2.0.
                    Assert.Equal(0, app.Gsm.UpdateLogbook(first, "revu"));
                    CLogbook line = app.Gsm.GetLogbookById(first);
                    Assert.Equal("revu", line.Commentaire);
                    Assert.Equal(2.0, line.Mouvement);
                    app.Gsm.Close();

                    // Opens the form on a journal id with "ancien" as its starting text and
                    // returns the form's m_Logbook once the dialog has closed.
                    Func<int, string, string, CLogbook> edit = (id, text, button) =>
                    {
                        LogbookForm form = new LogbookForm();
                        form.Set(id, "ancien");
                        Ui.Answer(f => { Ui.Set(f, "textBoxComment", text); Ui.Click(f, button); });
                        if (button == "Supprimer")
                            Ui.Answer(Ui.Yes);
                        form.ShowDialog();
                        return form.m_Logbook;
                    };
                    edit(first, "corrigé", "Enregistrer");
                    Assert.Equal("corrigé", app.Value("SELECT Commentaire FROM t_Journal WHERE Id = " + first));
                    // After Annuler, m_Logbook is null and the comment saved by Enregistrer stays
                    // unchanged.
                    Assert.Null(edit(first, "perdu", "Annuler"));
                    Assert.Equal("corrigé", app.Value("SELECT Commentaire FROM t_Journal WHERE Id = " + first));
                    edit(second, "", "Supprimer");
                    // Two lines were written and the second was deleted, so one remains.
                    Assert.Equal(1, app.Value("SELECT COUNT(*) FROM t_Journal"));
                }
            });
        }

        [Fact]
        public void LibGsmExportsProductsSuppliersAndJournal()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    app.Gsm.Open();
                    Journal(app, "lot");
                    app.Gsm.InsertSupplier(CSupplier.FromText("Acme;AC;1 rue;75001;Paris", 1));
                    string xls = Path.Combine(app.Dir, "tout.xls");
                    // All three tables go into the same tout.xls, and the asserts below find each
                    // one by its table name.
                    foreach (string table in new[] { "t_Produits", "t_Fournisseurs", "t_Journal" })
                    {
                        DataTable t = new DataTable();
                        Assert.Equal(0, app.Gsm.LoadTable("select * from " + table, t));
                        int rc = table == "t_Produits" ? app.Gsm.ExportProduits(xls, table, t)
                            : table == "t_Fournisseurs" ? app.Gsm.ExportFournisseurs(xls, table, t) : app.Gsm.ExportJournal(xls, table, t);
                        Assert.Equal(0, rc);
                    }
                    app.Gsm.Close();

                    // The header row holds the column name "PUVHT", and the data row holds the
                    // price as the text "3".
                    Assert.Equal("PUVHT", Ui.Cell(Ui.Sheet(xls, "t_Produits"), 0, 10));
                    Assert.Equal("3", Ui.Cell(Ui.Sheet(xls, "t_Produits"), 1, 10));
                    Assert.Equal("Paris", Ui.Cell(Ui.Sheet(xls, "t_Fournisseurs"), 1, 5));
                    Assert.Equal("lot", Ui.Cell(Ui.Sheet(xls, "t_Journal"), 1, 3));
                    Assert.Equal("2", Ui.Cell(Ui.Sheet(xls, "t_Journal"), 1, 10));
                }
            });
        }

        [Fact]
        public void AMissingBaseIsReportedAndTheScreenStaysEmpty()
        {
            Ui.Run(() =>
            {
                Ui.Answer(Ui.Ok);
                // The before callback deletes GSM.mdb, so the App starts without a base; the
                // answer is set up first.
                using (App app = new App(before: a => File.Delete("GSM.mdb")))
                {
                    Assert.Equal("Impossible d'ouvrir la base", Ui.Messages[0]);
                    Assert.Null(app.Shown(app.Products));
                    // Open returns 1 on failure, and ErrorMsg names the missing file.
                    Assert.Equal(1, app.Gsm.Open());
                    Assert.Contains("GSM.mdb", app.Gsm.ErrorMsg);
                }
            });
        }
    }
}
