namespace TouchSeries_O2OAPI_ServiceStack
    {
    partial class ConfigurationSetupForm
        {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose ( bool disposing )
            {
            if ( disposing && ( components != null ) )
                {
                components.Dispose ( );
                }
            base.Dispose ( disposing );
            }

        #region Windows Form Designer generated code

        private void InitializeComponent ( )
            {
            this.components = new System.ComponentModel.Container ( );
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl ( );
            this.btn_Save = new DevExpress.XtraEditors.SimpleButton ( );
            this.btn_Exit = new DevExpress.XtraEditors.SimpleButton ( );
            this.tb_CustomerName = new DevExpress.XtraEditors.TextEdit ( );
            this.tb_SolutionProvider = new DevExpress.XtraEditors.TextEdit ( );
            this.tb_ConnectionString = new DevExpress.XtraEditors.TextEdit ( );
            this.tb_PortNumber = new DevExpress.XtraEditors.TextEdit ( );
            this.tb_ExternalIP = new DevExpress.XtraEditors.TextEdit ( );
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup ( );
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup ( );
            this.LCI_CustomerName = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.LCI_SolutionProvider = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.LCI_ConnectionString = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.LCI_DatabaseName2 = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem ( );
            this.LCI_ExternalIP = new DevExpress.XtraLayout.LayoutControlItem ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControl1 ) ).BeginInit ( );
            this.layoutControl1.SuspendLayout ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_CustomerName.Properties ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_SolutionProvider.Properties ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_ConnectionString.Properties ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_PortNumber.Properties ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_ExternalIP.Properties ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlGroup1 ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.Root ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_CustomerName ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_SolutionProvider ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_ConnectionString ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_DatabaseName2 ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlItem1 ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlItem2 ) ).BeginInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_ExternalIP ) ).BeginInit ( );
            this.SuspendLayout ( );
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add ( this.btn_Save );
            this.layoutControl1.Controls.Add ( this.btn_Exit );
            this.layoutControl1.Controls.Add ( this.tb_CustomerName );
            this.layoutControl1.Controls.Add ( this.tb_SolutionProvider );
            this.layoutControl1.Controls.Add ( this.tb_ConnectionString );
            this.layoutControl1.Controls.Add ( this.tb_PortNumber );
            this.layoutControl1.Controls.Add ( this.tb_ExternalIP );
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point ( 0 , 0 );
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size ( 922 , 300 );
            this.layoutControl1.TabIndex = 1;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btn_Save
            // 
            this.btn_Save.Appearance.Font = new System.Drawing.Font ( "Tahoma" , 12F );
            this.btn_Save.Appearance.Options.UseFont = true;
            this.btn_Save.Location = new System.Drawing.Point ( 40 , 232 );
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size ( 400 , 31 );
            this.btn_Save.StyleController = this.layoutControl1;
            this.btn_Save.TabIndex = 4;
            this.btn_Save.Text = "Save";
            this.btn_Save.Click += new System.EventHandler ( this.btn_Save_Click );
            // 
            // btn_Exit
            // 
            this.btn_Exit.Appearance.Font = new System.Drawing.Font ( "Tahoma" , 12F );
            this.btn_Exit.Appearance.Options.UseFont = true;
            this.btn_Exit.Location = new System.Drawing.Point ( 480 , 232 );
            this.btn_Exit.Name = "btn_Exit";
            this.btn_Exit.Size = new System.Drawing.Size ( 402 , 31 );
            this.btn_Exit.StyleController = this.layoutControl1;
            this.btn_Exit.TabIndex = 5;
            this.btn_Exit.Text = "Exit";
            this.btn_Exit.Click += new System.EventHandler ( this.btn_Exit_Click );
            // 
            // tb_CustomerName
            // 
            this.tb_CustomerName.Location = new System.Drawing.Point ( 203 , 30 );
            this.tb_CustomerName.Name = "tb_CustomerName";
            this.tb_CustomerName.Size = new System.Drawing.Size ( 697 , 22 );
            this.tb_CustomerName.StyleController = this.layoutControl1;
            this.tb_CustomerName.TabIndex = 4;
            // 
            // tb_SolutionProvider
            // 
            this.tb_SolutionProvider.Location = new System.Drawing.Point ( 203 , 72 );
            this.tb_SolutionProvider.Name = "tb_SolutionProvider";
            this.tb_SolutionProvider.Size = new System.Drawing.Size ( 697 , 22 );
            this.tb_SolutionProvider.StyleController = this.layoutControl1;
            this.tb_SolutionProvider.TabIndex = 4;
            // 
            // tb_ConnectionString
            // 
            this.tb_ConnectionString.Location = new System.Drawing.Point ( 203 , 114 );
            this.tb_ConnectionString.Name = "tb_ConnectionString";
            this.tb_ConnectionString.Size = new System.Drawing.Size ( 697 , 22 );
            this.tb_ConnectionString.StyleController = this.layoutControl1;
            this.tb_ConnectionString.TabIndex = 4;
            // 
            // tb_PortNumber
            // 
            this.tb_PortNumber.Location = new System.Drawing.Point ( 203 , 156 );
            this.tb_PortNumber.Name = "tb_PortNumber";
            this.tb_PortNumber.Size = new System.Drawing.Size ( 697 , 22 );
            this.tb_PortNumber.StyleController = this.layoutControl1;
            this.tb_PortNumber.TabIndex = 4;
            // 
            // tb_ExternalIP
            // 
            this.tb_ExternalIP.Location = new System.Drawing.Point ( 203 , 198 );
            this.tb_ExternalIP.Name = "tb_ExternalIP";
            this.tb_ExternalIP.Size = new System.Drawing.Size ( 697 , 22 );
            this.tb_ExternalIP.StyleController = this.layoutControl1;
            this.tb_ExternalIP.TabIndex = 4;
            this.tb_ExternalIP.ToolTip = "http://<YourIPAddress>:<PORT>/ eg: Http://localhost:8600";
            this.tb_ExternalIP.ToolTipTitle = "Full External IP Address to this API";
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange ( new DevExpress.XtraLayout.BaseLayoutItem [ ] {
            this.Root} );
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size ( 922 , 300 );
            this.layoutControlGroup1.TextVisible = false;
            // 
            // Root
            // 
            this.Root.CustomizationFormText = "Root";
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange ( new DevExpress.XtraLayout.BaseLayoutItem [ ] {
            this.LCI_CustomerName,
            this.LCI_SolutionProvider,
            this.LCI_ConnectionString,
            this.LCI_DatabaseName2,
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.LCI_ExternalIP} );
            this.Root.Location = new System.Drawing.Point ( 0 , 0 );
            this.Root.Name = "item0";
            this.Root.Size = new System.Drawing.Size ( 902 , 280 );
            this.Root.Spacing = new DevExpress.XtraLayout.Utils.Padding ( 0 , 0 , 0 , 0 );
            this.Root.TextVisible = false;
            // 
            // LCI_CustomerName
            // 
            this.LCI_CustomerName.Control = this.tb_CustomerName;
            this.LCI_CustomerName.CustomizationFormText = "Customer Name";
            this.LCI_CustomerName.Location = new System.Drawing.Point ( 0 , 0 );
            this.LCI_CustomerName.Name = "LCI_CustomerName";
            this.LCI_CustomerName.Padding = new DevExpress.XtraLayout.Utils.Padding ( 2 , 2 , 10 , 10 );
            this.LCI_CustomerName.Size = new System.Drawing.Size ( 882 , 42 );
            this.LCI_CustomerName.Text = "Customer Name";
            this.LCI_CustomerName.TextSize = new System.Drawing.Size ( 178 , 16 );
            // 
            // LCI_SolutionProvider
            // 
            this.LCI_SolutionProvider.Control = this.tb_SolutionProvider;
            this.LCI_SolutionProvider.CustomizationFormText = "layoutControlItem1";
            this.LCI_SolutionProvider.Location = new System.Drawing.Point ( 0 , 42 );
            this.LCI_SolutionProvider.Name = "LCI_SolutionProvider";
            this.LCI_SolutionProvider.Padding = new DevExpress.XtraLayout.Utils.Padding ( 2 , 2 , 10 , 10 );
            this.LCI_SolutionProvider.Size = new System.Drawing.Size ( 882 , 42 );
            this.LCI_SolutionProvider.Text = "Solution Provider";
            this.LCI_SolutionProvider.TextSize = new System.Drawing.Size ( 178 , 16 );
            // 
            // LCI_ConnectionString
            // 
            this.LCI_ConnectionString.Control = this.tb_ConnectionString;
            this.LCI_ConnectionString.CustomizationFormText = "Connection String";
            this.LCI_ConnectionString.Location = new System.Drawing.Point ( 0 , 84 );
            this.LCI_ConnectionString.Name = "LCI_ConnectionString";
            this.LCI_ConnectionString.Padding = new DevExpress.XtraLayout.Utils.Padding ( 2 , 2 , 10 , 10 );
            this.LCI_ConnectionString.Size = new System.Drawing.Size ( 882 , 42 );
            this.LCI_ConnectionString.Text = "Connection String";
            this.LCI_ConnectionString.TextSize = new System.Drawing.Size ( 178 , 16 );
            // 
            // LCI_DatabaseName2
            // 
            this.LCI_DatabaseName2.Control = this.tb_PortNumber;
            this.LCI_DatabaseName2.CustomizationFormText = "layoutControlItem1";
            this.LCI_DatabaseName2.Location = new System.Drawing.Point ( 0 , 126 );
            this.LCI_DatabaseName2.Name = "LCI_DatabaseName2";
            this.LCI_DatabaseName2.Padding = new DevExpress.XtraLayout.Utils.Padding ( 2 , 2 , 10 , 10 );
            this.LCI_DatabaseName2.Size = new System.Drawing.Size ( 882 , 42 );
            this.LCI_DatabaseName2.Text = "Port Number";
            this.LCI_DatabaseName2.TextSize = new System.Drawing.Size ( 178 , 16 );
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btn_Save;
            this.layoutControlItem1.Location = new System.Drawing.Point ( 0 , 210 );
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding ( 20 , 20 , 2 , 2 );
            this.layoutControlItem1.Size = new System.Drawing.Size ( 440 , 50 );
            this.layoutControlItem1.TextSize = new System.Drawing.Size ( 0 , 0 );
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btn_Exit;
            this.layoutControlItem2.Location = new System.Drawing.Point ( 440 , 210 );
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding ( 20 , 20 , 2 , 2 );
            this.layoutControlItem2.Size = new System.Drawing.Size ( 442 , 50 );
            this.layoutControlItem2.TextSize = new System.Drawing.Size ( 0 , 0 );
            this.layoutControlItem2.TextVisible = false;
            // 
            // LCI_ExternalIP
            // 
            this.LCI_ExternalIP.Control = this.tb_ExternalIP;
            this.LCI_ExternalIP.CustomizationFormText = "layoutControlItem1";
            this.LCI_ExternalIP.Location = new System.Drawing.Point ( 0 , 168 );
            this.LCI_ExternalIP.Name = "LCI_ExternalIP";
            this.LCI_ExternalIP.Padding = new DevExpress.XtraLayout.Utils.Padding ( 2 , 2 , 10 , 10 );
            this.LCI_ExternalIP.Size = new System.Drawing.Size ( 882 , 42 );
            this.LCI_ExternalIP.Text = "External IP Address (With Port)";
            this.LCI_ExternalIP.TextSize = new System.Drawing.Size ( 178 , 16 );
            // 
            // ConfigurationSetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF ( 7F , 16F );
            this.ClientSize = new System.Drawing.Size ( 922 , 300 );
            this.Controls.Add ( this.layoutControl1 );
            this.Name = "ConfigurationSetupForm";
            this.Text = "Configuration Setup";
            this.Shown += new System.EventHandler ( this.ConfigurationSetupForm_Shown );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControl1 ) ).EndInit ( );
            this.layoutControl1.ResumeLayout ( false );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_CustomerName.Properties ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_SolutionProvider.Properties ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_ConnectionString.Properties ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_PortNumber.Properties ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.tb_ExternalIP.Properties ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlGroup1 ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.Root ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_CustomerName ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_SolutionProvider ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_ConnectionString ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_DatabaseName2 ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlItem1 ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.layoutControlItem2 ) ).EndInit ( );
            ( (System.ComponentModel.ISupportInitialize)( this.LCI_ExternalIP ) ).EndInit ( );
            this.ResumeLayout ( false );
            }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.SimpleButton btn_Save;
        private DevExpress.XtraEditors.SimpleButton btn_Exit;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.TextEdit tb_CustomerName;
        private DevExpress.XtraEditors.TextEdit tb_SolutionProvider;
        private DevExpress.XtraEditors.TextEdit tb_ConnectionString;
        private DevExpress.XtraEditors.TextEdit tb_PortNumber;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem LCI_CustomerName;
        private DevExpress.XtraLayout.LayoutControlItem LCI_SolutionProvider;
        private DevExpress.XtraLayout.LayoutControlItem LCI_ConnectionString;
        private DevExpress.XtraLayout.LayoutControlItem LCI_DatabaseName2;
        private DevExpress.XtraEditors.TextEdit tb_ExternalIP;
        private DevExpress.XtraLayout.LayoutControlItem LCI_ExternalIP;
        }
    }
