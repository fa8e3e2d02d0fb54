/*
 * Shared export routine for the two document tools: after the user confirms, a progress form is
 * shown, a named collector algorithm fills an empty table shaped like XADMVIEW, and the rows are
 * written back to the database while progress is reported. DoRun owns the progress form and hands
 * its methods to Run as callbacks, so Run never touches the form itself and checks each callback
 * for null. Run shows every outcome itself, either an error or the saved-record count with elapsed
 * time, and returns false on failure.
 */
using SelrilioFW;
using Selrilio.Objects.Finds;
using Selrilio.Forms;
using Selrilio.Sys;
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Selrilio.Data;
using DevExpress.XtraEditors;

namespace Selrilio.Algorithms.XadmTools
{
    /// <summary>
    /// Base class for AlgorithmDocStateAlg, AlgorithmDocStateProp
    /// </summary>
    public abstract class AlgorithmDocState_Base : SelrilioAlgorithm
    {
        public override void Configure() {}
        public override void Initialization() {}

        /// <summary>
        /// Does all work on the calling UI thread and does not read question. Progress is set to 10
        /// once collection ends, then climbs towards 100 while rows are saved. Exceptions from the
        /// connection or the collector are not caught here; they leave after the finally block
        /// resets the cursor.
        /// </summary>
        private bool Run(string question, string action,
            Action<string> setCaption,
            Action<int> setProgress, Action closeProgress)
        {
            DateTime t_beg;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                t_beg = DateTime.Now;
                if (setCaption != null)
                    setCaption("Чтение конфигурации...");
                var con = DbAPI.GetConnection();
                DataTable dt;
                DbDataAdapter adapter;
                // The "first 0" query returns no rows, so dt only carries the column layout of
                // XADMVIEW and adapter is bound to that view for the later write.
                dt = con.SelectToDataTable("select first 0 * from XADMVIEW where ID=-99", out adapter);
                // Most parameters pair a collector field name with the dt column that receives it;
                // the collector also gets the connection, the table itself and a new value from
                // GENPACKET. The using blocks release dt and adapter on every exit, including the
                // early error return.
                using (dt)
                using (adapter)
                {
                    // collect data from current base using algorithms "CollectDocAlg" or "CollectDocReq"
                    var pplist = Systema.Select(action, new Parameter[] { new Parameter("CONNECTION", con),
                        new Parameter("MODE", 0), new Parameter("PARENT", 100), new Parameter("TABLE", dt),
                        new Parameter("PACK", con.GetNewID("GENPACKET")),
                        new Parameter("IDPACK", "IDPACK"), new Parameter("IDCFG", "IDCFG"), new Parameter("TEXTCFG", "NAMECFG"),
                        new Parameter("IDINTF", "IDINTF"), new Parameter("TEXTINTF", "NAMEINTF"),
                        new Parameter("IDTYPEOBJ", "CONCEPTOBJ"), new Parameter("IDOBJ", "IDOBJ"), new Parameter("TEXTOBJ", "NAMEOBJ"),
                        new Parameter("IDSTATE", "STATEID"), new Parameter("TEXTSTATE", "STATENAME"), new Parameter("STATEHIDEONNEXTLEVEL", "STATEHIDE"),
                        new Parameter("IDTYPEPROP", "PROPCONCEPT"), new Parameter("IDPROP", "PROPID"), new Parameter("TEXTPROP", "PROPNAME"),
                        new Parameter("PROPMENU", "PROPMENU"), new Parameter("TEXTPROPMENU", "PROPMENUTEXT"),
                        new Parameter("PROPBUTTON", "PROPBUTTON"), new Parameter("PROPOFF", "PROPONOFF"),
                        new Parameter("PROPREADONLY", "PROPREADONLY"), new Parameter("PROPHOTKEY", "PROPHOTKEY"),
                        new Parameter("AVAILABILITY", "PROPINT2"), new Parameter("VISIBILITY", "PROPINT1"),
                        new Parameter("AvailabilityReadOnly", "PROPINT3"), new Parameter("VisibilityReadOnly", "PROPONOFF") }
                    );

                    if (setProgress != null)
                        setProgress(10);
                    // A non-zero Result means the collector failed; the progress form is closed
                    // before its Msg text is shown.
                    var p = CommonAPI.GetParameter(pplist, "Result");
                    var result = p.Value.ToInt32();
                    if (result != 0)
                    {
                        p = CommonAPI.GetParameter(pplist, "Msg");
                        string msg = p.Value as string;
                        if (closeProgress != null)
                            closeProgress();
                        DialogAPI.ShowError(msg);
                        return false;
                    }

                    int cnt = dt.Rows.Count;
                    int upd = 0;
                    int current = 0;
                    // Integer division comes first, so step is a multiple of 5: for 1000 rows,
                    // 1000 / 90 = 11 and step = 55. Under 90 rows step is 0 and no handler is
                    // attached, which also keeps the modulo below from dividing by zero.
                    int step = cnt / 90 * 5;//5% steps
                    EventHandler<FbRowUpdatedEventArgs> updates = null;
                    if (step > 0)
                    {
                        // Called once per row the Firebird adapter writes; every step rows it maps
                        // current / cnt onto the 10–100 range, e.g. row 55 of 1000 gives 10 +
                        // 0.055 × 90 = 14.95, shown as 15.
                        updates = delegate(object sender, FbRowUpdatedEventArgs e)
                        {
                            current++;
                            if (current % step == 0)
                            {
                                double x = current;
                                x = x / cnt;
                                x = 10 + x * 90;
                                if (setProgress != null)
                                    setProgress((int)Math.Round(x));
                            }
                        };
                        // For any other adapter type the handler is not attached and the bar stays
                        // at 10 until the save ends.
                        if (adapter is FbDataAdapter)
                            (adapter as FbDataAdapter).RowUpdated += updates;
                    }

                    try
                    {
                        if (setCaption != null)
                            setCaption("Выгрузка конфигурации...");
                        // Writes the rows the collector added through the adapter; the returned
                        // count is what the message reports as saved records.
                        upd += con.ApplyUpdates(dt, adapter, 1000);

                        DateTime t_end = DateTime.Now;

                        if (setProgress != null)
                            setProgress(100);
                        if (closeProgress != null)
                            closeProgress();

                        DialogAPI.ShowMessage(
                            string.Format("Сохранено записей: {0}\r\nВремя выполнения: {1}",
                            upd, t_end - t_beg));
                    }
                    catch (Exception e)
                    {
                        // A failed save shows the exception without calling closeProgress, so the
                        // form stays open until DoRun closes it.
                        DialogAPI.ShowError(e);
                        return false;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including exceptions not caught above, so the wait cursor is
                // always reset.
                Cursor.Current = Cursors.Default;
            }
            return true;
        }

        internal bool DoRun(string question, string action)
        {
            // Declining returns false without creating the progress form; otherwise DoEvents lets
            // the shown form paint before Run blocks the UI thread.
            if (DialogAPI.Ask(question))
            {
                bool res = false;
                // The using block disposes the form even if Run throws.
                using (var t = new FormProgressBar())
                {
                    t.Show();
                    Application.DoEvents();
                    res = Run(question, action,
                        new Action<string>(t.SetCaption),
                        new Action<int>(t.SetProgress),
                        new Action(t.ForceClose)
                    );
                    // Covers paths where Run left the form open, such as a failed save; ForceClose
                    // sets AllowClose first, so the closing handler does not cancel it.
                    t.ForceClose();
                }
                return res;
            }
            return false;
        }
    }
}
