/*
 * Checks the slip written for outputs in the Tellavia layout (App with tellavia: 1). The Output
 * step fills user, site, quantity 2 and comment, and ticks checkBoxPrint. It may chain a second
 * product with Suivant, then saves. The slip is read back as a workbook from the working
 * directory, and the stock, the journal and the saved print setting are checked.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GsmTests
{
    /// <summary>
    /// The printed slip of the Tellavia layout's outputs.
    /// </summary>
    public class SlipTests
    {
        /// <summary>
        /// next is the designation of a chained second output of quantity 1; null means a single
        /// output.
        /// </summary>
        static Action<Form> Output(string next)
        {
            return f =>
            {
                Ui.Set(f, "comboBoxUser", "Marc");
                Ui.Set(f, "comboBoxSite", "Chantier A");
                Ui.Set(f, "textBoxQuantity", "2");
                Ui.Set(f, "textBoxComment", "urgent");
                ((CheckBox)f.Controls.Find("checkBoxPrint", true)[0]).Checked = true;
                // After Suivant, the second product is filled in on the same form, not in a new
                // dialog.
                if (next != null)
                {
                    Ui.Click(f, "Suivant");
                    Ui.Set(f, "comboBoxFamily", "Main");
                    Ui.Set(f, "comboBoxDesignation", next);
                    Ui.Set(f, "textBoxQuantity", "1");
                }
                Ui.Click(f, "Enregistrer");
            };
        }

        [Fact]
        public void OutputsChainedWithSuivantFillTheSlip()
        {
            Ui.Run(() =>
            {
                using (App app = new App(tellavia: 1, before: a => { a.Add("Outils", "Perceuse", 10, 1); a.Add("Main", "Marteau", 5, 3); }))
                {
                    app.Grid(app.Products).Rows[0].Selected = true;
                    Ui.Answer(Output("Marteau"));
                    Ui.Press(app.Products, "buttonOutput");

                    NPOI.SS.UserModel.ISheet sheet = Ui.Sheet(Path.Combine(app.Dir, "0000__User.xls"), "Feuil1");
                    // Row and column indexes start at 0: the date is in row 9, user and site in
                    // rows 11 and 12, and the output lines from row 15 on, with quantity, family,
                    // designation and comment in columns 1 to 4.
                    Assert.Equal(DateTime.Now.ToLongDateString(), Ui.Cell(sheet, 9, 2));
                    Assert.Equal("Marc", Ui.Cell(sheet, 11, 2));
                    Assert.Equal("Chantier A", Ui.Cell(sheet, 12, 2));
                    Assert.Equal(new[] { "2", "Outils", "Perceuse", "urgent" },
                        new[] { Ui.Cell(sheet, 15, 1), Ui.Cell(sheet, 15, 2), Ui.Cell(sheet, 15, 3), Ui.Cell(sheet, 15, 4) });
                    Assert.Equal(new[] { "1", "Main", "Marteau" }, new[] { Ui.Cell(sheet, 16, 1), Ui.Cell(sheet, 16, 2), Ui.Cell(sheet, 16, 3) });
                    // The chained output moves the product chosen, which keeps its own fields.
                    System.Data.DataTable shown = app.Shown(app.Products);
                    // Perceuse went from 10 to 8 and Marteau from 5 to 4, and Marteau keeps its
                    // own Mini of 3.
                    Assert.Equal(new object[] { "Perceuse", 8.0, "Marteau", 4.0, 3.0 },
                        new[] { shown.Rows[0]["Designation"], shown.Rows[0]["Quantite"], shown.Rows[1]["Designation"], shown.Rows[1]["Quantite"], shown.Rows[1]["Mini"] });
                    // Marteau, the second product added, has ID_prod 2 and the −1 line; the −2
                    // line of Perceuse carries the user Marc.
                    Assert.Equal(2, app.Value("SELECT ID_prod FROM t_Journal WHERE Mouvement = -1"));
                    Assert.Equal("Marc", app.Value("SELECT Utilisateur FROM t_Journal WHERE Mouvement = -2"));
                    // The ticked print box is saved in Impression.txt.
                    Assert.True(Solti.Persistant.GetBool(Path.Combine(app.Dir, "Impression.txt")));
                }
            });
        }

        [Fact]
        public void WithoutTheTemplateTheOutputIsStillSaved()
        {
            Ui.Run(() =>
            {
                // before runs with Dir as the working directory, so this deletes the copied
                // template.
                using (App app = new App(tellavia: 1, before: a => { File.Delete("modele.xls"); a.Add("Outils", "Perceuse", 10, 1); }))
                {
                    app.Grid(app.Products).Rows[0].Selected = true;
                    Ui.Answer(Output(null), Ui.Ok);
                    Ui.Press(app.Products, "buttonOutput");

                    // Messages[1] is the box reporting the missing template, yet the output of 2
                    // was still stored.
                    Assert.Equal("Le fichier .\\modele.xls n'existe pas", Ui.Messages[1]);
                    Assert.Equal(8.0, app.Shown(app.Products).Rows[0]["Quantite"]);
                }
            });
        }
    }
}
