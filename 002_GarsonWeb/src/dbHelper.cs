/*
 * Hands out a new, unopened SqlConnection built from the "conn" connection string; callers must
 * open and dispose it.
 */
using System.Data.SqlClient;
using System.Configuration;
using System.Security.Cryptography;

namespace GarsonWeb
{
    public class dbHelper
    {
        public SqlConnection con()
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            // A missing "conn" entry makes this throw, because the indexer returns null.
            string cnnSetting = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            sqlBuilder.ConnectionString = cnnSetting;
            // Replaces any Connect Timeout in the configured string with 60 seconds.
            sqlBuilder.ConnectTimeout = 60;
            return new SqlConnection(sqlBuilder.ConnectionString);
        }
    }
}
