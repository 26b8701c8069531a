using Dapper.Contrib.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRel.Database.Models
{
    [Table("Logs")]
    public class Log
    {
        [Key]
        public int Id { get; set; }
        public DateTime When { get; set; }
        public string Info { get; set; }

        /// <summary>
        /// async void, so callers cannot await the insert or know when it finished.
        /// </summary>
        public static async void AddLogToDatabase(string message)
        {
            // Rows are written only when Logi is nonzero.
            if (UserSettings.CurrentSettings.Logi != 0)
            {
                //log do BD
                try
                {
                    await SqliteDB.InsertData(new Log { Info = message, When = DateTime.Now });
                }
                catch (Exception)
                {
                    // A log entry that cannot be stored (locked or missing database) is dropped;
                    // an exception here would end the program, as nothing awaits this method.
                }
            }
        }

        /// <summary>
        /// At most count entries, newest first.
        /// </summary>
        public static Task<IEnumerable<Log>> GetLogsToFile(int count)
        {
            return SqliteDB.GetLastXLogs(count);
        }
    }

}
