using System;
using System.IO;

namespace Solti
{
    /// <summary>
    /// One flag kept in a file.
    /// </summary>
    public static class Persistant
    {
        public static bool GetBool(string file)
        {
            bool b;
            // A missing file, or text other than true, gives false.
            return File.Exists(file) && bool.TryParse(File.ReadAllText(file).Trim(), out b) && b;
        }

        public static void SetBool(string file, bool value)
        {
            File.WriteAllText(file, value.ToString());
        }
    }
}
