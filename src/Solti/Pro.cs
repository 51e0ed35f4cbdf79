using System;

namespace Solti
{
    /// <summary>
    /// Licence: this machine's serial number, shown in the licence message. No key is accepted.
    /// </summary>
    public static class Pro
    {
        static uint Serial()
        {
            uint h = 2166136261;
            foreach (char c in Environment.MachineName.ToUpperInvariant())
                h = (h ^ c) * 16777619;
            return h;
        }

        public static string GetSerial()
        {
            return Serial().ToString();
        }

        public static string GetSerialAsym()
        {
            string s = Serial().ToString("X8");
            return s.Substring(0, 4) + "-" + s.Substring(4);
        }

        /// <summary>
        /// The licence check stays in force: no key is accepted here.
        /// </summary>
        public static bool SerialOK(string key)
        {
            return false;
        }
    }
}
