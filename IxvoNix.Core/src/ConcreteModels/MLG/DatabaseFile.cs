using System;
using System.Data.SQLite;
using System.IO;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// The program's databases ship as SQL text (Data/NAME.sql, copied beside the program by the
    /// build); the database file a connection string names is made from it when the file is
    /// missing or older than the text.
    /// </summary>
    internal static class DatabaseFile
    {
        public static void CreateFromSql(string connectionString)
        {
            string path = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            string sqlPath = Path.ChangeExtension(path, ".sql");
            try
            {
                if (!File.Exists(sqlPath) || (File.Exists(path) && File.GetLastWriteTimeUtc(path) >= File.GetLastWriteTimeUtc(sqlPath)))
                {
                    return;
                }

                // Made under another name and moved in place, so no reader sees a half-made file.
                string madePath = path + "." + Guid.NewGuid().ToString("N");
                using (var connection = new SQLiteConnection("Data Source=" + madePath + "; Version=3"))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(File.ReadAllText(sqlPath), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                SQLiteConnection.ClearAllPools();
                File.Move(madePath, path, true);
            }
            catch (Exception exc)
            {
                Reporter.LogError("Could not make database " + path + " from " + sqlPath, exc);
            }
        }
    }
}
