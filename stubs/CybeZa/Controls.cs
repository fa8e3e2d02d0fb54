// Stand-in for the terminal client's controls and components (CybeZa.Controls,
// CybeZa.Components): the selection field, the description and text views, the quantity box,
// the list grid, actions run by shortcut key or menu item, and the barcode scanner (a device:
// while started, each line read from standard input is one scan). Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CybeZa.Database;
using Npgsql;

namespace CybeZa.Controls
{
    public class TextBox : System.Windows.Forms.TextBox
    {
    }

    public class ColumnInfo
    {
        public string HeaderText { get; set; }
        public string MappingName { get; set; }
        public int Width { get; set; }
    }

    public class GetParametersEventArgs : EventArgs
    {
        public Hashtable Parameters { get; } = new Hashtable(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>An HTML-ish text: line breaks are kept, other tags dropped.</summary>
    public class HtmlView : Label
    {
        private string innerHtml;

        public string InnerHtml
        {
            get { return innerHtml; }
            set
            {
                innerHtml = value;
                Text = value == null ? null : Regex.Replace(Regex.Replace(value, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
            }
        }

        public bool AutoScroll { get; set; }

        /// <summary>The height the text needs at the view's width.</summary>
        public new int PreferredHeight
        {
            get { return TextRenderer.MeasureText(Text ?? "", Font, new System.Drawing.Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical; }
        }
    }

    public class TextView : System.Windows.Forms.TextBox
    {
        public TextView()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }

    /// <summary>The quantity field: a number up to MaxValue with DecimalPlaces decimals.</summary>
    public class QuantityBox : System.Windows.Forms.TextBox
    {
        public int DecimalPlaces { get; set; }
        public double MaxValue { get; set; } = double.MaxValue;

        public double Value
        {
            get
            {
                double value;
                return double.TryParse(Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN;
            }
            set { Text = value.ToString("F" + DecimalPlaces, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>The field of a selection form: a value typed or scanned, or picked from the list
    /// that SelectSQL gives; ValidatingSQL checks a typed value and gives the row kept for it.</summary>
    public class TextFieldButtonTextBox : UserControl
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 16 };
        private readonly Button listButton = new Button { Text = "...", Dock = DockStyle.Right, Width = 28 };
        private readonly List<KeyValuePair<string, string>> inputParameters = new List<KeyValuePair<string, string>>();
        private object value;

        public readonly System.Windows.Forms.TextBox Box = new System.Windows.Forms.TextBox { Dock = DockStyle.Fill };

        public TextFieldButtonTextBox()
        {
            var line = new Panel { Dock = DockStyle.Top, Height = 24 };
            line.Controls.Add(Box);
            line.Controls.Add(listButton);
            Controls.Add(line);
            Controls.Add(caption);
            Height = 44;
            listButton.Click += (s, e) => PickFromList();
        }

        public string Caption { get { return caption.Text; } set { caption.Text = value; } }
        public string SelectSQL { get; set; }
        public string ValidatingSQL { get; set; }
        public string FieldName { get; set; }
        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();

        /// <summary>The row kept for the value: the picked list row and the validating row.</summary>
        public Hashtable Row { get; private set; }

        /// <summary>Answers the other parameters of the statements (set by the owning form).</summary>
        public Func<string, object> Resolve { get; set; }

        public event EventHandler ValueChanged;

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Box.Text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (value == null) Row = null;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Declares parameter <paramref name="name"/> of the statements, answered by the caller's <paramref name="key"/>.</summary>
        public void InputParameter(string name, string key)
        {
            inputParameters.Add(new KeyValuePair<string, string>(name, key));
        }

        public DataTable Query(string statement, string typed)
        {
            var positional = new List<object>();
            if (typed != null) positional.Add(typed);
            positional.AddRange(inputParameters.Select(p => Resolve(p.Value)));
            return Connector.ExecuteQuery(statement, name =>
            {
                if (string.Equals(name.TrimStart('@', ':'), "control_value", StringComparison.OrdinalIgnoreCase))
                    return typed ?? Connector.Missing;
                var declared = inputParameters.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
                return Resolve(declared.Key != null ? declared.Value : name);
            }, positional);
        }

        /// <summary>Checks a typed value (or a <paramref name="picked"/> list row's); a valid one
        /// becomes the Value with its row kept.</summary>
        public bool Validate(string typed, Hashtable picked = null)
        {
            Hashtable row = picked ?? (Row != null && Convert.ToString(value, CultureInfo.InvariantCulture) == typed ? Row : new Hashtable(StringComparer.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(ValidatingSQL))
            {
                DataTable table;
                // A value the server cannot compare with its column (a data exception) is not found.
                try { table = Query(ValidatingSQL, typed); }
                catch (PostgresException e) when (e.SqlState.StartsWith("22")) { return false; }
                if (table.Rows.Count == 0) return false;
                object first = table.Rows[0][0];
                if (first is DBNull || false.Equals(first) || (first is IConvertible && !(first is string) && Convert.ToDecimal(first) == 0)) return false;
                foreach (DictionaryEntry entry in Connector.ToHashtable(table.Rows[0])) row[entry.Key] = entry.Value;
            }
            Row = row;
            if (Convert.ToString(value, CultureInfo.InvariantCulture) != typed)
            {
                this.value = typed;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
            return true;
        }

        private void PickFromList()
        {
            if (string.IsNullOrEmpty(SelectSQL)) return;
            using (var list = new Form { Text = Caption, ClientSize = new System.Drawing.Size(240, 268), StartPosition = FormStartPosition.CenterScreen })
            {
                var grid = new DBDataGrid { Dock = DockStyle.Fill };
                grid.Bind(Query(SelectSQL, null), Columns);
                // Taken by the form before the grid moves its current row down on Enter.
                list.KeyPreview = true;
                list.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Enter) { list.DialogResult = DialogResult.OK; e.Handled = true; }
                    else if (e.KeyCode == Keys.Escape) list.DialogResult = DialogResult.Cancel;
                };
                grid.CellDoubleClick += (s, e) => list.DialogResult = DialogResult.OK;
                list.Controls.Add(grid);
                var row = list.ShowDialog(FindForm()) == DialogResult.OK ? grid.SetParameters() : null;
                if (row == null || row.Count == 0) return;
                // The picked value is checked as a typed one, so its row and ValueChanged follow.
                Box.Text = Convert.ToString(grid.CurrentRowValue(0), CultureInfo.InvariantCulture);
                Validate(Box.Text, row);
            }
            Box.Focus();
        }
    }

    /// <summary>The list grid of the selection forms.</summary>
    public class DBDataGrid : DataGridView
    {
        public DBDataGrid()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            RowHeadersVisible = false;
        }

        public int CurrentRowIndex { get { return CurrentCell == null ? -1 : CurrentCell.RowIndex; } }

        public void Bind(DataTable table, IList<ColumnInfo> columns)
        {
            AutoGenerateColumns = columns.Count == 0;
            Columns.Clear();
            foreach (var column in columns)
                Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = column.MappingName, HeaderText = column.HeaderText, Width = column.Width });
            DataSource = table;
        }

        public object CurrentRowValue(int column)
        {
            var view = CurrentRow == null ? null : CurrentRow.DataBoundItem as DataRowView;
            return view == null ? null : view.Row[column];
        }

        /// <summary>The current row's values by column name; empty without a current row.</summary>
        public Hashtable SetParameters()
        {
            var view = CurrentRow == null ? null : CurrentRow.DataBoundItem as DataRowView;
            return view == null ? new Hashtable() : Connector.ToHashtable(view.Row);
        }
    }
}

namespace CybeZa.Components
{
    /// <summary>A command run by its shortcut key on the form (alMain) and by the menu items of
    /// its ActionComponents.</summary>
    public class Action : Component
    {
        public Action() { ActionComponents = new ActionComponentCollection(this); }
        public Action(IContainer container) : this() { container.Add(this); }

        public ActionComponentCollection ActionComponents { get; private set; }
        public bool Enabled { get; set; } = true;
        public int Id { get; set; }
        public Keys Shortcut { get; set; }
        public object Tag { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;

        public event EventHandler Execute;

        public void Run()
        {
            if (Enabled && Execute != null) Execute(this, EventArgs.Empty);
        }
    }

    public class ActionComponent : Component
    {
        public ActionComponent(IContainer container) { container.Add(this); }
        public bool AddShortcutToText { get; set; }
        public object Component { get; set; }
        public bool FocusControlOnShortcut { get; set; }
        public object Tag { get; set; }
    }

    public class ActionComponentCollection : Collection<ActionComponent>
    {
        private readonly Action action;
        public ActionComponentCollection(Action action) { this.action = action; }

        protected override void InsertItem(int index, ActionComponent item)
        {
            base.InsertItem(index, item);
            var menuItem = item.Component as MenuItem;
            if (menuItem != null) menuItem.Click += (s, e) => action.Run();
        }
    }

    public class ActionList
    {
        public List<Action> Actions { get; } = new List<Action>();
    }

    public class BarcodeScannerEventArgs : EventArgs
    {
        public BarcodeScannerEventArgs(string data) { Data = data; }
        public string Data { get; private set; }
    }

    /// <summary>The terminal's barcode scanner (a device). While started, each line read from
    /// standard input is one scan, raised from a background thread.</summary>
    public static class BarcodeScanners
    {
        private static volatile bool started;
        private static Thread reader;

        public static event EventHandler<BarcodeScannerEventArgs> BarcodeScan;

        public static void Start()
        {
            started = true;
            if (reader != null) return;
            reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    var handler = BarcodeScan;
                    if (started && handler != null && line.Length > 0) handler(null, new BarcodeScannerEventArgs(line));
                }
            }) { IsBackground = true };
            reader.Start();
        }

        public static void Stop()
        {
            started = false;
        }
    }
}
