/*
 * Exercises the products screen. Seed rewrites gsm.ini in the working directory and adds three
 * products: two of family Vis and one Ecrou. Only Vis 4x40 (stock 2, minimum 5) is under its
 * minimum. The tests press the filter, alarm, clear, import, export and quit buttons. They check
 * the bound table, the grid, the database, the workbook written and the message texts. App.Add
 * gives every product supplier Acme, location A1, PUA 2 and PUV 3.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GsmTests
{
    public class StockScreenTests
    {
        static void Seed(App a)
        {
            // Upper-casing the section name and lower-casing the key checks that gsm.ini is read
            // in any case; column 10 then gets the header "Prix".
            File.WriteAllText("gsm.ini", File.ReadAllText("gsm.ini").Replace("[Produits]", "[PRODUITS]").Replace("COLONNE10=PUV", "colonne10=Prix"));
            a.Add("Vis", "Vis 4x40", 2, 5);
            a.Add("Vis", "Vis 5x50", 10, 1);
            a.Add("Ecrou", "Ecrou M6", 4, 0);
        }

        [Fact]
        public void ListFiltersKeepTheirTextAndAlarmsShowProductsUnderMinimum()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: Seed))
                {
                    DataGridView grid = app.Grid(app.Products);
                    Assert.Equal(3, app.Shown(app.Products).Rows.Count);
                    Assert.Equal("Prix", grid.Columns[10].HeaderText);
                    Assert.Equal(Color.FromArgb(210, 230, 255).ToArgb(), grid.AlternatingRowsDefaultCellStyle.BackColor.ToArgb());

                    // Filters match part of the text in any case, so "vi" keeps the two Vis
                    // products.
                    Ui.Get<ComboBox>(app.Products, "comboBoxFamille").Text = "vi";
                    Ui.Press(app.Products, "buttonFamilly");
                    Assert.Equal(2, app.Shown(app.Products).Rows.Count);
                    // Each filter starts again from all products: after the family filter, "M6"
                    // still finds the Ecrou.
                    Ui.Get<ComboBox>(app.Products, "comboBoxDesignation").Text = "M6";
                    Ui.Press(app.Products, "buttonDesignation");
                    Assert.Equal("Ecrou", app.Shown(app.Products).Rows[0]["Famille"]);
                    Ui.Get<ComboBox>(app.Products, "comboBoxReference").Text = "5x50";
                    Ui.Press(app.Products, "buttonReference");
                    Assert.Single(app.Shown(app.Products).Rows);
                    // All three products have supplier Acme, so "acme" shows them all.
                    Ui.Get<ComboBox>(app.Products, "comboBoxFournisseur").Text = "acme";
                    Ui.Press(app.Products, "buttonFournisseur");
                    Assert.Equal(3, app.Shown(app.Products).Rows.Count);

                    // Only Vis 4x40 has a stock under its minimum (2 < 5); Ecrou M6, at 4 with
                    // minimum 0, is not listed.
                    Ui.Press(app.Products, "buttonAlarms");
                    Assert.Single(app.Shown(app.Products).Rows);
                    Assert.Equal("Vis 4x40", app.Shown(app.Products).Rows[0]["Designation"]);
                    Ui.Press(app.Products, "buttonRefresh");
                    Assert.Equal(3, app.Shown(app.Products).Rows.Count);

                    // The next start offers the typed filters again.
                    using (GsmExample.MainForm again = new GsmExample.MainForm(0, false, false))
                    {
                        // Show loads the combo boxes, whose items must now hold the texts typed
                        // above.
                        again.Show();
                        Assert.Contains("vi", Ui.Get<ComboBox>(again.Products, "comboBoxFamille").Items.Cast());
                        Assert.Contains("M6", Ui.Get<ComboBox>(again.Products, "comboBoxDesignation").Items.Cast());
                    }
                }
            });
        }

        [Fact]
        public void ClearAllNeedsTwoConfirmations()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: Seed))
                {
                    // The first Yes leads to a second question, and No there leaves all three
                    // products.
                    Ui.Answer(Ui.Yes, Ui.No);
                    Ui.Press(app.Products, "buttonClear");
                    Assert.Equal(3, app.Shown(app.Products).Rows.Count);

                    Ui.Answer(Ui.Yes, Ui.Yes);
                    Ui.Press(app.Products, "buttonClear");
                    Assert.Empty(app.Shown(app.Products).Rows);
                    Assert.Equal(0, app.Value("SELECT COUNT(*) FROM t_Produits"));
                }
            });
        }

        [Fact]
        public void ImportStoresTheGoodLinesAndNamesTheBadField()
        {
            Ui.Run(() =>
            {
                using (App app = new App())
                {
                    string csv = Path.Combine(app.Dir, "stock.csv");
                    // The third line, V2, has the quantity "douze"; the others use comma decimals,
                    // and V1 also has a dot in PUV.
                    File.WriteAllLines(csv, new[]
                    {
                        "Famille;Reference;Designation;Fournisseur;Quantite;Mini;Emplacement;PUA;TotalAchat;PUV;TotalVente",
                        "Vis;V1;Vis 4x40;Acme;12;5;A1;1,5;18;2.5;30",
                        "Vis;V2;Vis 5x50;Acme;douze;5;A1;1;12;2;24",
                        "Ecrou;E1;Ecrou M6;Bolt;4;1;B2;0,2;0,8;0,5;2",
                    });
                    // Answers the open dialog, then the error box, then the summary box, in that
                    // order.
                    Ui.Answer(Ui.Choose(csv, "Open"), Ui.Ok, Ui.Ok);
                    Ui.Press(app.Products, "buttonImport");

                    Assert.Contains("Format incorrect ligne 2", Ui.Messages[1]);
                    Assert.Contains("Quantité incorrecte", Ui.Messages[1]);
                    Assert.StartsWith("2 produits importés", Ui.Messages[2]);
                    Assert.Equal(2, app.Shown(app.Products).Rows.Count);
                    // "1,5" is read as 1,5, and TotalVente of E1 as 2.
                    Assert.Equal(1.5, app.Value("SELECT PUA FROM t_Produits WHERE Reference = 'V1'"));
                    Assert.Equal(2.0, app.Value("SELECT TotalVente FROM t_Produits WHERE Reference = 'E1'"));
                }
            });
        }

        [Fact]
        public void ImportInTellaviaLayoutReadsNoReferenceNorPrices()
        {
            Ui.Run(() =>
            {
                using (App app = new App(tellavia: 1))
                {
                    string csv = Path.Combine(app.Dir, "stock.csv");
                    // A single Tellavia line with no header: family, empty reference, designation,
                    // supplier, quantity, mini, location and one more value.
                    File.WriteAllLines(csv, new[] { "Outils;;Perceuse;Acme;3;1;Atelier;99" });
                    Ui.Answer(Ui.Choose(csv, "Open"), Ui.Ok);
                    Ui.Press(app.Products, "buttonImport");

                    Assert.StartsWith("1 produits importés", Ui.Messages[1]);
                    System.Data.DataRow row = app.Shown(app.Products).Rows[0];
                    Assert.Equal("Perceuse", row["Designation"]);
                    Assert.Equal(3.0, row["Quantite"]);
                    Assert.Equal("Atelier", row["Emplacement"]);
                }
            });
        }

        [Theory]
        [InlineData(0, "0")]
        [InlineData(1, "1")]
        public void ExportWritesTheShownProducts(int tellavia, string virgule)
        {
            Ui.Run(() =>
            {
                using (App app = new App(tellavia, before: a =>
                {
                    // Runs with Dir as the working directory, so it sets VirguleExcel in the copy
                    // of gsm.ini before MainForm reads it.
                    File.WriteAllText("gsm.ini", File.ReadAllText("gsm.ini").Replace("VirguleExcel=0", "VirguleExcel=" + virgule));
                    a.Add("Vis", "Vis 4x40", 2.5m, 5);
                    a.Add("Ecrou", "Ecrou M6", 4, 0);
                }))
                {
                    // The family filter leaves only Vis 4x40, so the sheet gets a header and one
                    // row (LastRowNum 1).
                    Ui.Get<ComboBox>(app.Products, "comboBoxFamille").Text = "Vis";
                    Ui.Press(app.Products, "buttonFamilly");
                    string xls = Path.Combine(app.Dir, "export.xls");
                    Ui.Answer(Ui.Choose(xls, "Save"), Ui.Ok);
                    Ui.Press(app.Products, "buttonExport");

                    Assert.Equal("Le fichier " + xls + " a été créé", Ui.Messages[1]);
                    NPOI.SS.UserModel.ISheet sheet = Ui.Sheet(xls, "t_Produits");
                    Assert.Equal(1, sheet.LastRowNum);
                    // The Quantite column is 5 in the standard layout and 4 in Tellavia, with the
                    // designation two columns before it.
                    int q = tellavia == 0 ? 5 : 4;
                    Assert.Equal("Quantite", Ui.Cell(sheet, 0, q));
                    Assert.Equal("Vis 4x40", Ui.Cell(sheet, 1, q - 2));
                    // VirguleExcel=1 writes 2.5 with a comma, and 0 writes it with a dot.
                    Assert.Equal(virgule == "1" ? "2,5" : "2.5", Ui.Cell(sheet, 1, q));
                    // The standard header runs to TotalVente in column 11, while the Tellavia
                    // header has 7 cells.
                    if (tellavia == 0)
                        Assert.Equal("TotalVente", Ui.Cell(sheet, 0, 11));
                    else
                        Assert.Equal(7, sheet.GetRow(0).LastCellNum);
                }
            });
        }

        [Theory]
        [InlineData(0, "Family")]
        [InlineData(1, "Famille")]
        public void EnglishCultureGivesEnglishTextsAndQuitAsksFirst(int tellavia, string family)
        {
            Ui.Run(() =>
            {
                // The UI culture is changed on the shared thread that Ui.Run uses for every test,
                // so it is restored in finally or later tests would run in English.
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                try
                {
                    using (App app = new App(tellavia, before: Seed))
                    {
                        Assert.Equal("Input", Ui.Get<Button>(app.Products, "buttonInput").Text);
                        // The English headers name the standard layout's columns; the shorter
                        // Tellavia layout keeps its own.
                        Assert.Equal(family, app.Grid(app.Products).Columns[1].HeaderText);
                        Ui.Answer(Ui.No);
                        // Quit asks first: Messages[0] holds the question, and No leaves the main
                        // form shown.
                        Ui.Press(app.Products, "buttonQuit");
                        Assert.Equal("Do you want to exit application ? ", Ui.Messages[0]);
                        Assert.True(app.Main.Visible);
                    }
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                }
            });
        }
    }
}
