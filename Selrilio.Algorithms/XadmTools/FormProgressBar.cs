/*
 * Small progress window that only code can end: a caller shows it, updates its title and bar
 * position, and finishes with ForceClose. The FormClosing handler cancels user-initiated closes
 * until AllowClose is set. The constructor centers the window on the first open application form
 * when that form has a handle.
 */
using SelrilioFW;
using Selrilio.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Selrilio.Algorithms.XadmTools
{
    /// <summary>
    /// SELRILIO-25549 Документы конфигурации
    /// Вспомогательная форма для алгоритмов AlgorithmDocStateProp, AlgorithmDocStateAlg
    /// </summary>
    public class FormProgressBar : FormA
    {
        private ProgressBarControl progressBar;
        private System.ComponentModel.IContainer components = null;

        /// <summary>Конструктор формы</summary>
        public FormProgressBar()
        {
            InitializeComponent();
            // Starts locked: Alt+F4 and other user closes are cancelled until AllowClose becomes
            // true.
            AllowClose = false;
            Opacity = 1.0;
            // Replaces the designer's CenterParent by placing the window in the middle of
            // Application.OpenForms[0]; without such a form, or before its handle exists, the
            // designer position stays.
            Form mainform = (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
            if ((mainform != null) && (mainform.IsHandleCreated))
            {
                StartPosition = FormStartPosition.Manual;
                Left = mainform.Left + ((mainform.Width - Width) / 2);
                Top = mainform.Top + ((mainform.Height - Height) / 2);
            }
        }

        /// <summary>
        /// Закрытие формы через кнопку или Alt+F4
        /// </summary>
        public bool AllowClose { get; set; }

        /// <summary>
        /// Установить текст формы
        /// </summary>
        public void SetCaption(string caption)
        {
            Text = caption;
        }

        /// <summary>
        /// Установить текущее значение прогресса
        /// </summary>
        public void SetProgress(int progress)
        {
            // Position is not clamped here; the callers in this code pass values from 10 to 100.
            progressBar.Position = progress;
            // Refresh repaints at once, since the caller's work keeps the message loop from
            // running.
            progressBar.Refresh();
        }

        /// <summary>
        /// Разрешить закрытие формы
        /// </summary>
        public void ForceClose()
        {
            // Close() from code is also reported as UserClosing, so AllowClose must be set first
            // or the handler would cancel this close.
            AllowClose = true;
            Close();
        }

        private void FormProgressBar_FormClosing(object sender,
                                                 FormClosingEventArgs e)
        {
            // Closes for any other reason, such as application exit, are never blocked.
            if ((e.CloseReason == CloseReason.UserClosing) &&
                !AllowClose)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Releases the designer components container before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new DevExpress.XtraEditors.ProgressBarControl();
            ((System.ComponentModel.ISupportInitialize)(Controller)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Controller
            // 
            Controller.AppearancesBar.ItemsFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            Controller.LookAndFeel.SkinName = "Black";
            Controller.LookAndFeel.UseDefaultLookAndFeel = false;
            Controller.PropertiesBar.AllowLinkLighting = false;
            Controller.PropertiesBar.ScaleIcons = false;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(12, 15);
            this.progressBar.Name = "progressBar";
            this.progressBar.Properties.ShowTitle = true;
            this.progressBar.Properties.Step = 1;
            this.progressBar.Size = new System.Drawing.Size(276, 30);
            this.progressBar.TabIndex = 0;
            // 
            // FormProgressBar
            // 
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.ClientSize = new System.Drawing.Size(300, 56);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.LookAndFeel.SkinName = "Black";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgressBar";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormProgressBar";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProgressBar_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(Controller)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
