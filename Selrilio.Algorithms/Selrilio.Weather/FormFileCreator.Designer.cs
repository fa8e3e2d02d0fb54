namespace Selrilio.Weather {
	using System;
	using System.Windows.Forms;

	partial class FormFileCreator {
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing) {
			// components owns the tooltip and the error provider and disposes of them with the
			// form.
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label labelMeteoServices;
			System.Windows.Forms.Label labelKladr;
			System.Windows.Forms.Label labelGeo;
			System.Windows.Forms.Label labelLocateCode;
			System.Windows.Forms.Label labelId;
			this.checkBoxUseCurDB = new System.Windows.Forms.CheckBox();
			this.editKladr = new System.Windows.Forms.TextBox();
			this.editCsvPath = new System.Windows.Forms.TextBox();
			this.checkBoxCsv = new System.Windows.Forms.CheckBox();
			this.btnCreate = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.editPlaceCode = new System.Windows.Forms.TextBox();
			this.btnBrowseCsv = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnMeteoSvc = new System.Windows.Forms.Button();
			this.btnGeolocation = new System.Windows.Forms.Button();
			this.editMeteoCode = new System.Windows.Forms.TextBox();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			labelMeteoServices = new System.Windows.Forms.Label();
			labelKladr = new System.Windows.Forms.Label();
			labelGeo = new System.Windows.Forms.Label();
			labelLocateCode = new System.Windows.Forms.Label();
			labelId = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// labelMeteoServices
			// 
			labelMeteoServices.AutoSize = true;
			labelMeteoServices.Location = new System.Drawing.Point(17, 25);
			labelMeteoServices.Name = "label1";
			labelMeteoServices.Size = new System.Drawing.Size(76, 13);
			labelMeteoServices.TabIndex = 0;
			labelMeteoServices.Text = "Метеослужба";
			// 
			// labelKladr
			// 
			labelKladr.AutoSize = true;
			labelKladr.Location = new System.Drawing.Point(17, 81);
			labelKladr.Name = "label2";
			labelKladr.Size = new System.Drawing.Size(82, 13);
			labelKladr.TabIndex = 0;
			labelKladr.Text = "Код по КЛАДР";
			// 
			// labelGeo
			// 
			labelGeo.AutoSize = true;
			labelGeo.Location = new System.Drawing.Point(17, 54);
			labelGeo.Name = "label3";
			labelGeo.Size = new System.Drawing.Size(66, 13);
			labelGeo.TabIndex = 0;
			labelGeo.Text = "Геопонятие";
			// 
			// labelLocateCode
			// 
			labelLocateCode.AutoSize = true;
			labelLocateCode.Location = new System.Drawing.Point(248, 54);
			labelLocateCode.Name = "label4";
			labelLocateCode.Size = new System.Drawing.Size(45, 13);
			labelLocateCode.TabIndex = 0;
			labelLocateCode.Text = "Код НП";
			// 
			// labelId
			// 
			labelId.AutoSize = true;
			labelId.Location = new System.Drawing.Point(248, 25);
			labelId.Name = "labelID";
			labelId.Size = new System.Drawing.Size(68, 13);
			labelId.TabIndex = 0;
			labelId.Text = "Код службы";
			// 
			// checkBoxUseCurDB
			// 
			this.checkBoxUseCurDB.AutoSize = true;
			this.checkBoxUseCurDB.Location = new System.Drawing.Point(17, 179);
			this.checkBoxUseCurDB.Name = "checkBoxUseCurDB";
			this.checkBoxUseCurDB.Size = new System.Drawing.Size(260, 17);
			this.checkBoxUseCurDB.TabIndex = 1;
			this.checkBoxUseCurDB.TabStop = false;
			this.checkBoxUseCurDB.Text = "(Неисп)Импортировать данные в текущую БД";
			this.checkBoxUseCurDB.UseVisualStyleBackColor = true;
			this.checkBoxUseCurDB.Visible = false;
			// 
			// editKladr
			// 
			this.editKladr.Location = new System.Drawing.Point(105, 78);
			this.editKladr.MaxLength = 100;
			this.editKladr.Name = "editKladr";
			this.editKladr.Size = new System.Drawing.Size(267, 20);
			this.editKladr.TabIndex = 2;
			// 
			// editCsvPath
			// 
			this.editCsvPath.Enabled = false;
			this.editCsvPath.Location = new System.Drawing.Point(20, 130);
			this.editCsvPath.Name = "editCsvPath";
			this.editCsvPath.Size = new System.Drawing.Size(322, 20);
			this.editCsvPath.TabIndex = 4;
			this.editCsvPath.DoubleClick += new System.EventHandler(this.editCsvPath_DoubleClick);
			this.editCsvPath.Validated += new System.EventHandler(this.editCsvPath_Validated);
			// 
			// checkBoxCsv
			// 
			this.checkBoxCsv.AutoSize = true;
			this.checkBoxCsv.Location = new System.Drawing.Point(20, 107);
			this.checkBoxCsv.Name = "checkBoxCsv";
			this.checkBoxCsv.Size = new System.Drawing.Size(169, 17);
			this.checkBoxCsv.TabIndex = 3;
			this.checkBoxCsv.Text = "Загрузить данные из файла";
			this.checkBoxCsv.UseVisualStyleBackColor = true;
			this.checkBoxCsv.CheckedChanged += new System.EventHandler(this.checkBoxCsv_CheckedChanged);
			// 
			// btnCreate
			// 
			this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCreate.Location = new System.Drawing.Point(116, 217);
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.Size = new System.Drawing.Size(150, 23);
			this.btnCreate.TabIndex = 6;
			this.btnCreate.Text = "Создать файл настроек";
			this.btnCreate.UseVisualStyleBackColor = true;
			this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(272, 217);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Отмена";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// editPlaceCode
			// 
			this.editPlaceCode.Location = new System.Drawing.Point(322, 51);
			this.editPlaceCode.Name = "editPlaceCode";
			this.editPlaceCode.ReadOnly = true;
			this.editPlaceCode.Size = new System.Drawing.Size(50, 20);
			this.editPlaceCode.TabIndex = 2;
			this.editPlaceCode.TabStop = false;
			// 
			// btnBrowseCsv
			// 
			this.btnBrowseCsv.Enabled = false;
			this.btnBrowseCsv.Location = new System.Drawing.Point(348, 128);
			this.btnBrowseCsv.Name = "btnBrowseCsv";
			this.btnBrowseCsv.Size = new System.Drawing.Size(24, 23);
			this.btnBrowseCsv.TabIndex = 5;
			this.btnBrowseCsv.Text = "...";
			this.toolTip.SetToolTip(this.btnBrowseCsv, "Выбрать файл с фактическими данными");
			this.btnBrowseCsv.UseVisualStyleBackColor = true;
			this.btnBrowseCsv.Click += new System.EventHandler(this.btnBrowseCsv_Click);
			// 
			// btnMeteoSvc
			// 
			this.btnMeteoSvc.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnMeteoSvc.ImageIndex = 1227;
			this.btnMeteoSvc.Location = new System.Drawing.Point(105, 20);
			this.btnMeteoSvc.Name = "btnMeteoSvc";
			this.btnMeteoSvc.Size = new System.Drawing.Size(137, 23);
			this.btnMeteoSvc.TabIndex = 0;
			this.btnMeteoSvc.Text = "--Выберите--";
			this.btnMeteoSvc.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.btnMeteoSvc, "Справочник \'Источники информации о погоде\'");
			this.btnMeteoSvc.UseVisualStyleBackColor = true;
			this.btnMeteoSvc.Click += new System.EventHandler(this.btnMeteoSvc_Click);
			// 
			// btnGeolocation
			// 
			this.btnGeolocation.Enabled = false;
			this.btnGeolocation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnGeolocation.ImageIndex = 1232;
			this.btnGeolocation.Location = new System.Drawing.Point(105, 49);
			this.btnGeolocation.Name = "btnGeolocation";
			this.btnGeolocation.Size = new System.Drawing.Size(137, 23);
			this.btnGeolocation.TabIndex = 1;
			this.btnGeolocation.Text = "--Выберите--";
			this.btnGeolocation.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.btnGeolocation, "Справочник \'Геопонятия\'");
			this.btnGeolocation.UseVisualStyleBackColor = true;
			this.btnGeolocation.Click += new System.EventHandler(this.btnGeolocation_Click);
			// 
			// editMeteoCode
			// 
			this.editMeteoCode.Location = new System.Drawing.Point(322, 22);
			this.editMeteoCode.Name = "editMeteoCode";
			this.editMeteoCode.ReadOnly = true;
			this.editMeteoCode.Size = new System.Drawing.Size(50, 20);
			this.editMeteoCode.TabIndex = 2;
			this.editMeteoCode.TabStop = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// FormFileCreator
			// 
			this.AcceptButton = this.btnCreate;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 252);
			this.Controls.Add(this.btnGeolocation);
			this.Controls.Add(this.btnMeteoSvc);
			this.Controls.Add(this.btnBrowseCsv);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnCreate);
			this.Controls.Add(this.checkBoxCsv);
			this.Controls.Add(this.editMeteoCode);
			this.Controls.Add(this.editPlaceCode);
			this.Controls.Add(this.editCsvPath);
			this.Controls.Add(this.editKladr);
			this.Controls.Add(this.checkBoxUseCurDB);
			this.Controls.Add(labelLocateCode);
			this.Controls.Add(labelGeo);
			this.Controls.Add(labelKladr);
			this.Controls.Add(labelId);
			this.Controls.Add(labelMeteoServices);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFileCreator";
			this.RestoreForm = true;
			this.Text = "Настройки Selrilio.Weather";
			this.Load += new System.EventHandler(this.FormFileCreator_Load);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// checkBoxUseCurDB is hidden, so its Checked state stays at its default unless it is
		/// changed in code.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxUseCurDB;
		private System.Windows.Forms.TextBox editKladr;
		private System.Windows.Forms.TextBox editCsvPath;
		private System.Windows.Forms.CheckBox checkBoxCsv;
		private System.Windows.Forms.Button btnCreate;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TextBox editPlaceCode;
		private System.Windows.Forms.Button btnBrowseCsv;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// The Tag holds the selected directory id as a long, or null when nothing is selected.
		/// </summary>
		private System.Windows.Forms.Button btnMeteoSvc;
		private System.Windows.Forms.Button btnGeolocation;
		private System.Windows.Forms.TextBox editMeteoCode;
		private System.Windows.Forms.ErrorProvider errorProvider;
	}
}
