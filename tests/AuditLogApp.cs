/*
 * Starts the example program in memory, pointing its audit connection string at a SQLite file of
 * its own in the temp directory, and reads stored rows back from that file. Count gives the number
 * of rows, and Row gives the newest row whose uri ends with a given text, as a map from column
 * name to value. The "app" collection shares one instance across all test classes marked with it,
 * so every test sees the other tests' rows and has to look up its own by a distinct uri.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Xunit;

namespace QuaraNo.Cms.AuditLogging.Tests
{
    /// <summary>
    /// The example's Program, run in memory on a SQLite file of its own.
    /// </summary>
    public class AuditLogApp : WebApplicationFactory<Program>
    {
        /// <summary>
        /// The GUID in the file name keeps factories and repeated runs from sharing a database.
        /// </summary>
        private readonly string DatabaseFile = Path.Combine(Path.GetTempPath(), $"audit-{Guid.NewGuid()}.db");

        public string ConnectionString => $"Data Source={DatabaseFile}";

        /// <summary>
        /// This replaces the value that Program reads, so both the schema script and EntityHelper
        /// use the temporary file.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("ConnectionStrings:AuditLog", ConnectionString);

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Pooled connections keep the file open; clearing the pools closes them so that the
            // file can be deleted.
            SqliteConnection.ClearAllPools();
            File.Delete(DatabaseFile);
        }

        public long Count()
        {
            using var connection = new SqliteConnection(ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT COUNT(*) FROM cms_audit_log";
            // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)command.ExecuteScalar();
        }

        /// <summary>
        /// The newest row whose uri ends with the given text, waiting a little for the listener to store it.
        /// </summary>
        public Dictionary<string, object> Row(string uriEnd, bool wait = true)
        {
            // With wait, up to 50 tries 100 ms apart, about five seconds in all; without it, a
            // single try, for rows that are written before the call.
            for (var attempt = 0; attempt < (wait ? 50 : 1); attempt++)
            {
                using var connection = new SqliteConnection(ConnectionString);
                connection.Open();
                using var command = connection.CreateCommand();
                // The text is bound as a parameter after '%', so it matches as a suffix; a % or _
                // inside it still acts as a wildcard, and ORDER BY id DESC picks the newest row
                // when several match.
                command.CommandText = "SELECT * FROM cms_audit_log WHERE uri LIKE '%' || @uri ORDER BY id DESC LIMIT 1";
                command.Parameters.AddWithValue("@uri", uriEnd);
                using var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (var i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    return row;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AuditLogApp>
    {
    }
}
