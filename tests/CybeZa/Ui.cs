using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a job as host/ does and plays a script on the forms it opens: a WinForms timer
/// acts on the topmost open form, one step at a time.</summary>
public static class Ui
{
    public sealed class Step
    {
        public Func<Form, bool> Matches;
        public Action<Form> Act;
        public string Name;
    }

    /// <summary>Texts of the message boxes answered, in order.</summary>
    public static List<string> Run(string job, params Step[] steps)
    {
        var pending = new Queue<Step>(steps);
        var messages = new List<string>();
        string failure = null;
        var started = DateTime.Now;
        var timer = new Timer { Interval = 150 };
        timer.Tick += (s, e) =>
        {
            var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            if (top == null) return;
            if (pending.Count > 0 && pending.Peek().Matches(top))
            {
                var step = pending.Dequeue();
                if (IsMessageBox(top)) messages.Add(MessageText(top));
                // Posted, so that a modal form the step opens does not run inside this tick.
                top.BeginInvoke(new Action(() => step.Act(top)));
            }
            else if ((DateTime.Now - started).TotalSeconds > 40)
            {
                failure = failure ?? "stuck on " + top.GetType().Name + " '" + (IsMessageBox(top) ? MessageText(top) : top.Text) + "' waiting for " + (pending.Count > 0 ? pending.Peek().Name : "the end");
                top.DialogResult = DialogResult.Cancel;
                top.Close();
            }
        };
        timer.Start();
        try { Program.Run(job); }
        finally { timer.Stop(); timer.Dispose(); }
        if (failure != null) throw new Exception(failure + "; messages: " + string.Join(" | ", messages));
        if (pending.Count > 0) throw new Exception("the job ended before " + pending.Peek().Name + "; messages: " + string.Join(" | ", messages));
        return messages;
    }

    public static bool IsMessageBox(Form form) { return form.GetType().Name == "MessageBoxForm"; }

    public static string MessageText(Form form)
    {
        return (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    /// <summary>Types a value into the form's field and presses Enter.</summary>
    public static Step Enter<T>(string value) where T : SelBaseForm
    {
        return new Step
        {
            Name = typeof(T).Name + " <- " + value,
            Matches = f => f is T,
            Act = f =>
            {
                var field = f.GetType().GetFields().Select(x => x.GetValue(f)).OfType<CybeZa.Controls.TextFieldButtonTextBox>().FirstOrDefault();
                if (field != null) field.Box.Text = value;
                else ((SelQuantityForm)f).nudQuantity.Text = value;
                ((SelBaseForm)f).Accept();
            }
        };
    }

    /// <summary>Acts on the topmost form of type T.</summary>
    public static Step On<T>(Action<T> act, string name = null) where T : Form
    {
        return new Step { Name = name ?? typeof(T).Name, Matches = f => f is T, Act = f => act((T)f) };
    }

    public static Step Escape<T>() where T : Form
    {
        return On<T>(f => f.DialogResult = DialogResult.Cancel, "Escape on " + typeof(T).Name);
    }

    /// <summary>Answers the message box whose text contains <paramref name="part"/>.</summary>
    public static Step Answer(string part, DialogResult answer = DialogResult.OK)
    {
        return new Step
        {
            Name = "message '" + part + "'",
            Matches = f => IsMessageBox(f) && MessageText(f).Contains(part),
            Act = f => f.DialogResult = answer
        };
    }
}

/// <summary>The warehouse server of the tests: a fresh copy of server.sql before each test.</summary>
public abstract class ServerTest
{
    static ServerTest()
    {
        Environment.SetEnvironmentVariable("CYBEZA_DB", "Host=/var/run/postgresql;Database=" + (Environment.GetEnvironmentVariable("CYBEZA_TEST_DATABASE") ?? "cybeza_test"));
    }

    protected ServerTest()
    {
        using (var connection = CybeZa.Database.Connector.Open())
            new NpgsqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.sql")), connection).ExecuteNonQuery();
    }

    protected static DataTable Rows(string sql)
    {
        return CybeZa.Database.Connector.ExecuteQuery(sql, null, null);
    }
}
