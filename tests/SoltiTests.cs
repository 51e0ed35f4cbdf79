/*
 * Checks CSession's INI handling in one pass: open a file with a comment line, sections in two
 * cases and a blank line, then read and set values in mixed case. It then saves, reopens and reads
 * again. Open returns 0 on success and a nonzero value once the file is gone.
 */
using System;
using System.IO;
using Solti;
using Xunit;

namespace GsmTests
{
    public class SoltiTests
    {
        [Fact]
        public void IniSectionsAndKeysMatchInAnyCaseAndSaveIsReadBack()
        {
            string ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllText(ini, "; réglages\r\n[DIVERS]\r\nBASE = x.mdb\r\n\r\n[Produits]\r\nCOLONNE7=Lieu\r\n");
            CSession s = new CSession();
            Assert.Equal(0, s.Open(ini));
            Assert.Equal("x.mdb", s.GetValue("Divers", "base"));
            // COLONNE7 lives in Produits, not Divers, so lookups are per section; a missing key
            // reads as "" and as 0 through GetIntValue.
            Assert.Equal("", s.GetValue("Divers", "COLONNE7"));
            Assert.Equal(0, s.GetIntValue("Divers", "VirguleExcel"));
            s.Set("divers", "VirguleExcel", "1");
            s.Set("Divers", "Base", "y.mdb");
            s.Set("Licence", "User1", "12");
            s.Save();

            CSession again = new CSession();
            again.Open(ini);
            Assert.Equal(1, again.GetIntValue("DIVERS", "virguleexcel"));
            Assert.Equal("y.mdb", again.GetValue("DIVERS", "BASE"));
            Assert.Equal("Lieu", again.GetValue("produits", "colonne7"));
            Assert.Equal("12", again.GetValue("licence", "user1"));
            // Setting "divers" updated the existing DIVERS section instead of writing a second
            // one.
            Assert.Single(Array.FindAll(File.ReadAllLines(ini), l => l.ToUpper() == "[DIVERS]"));
            File.Delete(ini);
            Assert.NotEqual(0, again.Open(ini));
        }
    }
}
