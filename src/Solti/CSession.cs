using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Solti
{
    /// <summary>
    /// An INI file. Section and key names match in any case, as with the Windows INI functions.
    /// </summary>
    public class CSession
    {
        string m_Path;
        List<string> m_Lines = new List<string>();

        /// <summary>
        /// Returns 0 when the file was read, 1 when it is missing; the path is kept either way.
        /// </summary>
        public int Open(string path)
        {
            m_Path = path;
            m_Lines.Clear();
            if (!File.Exists(path))
                return 1;
            m_Lines.AddRange(File.ReadAllLines(path));
            return 0;
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Line of the key, or -1; end is where a new key of the section goes, -1 without section.
        /// </summary>
        int Find(string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < m_Lines.Count; i++)
            {
                string line = m_Lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = Same(line.Trim('[', ']'), section);
                    if (inSection)
                        end = i + 1;
                    continue;
                }
                if (!inSection)
                    continue;
                if (line.Length > 0)
                    end = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && Same(line.Substring(0, eq), key))
                    return i;
            }
            return -1;
        }

        public string GetValue(string section, string key)
        {
            int end;
            int i = Find(section, key, out end);
            if (i < 0)
                return "";
            string line = m_Lines[i];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        public int GetIntValue(string section, string key)
        {
            int n;
            int.TryParse(GetValue(section, key), out n);
            return n;
        }

        /// <summary>
        /// The grid colour of the section (key COULEUR: a name, "R, G, B" or "#RRGGBB"); Color.Empty when none is set.
        /// </summary>
        public Color GetColor(string section)
        {
            string s = GetValue(section, "COULEUR");
            if (!Tools.IsValidString(s))
                return Color.Empty;
            return (Color)new ColorConverter().ConvertFromInvariantString(s);
        }

        public void Set(string section, string key, string value)
        {
            int end;
            int i = Find(section, key, out end);
            if (i >= 0)
                m_Lines[i] = key + "=" + value;
            else if (end >= 0)
                m_Lines.Insert(end, key + "=" + value);
            else
            {
                m_Lines.Add("[" + section + "]");
                m_Lines.Add(key + "=" + value);
            }
        }

        public int Save()
        {
            File.WriteAllLines(m_Path, m_Lines);
            return 0;
        }
    }
}
