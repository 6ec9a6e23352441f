/*
 * Loads logic point definitions from a read-only SQLite database. Each lookup opens the instance's
 * connection, selects every row of the named table, turns rows with a PointID into
 * LogicPointDefinition objects and closes the connection again. Input tables add a page and byte
 * position for each point; output tables add a number. A SQLite error during a lookup yields an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// The first instance is stored in the static instance field and creates the database file;
    /// later constructions only get their own connection to it.
    /// </summary>
    public class LogicPointDatabaseConnection
    {
        /// <summary>
        /// Opened read-only, so lookups never change the file.
        /// </summary>
        private static string DBpath = "Data Source=Data/MLGLogicPointDatabase.db; Version=3; Read Only=True";
        private SQLiteConnection connection;

        public static LogicPointDatabaseConnection instance = null;

        public LogicPointDatabaseConnection()
        {
            connection = new SQLiteConnection(@DBpath);
            if (instance != null) return;
            instance = this;

            DatabaseFile.CreateFromSql(DBpath);
        }

        public List<LogicPointDefinition> RequestLogicPointList(string tableName)
        {
            // A null or empty name returns an empty list without opening the database.
            if (string.IsNullOrEmpty(tableName)) return new List<LogicPointDefinition>();
            // This overload always reads the table as output points.
            return requestOutputLogicPointList(tableName);
        }

        public List<LogicPointDefinition> RequestLogicPointList(string deviceName, LOGIC_POINT_TYPE logicPointType )
        {
            if (string.IsNullOrEmpty(deviceName)) return new List<LogicPointDefinition>();
            switch (logicPointType)
            {
                // The table name is the device name with a suffix; for example, "ABC" reads
                // "ABC_INPUT".
                case LOGIC_POINT_TYPE.INPUT: return requestInputLogicPointList(deviceName + "_INPUT");
                case LOGIC_POINT_TYPE.OUTPUT: return requestOutputLogicPointList(deviceName + "_OUTPUT");
                default: throw new ArgumentException("Invalid logic point type");
            }
        }

        private List<LogicPointDefinition> requestOutputLogicPointList(string tableName)
        {
            // Only SQLiteException becomes an empty list; a cast failure on an unexpected column
            // type reaches the caller.
            try
            {
                connection.Open();

                List<LogicPointDefinition> logicPointDefinitionsList=new List<LogicPointDefinition>();

                // The name is quoted as an SQL identifier with inner double quotes doubled; for
                // example, a"b becomes "a""b".
                SQLiteCommand command = new SQLiteCommand("select * from \"" + tableName.Replace("\"", "\"\"") + "\"", connection);
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Rows without a PointID are skipped.
                    if (reader["PointID"].GetType() != typeof(DBNull))
                    {
                        LogicPointDefinition logicPointDefinition = new LogicPointDefinition();

                        logicPointDefinition.Name = (string)reader["PointID"];
                        logicPointDefinition.Type = LOGIC_POINT_TYPE.OUTPUT;

                        if (reader["Description"].GetType() != typeof(DBNull))
                        {
                            logicPointDefinition.Description = (string)reader["Description"];
                        }

                        // SQLite returns integers as long, so the value is unboxed as long before
                        // it is narrowed to a byte.
                        logicPointDefinition.Number = (byte)((long)reader["Number"]);

                        logicPointDefinitionsList.Add(logicPointDefinition);
                    }
                }
                return logicPointDefinitionsList;
            }
            catch (SQLiteException) { return new List<LogicPointDefinition>(); }
            finally
            {
                // Runs on every path, so the connection is closed before the next lookup opens it.
                connection.Close();
            }
        }

        private List<LogicPointDefinition> requestInputLogicPointList(string tableName)
        {
            try
            {
                connection.Open();

                List<LogicPointDefinition> logicPointDefinitionsList = new List<LogicPointDefinition>();

                SQLiteCommand command = new SQLiteCommand("select * from \"" + tableName.Replace("\"", "\"\"") + "\"", connection);
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    if (reader["PointID"].GetType() != typeof(DBNull))
                    {
                        LogicPointDefinition logicPointDefinition = new LogicPointDefinition();

                        logicPointDefinition.Name = (string)reader["PointID"];
                        logicPointDefinition.Type = LOGIC_POINT_TYPE.INPUT;

                        if (reader["Description"].GetType() != typeof(DBNull))
                        {
                            logicPointDefinition.Description = (string)reader["Description"];
                        }

                        // Page and Byte give the point's position, narrowed from long in the same
                        // way.
                        logicPointDefinition.Page = (byte)((long)reader["Page"]);
                        logicPointDefinition.ByteOrder = (byte)((long)reader["Byte"]);
                        logicPointDefinitionsList.Add(logicPointDefinition);
                    }
                }
                return logicPointDefinitionsList;
            }
            catch (SQLiteException) { return new List<LogicPointDefinition>(); }
            finally
            {
                connection.Close();
            }
        }
    }
}
