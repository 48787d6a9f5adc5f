using System;
using System.Data.SqlClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test that reaches a database runs in this one collection: one SQL Server stand-in for
    /// all of them, and no two at once, since the library keeps its settings (Ayar, Login) in
    /// static members. The web app (GarsonWebSunucu) is started only by the tests that use it.
    /// </summary>
    [CollectionDefinition("vt")]
    public class VtKoleksiyonu : ICollectionFixture<SqlSunucu>, ICollectionFixture<GarsonWebSunucu>
    {
    }

    public static class VtOrtak
    {
        /// <summary>A connection to a new, empty database made from 001_Lib/sql.</summary>
        public static SqlConnection YeniVeritabani(this SqlSunucu sunucu)
        {
            return sunucu.Baglanti("t" + Guid.NewGuid().ToString("N"));
        }
    }
}
