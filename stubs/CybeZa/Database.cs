// Stand-in for the terminal client's link to the warehouse server (CybeZa.Database.Connector and
// the command adapters): the server is PostgreSQL through Npgsql. Given SQL runs as it is (its
// @name, :name and ? parameters bound); a name without spaces is a server function of that exact
// name, called with the arguments it declares. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace CybeZa.Database
{
    public static class Connector
    {
        /// <summary>Answers a parameter of a statement by its name; Missing when it has none.</summary>
        public delegate object ParameterSource(string name);
        public static readonly object Missing = new object();

        private static bool created;

        /// <summary>The server, from the setting CYBEZA_DB (an Npgsql connection string).</summary>
        public static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("CYBEZA_DB") ?? "Host=/var/run/postgresql;Database=cybeza"; }
        }

        /// <summary>Opens the server; a database that does not exist yet is made from server.sql.</summary>
        public static NpgsqlConnection Open()
        {
            if (!created)
            {
                var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
                string database = builder.Database;
                builder.Database = "postgres";
                using (var admin = new NpgsqlConnection(builder.ConnectionString))
                {
                    admin.Open();
                    using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", admin))
                    {
                        exists.Parameters.AddWithValue("name", database);
                        if (exists.ExecuteScalar() == null)
                        {
                            new NpgsqlCommand("CREATE DATABASE \"" + database + "\"", admin).ExecuteNonQuery();
                            using (var fresh = new NpgsqlConnection(ConnectionString))
                            {
                                fresh.Open();
                                new NpgsqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.sql")), fresh).ExecuteNonQuery();
                            }
                        }
                    }
                }
                created = true;
            }
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        public static bool CheckExecuteQuery(string sql, Hashtable parameters, object owner, bool isLocal)
        {
            return ExecuteQuery(sql, FromTable(parameters), null).Rows.Count > 0;
        }

        public static object ExecuteQueryToObject(string sql, Hashtable parameters, object owner, bool isLocal)
        {
            var table = ExecuteQuery(sql, FromTable(parameters), null);
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        public static Hashtable ExecuteQueryToHashtable(string sql, Hashtable parameters, object owner, bool isLocal)
        {
            var table = ExecuteQuery(sql, FromTable(parameters), null);
            return table.Rows.Count == 0 ? null : ToHashtable(table.Rows[0]);
        }

        /// <summary>Calls a procedure. The result holds every out parameter, the executed flag
        /// (the result is one of successValues, or with isBitResult its lowest bit is set) and
        /// the message.</summary>
        public static Hashtable ExecuteStoredProcedure(string commandText, string resultParameterName, int[] successValues, bool isBitResult, Hashtable parameters, object owner, bool isLocal)
        {
            var table = ExecuteQuery(commandText, FromTable(parameters), null);
            var result = table.Rows.Count == 0 ? new Hashtable(StringComparer.OrdinalIgnoreCase) : ToHashtable(table.Rows[0]);
            object value = result[resultParameterName];
            bool executed = value != null && (isBitResult
                ? (Convert.ToInt64(value) & 1) != 0
                : successValues.Contains(Convert.ToInt32(value)));
            result[SpAPIResultArguments.SpIsExecuteProperty] = executed;
            return result;
        }

        public static Hashtable ToHashtableOrNull(DataTable table)
        {
            return table.Rows.Count == 0 ? null : ToHashtable(table.Rows[0]);
        }

        public static Hashtable ToHashtable(DataRow row)
        {
            var result = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn column in row.Table.Columns)
                result[column.ColumnName] = row[column] is DBNull ? null : row[column];
            return result;
        }

        private static ParameterSource FromTable(Hashtable parameters)
        {
            return name =>
            {
                if (parameters == null) return Missing;
                foreach (DictionaryEntry entry in parameters)
                {
                    string key = Convert.ToString(entry.Key);
                    if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(key.TrimStart('@', ':'), name.TrimStart('@', ':'), StringComparison.OrdinalIgnoreCase))
                        return entry.Value;
                }
                return Missing;
            };
        }

        /// <summary>Runs a statement: values of named parameters come from byName, the ?
        /// placeholders take the positional values in order.</summary>
        public static DataTable ExecuteQuery(string statement, ParameterSource byName, IList<object> positional)
        {
            using (var connection = Open())
            using (var command = new NpgsqlCommand { Connection = connection })
            {
                if (statement.Any(char.IsWhiteSpace))
                    command.CommandText = BindText(command, statement, byName, positional);
                else
                    command.CommandText = BindFunction(command, connection, statement, byName);
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        private static string Bind(NpgsqlCommand command, object value)
        {
            string name = "p" + command.Parameters.Count;
            // Sent untyped, as a literal would be, so the server takes the type its use needs.
            command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown)
            {
                Value = value == null || value == Missing || value is DBNull ? (object)DBNull.Value : Convert.ToString(value, CultureInfo.InvariantCulture)
            });
            return "@" + name;
        }

        private static string BindText(NpgsqlCommand command, string sql, ParameterSource byName, IList<object> positional)
        {
            int next = 0;
            return Regex.Replace(sql, @"'[^']*'|::|[@:](\w+)|\?", match =>
            {
                if (match.Value.StartsWith("'") || match.Value == "::") return match.Value;
                if (match.Value == "?")
                    return Bind(command, positional != null && next < positional.Count ? positional[next++] : null);
                return Bind(command, byName == null ? null : byName(match.Groups[1].Value));
            });
        }

        private static string BindFunction(NpgsqlCommand command, NpgsqlConnection connection, string name, ParameterSource byName)
        {
            string[] argumentNames;
            using (var lookup = new NpgsqlCommand("SELECT p.proargnames, p.proargmodes::text[], p.pronargs FROM pg_proc p WHERE p.proname = @name AND pg_function_is_visible(p.oid)", connection))
            {
                lookup.Parameters.AddWithValue("name", name);
                using (var reader = lookup.ExecuteReader())
                {
                    if (!reader.Read()) throw new InvalidOperationException("The server has no statement " + name);
                    var names = reader.IsDBNull(0) ? new string[0] : (string[])reader.GetValue(0);
                    var modes = reader.IsDBNull(1) ? null : (string[])reader.GetValue(1);
                    argumentNames = names.Where((n, i) => modes == null || modes[i] == "i" || modes[i] == "b").ToArray();
                }
            }
            var arguments = new StringBuilder();
            foreach (string argument in argumentNames)
            {
                object value = byName == null ? Missing : byName(argument);
                if (value == Missing) continue;
                if (arguments.Length > 0) arguments.Append(", ");
                arguments.Append(Quote(argument)).Append(" => ").Append(Bind(command, value));
            }
            return "SELECT * FROM " + Quote(name) + "(" + arguments + ")";
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>Keys of a procedure call's result.</summary>
    public static class SpAPIResultArguments
    {
        public const string SpIsExecuteProperty = "IsExecuted";
        public const string SpExtDescProperty = "message";
    }

    public static class SpAPIArguments
    {
        public const string StoreProcedureArgName_WarehouseId = "@warehouse_id";
        public const string StoreProcedureArgName_UserId = "@user_id";
        public const string StoreProcedureArgName_ContainerCode = "@container_code";
        public const string StoreProcedureArgName_StoragePlaceId = "@storage_place_id";
        public const string StoreProcedureArgName_BarCode = "@barcode";
    }

    public static class AlgorithmParameters
    {
        public const string WarehouseId = "WarehouseId";
        public const string UserId = "UserId";
        public const string Container = "Container";
        public const string StoragePlace = "StoragePlaceId";
        public const string StoragePlaceValue = "StoragePlaceValue";
        /// <summary>The result parameter of the standard procedures: the language-dependent message code.</summary>
        public const string Language = "@result";
    }

    public static class Stnd_CRStoredProceduresNames
    {
        public const string GetSelStoragePlaceListAllowingProcessingStoredProcedureName = "Stnd_GetSelStoragePlaceListAllowingProcessing";
        public const string Stnd_ExecuteBarCodeAsStoragePlacePlacementQueryStoredProcedureName = "Stnd_ExecuteBarCodeAsStoragePlacePlacement";
    }

    public static class SelCountFormArguments
    {
        public const string SQLStatementArgName_WarehouseId = "WarehouseId";
        /// <summary>The container types that may be processed in the warehouse.</summary>
        public const string SQLStatement_ContainerTypeToAllowProcessing = "SELECT container_type_id FROM container_type_processing WHERE warehouse_id = @WarehouseId";
    }

    public static class SelContainerFormArguments
    {
        /// <summary>{0}: the statement giving the allowed container types.</summary>
        public const string SQLStatement_ContainerTypeValidList = "SELECT c.code AS \"Container\", c.name FROM containers c WHERE c.warehouse_id = @WarehouseId AND c.container_type_id IN ({0}) ORDER BY c.code";
        public const string SQLStatement_ContainerValidate = "SELECT c.container_id AS \"ContainerId\", c.code FROM containers c WHERE c.code = @control_value";
    }

    public static class SelStoragePlaceFormArguments
    {
        /// <summary>{0}: the barcode field of the storage places.</summary>
        public const string SQLStatement_StoragePlaceValidList = "SELECT sp.{0} AS \"StoragePlaceValue\", sp.name FROM storage_places sp WHERE sp.warehouse_id = @WarehouseId ORDER BY sp.{0}";
        public const string SQLStatement_StoragePlaceValidate = "SELECT sp.storage_place_id AS \"StoragePlaceId\", sp.name FROM storage_places sp WHERE sp.{0} = @control_value";
    }
}

namespace CybeZa.Database.Adapters
{
    public class SpCallResult
    {
        public Hashtable Parameters { get; set; }
        public bool HasParameters { get { return Parameters != null && Parameters.Count > 0; } }
        public bool IsExecuted { get { return HasParameters && true.Equals(Parameters[SpAPIResultArguments.SpIsExecuteProperty]); } }
        public string Message { get { return HasParameters ? Convert.ToString(Parameters[SpAPIResultArguments.SpExtDescProperty]) : null; } }
    }

    public class SimpleSpCallResult : SpCallResult
    {
    }

    /// <summary>A procedure call described by its properties; Parameters holds its arguments.</summary>
    public abstract class SpCallCommandAdapterBase<TResult> where TResult : SpCallResult, new()
    {
        protected readonly Hashtable Parameters;

        protected SpCallCommandAdapterBase(Hashtable parameters) { Parameters = parameters; }

        protected abstract string ResultParameterName { get; }
        protected abstract bool IsBitResult { get; }
        protected abstract int[] SuccessResultValues { get; }
        protected abstract string CommandText { get; }
        protected abstract bool IsLocal { get; }

        public TResult Execute()
        {
            return new TResult { Parameters = Connector.ExecuteStoredProcedure(CommandText, ResultParameterName, SuccessResultValues, IsBitResult, Parameters, null, IsLocal) };
        }
    }

    /// <summary>A statement giving one value; DefaultResult when it gives none.</summary>
    public abstract class ScalarCommandAdapterBase<T>
    {
        protected readonly Hashtable Parameters;

        protected ScalarCommandAdapterBase(Hashtable parameters) { Parameters = parameters; }

        protected abstract T DefaultResult { get; }
        protected abstract string CommandText { get; }
        protected abstract bool IsLocal { get; }

        public T Execute()
        {
            object value = Connector.ExecuteQueryToObject(CommandText, Parameters, null, IsLocal);
            return value == null || value is DBNull ? DefaultResult : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

namespace CybeZa.Core.Adapters
{
    /// <summary>Reads typed values from a form or algorithm through SetParameter.</summary>
    public abstract class ParameterableAdapterBase
    {
        private readonly IParameterable caller;

        protected ParameterableAdapterBase(IParameterable caller) { this.caller = caller; }

        protected T GetParameterValue<T>(string key, T defaultValue = default(T))
        {
            object value = caller.SetParameter(key);
            return value == null || value is DBNull ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ContainerInfo : ParameterableAdapterBase
    {
        private readonly string idFieldName;
        public ContainerInfo(IParameterable form) : base(form)
        {
            var containerForm = form as AppliedForms.SelContainerForm;
            idFieldName = containerForm != null ? containerForm.ContainerIdFieldName : "ContainerId";
        }
        public int Id { get { return GetParameterValue<int>(idFieldName); } }
    }

    public class StoragePlaceInfo : ParameterableAdapterBase
    {
        public StoragePlaceInfo(IParameterable form) : base(form) { }
        public int Id { get { return GetParameterValue<int>("StoragePlaceId"); } }
    }

    public class CountAndPackInfo : ParameterableAdapterBase
    {
        public CountAndPackInfo(IParameterable form) : base(form) { }
        public decimal InputQuantity { get { return GetParameterValue<decimal>("InputQuantity"); } }
    }
}
