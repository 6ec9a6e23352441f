/*
 * Keeps IXVONIXModel rows in a local SQLite table opened through the platform's ISQLite service.
 * The constructor opens the connection and makes sure the table exists. After that, callers insert
 * rows, clear the table, or read rows back with their own SQL.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IXVONIX
{
    public class IXVONIXDatabase
    {
        SQLiteConnection conn;
        public IXVONIXDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<IXVONIXModel>();
        }

        /// <summary>
        /// The caller's SQL runs as given, and its columns must match IXVONIXModel property names to
        /// be filled.
        /// </summary>
        public IEnumerable<IXVONIXModel> GetSMISDATATOLIST(string Querryhere)
        {
            return (conn.Query<IXVONIXModel>(Querryhere).ToList());
        }


        public string AddIXVONIXData(IXVONIXModel ixvoNixModel)
        {

            conn.Insert(ixvoNixModel);
            return "success";
        }

        public string DeleteIXVONIXMenu()
        {
            // Clears every row in one statement. SQLite errors surface as exceptions, so "success"
            // only means no exception was thrown.
            var d = conn.Query<IXVONIXModel>("delete from IXVONIXModel");
            return "success";
        }

        public IEnumerable<IXVONIXModel> custom(string CustomQuerry)
        {
            return (conn.Query<IXVONIXModel>(CustomQuerry).ToList());
        }




    }
}
