using System;
using System.Globalization;
using System.Windows.Forms;

namespace Solti
{
    /// <summary>
    /// Messages in French, or in English when the user interface culture is English.
    /// </summary>
    public static class Local
    {
        public static bool IsUS()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";
        }

        public static void MsgBox(string fr)
        {
            MessageBox.Show(fr);
        }

        public static void MsgBox(string fr, string en)
        {
            MessageBox.Show(IsUS() ? en : fr);
        }

        public static void MsgBox(string fr, string en, string detail)
        {
            MessageBox.Show((IsUS() ? en : fr) + detail);
        }
    }
}
