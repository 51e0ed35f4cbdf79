using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Solti
{
    public static class Tools
    {
        public static bool IsValidString(string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static bool MyQuestion(IWin32Window owner, string fr)
        {
            return MessageBox.Show(owner, fr, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static bool MyQuestion(IWin32Window owner, string fr, string en)
        {
            return MyQuestion(owner, Local.IsUS() ? en : fr);
        }

        /// <summary>
        /// Adds the lines of the file that the combo does not hold yet; no file, nothing happens.
        /// </summary>
        public static void LoadComboBox(ComboBox combo, string file)
        {
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                if (IsValidString(line) && !combo.Items.Contains(line))
                    combo.Items.Add(line);
            }
        }

        public static void SaveComboBox(ComboBox combo, string file)
        {
            string[] lines = new string[combo.Items.Count];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = combo.Items[i].ToString();
            File.WriteAllLines(file, lines);
        }

        /// <summary>
        /// Adds the typed text to the items, once.
        /// </summary>
        public static void UpdateCombo(ComboBox combo)
        {
            string text = combo.Text;
            if (IsValidString(text) && !combo.Items.Contains(text))
                combo.Items.Add(text);
        }

        public static string DecimalToSQL(decimal d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date as SQL text, without the quotes that the callers put around it.
        /// </summary>
        public static string DateSharpToSQL(DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "12,5" and "12.5" alike; throws on text that is not a number.
        /// </summary>
        public static decimal ConvToDecimal2(string s)
        {
            return decimal.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
