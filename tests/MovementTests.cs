/*
 * Each test starts an App, usually seeded with one product of stock 10, mini 1, PUA 2 and PUV 3.
 * It selects the first grid row, queues the answer for the movement dialog and presses the
 * screen's button. Save fills the dialog's fields and confirms with Enregistrer. The effect is
 * then read from the products table shown on screen and from t_Produits and t_Journal. A dialog
 * opened inside a step, such as an error box, takes the next queued answer.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GsmTests
{
    /// <summary>
    /// Entrée, Sortie, Modifier and Nouveau of the standard layout, answered in MovementForm.
    /// </summary>
    public class MovementTests
    {
        /// <summary>
        /// Arguments must come in pairs of control name and text; each control is found anywhere
        /// under the form and set, then Enregistrer is pressed.
        /// </summary>
        static Action<Form> Save(params string[] fields)
        {
            return f =>
            {
                for (int i = 0; i < fields.Length; i += 2)
                    Ui.Set(f, fields[i], fields[i + 1]);
                Ui.Click(f, "Enregistrer");
            };
        }

        /// <summary>
        /// Selects the first product row, the one the movement buttons then act on.
        /// </summary>
        static void Select(App app)
        {
            app.Grid(app.Products).Rows[0].Selected = true;
        }

        [Fact]
        public void NewProductIsStoredWithItsJournalLine()
        {
            Ui.Run(() =>
            {
                using (App app = new App())
                {
                    Ui.Answer(Save("comboBoxFamily", "Vis", "textBoxReference", "V9", "comboBoxDesignation", "Vis 6x60",
                        "comboBoxFournisseur", "Acme", "comboBoxPlacing", "B1", "textBoxQuantity", "8", "textBoxMini", "2",
                        "textBoxPUA", "1,5", "textBoxPUV", "3", "textBoxComment", "premier"));
                    Ui.Press(app.Products, "buttonNew");

                    Assert.Single(app.Shown(app.Products).Rows);
                    // TotalAchat is quantity times purchase price: 8 × 1,5 = 12.
                    Assert.Equal(12.0, app.Value("SELECT TotalAchat FROM t_Produits WHERE Reference = 'V9'"));
                    // The first product in the new base has Id 1, and its journal line refers to
                    // it.
                    Assert.Equal("Nouveau", app.Value("SELECT Type FROM t_Journal WHERE ID_prod = 1"));
                    Assert.Equal("premier", app.Value("SELECT Commentaire FROM t_Journal WHERE ID_prod = 1"));
                }
            });
        }

        [Fact]
        public void InputAddsToTheStockAndJournalsThePlusQuantity()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    Select(app);
                    Ui.Answer(Save("textBoxQuantity", "5", "textBoxComment", "achat"));
                    Ui.Press(app.Products, "buttonInput");

                    // 10 + 5 = 15, and TotalVente follows the new quantity: 15 × PUV 3 = 45.
                    Assert.Equal(15.0, app.Shown(app.Products).Rows[0]["Quantite"]);
                    Assert.Equal(45.0, app.Value("SELECT TotalVente FROM t_Produits"));
                    // The journal line of an Entrée records the moved quantity as positive.
                    Assert.Equal(5.0, app.Value("SELECT Mouvement FROM t_Journal WHERE Type = 'Entrée'"));
                    Assert.Equal("achat", app.Value("SELECT Commentaire FROM t_Journal"));
                }
            });
        }

        [Fact]
        public void OutputTakesFromTheStockAndJournalsTheMinusQuantity()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    Select(app);
                    Ui.Answer(Save("textBoxQuantity", "3,5"));
                    Ui.Press(app.Products, "buttonOutput");

                    // 10 − 3,5 = 6,5, and the Sortie is journalled as −3,5.
                    Assert.Equal(6.5, app.Shown(app.Products).Rows[0]["Quantite"]);
                    Assert.Equal(-3.5, app.Value("SELECT Mouvement FROM t_Journal WHERE Type = 'Sortie'"));
                }
            });
        }

        [Fact]
        public void ModificationReplacesTheFieldsAndJournalsBeforeAndAfter()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    Select(app);
                    // Only these three fields are changed; the others keep the selected product's
                    // values.
                    Ui.Answer(Save("textBoxQuantity", "20", "textBoxReference", "V-11", "textBoxPUV", "5"));
                    Ui.Press(app.Products, "buttonModif");

                    System.Data.DataRow row = app.Shown(app.Products).Rows[0];
                    Assert.Equal(20.0, row["Quantite"]);
                    Assert.Equal("V-11", row["Reference"]);
                    // TotalVente is recomputed from the new fields: 20 × 5 = 100.
                    Assert.Equal(100.0, row["TotalVente"]);
                    // The journal holds two lines: Avant with the old quantity 10, and Modif with
                    // the new reference.
                    Assert.Equal(10.0, app.Value("SELECT Quantite FROM t_Journal WHERE Type = 'Avant'"));
                    Assert.Equal("V-11", app.Value("SELECT Reference FROM t_Journal WHERE Type = 'Modif'"));
                }
            });
        }

        /// <summary>
        /// With cump, PUA becomes the weighted average of old and new stock: (10 × 2 + 5 × 4) / 15
        /// = 40/15 ≈ 2,667; without it the seeded 2 stays.
        /// </summary>
        [Theory]
        [InlineData(true, 40.0 / 15)]
        [InlineData(false, 2.0)]
        public void InputWithCumpAveragesThePurchasePrice(bool cump, double pua)
        {
            Ui.Run(() =>
            {
                using (App app = new App(cump: cump, before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    Select(app);
                    Ui.Answer(Save("textBoxQuantity", "5", "textBoxPUA", "4"));
                    Ui.Press(app.Products, "buttonInput");

                    // Compared to six decimal places, since 40/15 has no exact double value.
                    Assert.Equal(pua, (double)app.Value("SELECT PUA FROM t_Produits"), 6);
                }
            });
        }

        [Fact]
        public void AQuantityThatIsNotANumberIsRefused()
        {
            Ui.Run(() =>
            {
                using (App app = new App(before: a => a.Add("Vis", "Vis 4x40", 10, 1)))
                {
                    Select(app);
                    // Enregistrer with "dix" opens the error box while its click is still running,
                    // so Ui.Ok answers that box first; Annuler then closes the movement dialog.
                    Ui.Answer(f =>
                    {
                        Save("textBoxQuantity", "dix")(f);
                        Ui.Click(f, "Annuler");
                    }, Ui.Ok);
                    Ui.Press(app.Products, "buttonOutput");

                    // Messages[0] is the movement dialog's title and Messages[1] the error text.
                    Assert.Equal("Quantité incorrecte", Ui.Messages[1]);
                    // Neither the stock nor the journal changed.
                    Assert.Equal(10.0, app.Value("SELECT Quantite FROM t_Produits"));
                    Assert.Equal(0, app.Value("SELECT COUNT(*) FROM t_Journal"));
                }
            });
        }

        [Fact]
        public void AboveFortyProductsTheMovementIsRefusedAndTheNumberTypedIsSaved()
        {
            Ui.Run(() =>
            {
                // Forty-one products, one above the forty of the test's name, make the movement be
                // refused.
                using (App app = new App(before: a => { for (int i = 0; i < 41; i++) a.Add("Vis", "Vis " + i, 10, 1); }))
                {
                    Select(app);
                    // The three dialogs come in this order: a box whose text holds the value from
                    // Solti.Pro.GetSerialAsym, a Yes question, then a form where 123456 is typed
                    // into textBoxCode.
                    Ui.Answer(Ui.Ok, Ui.Yes, f => { Ui.Set(f, "textBoxCode", "123456"); Ui.Click(f, "OK"); });
                    Ui.Press(app.Products, "buttonInput");

                    Assert.Equal(3, Ui.Messages.Count);
                    Assert.Contains(Solti.Pro.GetSerialAsym(), Ui.Messages[0]);
                    // The typed code is written under the key User1 of GSM.ini in the working
                    // directory.
                    Assert.Contains("User1=123456", File.ReadAllText(Path.Combine(app.Dir, "GSM.ini")));
                    // The refused input left the stock at 10.
                    Assert.Equal(10.0, app.Value("SELECT Quantite FROM t_Produits WHERE Id = 1"));
                }
            });
        }
    }
}
