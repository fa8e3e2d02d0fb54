// Stand-in for the platform's Selrilio.Sys (host framework, not served by any registry): the
// platform's actions (Systema.Select), parameter lists and value casts.
using System;
using System.Data;
using System.Data.Common;
using Selrilio.Data;
using SelrilioFW;

namespace Selrilio.Sys
{
    public static class CommonAPI
    {
        public static Parameter GetParameter(Parameter[] parameters, string name)
        {
            return Array.Find(parameters ?? new Parameter[0], p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class Cast
    {
        public static string ToString(object value) { return DbAPI.IsNull(value) ? "" : Convert.ToString(value); }
        public static long ToInt64(object value) { return DbAPI.IsNull(value) ? 0 : Convert.ToInt64(value); }
    }

    public static class CastExtensions
    {
        public static int ToInt32(this object value) { return DbAPI.IsNull(value) ? 0 : Convert.ToInt32(value); }
    }

    public static class Systema
    {
        // Runs the platform action of that name; returns its Result (0 = done) and Msg.
        public static Parameter[] Select(string action, Parameter[] parameters)
        {
            try
            {
                switch (action)
                {
                    case "CollectDocAlg": return Collect("A", parameters);
                    case "CollectDocReq": return Collect("R", parameters);
                    default: return Result(1, "Неизвестное действие " + action);
                }
            }
            catch (Exception e)
            {
                return Result(1, e.Message);
            }
        }

        private static Parameter[] Result(int result, string msg)
        {
            return new[] { new Parameter("Result", result), new Parameter("Msg", msg) };
        }

        // CollectDocAlg / CollectDocReq: adds to TABLE one row for each algorithm (kind A) or
        // property (kind R) of the current configuration's document states. Each field parameter
        // (IDCFG, TEXTOBJ, ...) names the TABLE column that gets that field; IDPACK gets PACK.
        private static Parameter[] Collect(string kind, Parameter[] parameters)
        {
            var con = (IConnection)CommonAPI.GetParameter(parameters, "CONNECTION").Value;
            var table = (DataTable)CommonAPI.GetParameter(parameters, "TABLE").Value;
            object pack = CommonAPI.GetParameter(parameters, "PACK").Value;
            if (con.ExecuteScalar("select count(*) from CFG where ISCURRENT = 1").ToInt32() == 0)
                return Result(1, "Не выбрана текущая конфигурация");
            DbDataAdapter adapter;
            DataTable source = con.SelectToDataTable(
                "select C.ID as IDCFG, C.NAME as TEXTCFG, S.IDINTF, S.NAMEINTF as TEXTINTF, " +
                "S.CONCEPTOBJ as IDTYPEOBJ, S.IDOBJ, S.NAMEOBJ as TEXTOBJ, S.ID as IDSTATE, S.NAME as TEXTSTATE, " +
                "S.HIDENEXT as STATEHIDEONNEXTLEVEL, I.CONCEPT as IDTYPEPROP, I.ID as IDPROP, I.NAME as TEXTPROP, " +
                "I.PROPMENU, I.TEXTPROPMENU, I.PROPBUTTON, I.PROPOFF, I.PROPREADONLY, I.PROPHOTKEY, I.AVAILABILITY, " +
                "I.VISIBILITY, I.AVAILABILITYREADONLY, I.VISIBILITYREADONLY " +
                "from CFG C join CFGSTATE S on S.IDCFG = C.ID join CFGITEM I on I.IDSTATE = S.ID " +
                "where C.ISCURRENT = 1 and I.KIND = '" + kind + "' order by S.ID, I.ID", out adapter);
            adapter.Dispose();
            foreach (DataRow item in source.Rows)
            {
                DataRow row = table.NewRow();
                foreach (Parameter p in parameters)
                {
                    var column = p.Value as string;
                    if (column == null || !table.Columns.Contains(column))
                        continue;
                    if (p.Name == "IDPACK")
                        row[column] = pack;
                    else if (source.Columns.Contains(p.Name))
                        row[column] = item[p.Name];
                }
                table.Rows.Add(row);
            }
            return Result(0, "");
        }
    }
}
