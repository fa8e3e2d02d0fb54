// Drives the real forms of a job: a WinForms timer on the test's thread looks at the open forms for
// the next step; a step that finds its form gives the action (a click, a typed value) that is then
// posted to the message loop, so the modal windows it opens keep the timer going. A step after Fast
// is looked for at each message instead (a message filter), e.g. in the job's DoEvents.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SelrilioTests
{
    internal static class Ui
    {
        /// <summary>Texts of the message boxes answered in the last run.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static List<string> Drive(string job, params Func<Action>[] steps)
        {
            Shown.Clear();
            int next = 0;
            bool fast = false;
            var clock = Stopwatch.StartNew();
            // Runs the next step's action if its form is there; now, or posted to the message loop.
            Func<bool, bool> step = now =>
            {
                Action act = next < steps.Length ? steps[next]() : null;
                if (act == null)
                    return false;
                next++;
                clock.Restart();
                if (now) act(); else pump.BeginInvoke(act);
                fast = next < steps.Length && steps[next] == Fast;
                next += fast ? 1 : 0;
                return true;
            };
            var filter = new Filter { Check = () => { if (fast) step(true); } };
            using (pump = new Control())
            using (var timer = new Timer { Interval = 50 })
            {
                IntPtr handle = pump.Handle;
                timer.Tick += (s, e) =>
                {
                    if ((fast || !step(false)) && clock.Elapsed.TotalSeconds > 20)   // stuck: note and close the dialogs
                    {
                        fast = false;
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        { Shown.Add("stuck at step " + next + ": " + Message(f)); f.Close(); }
                    }
                };
                timer.Start();
                Application.AddMessageFilter(filter);
                try { Program.Run(job); }
                finally { Application.RemoveMessageFilter(filter); }
            }
            Assert.True(next == steps.Length, "steps done: " + next + "; shown: " + string.Join(" | ", Shown));
            return Shown;
        }

        private static Control pump;

        // Looks for a step after Fast at each message the job handles (also in its DoEvents).
        private sealed class Filter : IMessageFilter
        {
            public Action Check;
            public bool PreFilterMessage(ref Message m) { Check(); return false; }
        }

        /// <summary>Put after a step: the next step is looked for at each message, and done at once.</summary>
        public static Action Fast() => null;

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static Form Open(Func<Form, bool> match)
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && match(f));
        }

        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        private static string Message(Form f)
        {
            return f.GetType().Name == "MessageBoxForm" ? Field<string>(f, "msgbox_text") : f.Text;
        }

        private static Button Button(Form f, string text)
        {
            return f == null ? null : All(f).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text && b.CanSelect);
        }

        /// <summary>Notes the open message box's text and presses its button.</summary>
        public static Func<Action> Answer(string text) => () =>
        {
            Form box = Open(f => f.GetType().Name == "MessageBoxForm");
            Button button = Button(box, text);
            if (button == null)
                return null;
            return () => { Shown.Add(Message(box)); button.PerformClick(); };
        };

        /// <summary>Acts on the open form of that name.</summary>
        public static Func<Action> On(string formName, Action<Form> act) => () =>
        {
            Form form = Open(f => f.Name == formName);
            return form == null ? null : (Action)(() => act(form));
        };

        public static Func<Action> Click(string formName, string text) => () =>
        {
            Button button = Button(Open(f => f.Name == formName), text);
            return button == null ? null : (Action)button.PerformClick;
        };

        /// <summary>Picks the row of that name in the directory list (LibAPI.Select) and presses OK.</summary>
        public static Func<Action> Pick(string name) => () =>
        {
            Form form = Open(f => f.Controls.ContainsKey("list"));
            Button ok = Button(form, "OK");
            if (ok == null)
                return null;
            var list = (ListBox)form.Controls["list"];
            return () =>
            {
                list.SelectedIndex = Enumerable.Range(0, list.Items.Count).First(i => list.GetItemText(list.Items[i]) == name);
                ok.PerformClick();
            };
        };

        /// <summary>Types the file name into the (Mono) file dialog and presses Save.</summary>
        public static Func<Action> SaveAs(string path) => () =>
        {
            Form dialog = Open(f => f.GetType().Name == "DialogForm");
            Button save = Button(dialog, "Save");
            if (save == null)
                return null;
            return () =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                save.PerformClick();
            };
        };
    }
}
