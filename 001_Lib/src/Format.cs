/*
 * Turns .NET values into fragments of SQL text and parses numbers typed as text. The decimal
 * helpers use custom formats with no group separator and swap a culture's comma for a dot, Bit
 * gives 1 or 0, Str and StrDil return quoted N'...' literals with apostrophes stripped, and Trh
 * returns a quoted date or NULL. The parse helpers swallow errors, log them through Log.YazTxt and
 * return 0.
 */
using System;

namespace Lib
{
    public static class Format
    {
        /// <summary>
        /// Rounds to at most three decimals and drops trailing zeros: 12.5000 gives "12.5" and
        /// 3.14159 gives "3.142".
        /// </summary>
        public static string Fyt(decimal fiyat)
        {
            return fiyat.ToString("0.###").Replace(",", ".");
        }

        public static string Bit(bool durum)
        {
            return (durum == true) ? "1" : "0";
        }

        /// <summary>
        /// Up to five decimals, so 0.1234567 gives "0.12346" and 10 gives "10".
        /// </summary>
        public static string Dec(decimal val)
        {
            return val.ToString("0.#####").Replace(",", ".");
        }

        public static string Dec2(decimal val)
        {
            return val.ToString("0.##").Replace(",", ".");
        }

        public static string Dec3(decimal val)
        {
            return val.ToString("0.###").Replace(",", ".");
        }

        /// <summary>
        /// Strips apostrophes without trimming or quoting; unlike Str, a null val throws here.
        /// </summary>
        public static string Yazi(string val)
        {
            val = val.Replace("'", "");
            return (val);
        }

        public static string Str(string val)
        {
            if (val == null)
                val = "";

            string temiz = val.Replace("'", "").Trim();
            return "N'" + temiz + "'";
        }

        public static string StrDil(string val)
        {
            if (val == null)
                val = "";

            string temiz = val.Replace("'", "").Trim();
            if (!string.IsNullOrEmpty(temiz))
            {
                // ToTitleCase leaves all-caps words as they are, so lowercasing first lets "ab CD"
                // become N'Ab Cd'; both steps follow the current culture.
                temiz = temiz.ToLower();
                temiz = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(temiz);
            }

            return "N'" + temiz + "'";
        }

        /// <summary>
        /// Dates older than fifty years before today, including DateTime.MinValue, become SQL NULL.
        /// Called without saatli, the time of day is written too: the one-argument calls (Ekle) pass
        /// moments such as Tarih, SiparisTarihi and the report windows Bas and Bit.
        /// </summary>
        public static string Trh(DateTime val, bool saatli = true)
        {
            if (val < DateTime.Today.AddYears(-50))
            {
                return "NULL";
            }

            string res = string.Format("'{0}'", val.ToString("yyyy-MM-dd"));
            if (saatli)
                res = string.Format("'{0}'", val.ToString("yyyy-MM-dd HH:mm:ss"));

            return res;
        }

        /// <summary>
        /// string.Format for SQL text: "... Id = {0}".Frmt(id).
        /// </summary>
        public static string Frmt(this string metin, params object[] degerler)
        {
            return string.Format(metin, degerler);
        }

        /// <summary>
        /// Date only and unquoted, unlike Trh.
        /// </summary>
        public static string Bugun()
        {
            return DateTime.Today.ToString("yyyy-MM-dd");
        }

        public static decimal StringToDecimal(string rakam)
        {
            try
            {
                rakam = rakam.Trim();
                // Parses with the current culture's separators; any failure, null included, is
                // logged and yields 0, the same as a parsed zero.
                decimal sayi = System.Convert.ToDecimal(rakam);
                return sayi;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Cevir StringToDecimal  Rakam:" + rakam + " - " + ex.Message);
                return 0;
            }
        }

        public static int StringToInt(string rakam)
        {
            try
            {
                rakam = rakam.Trim();
                // Convert.ToInt32 throws on "12.5" and overflows on "3000000000"; those, and a
                // null rakam failing at Trim, are logged and give 0.
                int sayi = Convert.ToInt32(rakam);
                return sayi;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Cevir StringToInt  Rakam:" + rakam + " - " + ex.Message);
                return 0;
            }
        }
    }
}
