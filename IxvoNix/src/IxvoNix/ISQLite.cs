/*
 * Declares a contract that supplies a SQLite connection; implementing classes decide how the
 * connection is created.
 */
using SQLite;

namespace IXVONIX
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
