/*
 * Mirrors IXVONIXDatabase for ViewSchemesModel rows. The constructor takes a connection from the
 * platform ISQLite service and makes sure the table exists. Later calls insert one scheme, delete
 * all schemes, or run caller-supplied SQL whose column names must match model properties.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IXVONIX
{
    public class ViewSchemesDatabase
    {
        SQLiteConnection conn;
        public ViewSchemesDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewSchemesModel>();
        }

        public IEnumerable<ViewSchemesModel> GetSchemesTOLIST(string Querryhere)
        {
            return (conn.Query<ViewSchemesModel>(Querryhere).ToList());
        }


        public string AddViewSchemesData(ViewSchemesModel viewSchemesModel)
        {

            conn.Insert(viewSchemesModel);
            return "success";
        }

        public string DeleteViewScheme()
        {
            // Empties the whole table, and the result list is discarded.
            var d = conn.Query<ViewSchemesModel>("delete from ViewSchemesModel");
            return "success";
        }

        public IEnumerable<ViewSchemesModel> custom(string CustomQuerry)
        {
            return (conn.Query<ViewSchemesModel>(CustomQuerry).ToList());
        }




    }
}
