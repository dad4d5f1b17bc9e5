namespace TouchSeries_O2OAPI_ServiceStack.UserControl
{
    partial class ucConfigInfo
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.tb_CustomerName = new DevExpress.XtraEditors.TextEdit();
            this.tb_SolutionProvider = new DevExpress.XtraEditors.TextEdit();
            this.tb_ConnectionString = new DevExpress.XtraEditors.TextEdit();
            this.tb_AppDic = new DevExpress.XtraEditors.TextEdit();
            this.tb_WebApiUrl = new DevExpress.XtraEditors.TextEdit();
            this.tb_DatabaseName = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.LCI_CustomerName = new DevExpress.XtraLayout.LayoutControlItem();
            this.LCI_SolutionProvider = new DevExpress.XtraLayout.LayoutControlItem();
            this.LCI_ConnectionString = new DevExpress.XtraLayout.LayoutControlItem();
            this.LCI_ApplicationDirectory = new DevExpress.XtraLayout.LayoutControlItem();
            this.LCI_DatabaseName2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.LCI_DatabaseName = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_CustomerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_SolutionProvider.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_ConnectionString.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_AppDic.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_WebApiUrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_DatabaseName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_CustomerName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_SolutionProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_ConnectionString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_ApplicationDirectory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_DatabaseName2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_DatabaseName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.tb_CustomerName);
            this.layoutControl1.Controls.Add(this.tb_SolutionProvider);
            this.layoutControl1.Controls.Add(this.tb_ConnectionString);
            this.layoutControl1.Controls.Add(this.tb_AppDic);
            this.layoutControl1.Controls.Add(this.tb_WebApiUrl);
            this.layoutControl1.Controls.Add(this.tb_DatabaseName);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(678, 344);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // tb_CustomerName
            // 
            this.tb_CustomerName.Location = new System.Drawing.Point(132, 20);
            this.tb_CustomerName.Name = "tb_CustomerName";
            this.tb_CustomerName.Size = new System.Drawing.Size(534, 22);
            this.tb_CustomerName.StyleController = this.layoutControl1;
            this.tb_CustomerName.TabIndex = 4;
            // 
            // tb_SolutionProvider
            // 
            this.tb_SolutionProvider.Location = new System.Drawing.Point(132, 62);
            this.tb_SolutionProvider.Name = "tb_SolutionProvider";
            this.tb_SolutionProvider.Size = new System.Drawing.Size(534, 22);
            this.tb_SolutionProvider.StyleController = this.layoutControl1;
            this.tb_SolutionProvider.TabIndex = 4;
            // 
            // tb_ConnectionString
            // 
            this.tb_ConnectionString.Location = new System.Drawing.Point(132, 146);
            this.tb_ConnectionString.Name = "tb_ConnectionString";
            this.tb_ConnectionString.Size = new System.Drawing.Size(534, 22);
            this.tb_ConnectionString.StyleController = this.layoutControl1;
            this.tb_ConnectionString.TabIndex = 4;
            // 
            // tb_AppDic
            // 
            this.tb_AppDic.Location = new System.Drawing.Point(132, 188);
            this.tb_AppDic.Name = "tb_AppDic";
            this.tb_AppDic.Size = new System.Drawing.Size(534, 22);
            this.tb_AppDic.StyleController = this.layoutControl1;
            this.tb_AppDic.TabIndex = 4;
            // 
            // tb_WebApiUrl
            // 
            this.tb_WebApiUrl.Location = new System.Drawing.Point(132, 230);
            this.tb_WebApiUrl.Name = "tb_WebApiUrl";
            this.tb_WebApiUrl.Size = new System.Drawing.Size(534, 22);
            this.tb_WebApiUrl.StyleController = this.layoutControl1;
            this.tb_WebApiUrl.TabIndex = 4;
            // 
            // tb_DatabaseName
            // 
            this.tb_DatabaseName.Location = new System.Drawing.Point(132, 104);
            this.tb_DatabaseName.Name = "tb_DatabaseName";
            this.tb_DatabaseName.Size = new System.Drawing.Size(534, 22);
            this.tb_DatabaseName.StyleController = this.layoutControl1;
            this.tb_DatabaseName.TabIndex = 4;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.LCI_CustomerName,
            this.LCI_SolutionProvider,
            this.LCI_ConnectionString,
            this.LCI_ApplicationDirectory,
            this.LCI_DatabaseName2,
            this.emptySpaceItem1,
            this.LCI_DatabaseName,
            this.simpleLabelItem1});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(678, 344);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // LCI_CustomerName
            // 
            this.LCI_CustomerName.Control = this.tb_CustomerName;
            this.LCI_CustomerName.Location = new System.Drawing.Point(0, 0);
            this.LCI_CustomerName.Name = "LCI_CustomerName";
            this.LCI_CustomerName.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_CustomerName.Size = new System.Drawing.Size(658, 42);
            this.LCI_CustomerName.Text = "Customer Name";
            this.LCI_CustomerName.TextSize = new System.Drawing.Size(117, 16);
            // 
            // LCI_SolutionProvider
            // 
            this.LCI_SolutionProvider.Control = this.tb_SolutionProvider;
            this.LCI_SolutionProvider.CustomizationFormText = "layoutControlItem1";
            this.LCI_SolutionProvider.Location = new System.Drawing.Point(0, 42);
            this.LCI_SolutionProvider.Name = "LCI_SolutionProvider";
            this.LCI_SolutionProvider.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_SolutionProvider.Size = new System.Drawing.Size(658, 42);
            this.LCI_SolutionProvider.Text = "Solution Provider";
            this.LCI_SolutionProvider.TextSize = new System.Drawing.Size(117, 16);
            // 
            // LCI_ConnectionString
            // 
            this.LCI_ConnectionString.Control = this.tb_ConnectionString;
            this.LCI_ConnectionString.CustomizationFormText = "Connection String";
            this.LCI_ConnectionString.Location = new System.Drawing.Point(0, 126);
            this.LCI_ConnectionString.Name = "LCI_ConnectionString";
            this.LCI_ConnectionString.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_ConnectionString.Size = new System.Drawing.Size(658, 42);
            this.LCI_ConnectionString.Text = "Connection String";
            this.LCI_ConnectionString.TextSize = new System.Drawing.Size(117, 16);
            // 
            // LCI_ApplicationDirectory
            // 
            this.LCI_ApplicationDirectory.Control = this.tb_AppDic;
            this.LCI_ApplicationDirectory.CustomizationFormText = "layoutControlItem1";
            this.LCI_ApplicationDirectory.Location = new System.Drawing.Point(0, 168);
            this.LCI_ApplicationDirectory.Name = "LCI_ApplicationDirectory";
            this.LCI_ApplicationDirectory.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_ApplicationDirectory.Size = new System.Drawing.Size(658, 42);
            this.LCI_ApplicationDirectory.Text = "Application Directory";
            this.LCI_ApplicationDirectory.TextSize = new System.Drawing.Size(117, 16);
            // 
            // LCI_DatabaseName2
            // 
            this.LCI_DatabaseName2.Control = this.tb_WebApiUrl;
            this.LCI_DatabaseName2.CustomizationFormText = "layoutControlItem1";
            this.LCI_DatabaseName2.Location = new System.Drawing.Point(0, 210);
            this.LCI_DatabaseName2.Name = "LCI_DatabaseName2";
            this.LCI_DatabaseName2.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_DatabaseName2.Size = new System.Drawing.Size(658, 42);
            this.LCI_DatabaseName2.Text = "Web API URL";
            this.LCI_DatabaseName2.TextSize = new System.Drawing.Size(117, 16);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 272);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(658, 52);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // LCI_DatabaseName
            // 
            this.LCI_DatabaseName.Control = this.tb_DatabaseName;
            this.LCI_DatabaseName.CustomizationFormText = "layoutControlItem1";
            this.LCI_DatabaseName.Location = new System.Drawing.Point(0, 84);
            this.LCI_DatabaseName.Name = "LCI_DatabaseName";
            this.LCI_DatabaseName.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 10);
            this.LCI_DatabaseName.Size = new System.Drawing.Size(658, 42);
            this.LCI_DatabaseName.Text = "Database Name";
            this.LCI_DatabaseName.TextSize = new System.Drawing.Size(117, 16);
            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.Location = new System.Drawing.Point(0, 252);
            this.simpleLabelItem1.MaxSize = new System.Drawing.Size(134, 20);
            this.simpleLabelItem1.MinSize = new System.Drawing.Size(134, 20);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new System.Drawing.Size(658, 20);
            this.simpleLabelItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.simpleLabelItem1.Text = "* To access Web API from external device, please use external IP  + port to access" +
    ".";
            this.simpleLabelItem1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.simpleLabelItem1.TextSize = new System.Drawing.Size(481, 16);
            // 
            // ucConfigInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "ucConfigInfo";
            this.Size = new System.Drawing.Size(678, 344);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tb_CustomerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_SolutionProvider.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_ConnectionString.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_AppDic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_WebApiUrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_DatabaseName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_CustomerName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_SolutionProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_ConnectionString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_ApplicationDirectory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_DatabaseName2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCI_DatabaseName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        public DevExpress.XtraEditors.TextEdit tb_CustomerName;
        public DevExpress.XtraEditors.TextEdit tb_SolutionProvider;
        private DevExpress.XtraLayout.LayoutControlItem LCI_CustomerName;
        private DevExpress.XtraLayout.LayoutControlItem LCI_SolutionProvider;
        public DevExpress.XtraEditors.TextEdit tb_ConnectionString;
        private DevExpress.XtraLayout.LayoutControlItem LCI_ConnectionString;
        public DevExpress.XtraEditors.TextEdit tb_AppDic;
        public DevExpress.XtraEditors.TextEdit tb_WebApiUrl;
        private DevExpress.XtraLayout.LayoutControlItem LCI_ApplicationDirectory;
        private DevExpress.XtraLayout.LayoutControlItem LCI_DatabaseName2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        public DevExpress.XtraEditors.TextEdit tb_DatabaseName;
        private DevExpress.XtraLayout.LayoutControlItem LCI_DatabaseName;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;


    }
}
