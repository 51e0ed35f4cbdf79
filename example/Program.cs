/*
 * Starts a Windows Forms host for the stock and inventory screens. Main turns the switches into
 * flags and calls OpenBase first, so a database file exists before any screen reads from it.
 * OpenBase can swap the static LibSQL.Factory under Mono and builds the tables when the file is
 * new. The form then puts the two screens on tabs and hands the flags to the products screen.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GsmLib;

namespace GsmExample
{
    /// <summary>
    /// A short host: the stock and inventory screens on two tabs. Switches: --tellavia,
    /// --facturation, --cump. Runs in the folder that holds gsm.ini and modele.xls.
    /// </summary>
    public class MainForm : Form
    {
        public UserControlProducts Products = new UserControlProducts();
        public UserControlInventory Inventory = new UserControlInventory();
        public TabControl Tabs = new TabControl();

        public MainForm(int tellavia, bool facturation, bool cump)
        {
            Text = "GsmLib";
            ClientSize = new System.Drawing.Size(1100, 560);
            Products.m_Tellavia = tellavia;
            Products.m_Facturation = facturation;
            Products.m_CUMP = cump;
            Tabs.Dock = DockStyle.Fill;
            Tabs.TabPages.Add("Stock");
            Tabs.TabPages.Add("Inventaire");
            Tabs.TabPages[0].Controls.Add(Products);
            Tabs.TabPages[1].Controls.Add(Inventory);
            // Refreshes the tab being shown, so changes made on one tab show up when the user
            // switches back to the other.
            Tabs.SelectedIndexChanged += delegate
            {
                if (Tabs.SelectedIndex == 0)
                    Products.RefreshAll();
                else
                    Inventory.RefreshAll();
            };
            Controls.Add(Tabs);
        }

        /// <summary>
        /// Under Mono the Jet replacement stands in for OLE DB; a new GSM.mdb gets its four tables.
        /// </summary>
        public static void OpenBase(int tellavia, bool facturation)
        {
            // Read before CreateDatabase runs, because that call makes the file exist; testing
            // later would skip the table creation.
            bool isNew = !File.Exists("GSM.mdb");
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Factory is static and LibSQL.Open reads it, so every LibSQL connection opened
                // after this uses the replacement.
                FendatraSQL.LibSQL.Factory = Jet.JetProviderFactory.Instance;
                if (isNew)
                    Jet.JetProviderFactory.CreateDatabase("GSM.mdb");
            }
            // An existing base is left as it is; tables are only created for a new file.
            if (!isNew)
                return;
            LibGSM gsm = new LibGSM();
            gsm.m_Tellavia = tellavia;
            gsm.m_Facturation = facturation;
            gsm.SetConnexionString("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;");
            gsm.Open();
            foreach (string table in new[] { "t_Produits", "t_Journal", "t_Fournisseurs", "t_Inventaire" })
                gsm.CreateTable(table);
            gsm.Close();
        }

        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // 1 when the switch is present, else 0; the same value reaches both OpenBase and the
            // products screen.
            int tellavia = Array.IndexOf(args, "--tellavia") >= 0 ? 1 : 0;
            bool facturation = Array.IndexOf(args, "--facturation") >= 0;
            OpenBase(tellavia, facturation);
            Application.Run(new MainForm(tellavia, facturation, Array.IndexOf(args, "--cump") >= 0));
        }
    }
}
