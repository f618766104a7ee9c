/*
 * Runs MySQL stored procedures and opens a fresh connection for each call. Each public method
 * opens a connection from the DBConnection connection string and builds a stored-procedure command
 * whose parameters are copied straight from the Hashtable. It then runs the command and disposes
 * of both the command and the connection. No connection or transaction is kept between calls, so
 * an insert followed by an update makes two separate round trips.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace JALVOTOR
{
    /// <summary>
    /// Runs the service-log stored procedures; each Hashtable key, such as "@RequestUri", becomes a
    /// parameter of the same name.
    /// </summary>
    public class DAL
    {
        /// <summary>
        /// Runs the procedure and returns the Id it selects.
        /// </summary>
        public int execute_sprc_with_return(string sprcName, Hashtable parameters)
        {
            using (MySqlConnection connection = Connect())
            using (MySqlCommand command = Command(connection, sprcName, parameters))
            {
                // ExecuteScalar gives the first column of the first row. If no row is selected it
                // gives null, which Convert.ToInt32 turns into 0, while a NULL value (DBNull)
                // makes Convert.ToInt32 throw InvalidCastException.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void execute_sprc(string sprcName, Hashtable parameters)
        {
            using (MySqlConnection connection = Connect())
            using (MySqlCommand command = Command(connection, sprcName, parameters))
            {
                // The affected-row count is discarded, so a procedure that changes no row still
                // returns normally.
                command.ExecuteNonQuery();
            }
        }

        private static MySqlConnection Connect()
        {
            // If the DBConnection entry is missing, the indexer gives null and reading
            // ConnectionString throws NullReferenceException before any connection is attempted.
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString);
            connection.Open();
            return connection;
        }

        private static MySqlCommand Command(MySqlConnection connection, string sprcName, Hashtable parameters)
        {
            var command = new MySqlCommand(sprcName, connection) { CommandType = CommandType.StoredProcedure };
            foreach (DictionaryEntry parameter in parameters)
            {
                // Each key must be a string, or the cast throws InvalidCastException, and callers
                // include the "@" prefix in the key itself.
                command.Parameters.AddWithValue((string)parameter.Key, parameter.Value);
            }
            return command;
        }
    }
}
