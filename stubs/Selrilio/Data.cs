// Stand-in for the platform's Selrilio.Data (host framework, not served by any registry): the base
// connection, here Firebird 3 embedded through FirebirdSql.Data.FirebirdClient. The database file
// (SELRILIO_DB, default <temp>/selrilio/base.fdb) is made at first use from base.sql (embedded); the client
// library is SELRILIO_FBCLIENT (default Debian's libfbclient.so.2).
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using SelrilioFW;

namespace Selrilio.Data
{
    public interface IConnection
    {
        DataTable SelectToDataTable(string sql, out DbDataAdapter adapter);
        object GetNewID(string generator);
        int ApplyUpdates(DataTable table, DbDataAdapter adapter, int batchSize);
        object ExecuteScalar(string sql, params Parameter[] parameters);
    }

    public static class DbAPI
    {
        private static Connection connection;

        public static IConnection GetConnection()
        {
            return connection ?? (connection = new Connection());
        }

        public static bool IsNull(object value) { return value == null || value is DBNull; }
    }

    internal sealed class Connection : IConnection
    {
        private readonly FbConnection fb;

        public Connection()
        {
            string path = Environment.GetEnvironmentVariable("SELRILIO_DB");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetTempPath(), "selrilio", "base.fdb");
            path = Path.GetFullPath(path);
            if (!File.Exists(path))
                Create(path);
            fb = new FbConnection(ConnectionString(path));
            fb.Open();
        }

        private static string ConnectionString(string path)
        {
            string client = Environment.GetEnvironmentVariable("SELRILIO_FBCLIENT");
            return new FbConnectionStringBuilder
            {
                ServerType = FbServerType.Embedded,
                ClientLibrary = string.IsNullOrEmpty(client) ? "/usr/lib/x86_64-linux-gnu/libfbclient.so.2" : client,
                Database = path, UserID = "SYSDBA", Charset = "UTF8", Pooling = false,
            }.ToString();
        }

        // Builds the base under a temporary name and renames it when base.sql has run through.
        private static void Create(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".new";
            if (File.Exists(temp))
                File.Delete(temp);
            FbConnection.CreateDatabase(ConnectionString(temp), 8192, false, true);
            string sql;
            using (var reader = new StreamReader(typeof(Connection).Assembly.GetManifestResourceStream("base.sql")))
                sql = reader.ReadToEnd();
            var script = new FbScript(sql);
            script.Parse();
            using (var con = new FbConnection(ConnectionString(temp)))
            {
                con.Open();
                var batch = new FbBatchExecution(con);
                batch.AppendSqlStatements(script);
                batch.Execute(true);
            }
            File.Move(temp, path);
        }

        public DataTable SelectToDataTable(string sql, out DbDataAdapter adapter)
        {
            var fbAdapter = new FbDataAdapter(new FbCommand(sql, fb));
            // The builder makes the insert/update/delete commands when the adapter saves rows.
            new FbCommandBuilder(fbAdapter);
            var table = new DataTable();
            fbAdapter.Fill(table);
            adapter = fbAdapter;
            return table;
        }

        public object GetNewID(string generator)
        {
            using (var cmd = new FbCommand("select gen_id(" + generator + ", 1) from RDB$DATABASE", fb))
                return Convert.ToInt64(cmd.ExecuteScalar());
        }

        // Saves the table's changed rows, committing every batchSize rows; returns the rows saved.
        public int ApplyUpdates(DataTable table, DbDataAdapter adapter, int batchSize)
        {
            var fbAdapter = (FbDataAdapter)adapter;
            DataRow[] rows = table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted);
            int saved = 0;
            for (int start = 0; start < rows.Length; start += batchSize)
            {
                using (FbTransaction transaction = fb.BeginTransaction())
                {
                    // The command builder reads the schema through the select command and the
                    // insert/update/delete commands run in the batch's transaction.
                    fbAdapter.SelectCommand.Transaction = transaction;
                    EventHandler<FbRowUpdatingEventArgs> join = (s, e) => e.Command.Transaction = transaction;
                    fbAdapter.RowUpdating += join;
                    try
                    {
                        var part = new DataRow[Math.Min(batchSize, rows.Length - start)];
                        Array.Copy(rows, start, part, 0, part.Length);
                        saved += fbAdapter.Update(part);
                        transaction.Commit();
                    }
                    finally { fbAdapter.RowUpdating -= join; fbAdapter.SelectCommand.Transaction = null; }
                }
            }
            return saved;
        }

        public object ExecuteScalar(string sql, params Parameter[] parameters)
        {
            using (var cmd = new FbCommand(sql, fb))
            {
                foreach (Parameter p in parameters)
                    cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                return cmd.ExecuteScalar();
            }
        }
    }
}
