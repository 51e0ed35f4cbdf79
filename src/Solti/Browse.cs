using System;
using System.IO;
using System.Windows.Forms;

namespace Solti
{
    public static class Browse
    {
        /// <summary>
        /// Shows the open dialog in the folder of the pattern (".\*.csv"), for its files; 0 when a
        /// file was chosen.
        /// </summary>
        public static int CSVRead(OpenFileDialog dialog, string filter)
        {
            string pattern = filter.Substring(filter.LastIndexOf('*'));
            dialog.InitialDirectory = Folder(filter);
            dialog.Filter = "CSV (" + pattern + ")|" + pattern;
            dialog.FileName = "";
            return dialog.ShowDialog() == DialogResult.OK ? 0 : 1;
        }

        /// <summary>
        /// The full path of the folder of a name such as ".\*.csv" or ".\".
        /// </summary>
        public static string Folder(string name)
        {
            return Path.GetFullPath(Path.GetDirectoryName(name.Replace('\\', '/')));
        }
    }
}
