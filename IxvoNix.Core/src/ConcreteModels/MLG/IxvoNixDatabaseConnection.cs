/*
 * Gives static, process-wide read-only access to the bundled SQLite database through one shared
 * instance that Open creates and Close disposes. Open must succeed before any read, because every
 * read method uses the connection held by _instance. Argument checks throw to the caller. Failures
 * inside the try blocks are logged through Reporter and become an empty sequence or an empty
 * string instead. Read maps each row onto a type marked DatabaseObject by matching DatabaseColumn
 * names to columns through reflection, and ReadLogicPoints builds on it. The two
 * ReadDefaultConfiguration overloads fetch one Configuration text by device, optional module and
 * version.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Connection with IxvoNix default database.
    /// </summary>
    public class IxvoNixDatabaseConnection
    {
        /// <summary>
        /// The connection is opened read-only, so any statement that writes through it fails. The
        /// constructor also passes this same string to DatabaseFile.CreateFromSql before the
        /// connection object is built.
        /// </summary>
        private const string CONNECTION_STRING = "Data Source=Data/IxvoNixDatabase.db; Version=3; Read Only=True";

        private readonly SQLiteConnection _sqlConnection = null;

        /// <summary>
        /// Becomes true only after Open has opened the connection, and Close resets it. The
        /// finalizer checks it so that it disposes only an opened connection.
        /// </summary>
        private bool _opened = false;

        /// <summary>
        /// Replaced on every Open call. Close and all read methods go through whatever instance it
        /// holds, so a read before the first Open fails inside its try block and returns an empty
        /// result.
        /// </summary>
        private static IxvoNixDatabaseConnection _instance;

        private IxvoNixDatabaseConnection()
        {
            // CreateFromSql runs before the connection object exists. The connection is only
            // created here, and opening it is left to Open.
            DatabaseFile.CreateFromSql(CONNECTION_STRING);
            _sqlConnection = new SQLiteConnection(CONNECTION_STRING);
        }

        ~IxvoNixDatabaseConnection()
        {
            if (_opened && _sqlConnection != null)
            {
                _sqlConnection.Dispose();
            }
        }

        /// <summary>
        /// Opens connection with database.
        /// </summary>
        public static void Open()
        {
            try
            {
                // The instance is stored before opening. If the constructor succeeds but opening
                // throws, _instance still points at an unopened connection, _opened stays false,
                // and later reads fail and return empty results.
                _instance = new IxvoNixDatabaseConnection();

                _instance._sqlConnection.Open();
                _instance._opened = true;
            }
            catch (Exception exc)
            {
                Reporter.LogError("Could not open connection with database.", exc);
            }
        }

        /// <summary>
        /// Closes connection with database.
        /// </summary>
        public static void Close()
        {
            try
            {
                // The flag is cleared in finally, so it drops even when Dispose throws.
                _instance._sqlConnection.Dispose();
            }
            catch (Exception exc)
            {
                Reporter.LogError("Could not close connection with database.", exc);
            }
            finally
            {
                _instance._opened = false;
            }
        }

        /// <summary>
        /// Reads the logic points from database.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="type">Type of the logic points to read.</param>
        /// <returns>All defined logic points for device with given name and logic point type.</returns>
        public static IEnumerable<LogicPointDefinition> ReadLogicPoints(string deviceName, LOGIC_POINT_TYPE type)
        {
            // The table name comes from the device name, so "ZSZ" reads table ZSZ_LOGIC_POINTS.
            // Read loads every row, and the Type filter then runs lazily in memory, so a failed
            // read gives an empty sequence.
            return Read<LogicPointDefinition>(deviceName + "_LOGIC_POINTS").Where(x => x.Type == type);
        }

        /// <summary>
        /// Reads the data from database into specified objects.
        /// </summary>
        /// <typeparam name="T">Type of the data to read.</typeparam>
        /// <param name="tableName">The name of the source table.</param>
        /// <returns>Sequence of object of the given type.</returns>
        /// <exception cref="ArgumentException">Output object type does not have attribute DatabaseObject</exception>
        public static IEnumerable<T> Read<T>(string tableName) where T : new()
        {
            // These two checks sit outside the try, so their ArgumentException reaches the caller
            // instead of being logged.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("Table name cannot be null");
            }

            if (typeof(T).GetCustomAttribute<DatabaseObject>() == null)
            {
                throw new ArgumentException("Output object type does not have attribute DatabaseObject");
            }

            List<T> output = new List<T>();

            try
            {
                // The table name is quoted as an identifier rather than bound, because only values
                // can be passed as command parameters.
                var command = new SQLiteCommand("select * from " + QuoteIdentifier(tableName), _instance._sqlConnection);
                var reader = command.ExecuteReader();

                // Pairs each DatabaseColumn name with its property. The returned iterator is lazy,
                // so it runs again for every row.
                var properties = GetPropertiesFromType(typeof(T));
                while (reader.Read())
                {
                    // Each row gets a fresh object from the parameterless constructor, and its
                    // defaults remain for any column that holds NULL.
                    var target = new T();

                    foreach (var info in properties)
                    {
                        // Indexing by a column name the table lacks throws, and the catch below
                        // then turns the whole read into an empty result.
                        var data = reader[info.Item1];
                        if (!(data is DBNull))
                        {
                            info.Item2.SetValue(target, ChangeValueType(info.Item2.PropertyType, data));
                        }
                    }

                    output.Add(target);
                }
            }
            catch (Exception exc)
            {
                // A failure partway through discards the rows already mapped, so an error and an
                // empty table both look like an empty sequence.
                Reporter.LogError("Exception in IxvoNixDatabaseConnection in method Read", exc);
                return Enumerable.Empty<T>();
            }

            return output;
        }

        public static string ReadDefaultConfiguration(string tableName, int device_id, int version=0)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("Table name cannot be null");
            }

            // device_id must lie in -1..255, so 256 or -2 throw. version defaults to 0 and has no
            // range check.
            if (device_id < -1 || device_id > 255)
            {
                throw new ArgumentException("Invalid device identificator value");
            }

            try
            {
                var command = new SQLiteCommand("select Configuration from " + QuoteIdentifier(tableName) + " " +
                    "where Device_id=@deviceId AND Version=@version", _instance._sqlConnection);
                command.Parameters.AddWithValue("@deviceId", device_id);
                command.Parameters.AddWithValue("@version", version);
                var reader = command.ExecuteReader();
                // Only the first matching row is used. No match, or any logged exception, yields
                // string.Empty.
                if (reader.Read())
                {
                    return reader.GetString(0);
                }
            }
            catch (Exception exc)
            {
                Reporter.LogError("Exception in IxvoNixDatabaseConnection", exc);
                return string.Empty;
            }

            return string.Empty;
        }

        public static string ReadDefaultConfiguration(string tableName, int device_id, int module_id, int version = 0)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("Table name cannot be null");
            }

            // Same device check as the other overload. module_id is bound as a parameter but is
            // not range checked.
            if (device_id < -1 || device_id > 255)
            {
                throw new ArgumentException("Invalid device identificator value");
            }

            try
            {
                var command = new SQLiteCommand("select Configuration from " + QuoteIdentifier(tableName) + " " +
                    "where Device_id=@deviceId AND Module_id=@moduleId AND Version=@version", _instance._sqlConnection);
                command.Parameters.AddWithValue("@deviceId", device_id);
                command.Parameters.AddWithValue("@moduleId", module_id);
                command.Parameters.AddWithValue("@version", version);
                var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    return reader.GetString(0);
                }
            }
            catch (Exception exc)
            {
                Reporter.LogError("Exception in IxvoNixDatabaseConnection", exc);
                return string.Empty;
            }

            return string.Empty;
        }

        private static string QuoteIdentifier(string identifier)
        {
            // Wraps the name in double quotes and doubles any inner quote, so a"b becomes "a""b"
            // and SQL reads it as one identifier.
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static object ChangeValueType(Type targetType, object value)
        {
            // The value is kept only if it already is a string, and a column of any other type
            // gives null.
            if (targetType == typeof(string))
            {
                return value as string;
            }
            else if (targetType.BaseType == typeof(Enum))
            {
                // Enums are built from the raw integer. SQLite integer columns arrive as long, so
                // 2 becomes the member whose value is 2.
                return Enum.ToObject(targetType, value);
            }
            else
            {
                // Other types go through Convert.ChangeType. For example, long 7 to byte gives 7,
                // while 300 throws OverflowException and makes Read return an empty sequence.
                return Convert.ChangeType(value, targetType);
            }
        }

        private static IEnumerable<(string, PropertyInfo)> GetPropertiesFromType(Type type)
        {
            // Yields nothing for a type without DatabaseObject. Read has already rejected such
            // types.
            if (type.GetCustomAttribute<DatabaseObject>() == null)
            {
                yield break;
            }

            var properties = type.GetProperties();
            foreach (var info in properties)
            {
                // Properties without DatabaseColumn are skipped, so LogicPointDefinition.Address
                // and Bitpos are never filled from the database.
                var tmp = info.GetCustomAttribute<DatabaseColumn>();
                if (tmp != null)
                {
                    yield return (tmp.ColumnName, info);
                }
            }
        }
    }
}
