using System;
using System.IO;
using IXVONIX.Droid;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(SQLite_Android))]
namespace IXVONIX.Droid
{
    /// <summary>
    /// The Android ISQLite: a connection to the app's database file in the app's data folder
    /// (LocalApplicationData: under the app's private files on Android, $XDG_DATA_HOME or
    /// ~/.local/share on a Linux host).
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IXVONIX.db3");
            return new SQLiteConnection(path);
        }
    }
}
