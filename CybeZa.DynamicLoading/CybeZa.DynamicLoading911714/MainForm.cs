/*
 * Collects up to three values, typed or scanned from a barcode, and sends them to a stored
 * procedure through Connector. The constructor hooks the scanner event and the focus events of the
 * three fields, and OnClosed unhooks the same handlers. The scanner runs while a field has focus,
 * and each scan fills the focused field and moves focus onward. The Enter shortcut or the cancel
 * menu item runs the send, which checks the reply's keys and types, may show a message depending
 * on a flag bit, then clears the fields. Escape or the close menu item closes the form.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using CybeZa.Common;
using CybeZa.Controls;
using CybeZa.Core;
using CybeZa.Database;
using CybeZa.Components;

namespace CybeZa.DynamicLoading911714
{
    /// <summary>
    /// lCaption, alMain, pbShowMenu, pLayout and pLayoutTop are used here but not declared in this
    /// class; the designer code below only sets them up.
    /// </summary>
    public class MainForm : CybeZa.Core.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu;
        private CybeZa.Components.Action commandClose;
        private CybeZa.Components.Action commandSendCancelRedeem;
        private CybeZa.Controls.TextBox tbManufacturer;
        private CybeZa.Controls.TextBox tbSpare;
        private CybeZa.Controls.TextBox tbIMEI;
        private MenuItem menuCancel;

        #region Constructors

        public MainForm()
        {
            // This must run before the handlers below are attached, because the text boxes are
            // created inside it and would still be null.
            InitializeComponent();

            BarcodeScanners.BarcodeScan += BarcodeScanners_BarcodeScan;
            tbManufacturer.GotFocus += TextBoxGotFocus;
            tbManufacturer.LostFocus += TextBoxLostFocus;
            tbSpare.GotFocus += TextBoxGotFocus;
            tbSpare.LostFocus += TextBoxLostFocus;
            tbIMEI.GotFocus += TextBoxGotFocus;
            tbIMEI.LostFocus += TextBoxLostFocus;
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // components owns the two Action objects, which were created with it, so disposing it
            // disposes them.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region VS Form Designer
        /// <summary>
        /// The fields get TabIndex 0, 1 and 2 in the order manufacturer, spare, IMEI, at y 40, 80
        /// and 120, each under a label 16 px higher. Scan handling follows this tab order when it
        /// moves focus. commandClose is bound to menuClose and Escape, and commandSendCancelRedeem
        /// to menuCancel and Enter. Both are added to alMain.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            mainMenu = new MainMenu();
            menuCancel = new MenuItem();
            tbManufacturer = new CybeZa.Controls.TextBox();
            tbSpare = new CybeZa.Controls.TextBox();
            tbIMEI = new CybeZa.Controls.TextBox();
            commandClose = new CybeZa.Components.Action(components);
            commandSendCancelRedeem = new CybeZa.Components.Action(components);
            MenuItem menuClose = new MenuItem();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            CybeZa.Components.ActionComponent actionComponent1 = new CybeZa.Components.ActionComponent(components);
            CybeZa.Components.ActionComponent actionComponent2 = new CybeZa.Components.ActionComponent(components);
            pLayout.SuspendLayout();
            pLayoutTop.SuspendLayout();
            SuspendLayout();
            // 
            // lCaption
            // 
            lCaption.Font = new System.Drawing.Font(ResourceStore.k(-1631902923), 9F, System.Drawing.FontStyle.Bold);
            lCaption.Text = ResourceStore.k(-1631902944);
            // 
            // alMain
            // 
            alMain.Actions.Add(commandClose);
            alMain.Actions.Add(commandSendCancelRedeem);
            // 
            // pbShowMenu
            // 
            pbShowMenu.BackColor = System.Drawing.Color.FromArgb(201, 220, 233);
            // 
            // pLayout
            // 
            pLayout.Controls.Add(label1);
            pLayout.Controls.Add(tbSpare);
            pLayout.Controls.Add(label3);
            pLayout.Controls.Add(tbIMEI);
            pLayout.Controls.Add(label4);
            pLayout.Controls.Add(tbManufacturer);
            pLayout.Controls.SetChildIndex(tbManufacturer, 0);
            pLayout.Controls.SetChildIndex(label4, 0);
            pLayout.Controls.SetChildIndex(tbIMEI, 0);
            pLayout.Controls.SetChildIndex(label3, 0);
            pLayout.Controls.SetChildIndex(tbSpare, 0);
            pLayout.Controls.SetChildIndex(label1, 0);
            pLayout.Controls.SetChildIndex(pLayoutTop, 0);
            // 
            // menuClose
            // 
            menuClose.Text = ResourceStore.k(-1631902851);
            // 
            // mainMenu
            // 
            mainMenu.MenuItems.Add(menuCancel);
            mainMenu.MenuItems.Add(menuClose);
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label1.Font = new System.Drawing.Font(ResourceStore.k(-1631902923), 8F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(7, 24);
            label1.Name = ResourceStore.k(-1631902868);
            label1.Size = new System.Drawing.Size(225, 13);
            label1.Text = ResourceStore.k(-1631902885);
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label3.Font = new System.Drawing.Font(ResourceStore.k(-1631902923), 8F, System.Drawing.FontStyle.Bold);
            label3.Location = new System.Drawing.Point(7, 64);
            label3.Name = ResourceStore.k(-1631902900);
            label3.Size = new System.Drawing.Size(225, 13);
            label3.Text = ResourceStore.k(-1631902789);
            // 
            // label4
            // 
            label4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label4.Font = new System.Drawing.Font(ResourceStore.k(-1631902923), 8F, System.Drawing.FontStyle.Bold);
            label4.Location = new System.Drawing.Point(7, 104);
            label4.Name = ResourceStore.k(-1631902804);
            label4.Size = new System.Drawing.Size(225, 13);
            label4.Text = ResourceStore.k(-1631902821);
            // 
            // menuCancel
            // 
            menuCancel.Text = ResourceStore.k(-1631902836);
            // 
            // tbManufacturer
            // 
            tbManufacturer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbManufacturer.Location = new System.Drawing.Point(7, 40);
            tbManufacturer.Name = ResourceStore.k(-1631902729);
            tbManufacturer.Size = new System.Drawing.Size(220, 21);
            tbManufacturer.TabIndex = 0;
            // 
            // tbSpare
            // 
            tbSpare.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbSpare.Location = new System.Drawing.Point(7, 80);
            tbSpare.Name = ResourceStore.k(-1631902746);
            tbSpare.Size = new System.Drawing.Size(220, 21);
            tbSpare.TabIndex = 1;
            // 
            // tbIMEI
            // 
            tbIMEI.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbIMEI.Location = new System.Drawing.Point(7, 120);
            tbIMEI.Name = ResourceStore.k(-1631902759);
            tbIMEI.Size = new System.Drawing.Size(220, 21);
            tbIMEI.TabIndex = 2;
            // 
            // commandClose
            // 
            actionComponent1.AddShortcutToText = false;
            actionComponent1.Component = menuClose;
            actionComponent1.FocusControlOnShortcut = false;
            actionComponent1.Tag = null;
            commandClose.ActionComponents.Add(actionComponent1);
            commandClose.Enabled = true;
            commandClose.Id = 10;
            commandClose.Shortcut = Keys.Escape;
            commandClose.Tag = null;
            commandClose.Text = ResourceStore.k(-1631902851);
            commandClose.Visible = true;
            commandClose.Execute += CommandClose_Execute;
            // 
            // commandSendCancelRedeem
            // 
            actionComponent2.AddShortcutToText = false;
            actionComponent2.Component = menuCancel;
            actionComponent2.FocusControlOnShortcut = false;
            actionComponent2.Tag = null;
            commandSendCancelRedeem.ActionComponents.Add(actionComponent2);
            commandSendCancelRedeem.Enabled = true;
            commandSendCancelRedeem.Id = 11;
            commandSendCancelRedeem.Shortcut = Keys.Enter;
            commandSendCancelRedeem.Tag = null;
            commandSendCancelRedeem.Text = ResourceStore.k(-1631902836);
            commandSendCancelRedeem.Visible = true;
            commandSendCancelRedeem.Execute += CommandSendCancelRedeem_Execute;
            // 
            // MainForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Caption = ResourceStore.k(-1631902944);
            ClientSize = new System.Drawing.Size(240, 268);
            Menu = mainMenu;
            Name = ResourceStore.k(-1631902776);
            Text = ResourceStore.k(-1631902944);
            pLayout.ResumeLayout(false);
            pLayoutTop.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        #region Events

        /// <summary>
        /// Each handler attached in the constructor is removed here in matching pairs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            tbManufacturer.GotFocus -= TextBoxGotFocus;
            tbManufacturer.LostFocus -= TextBoxLostFocus;
            tbSpare.GotFocus -= TextBoxGotFocus;
            tbSpare.LostFocus -= TextBoxLostFocus;
            tbIMEI.GotFocus -= TextBoxGotFocus;
            tbIMEI.LostFocus -= TextBoxLostFocus;
            // Unhooking the scanner event stops a closed form from receiving scans or staying
            // referenced by it.
            BarcodeScanners.BarcodeScan -= BarcodeScanners_BarcodeScan;
            
            base.OnClosed(e);
        }

        /// <summary>
        /// The scanner runs only while one of the three fields has focus.
        /// </summary>
        private void TextBoxLostFocus(object sender, EventArgs e)
        {
            // Moving focus between fields raises LostFocus on the old field before GotFocus on the
            // new one, so the scanner stops briefly and then restarts.
            BarcodeScanners.Stop();
        }

        private void TextBoxGotFocus(object sender, EventArgs e)
        {
            BarcodeScanners.Start(); 
            // The cast needs each of the three fields to be a System.Windows.Forms.TextBox; any
            // other sender would throw InvalidCastException.
            var textBox = (System.Windows.Forms.TextBox)sender;
            // Existing text is selected so that typing replaces it.
            if (!String.IsNullOrEmpty(textBox.Text))
                textBox.SelectAll();
        }

        private void BarcodeScanners_BarcodeScan(object sender, BarcodeScannerEventArgs e)
        {
            // Scan events may arrive on another thread, so they are re-entered on the UI thread
            // before any control is touched.
            if (InvokeRequired)
            {
                // Invoke blocks until the handler has run again on the UI thread, where
                // InvokeRequired is false.
                Invoke(new EventHandler<BarcodeScannerEventArgs>(BarcodeScanners_BarcodeScan), sender, e);
                return;
            }

            // Set text to text box and shift focus
            var focusControl = FocusedControl as System.Windows.Forms.TextBox;
            // When focus is not in a text box, the scan is dropped.
            if (focusControl != null)
            {
                // The scanned data replaces the field's text rather than being appended.
                focusControl.Text = e.Data;
                // This blocks the UI thread for 200 ms before focus is moved.
                Thread.Sleep(200);
                // Example: a scan into tbManufacturer ends with focus on tbSpare. A scan into
                // tbIMEI, with no selectable control after it and wrap set to false, sends focus
                // back to tbIMEI.
                bool result;
                // An exception from Focus is treated the same as a refusal.
                try { result = lCaption.Focus(); }
                catch { result = false; }
                // The scanned box gives up focus and SelectNextControl moves to the field after
                // it. If there is no next field, or the caption refused focus and the box lost it
                // anyway, focus returns to the scanned box.
                if ((result && !SelectNextControl(focusControl, true, true, true, false)) || (!result && !focusControl.Focused)) focusControl.Focus();
            }
        }

        #endregion

        #region Command handlers

        private void SendCancelRedeemOrder()
        {
            // Sending is refused only when all three fields are empty. One filled field is enough.
            if (String.IsNullOrEmpty(tbManufacturer.Text) && String.IsNullOrEmpty(tbSpare.Text) && String.IsNullOrEmpty(tbIMEI.Text))
            {
                Utils.ShowErrorMessage(ResourceStore.k(-1631903175));
                return;
            }

            // Empty fields are sent as empty strings. Add throws ArgumentException if two resource
            // keys resolve to the same string.
            var parameters = new Hashtable(3);
            parameters.Add(ResourceStore.k(-1631903134), tbManufacturer.Text);
            parameters.Add(ResourceStore.k(-1631903152), tbSpare.Text);
            parameters.Add(ResourceStore.k(-1631903138), tbIMEI.Text);

            // The wait cursor stays up for the whole blocking call.
            Cursor.Current = Cursors.WaitCursor;
            var resultConnector = Connector.ExecuteStoredProcedure(ResourceStore.k(-1631903156), ResourceStore.k(-1631903070), new int[1], true, parameters, null, IsLocal);
            Cursor.Current = Cursors.Default;
            // The parameters are no longer needed once the call has returned.
            parameters.Clear();

            // Check
            if (!Utils.CheckHashtableValueType(resultConnector, ResourceStore.k(-1631903087), typeof(bool)) || !Utils.CheckHashtableValueType(resultConnector, ResourceStore.k(-1631903070), typeof(int)))
            {
                // A missing result key, or one of the wrong type, counts as failure.
                if (resultConnector != null) resultConnector.Clear();
                Utils.ShowErrorMessage(ResourceStore.k(-1631903073));
            }
            else
            {
                // Show erros/info
                int flag = Convert.ToInt32(resultConnector[ResourceStore.k(-1631903070)]);
                // A message appears only when bit 1 of the flag is set. Otherwise the call ends
                // silently.
                if (Utils.IsBitSet(flag, 1))
                {
                    // Convert.ToString turns a missing or null value into an empty string, so it
                    // falls back to the generic text below.
                    var messageText = Convert.ToString(resultConnector[ResourceStore.k(-1631903012)]);
                    // The bool result chooses info or error display. An empty message falls back
                    // to the generic error text.
                    if ((bool)resultConnector[ResourceStore.k(-1631903087)])
                        Utils.ShowInfoMessage(String.IsNullOrEmpty(messageText) ? ResourceStore.k(-1631903073) : messageText);
                    else Utils.ShowErrorMessage(String.IsNullOrEmpty(messageText) ? ResourceStore.k(-1631903073) : messageText);
                }
                resultConnector.Clear();
            }

            // Refresh
            tbManufacturer.Text = tbSpare.Text = tbIMEI.Text = null;
            // The fields are cleared and focus returns to the first field after every attempt,
            // whether it succeeded or not.
            tbManufacturer.Focus();
        }
        private void CommandClose_Execute(object sender, EventArgs e)
        {
            // Closing raises OnClosed, which detaches the scanner and focus handlers.
            Close();
        }
        private void CommandSendCancelRedeem_Execute(object sender, EventArgs e)
        {
            // This runs for both the Enter shortcut and the cancel menu item.
            SendCancelRedeemOrder();
        }
        
        #endregion
    }
}
