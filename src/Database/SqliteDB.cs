/*
 * Keeps a local SQLite file under the common application data folder and wraps Dapper and
 * Dapper.Contrib calls on it. CreateDBIfNotExist must run before the other methods, because it
 * creates the folder and the Settings, Logs and OauthTokens tables. Each method takes its own
 * connection from the connection property, so no connection is shared between calls.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using PelneRel.Api.Models;
using PelneRel.Database.Models;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PelneRel.Database
{
    public static class SqliteDB
    {
        private static string DBPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PelneRel\database.sqlite";
        /// <summary>
        /// This property is expression-bodied, so each access builds a new connection object that
        /// the caller disposes with using.
        /// </summary>
        private static SqliteConnection connection => new SqliteConnection("Data Source=" + DBPath);

        public static async Task<bool> CreateDBIfNotExist()
        {
            if (!Directory.Exists(Path.GetDirectoryName(DBPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(DBPath));
            }

            // An existing file is taken to be a complete database and its tables are not checked.
            // The false result tells the caller that nothing was created.
            if (File.Exists(DBPath))
            {
                return false;
            }

            using (var cnn = connection)
            {
                // Column names must match the property names of the mapped classes, because
                // Dapper.Contrib maps columns to properties by name.
                await cnn.ExecuteAsync(@"CREATE TABLE ""Settings"" (
	""Id""	INTEGER NOT NULL,
	""TokenAPI""	TEXT,
	""Protocol""	TEXT,
	""Connection""	TEXT,
	""SeriesId""	TEXT,
	""FlowControl""	INTEGER,
	""ComPortSpeed""	TEXT,
	""Stopka""	INTEGER,
	""Interwal""	INTEGER,
	""NazwaKasjera""	TEXT,
	""NumerKasy""	TEXT,
	""Logi""	INTEGER,
	""NrWydruku""	INTEGER,
    ""ConnectionProtocol""	INTEGER,
    ""MinimizeToTray""	INTEGER,
    ""ProductLength""	INTEGER,
	""ApplicationType""	INTEGER,
	""ApiBaseUrl""	TEXT,
	""LastReceiptDate""	TEXT,
	""LicenseKey""	TEXT,
	""AddPtuLetter""	INTEGER,
	""Always23Vat""	INTEGER,
	""VatExempt""	INTEGER,
	""DontUpdateNumberInOms""	INTEGER,
	""AddSkuToName""	INTEGER,
    PRIMARY KEY(""Id"" AUTOINCREMENT)
)");
                await cnn.ExecuteAsync(@"CREATE TABLE ""Logs"" (
	""Id""	INTEGER NOT NULL,
	""When""	TEXT,
	""Info""	TEXT,
	PRIMARY KEY(""Id"")
);");

                await cnn.ExecuteAsync(@"CREATE TABLE ""OauthTokens"" (
	""Id""	INTEGER NOT NULL,
	""AccessToken""	TEXT,
	""AccessTokenExpireAt""	TEXT,
	""RefreshToken""	TEXT,
	""RefreshTokenExpireAt""	TEXT,
	""ClientId""	TEXT,
	""ClientSecret""	TEXT,
    ""ApplicationType""	INTEGER,
	PRIMARY KEY(""Id"")
);");
            }
            return true;
        }

        public static Task ExecuteSql(string sql)
        {
            using (var cnn = connection)
            {
                return cnn.ExecuteAsync(sql);
            }
        }

        public static async Task<int> InsertData<T>(T objectToInsert) where T : class
        {
            using (var cnn = connection)
            {
                // Returns what Dapper.Contrib's InsertAsync reports, which for a single object is
                // the new row's key.
                return await cnn.InsertAsync(objectToInsert);
            }
        }

        public static Task<T> ReadData<T>(object id) where T : class
        {
            using (var cnn = connection)
            {
                // Looks the row up by the value of its [Key] property; Dapper.Contrib gives null
                // when no row matches.
                return cnn.GetAsync<T>(id);
            }
        }

        public static Task<IEnumerable<T>> ReadData<T>() where T : class
        {
            using (var cnn = connection)
            {
                return cnn.GetAllAsync<T>();
            }
        }

        public static Task UpdateData<T>(T objectToUpdate) where T : class
        {
            using (var cnn = connection)
            {
                return cnn.UpdateAsync(objectToUpdate);
            }
        }

        public static Task Delete<T>(T toRemove) where T : class
        {
            using (var cnn = connection)
            {
                return cnn.DeleteAsync(toRemove);
            }
        }

        public static Task<IEnumerable<Log>> GetLastXLogs(int count)
        {
            using (var cnn = connection)
            {
                // Returns the newest entries first by descending Id. For example, a count of 50
                // returns up to the 50 latest logs.
                return cnn.QueryAsync<Log>("Select * from logs order by ID DESC LIMIT @count", new { count });
            }
        }

        public static Task<IEnumerable<OauthToken>> GetTokensByAppType(ApplicationType type)
        {
            using (var cnn = connection)
            {
                // The enum is cast to int because the column is stored as INTEGER.
                return cnn.QueryAsync<OauthToken>("Select * from OauthTokens where ApplicationType = @appType", new { appType = (int)type });
            }
        }
    }
}
