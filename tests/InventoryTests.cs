/*
 * Drives the inventory screen of the example host through Ui and App. Start seeds four products: A
 * and B in family Vis with stock 10 and 5, and C and D in Ecrou with 8 and 3. It then switches to
 * the second tab and opens a new inventory. Each test queues its dialog answers with Ui.Answer
 * before the click that opens them. Count fills one counting dialog and ClickRow opens that dialog
 * on a grid row. Results are read back from the bound table, the grid cells and the database.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GsmTests
{
    public class InventoryTests
    {
        static App Start()
        {
            App app = new App(before: a =>
            {
                a.Add("Vis", "A", 10, 1);
                a.Add("Vis", "B", 5, 1);
                a.Add("Ecrou", "C", 8, 1);
                a.Add("Ecrou", "D", 3, 1);
            });
            // The inventory screen sits on tab index 1, and DoEvents lets the tab switch be
            // handled before its button is pressed.
            app.Main.Tabs.SelectedIndex = 1;
            Application.DoEvents();
            Ui.Press(app.Main.Inventory, "buttonNewInventory");
            return app;
        }

        static Action<Form> Count(string quantity, string button)
        {
            return f => { Ui.Set(f, "textBoxQuantity", quantity); Ui.Click(f, button); };
        }

        /// <summary>
        /// Raises the grid's protected OnCellClick through reflection, as a click on column 1 of
        /// the given row would, which opens the counting dialog for that row.
        /// </summary>
        static void ClickRow(App app, int row)
        {
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(app.Grid(app.Main.Inventory), new object[] { new DataGridViewCellEventArgs(1, row) });
        }

        [Fact]
        public void CountedQuantitiesGoOnWithSuivantAndAreSavedIntoStock()
        {
            Ui.Run(() =>
            {
                using (App app = Start())
                {
                    // Row 3 (D) has not been counted yet, and the Reel column shows that as -1.
                    Assert.Equal(-1.0, app.Shown(app.Main.Inventory).Rows[3]["Reel"]);
                    // The three answers go to the dialogs opened in turn from row 0: A gets 7, B
                    // gets 6,5 and C gets 1 before Quitter ends the chain.
                    Ui.Answer(Count("7", "Suivant"), Count("6,5", "Suivant"), Count("1", "Quitter"));
                    ClickRow(app, 0);
                    // C is then counted again with 9 and Enregistrer, and that 9 is what reaches
                    // the stock.
                    Ui.Answer(Count("9", "Enregistrer"));
                    // A cell the user has emptied holds DBNull.
                    app.Shown(app.Main.Inventory).Rows[2]["Famille"] = DBNull.Value;
                    ClickRow(app, 2);
                    // Three chained dialogs plus the one on row 2 make four messages, so the row
                    // with an empty Famille still opened its dialog.
                    Assert.Equal(4, Ui.Messages.Count);

                    DataGridView grid = app.Grid(app.Main.Inventory);
                    // Column 7 holds counted minus stock: A counted 7 against 10 gives -3 in red,
                    // while B counted 6,5 against 5 is yellow.
                    Assert.Equal(-3.0, grid.Rows[0].Cells[7].Value);
                    Assert.Equal(Color.Red, grid.Rows[0].Cells[7].Style.BackColor);
                    Assert.Equal(Color.Yellow, grid.Rows[1].Cells[7].Style.BackColor);

                    Ui.Answer(Ui.Yes);
                    Ui.Press(app.Main.Inventory, "buttonRecord");
                    // Recording writes the counted values into t_Produits, and D, never counted,
                    // keeps its 3.
                    Assert.Equal(new object[] { 7.0, 6.5, 9.0, 3.0 }, new[]
                    {
                        app.Value("SELECT Quantite FROM t_Produits WHERE Id = 1"), app.Value("SELECT Quantite FROM t_Produits WHERE Id = 2"),
                        app.Value("SELECT Quantite FROM t_Produits WHERE Id = 3"), app.Value("SELECT Quantite FROM t_Produits WHERE Id = 4"),
                    });
                }
            });
        }

        [Fact]
        public void FiltersExportAndClearTheInventory()
        {
            Ui.Run(() =>
            {
                using (App app = Start())
                {
                    // "crou" matches Ecrou as part of the family name, which leaves C and D.
                    Ui.Get<ComboBox>(app.Main.Inventory, "comboBoxFamille").Text = "crou";
                    Ui.Press(app.Main.Inventory, "buttonFamilly");
                    Assert.Equal(2, app.Shown(app.Main.Inventory).Rows.Count);
                    // Suivant goes on to the next row that the filter shows.
                    Ui.Answer(Count("2", "Suivant"), Count("1", "Enregistrer"));
                    ClickRow(app, 0);
                    Assert.Equal(2, app.Shown(app.Main.Inventory).Rows.Count);
                    // Suivant went from C to D, so D holds 1, while B, outside the filter, still
                    // holds -1.
                    Assert.Equal(new object[] { -1.0, 1.0 }, new[] { app.Value("SELECT Reel FROM t_Inventaire WHERE Id = 2"), app.Value("SELECT Reel FROM t_Inventaire WHERE Id = 4") });
                    Ui.Get<ComboBox>(app.Main.Inventory, "comboBoxEmplacement").Text = "B";
                    Ui.Press(app.Main.Inventory, "buttonEmplacement");
                    // All seeded products are at A1, so an Emplacement filter of "B" shows
                    // nothing.
                    Assert.Empty(app.Shown(app.Main.Inventory).Rows);
                    // App.Add gives each product the reference "R-" plus its designation, so this
                    // filter shows D alone.
                    Ui.Get<ComboBox>(app.Main.Inventory, "comboBoxReference").Text = "R-D";
                    Ui.Press(app.Main.Inventory, "buttonReference");

                    string xls = Path.Combine(app.Dir, "inventaire.xls");
                    Ui.Answer(Ui.Choose(xls, "Save"), Ui.Ok);
                    Ui.Press(app.Main.Inventory, "buttonExport");
                    NPOI.SS.UserModel.ISheet sheet = Ui.Sheet(xls, "t_Inventaire");
                    // LastRowNum 1 means a header row and one product row; column 3 holds the
                    // designation D and column 6 the counted 1.
                    Assert.Equal(1, sheet.LastRowNum);
                    Assert.Equal("D", Ui.Cell(sheet, 1, 3));
                    Assert.Equal("1", Ui.Cell(sheet, 1, 6));

                    // Clearing asks twice, and both questions are answered Yes.
                    Ui.Answer(Ui.Yes, Ui.Yes);
                    Ui.Press(app.Main.Inventory, "buttonClear");
                    Assert.Equal(0, app.Value("SELECT COUNT(*) FROM t_Inventaire"));
                }
            });
        }

        [Fact]
        public void AFailedExportGivesItsReason()
        {
            Ui.Run(() =>
            {
                using (App app = Start())
                {
                    string bad = Path.Combine(app.Dir, "bad.xls");
                    // A file holding plain text instead of a workbook is chosen so that the export
                    // fails.
                    File.WriteAllText(bad, "pas un classeur");
                    Ui.Answer(Ui.Choose(bad, "Save"), Ui.Ok, Ui.Ok);
                    Ui.Press(app.Main.Inventory, "buttonExport");
                    // The third dialog met is the error box; its text must go on past the fixed
                    // first line, so the failure's reason is shown.
                    Assert.StartsWith("Impossible de créer le fichier excel\r\n", Ui.Messages[2]);
                    Assert.NotEqual("Impossible de créer le fichier excel\r\n", Ui.Messages[2]);
                }
            });
        }
    }
}
