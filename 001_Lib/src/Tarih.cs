using System;

namespace Lib
{
    /// <summary>
    /// Day and period bounds for report and statement ranges.
    /// </summary>
    public static class Tarih
    {
        /// <summary>
        /// Midnight at the start of the given day.
        /// </summary>
        public static DateTime GunBasi(DateTime trh)
        {
            return trh.Date;
        }

        /// <summary>
        /// 23:59:59 of the given day. Whole seconds, so the bound keeps its meaning when callers
        /// write it as "yyyy-MM-dd HH:mm:ss" and SQL Server's datetime does not round it into the
        /// next day.
        /// </summary>
        public static DateTime GunSonu(DateTime trh)
        {
            return trh.Date.AddDays(1).AddSeconds(-1);
        }

        /// <summary>
        /// A start before any stored movement, for balances "from the beginning". It is 1 January
        /// so that its culture-dependent text (VT.ListSevkiyat passes Ezel().ToString()) reads the same
        /// whether day or month comes first, and it fits smalldatetime as well as datetime.
        /// </summary>
        public static DateTime Ezel()
        {
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// 1 January of the current year.
        /// </summary>
        public static DateTime YilBasi()
        {
            return new DateTime(DateTime.Today.Year, 1, 1);
        }
    }
}
