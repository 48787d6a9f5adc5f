using Dapper;
using System;
using System.Data.SqlClient;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// Deletions of single rows. Like DB.SilEntity, each records the deletion in the user log and
    /// returns false after logging an error.
    /// </summary>
    public class Sil
    {
        /// <summary>
        /// Deletes one table (frMasa row). Its receipts are not touched.
        /// </summary>
        public static bool Masa(SqlConnection con, int id)
        {
            try
            {
                int dd = con.Execute("delete from frMasa where Id = @Id", new { Id = id });
                Lib.Ekle.KullaniciLog(con, Islem.Sil, "frMasa SubeId: " + Ayar.SubeId, id);
                return dd > 0;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "id: " + id);
                return false;
            }
        }
    }
}
