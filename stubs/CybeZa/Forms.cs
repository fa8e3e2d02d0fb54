// Stand-in for the terminal client's applied forms (CybeZa.AppliedForms, CybeZa.Forms): the
// selection forms (a caption, an HTML-ish description, one field; Enter accepts, Escape
// cancels), the form pool, the description builder and the list form. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CybeZa.Common;
using CybeZa.Components;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.Database;
using CybeZa.Database.Adapters;

namespace CybeZa.AppliedForms
{
    public static class FormIds
    {
        public const int SelContainerFormId = 1;
        public const int SelStoragePlaceFormId = 2;
    }

    /// <summary>The forms of an algorithm; SetParameter asks each pooled form in turn.</summary>
    public class FormPool : IDisposable
    {
        private readonly IParameterable owner;
        private readonly bool disposeForms;
        private readonly List<Core.Form> forms = new List<Core.Form>();
        private readonly Dictionary<int, Core.Form> formsById = new Dictionary<int, Core.Form>();

        public FormPool(IParameterable owner, bool disposeForms)
        {
            this.owner = owner;
            this.disposeForms = disposeForms;
        }

        public T CreateForm<T>(Hashtable parameters) where T : Core.Form
        {
            return (T)Create(typeof(T), parameters);
        }

        public Core.Form GetForm(int id, Type type, Hashtable parameters)
        {
            Core.Form form;
            if (!formsById.TryGetValue(id, out form))
                formsById[id] = form = Create(type, parameters);
            return form;
        }

        private Core.Form Create(Type type, Hashtable parameters)
        {
            var form = (Core.Form)Activator.CreateInstance(type, new object[] { null, owner, parameters });
            forms.Add(form);
            return form;
        }

        public object SetParameter(object key)
        {
            foreach (var form in forms)
            {
                object value = form.AnswerOwn(key);
                if (value != null) return value;
            }
            return null;
        }

        public void Dispose()
        {
            if (disposeForms) forms.ForEach(f => f.Dispose());
            forms.Clear();
            formsById.Clear();
        }
    }

    /// <summary>Joins its Items as lines; with resolve, an item that the owner answers through
    /// SetParameter is shown with its value.</summary>
    public class DescriptionStringBuilder : IDisposable
    {
        private readonly IParameterable owner;
        private readonly bool resolve;

        public DescriptionStringBuilder(IParameterable owner, bool resolve)
        {
            this.owner = owner;
            this.resolve = resolve;
        }

        public List<string> Items { get; } = new List<string>();

        public override string ToString() { return ToString(null); }

        /// <summary>The lines joined by separator (a line break when null).</summary>
        public string ToString(string separator)
        {
            return string.Join(separator ?? "<br>", Items.Select(item =>
            {
                object value = resolve && owner != null ? owner.SetParameter(item) : null;
                return value == null ? item : item + ": " + value;
            }));
        }

        public void Dispose() { Items.Clear(); }
    }

    /// <summary>A selection form. Enter accepts: the field's value is checked, its row kept and
    /// SelectActionExecute raised; Escape closes the form with Cancel. SetParameter answers from
    /// the field, its row and the form's own info row, then asks the caller.</summary>
    public class SelBaseForm : Core.Form
    {
        protected readonly HtmlView hvShortDescription = new HtmlView { Location = new Point(7, 108), Size = new Size(226, 100) };
        protected readonly Components.Action actAccept = new Components.Action { Shortcut = Keys.Enter, Text = "Принять" };
        protected readonly Components.Action actCancel = new Components.Action { Shortcut = Keys.Escape, Text = "Отмена" };
        private TextFieldButtonTextBox selectField;
        private string shortDescription;
        private Hashtable info;

        public SelBaseForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(caller)
        {
            pLayout.Controls.Add(hvShortDescription);
            alMain.Actions.Add(actAccept);
            alMain.Actions.Add(actCancel);
            actAccept.Execute += (s, e) => Accept();
            actCancel.Execute += (s, e) => DialogResult = DialogResult.Cancel;
            BarcodeScanners.BarcodeScan += OnBarcodeScan;
        }

        public event EventHandler SelectActionExecute;

        public bool SelectReqired { get; set; } = true;

        public string LongDescription { get; set; }

        public string ShortDescription
        {
            get { return shortDescription; }
            set
            {
                shortDescription = value;
                hvShortDescription.InnerHtml = value;
                StretchShortDescription();
            }
        }

        /// <summary>The statement that gives the form's own info row for the field's value.</summary>
        protected virtual string InfoStatement { get { return null; } }

        protected virtual void StretchShortDescription() { }

        protected TextFieldButtonTextBox Field
        {
            get { return selectField; }
            set
            {
                selectField = value;
                selectField.Location = new Point(7, 24);
                selectField.Width = 226;
                selectField.Resolve = name => SetParameter(name);
                selectField.ValueChanged += (s, e) => info = selectField.Value == null || InfoStatement == null ? null : Connector.ToHashtableOrNull(Connector.ExecuteQuery(InfoStatement, name => SetParameter(name), null));
                pLayout.Controls.Add(selectField);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BarcodeScanners.Start();
            if (selectField == null) return;
            // What the user types replaces the value the field keeps from its last showing.
            selectField.Box.Focus();
            selectField.Box.SelectAll();
        }

        /// <summary>A scan fills the field of the form in front and accepts it, as typing and Enter do.</summary>
        private void OnBarcodeScan(object sender, BarcodeScannerEventArgs e)
        {
            if (selectField == null || !IsHandleCreated) return;
            BeginInvoke(new System.Action(() =>
            {
                if (Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Visible) != this || !selectField.Enabled) return;
                selectField.Box.Text = e.Data;
                Accept();
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) BarcodeScanners.BarcodeScan -= OnBarcodeScan;
            base.Dispose(disposing);
        }

        /// <summary>What Enter does.</summary>
        public void Accept()
        {
            if (CheckValue() && SelectActionExecute != null)
                SelectActionExecute(this, EventArgs.Empty);
        }

        protected virtual bool CheckValue()
        {
           
            if (selectField == null || !selectField.Enabled) return true;
            string typed = selectField.Box.Text.Trim();
            if (typed.Length == 0)
            {
                if (!SelectReqired) return true;
                Utils.ShowErrorMessage("Укажите значение: " + selectField.Caption);
                return false;
            }
            if (!selectField.Validate(typed))
            {
                Utils.ShowErrorMessage("Значение «" + typed + "» не найдено");
                selectField.Box.SelectAll();
                return false;
            }
            return true;
        }

        /// <summary>Empties the field (and, unless told otherwise, the description) for the next value.</summary>
        public void Clear(bool clearDescription = true)
        {
            if (selectField != null) selectField.Value = null;
            if (clearDescription) LongDescription = ShortDescription = null;
        }

        public override object AnswerOwn(object key)
        {
            var name = key as string;
            if (name == null) return null;
            if (selectField != null)
            {
                if (string.Equals(name, selectField.FieldName, StringComparison.OrdinalIgnoreCase)) return selectField.Value;
                object value = selectField.Row == null ? null : selectField.Row[name];
                if (value != null) return value;
            }
            return info == null ? null : info[name];
        }
    }

    public class SelStoragePlaceForm : SelBaseForm
    {
        public readonly TextFieldButtonTextBox tfbtbStoragePlaceId = new TextFieldButtonTextBox
        {
            Caption = "Место хранения", FieldName = "StoragePlaceValue",
            SelectSQL = "SelStoragePlaceForm_List", ValidatingSQL = "SelStoragePlaceForm_Validate"
        };

        public SelStoragePlaceForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters)
        {
            Caption = "Выбор места хранения";
            Field = tfbtbStoragePlaceId;
        }

        protected override string InfoStatement { get { return "StoragePlace_Info"; } }

        /// <summary>Shows the goods that the server holds in the chosen place.</summary>
        public void ShowGoodsInfo()
        {
            ShowGoods("StoragePlace_Goods", this);
        }

        internal static void ShowGoods(string statement, SelBaseForm form)
        {
            var goods = Connector.ExecuteQuery(statement, name => form.SetParameter(name), null);
            Utils.ShowInfoMessage(goods.Rows.Count == 0 ? "Товаров нет"
                : string.Join("\n", goods.Rows.Cast<DataRow>().Select(r => r[0] + ": " + r[1])));
        }
    }

    public class SelContainerForm : SelBaseForm
    {
        public readonly TextFieldButtonTextBox tfbtbContainer = new TextFieldButtonTextBox
        {
            Caption = "Тара", FieldName = "Container",
            SelectSQL = "SelContainerForm_List", ValidatingSQL = "SelContainerForm_Validate"
        };

        public SelContainerForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters)
        {
            Caption = "Выбор тары";
            Field = tfbtbContainer;
        }

        public string ContainerIdFieldName { get; set; } = "ContainerId";
        public string ContainerTypeFieldName { get; set; } = "ContainerType";

        protected override string InfoStatement { get { return "Container_Info"; } }

        public void ShowGoodsInfo()
        {
            SelStoragePlaceForm.ShowGoods("Container_Goods", this);
        }
    }

    public class SelDocForm : SelBaseForm
    {
        public readonly TextFieldButtonTextBox tfbtbDocId = new TextFieldButtonTextBox { Caption = "Документ", FieldName = "DocId" };

        public SelDocForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters)
        {
            Caption = "Выбор документа";
            Field = tfbtbDocId;
        }
    }

    /// <summary>A document form from parameters (CAPTION, SELECTSQL, VALIDATINGSQL, ISLOCAL):
    /// accepting a document runs STARTSTOREDPROCEDURE and then FINISHSTOREDPROCEDURE, if given,
    /// for it, and clears the form for the next document.</summary>
    public class ImportDocForm : SelDocForm
    {
        public ImportDocForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters)
        {
            Caption = (string)parameters["CAPTION"];
            IsLocal = true.Equals(parameters["ISLOCAL"]);
            tfbtbDocId.SelectSQL = (string)parameters["SELECTSQL"];
            tfbtbDocId.ValidatingSQL = (string)parameters["VALIDATINGSQL"];
            var procedures = new[] { parameters["STARTSTOREDPROCEDURE"], parameters["FINISHSTOREDPROCEDURE"] }.OfType<string>().ToArray();
            SelectActionExecute += (s, e) =>
            {
                var arguments = new Hashtable { { "DocId", tfbtbDocId.Value }, { "UserId", DataProcessor.UserId } };
                foreach (string procedure in procedures)
                {
                    var result = new SimpleSpCallResult { Parameters = Connector.ExecuteStoredProcedure(procedure, "result", new[] { 1 }, false, arguments, null, IsLocal) };
                    if (!DataProcessor.HandleSimpleSpCallResult(result, true)) return;
                }
                Clear();
            };
        }
    }

    public class ExportDocForm : ImportDocForm
    {
        public ExportDocForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters) { }
    }

    public class SelQuantityForm : SelBaseForm
    {
        public readonly QuantityBox nudQuantity = new QuantityBox { Location = new Point(7, 40), Width = 120 };

        public SelQuantityForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(ownerForm, caller, parameters)
        {
            Caption = "Количество";
            pLayout.Controls.Add(new Label { Text = "Количество", Location = new Point(7, 24), Size = new Size(226, 16) });
            pLayout.Controls.Add(nudQuantity);
        }

        public bool AllowZero { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            nudQuantity.Focus();
            nudQuantity.SelectAll();
        }

        protected override bool CheckValue()
        {
            double value = nudQuantity.Value;
            string error = double.IsNaN(value) ? "Укажите количество"
                : value < 0 || (value == 0 && !AllowZero) ? "Количество должно быть больше нуля"
                : value > nudQuantity.MaxValue ? "Количество больше допустимого: " + nudQuantity.MaxValue
                : null;
            if (error != null) Utils.ShowErrorMessage(error);
            return error == null;
        }

        public override object AnswerOwn(object key)
        {
            return "InputQuantity".Equals(key as string, StringComparison.OrdinalIgnoreCase) ? (object)(decimal)nudQuantity.Value : base.AnswerOwn(key);
        }
    }
}

namespace CybeZa.Forms
{
    /// <summary>A form listing the rows of SelectSQL; its parameters come from
    /// GetSelectSQLParametersEvent, then from the caller.</summary>
    public class SelectForm : Core.Form
    {
        protected readonly Components.Action actAccept = new Components.Action { Shortcut = Keys.Enter, Text = "Выбрать" };
        protected readonly DBDataGrid dbdgSelect = new DBDataGrid { Dock = DockStyle.Fill };

        public SelectForm(Core.Form ownerForm, IParameterable caller, Hashtable parameters) : base(caller)
        {
            var actClose = new Components.Action { Shortcut = Keys.Escape };
            actAccept.Execute += (s, e) => DialogResult = DialogResult.OK;
            actClose.Execute += (s, e) => DialogResult = DialogResult.Cancel;
            alMain.Actions.Add(actAccept);
            alMain.Actions.Add(actClose);
            pLayout.Controls.Add(dbdgSelect);
            pLayout.Controls.SetChildIndex(dbdgSelect, 0);
        }

        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();
        public string SelectSQL { get; set; }

        public event EventHandler<GetParametersEventArgs> GetSelectSQLParametersEvent;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var arguments = new GetParametersEventArgs();
            if (GetSelectSQLParametersEvent != null) GetSelectSQLParametersEvent(this, arguments);
            dbdgSelect.Bind(Connector.ExecuteQuery(SelectSQL, name => arguments.Parameters.ContainsKey(name) ? arguments.Parameters[name] : SetParameter(name), null), Columns);
        }
    }
}
