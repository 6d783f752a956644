using System;
using System.Data.SqlClient;

namespace RDMExport.Tests
{
    /// <summary>Reads the SQL Server stand-in as the tests' own client.</summary>
    public static class Sql
    {
        /// <summary>The stand-in's login, as README.md and .ci/run start it.</summary>
        public const string Server = "Password=Stand1n!;Persist Security Info=True;User ID=sa;Data Source=localhost";

        public static object Scalar(string database, string query)
        {
            using (var conn = new SqlConnection(Server + ";Initial Catalog=" + database))
            using (var cmd = new SqlCommand(query, conn))
            {
                conn.Open();
                object value = cmd.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>Puts the web database back as the stand-in seeds it.</summary>
        public static void ResetWebDatabase()
        {
            Scalar("master", "IF EXISTS(select * from sys.databases where name='KeystoneWeb') DROP DATABASE [KeystoneWeb]; CREATE DATABASE [KeystoneWeb];");
            Scalar("KeystoneWeb", System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KeystoneWeb.sql")));
        }

        public static bool DatabaseExists(string name)
        {
            return Convert.ToInt32(Scalar("master", "SELECT COUNT(*) FROM sys.databases WHERE name = '" + name + "'")) == 1;
        }
    }
}
