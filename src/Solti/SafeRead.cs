using System;

namespace Solti
{
    /// <summary>
    /// Reads a cell or column value; null and DBNull give "" or 0.
    /// </summary>
    public static class SafeRead
    {
        static bool IsNull(object o)
        {
            return o == null || o is DBNull;
        }

        public static string String(object o)
        {
            return IsNull(o) ? "" : o.ToString();
        }

        public static int Int(object o)
        {
            return IsNull(o) ? 0 : Convert.ToInt32(o);
        }

        public static double Double(object o)
        {
            return IsNull(o) ? 0 : Convert.ToDouble(o);
        }

        /// <summary>
        /// Like Double, and a text value is read with either decimal separator.
        /// </summary>
        public static double Double2(object o)
        {
            string s = o as string;
            return s == null ? Double(o) : (double)Tools.ConvToDecimal2(s);
        }

        public static decimal Decimal(object o)
        {
            return IsNull(o) ? 0 : Convert.ToDecimal(o);
        }
    }
}
