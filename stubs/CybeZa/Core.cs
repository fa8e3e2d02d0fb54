// Stand-in for the terminal client's algorithm framework (CybeZa.Core): IParameterable, the base
// of the plug-in algorithms (OnlineAlgorithm, FixTaskWorksAlgorithm) and the base terminal form.
// Called members only.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using CybeZa.AppliedForms;
using CybeZa.Common;
using CybeZa.Components;
using CybeZa.Database;
using CybeZa.Database.Adapters;

namespace CybeZa.Core
{
    /// <summary>Something that answers parameters by key: an algorithm, a form.</summary>
    public interface IParameterable
    {
        Hashtable SetParameters();
        object SetParameter(object Key);
        void InputParameter(object Key, object Value);
        void InputParameters(Hashtable Parameters);
    }

    /// <summary>The base of an algorithm the terminal client creates by class name with
    /// (caller, parameters), then calls Execute() and Dispose().</summary>
    public class OnlineAlgorithm : IParameterable, IDisposable
    {
        protected readonly IParameterable _Caller;
        protected readonly Hashtable _Parameters;
        protected readonly bool _IsLocal;
        protected readonly FormPool _FormPool;

        public OnlineAlgorithm(IParameterable caller, Hashtable parameters)
        {
            _Caller = caller;
            _Parameters = parameters ?? new Hashtable();
            _IsLocal = true.Equals(_Parameters["ISLOCAL"]);
            _FormPool = new FormPool(this, true);
        }

        public bool IsLocal { get { return _IsLocal; } }

        public virtual object Execute() { return null; }

        /// <summary>Answers from the pooled forms, then the algorithm's parameters, then the caller.</summary>
        protected virtual object SetParameter(object key)
        {
            return _FormPool.SetParameter(key) ?? _Parameters[key] ?? (_Caller == null ? null : _Caller.SetParameter(key));
        }

        /// <summary>Builds a form with this algorithm as its caller and keeps it in _FormPool.</summary>
        protected T CreateForm<T>(string formName = null, string description = null) where T : Form
        {
            T form = _FormPool.CreateForm<T>(null);
            if (!string.IsNullOrEmpty(formName)) form.Name = formName;
            form.IsLocal = IsLocal;
            return form;
        }

        Hashtable IParameterable.SetParameters() { return _Parameters; }
        object IParameterable.SetParameter(object key) { return SetParameter(key); }
        void IParameterable.InputParameter(object key, object value) { _Parameters[key] = value; }
        void IParameterable.InputParameters(Hashtable parameters) { foreach (DictionaryEntry entry in parameters) _Parameters[entry.Key] = entry.Value; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) _FormPool.Dispose();
        }
    }

    /// <summary>An algorithm working on a document: the document form comes first; accepting a
    /// document sets _did, calls OnDocumentAccepted (the next forms) and then DocAfterFinishWork,
    /// whose result decides whether the form is cleared for the next document.</summary>
    public class FixTaskWorksAlgorithm : OnlineAlgorithm
    {
        protected int _did;
        private SelDocForm selDocForm;

        public FixTaskWorksAlgorithm(IParameterable caller, Hashtable parameters) : base(caller, parameters) { }

        protected SelDocForm _SelDocForm
        {
            get
            {
                if (selDocForm == null) InitSelDocForm();
                return selDocForm;
            }
        }

        protected virtual void InitSelDocForm()
        {
            InitSelDocForm("Выбор документа", null, null, null);
        }

        protected void InitSelDocForm(string caption, string description, string selectSql, string validatingSql)
        {
            var form = CreateForm<SelDocForm>();
            form.Caption = caption;
            form.LongDescription = form.ShortDescription = description;
            form.tfbtbDocId.SelectSQL = selectSql;
            form.tfbtbDocId.ValidatingSQL = validatingSql;
            form.SelectActionExecute += DocumentAccepted;
            selDocForm = form;
        }

        protected void InitSelDocForm(string caption, string description, string selectSql, string validatingSql, string algorithmName)
        {
            InitSelDocForm(caption, description, selectSql, validatingSql);
            selDocForm.Text = algorithmName;
        }

        private void DocumentAccepted(object sender, EventArgs e)
        {
            _did = Utils.ToInt32(selDocForm.tfbtbDocId.Value);
            OnDocumentAccepted();
            if (DocAfterFinishWork())
                selDocForm.Clear();
        }

        protected virtual void OnDocumentAccepted() { }

        protected virtual bool DocAfterFinishWork() { return true; }

        /// <summary>Records on the server that the user starts work on the document.</summary>
        protected bool DocStartWork()
        {
            var parameters = new Hashtable { { "DocId", _did }, { "UserId", DataProcessor.UserId } };
            var result = new SimpleSpCallResult { Parameters = Connector.ExecuteStoredProcedure("FixTaskWorks_DocStartWork", "result", new[] { 1 }, false, parameters, null, IsLocal) };
            return DataProcessor.HandleSimpleSpCallResult(result);
        }

        public override object Execute()
        {
            _SelDocForm.ShowDialog();
            return null;
        }
    }

    /// <summary>The terminal's form: a caption strip (pLayoutTop with lCaption and the menu
    /// picture) over the layout panel; the actions of alMain run on their shortcut keys.</summary>
    public class Form : System.Windows.Forms.Form, IParameterable
    {
        protected readonly Label lCaption;
        protected readonly ActionList alMain = new ActionList();
        protected readonly PictureBox pbShowMenu;
        protected readonly Panel pLayout;
        protected readonly Panel pLayoutTop;
        protected readonly IParameterable Caller;

        public Form() : this(null) { }

        protected Form(IParameterable caller)
        {
            Caller = caller;
            ClientSize = new System.Drawing.Size(240, 268);
            StartPosition = FormStartPosition.CenterScreen;
            pLayout = new Panel { Dock = DockStyle.Fill };
            pLayoutTop = new Panel { Dock = DockStyle.Top, Height = 20 };
            lCaption = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            pbShowMenu = new PictureBox { Dock = DockStyle.Right, Width = 20 };
            pLayoutTop.Controls.Add(lCaption);
            pLayoutTop.Controls.Add(pbShowMenu);
            pLayout.Controls.Add(pLayoutTop);
            Controls.Add(pLayout);
        }

        public bool IsLocal { get; set; }

        public string Caption
        {
            get { return lCaption.Text; }
            set { lCaption.Text = value; Text = value; }
        }

        /// <summary>The innermost control that has the focus.</summary>
        public Control FocusedControl
        {
            get
            {
                Control control = ActiveControl;
                while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
                    control = ((ContainerControl)control).ActiveControl;
                return control;
            }
        }

        private bool activated;

        protected override void OnActivated(EventArgs e)
        {
            activated = true;
            base.OnActivated(e);
        }

        /// <summary>A shown terminal form is the active one; without a window manager (Xvfb)
        /// Mono never activates it, so Activated is raised here when it has not come.</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!activated) OnActivated(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var action = alMain.Actions.FirstOrDefault(a => a.Enabled && a.Shortcut == keyData);
            if (action != null)
            {
                action.Run();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>What the form itself knows of the key; null when nothing.</summary>
        public virtual object AnswerOwn(object key) { return null; }

        public object SetParameter(object Key)
        {
            return AnswerOwn(Key) ?? (Caller == null ? null : Caller.SetParameter(Key));
        }

        public Hashtable SetParameters() { return null; }
        public void InputParameter(object Key, object Value) { }
        public void InputParameters(Hashtable Parameters) { }
    }
}
