namespace TouchSeries_O2OAPI_ServiceStack
{
    partial class AccessRightMaintenanceFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule treeListFormatRule1 = new DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleValue formatConditionRuleValue1 = new DevExpress.XtraEditors.FormatConditionRuleValue();
            this.colParentID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.DS_Master = new System.Data.DataSet();
            this.DT_Module = new System.Data.DataTable();
            this.AcWebApiModuleDID = new System.Data.DataColumn();
            this.AcWebApiModuleDDesc = new System.Data.DataColumn();
            this.ParentID = new System.Data.DataColumn();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataTable1 = new System.Data.DataTable();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.dataColumn9 = new System.Data.DataColumn();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btn_DisallowAll = new System.Windows.Forms.Button();
            this.btn_AllowAll = new System.Windows.Forms.Button();
            this.btn_ExpandAll = new System.Windows.Forms.Button();
            this.btn_CollapseAll = new System.Windows.Forms.Button();
            this.btn_SaveUserAccessRight = new System.Windows.Forms.Button();
            this.GC_AccesRight = new DevExpress.XtraGrid.GridControl();
            this.bsAccessRight = new System.Windows.Forms.BindingSource(this.components);
            this.bsModule = new System.Windows.Forms.BindingSource(this.components);
            this.GV_UserAccess = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colAcWebApiObjectSecurityDesc = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIsAllow = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.tl_ModuleAccessRight = new DevExpress.XtraTreeList.TreeList();
            this.colAcWebApiModuleDID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colAcWebApiModuleDDesc = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.LCG = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.DS_Master)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DT_Module)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GC_AccesRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccessRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsModule)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GV_UserAccess)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tl_ModuleAccessRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            this.SuspendLayout();
            // 
            // colParentID
            // 
            this.colParentID.FieldName = "ParentID";
            this.colParentID.Name = "colParentID";
            // 
            // DS_Master
            // 
            this.DS_Master.DataSetName = "DS_Module";
            this.DS_Master.EnforceConstraints = false;
            this.DS_Master.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation_AcPosApiObjectID", "AcPosApiModuleD", "AcPosApiObjectSecurityAs", new string[] {
                        "AcPosApiObjectID"}, new string[] {
                        "AcPosApiObjectID"}, false)});
            this.DS_Master.Tables.AddRange(new System.Data.DataTable[] {
            this.DT_Module,
            this.dataTable1});
            // 
            // DT_Module
            // 
            this.DT_Module.Columns.AddRange(new System.Data.DataColumn[] {
            this.AcWebApiModuleDID,
            this.AcWebApiModuleDDesc,
            this.ParentID,
            this.dataColumn1});
            this.DT_Module.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "AcPosApiObjectID"}, true)});
            this.DT_Module.PrimaryKey = new System.Data.DataColumn[] {
        this.dataColumn1};
            this.DT_Module.TableName = "AcPosApiModuleD";
            // 
            // AcWebApiModuleDID
            // 
            this.AcWebApiModuleDID.ColumnName = "AcPosApiModuleDID";
            // 
            // AcWebApiModuleDDesc
            // 
            this.AcWebApiModuleDDesc.ColumnName = "AcPosApiModuleDDesc";
            // 
            // ParentID
            // 
            this.ParentID.ColumnName = "ParentID";
            // 
            // dataColumn1
            // 
            this.dataColumn1.AllowDBNull = false;
            this.dataColumn1.ColumnName = "AcPosApiObjectID";
            // 
            // dataTable1
            // 
            this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn6,
            this.dataColumn7,
            this.dataColumn8,
            this.dataColumn9});
            this.dataTable1.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("FK_WebApiModuleD_AcWebApiObjectID", "AcPosApiModuleD", new string[] {
                        "AcPosApiObjectID"}, new string[] {
                        "AcPosApiObjectID"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.Cascade)});
            this.dataTable1.TableName = "AcPosApiObjectSecurityAs";
            // 
            // dataColumn6
            // 
            this.dataColumn6.ColumnName = "AcPosApiObjectID";
            // 
            // dataColumn7
            // 
            this.dataColumn7.ColumnName = "AcPosApiObjectSecurityID";
            // 
            // dataColumn8
            // 
            this.dataColumn8.ColumnName = "AcPosApiObjectSecurityDesc";
            // 
            // dataColumn9
            // 
            this.dataColumn9.ColumnName = "IsAllow";
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.btn_DisallowAll);
            this.layoutControl1.Controls.Add(this.btn_AllowAll);
            this.layoutControl1.Controls.Add(this.btn_ExpandAll);
            this.layoutControl1.Controls.Add(this.btn_CollapseAll);
            this.layoutControl1.Controls.Add(this.btn_SaveUserAccessRight);
            this.layoutControl1.Controls.Add(this.GC_AccesRight);
            this.layoutControl1.Controls.Add(this.tl_ModuleAccessRight);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1104, 293, 812, 500);
            this.layoutControl1.Root = this.LCG;
            this.layoutControl1.Size = new System.Drawing.Size(1035, 620);
            this.layoutControl1.TabIndex = 2;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btn_DisallowAll
            // 
            this.btn_DisallowAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btn_DisallowAll.Location = new System.Drawing.Point(284, 500);
            this.btn_DisallowAll.Margin = new System.Windows.Forms.Padding(0);
            this.btn_DisallowAll.Name = "btn_DisallowAll";
            this.btn_DisallowAll.Size = new System.Drawing.Size(206, 80);
            this.btn_DisallowAll.TabIndex = 10;
            this.btn_DisallowAll.Text = "Disallow All";
            this.btn_DisallowAll.UseVisualStyleBackColor = true;
            this.btn_DisallowAll.Click += new System.EventHandler(this.btn_DisallowAll_Click);
            // 
            // btn_AllowAll
            // 
            this.btn_AllowAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btn_AllowAll.Location = new System.Drawing.Point(40, 500);
            this.btn_AllowAll.Margin = new System.Windows.Forms.Padding(0);
            this.btn_AllowAll.Name = "btn_AllowAll";
            this.btn_AllowAll.Size = new System.Drawing.Size(184, 80);
            this.btn_AllowAll.TabIndex = 9;
            this.btn_AllowAll.Text = "Allow All";
            this.btn_AllowAll.UseVisualStyleBackColor = true;
            this.btn_AllowAll.Click += new System.EventHandler(this.btn_AllowAll_Click);
            // 
            // btn_ExpandAll
            // 
            this.btn_ExpandAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btn_ExpandAll.Location = new System.Drawing.Point(12, 12);
            this.btn_ExpandAll.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btn_ExpandAll.Name = "btn_ExpandAll";
            this.btn_ExpandAll.Size = new System.Drawing.Size(250, 44);
            this.btn_ExpandAll.TabIndex = 8;
            this.btn_ExpandAll.Text = "Expand All";
            this.btn_ExpandAll.UseVisualStyleBackColor = true;
            this.btn_ExpandAll.Click += new System.EventHandler(this.btn_ExpandAll_Click);
            // 
            // btn_CollapseAll
            // 
            this.btn_CollapseAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btn_CollapseAll.Location = new System.Drawing.Point(266, 12);
            this.btn_CollapseAll.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btn_CollapseAll.Name = "btn_CollapseAll";
            this.btn_CollapseAll.Size = new System.Drawing.Size(252, 44);
            this.btn_CollapseAll.TabIndex = 7;
            this.btn_CollapseAll.Text = "Collapse All";
            this.btn_CollapseAll.UseVisualStyleBackColor = true;
            this.btn_CollapseAll.Click += new System.EventHandler(this.btn_CollapseAll_Click);
            // 
            // btn_SaveUserAccessRight
            // 
            this.btn_SaveUserAccessRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_SaveUserAccessRight.Location = new System.Drawing.Point(670, 500);
            this.btn_SaveUserAccessRight.Margin = new System.Windows.Forms.Padding(0);
            this.btn_SaveUserAccessRight.Name = "btn_SaveUserAccessRight";
            this.btn_SaveUserAccessRight.Size = new System.Drawing.Size(325, 80);
            this.btn_SaveUserAccessRight.TabIndex = 6;
            this.btn_SaveUserAccessRight.Text = "Save";
            this.btn_SaveUserAccessRight.UseVisualStyleBackColor = true;
            this.btn_SaveUserAccessRight.Click += new System.EventHandler(this.btn_SaveUserAccessRight_Click);
            // 
            // GC_AccesRight
            // 
            this.GC_AccesRight.DataSource = this.bsAccessRight;
            this.GC_AccesRight.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GC_AccesRight.Location = new System.Drawing.Point(522, 60);
            this.GC_AccesRight.MainView = this.GV_UserAccess;
            this.GC_AccesRight.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GC_AccesRight.Name = "GC_AccesRight";
            this.GC_AccesRight.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.GC_AccesRight.Size = new System.Drawing.Size(501, 408);
            this.GC_AccesRight.TabIndex = 5;
            this.GC_AccesRight.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.GV_UserAccess});
            // 
            // bsAccessRight
            // 
            this.bsAccessRight.DataMember = "Relation_AcPosApiObjectID";
            this.bsAccessRight.DataSource = this.bsModule;
            // 
            // bsModule
            // 
            this.bsModule.DataMember = "AcPosApiModuleD";
            this.bsModule.DataSource = this.DS_Master;
            // 
            // GV_UserAccess
            // 
            this.GV_UserAccess.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colAcWebApiObjectSecurityDesc,
            this.colIsAllow});
            this.GV_UserAccess.GridControl = this.GC_AccesRight;
            this.GV_UserAccess.Name = "GV_UserAccess";
            this.GV_UserAccess.OptionsView.ShowGroupPanel = false;
            // 
            // colAcWebApiObjectSecurityDesc
            // 
            this.colAcWebApiObjectSecurityDesc.Caption = "Action";
            this.colAcWebApiObjectSecurityDesc.FieldName = "AcPosApiObjectSecurityDesc";
            this.colAcWebApiObjectSecurityDesc.MinWidth = 25;
            this.colAcWebApiObjectSecurityDesc.Name = "colAcWebApiObjectSecurityDesc";
            this.colAcWebApiObjectSecurityDesc.OptionsColumn.AllowEdit = false;
            this.colAcWebApiObjectSecurityDesc.OptionsColumn.ReadOnly = true;
            this.colAcWebApiObjectSecurityDesc.Visible = true;
            this.colAcWebApiObjectSecurityDesc.VisibleIndex = 0;
            this.colAcWebApiObjectSecurityDesc.Width = 93;
            // 
            // colIsAllow
            // 
            this.colIsAllow.Caption = "Acess Right";
            this.colIsAllow.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colIsAllow.FieldName = "IsAllow";
            this.colIsAllow.MinWidth = 25;
            this.colIsAllow.Name = "colIsAllow";
            this.colIsAllow.Visible = true;
            this.colIsAllow.VisibleIndex = 1;
            this.colIsAllow.Width = 93;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = "Y";
            this.repositoryItemCheckEdit1.ValueUnchecked = "N";
            // 
            // tl_ModuleAccessRight
            // 
            this.tl_ModuleAccessRight.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colAcWebApiModuleDID,
            this.colAcWebApiModuleDDesc,
            this.colParentID});
            this.tl_ModuleAccessRight.Cursor = System.Windows.Forms.Cursors.Default;
            this.tl_ModuleAccessRight.CustomizationFormBounds = new System.Drawing.Rectangle(782, 568, 322, 276);
            this.tl_ModuleAccessRight.DataSource = this.bsModule;
            this.tl_ModuleAccessRight.FixedLineWidth = 1;
            treeListFormatRule1.ApplyToRow = true;
            treeListFormatRule1.Column = this.colParentID;
            treeListFormatRule1.Name = "Format0";
            formatConditionRuleValue1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            formatConditionRuleValue1.Appearance.Options.UseBackColor = true;
            formatConditionRuleValue1.Condition = DevExpress.XtraEditors.FormatCondition.Equal;
            formatConditionRuleValue1.Value1 = "0";
            treeListFormatRule1.Rule = formatConditionRuleValue1;
            this.tl_ModuleAccessRight.FormatRules.Add(treeListFormatRule1);
            this.tl_ModuleAccessRight.KeyFieldName = "AcPosApiModuleDID";
            this.tl_ModuleAccessRight.Location = new System.Drawing.Point(12, 60);
            this.tl_ModuleAccessRight.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tl_ModuleAccessRight.MinWidth = 21;
            this.tl_ModuleAccessRight.Name = "tl_ModuleAccessRight";
            this.tl_ModuleAccessRight.OptionsView.ShowIndentAsRowStyle = true;
            this.tl_ModuleAccessRight.Size = new System.Drawing.Size(506, 408);
            this.tl_ModuleAccessRight.TabIndex = 4;
            this.tl_ModuleAccessRight.TreeLevelWidth = 17;
            this.tl_ModuleAccessRight.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlModule_Keydown);
            // 
            // colAcWebApiModuleDID
            // 
            this.colAcWebApiModuleDID.Caption = "Module";
            this.colAcWebApiModuleDID.FieldName = "AcPosApiModuleDID";
            this.colAcWebApiModuleDID.MinWidth = 21;
            this.colAcWebApiModuleDID.Name = "colAcWebApiModuleDID";
            this.colAcWebApiModuleDID.OptionsColumn.AllowEdit = false;
            this.colAcWebApiModuleDID.OptionsColumn.ReadOnly = true;
            this.colAcWebApiModuleDID.Visible = true;
            this.colAcWebApiModuleDID.VisibleIndex = 0;
            // 
            // colAcWebApiModuleDDesc
            // 
            this.colAcWebApiModuleDDesc.Caption = "Description";
            this.colAcWebApiModuleDDesc.FieldName = "AcPosApiModuleDDesc";
            this.colAcWebApiModuleDDesc.MinWidth = 21;
            this.colAcWebApiModuleDDesc.Name = "colAcWebApiModuleDDesc";
            this.colAcWebApiModuleDDesc.OptionsColumn.AllowEdit = false;
            this.colAcWebApiModuleDDesc.OptionsColumn.ReadOnly = true;
            this.colAcWebApiModuleDDesc.Visible = true;
            this.colAcWebApiModuleDDesc.VisibleIndex = 1;
            // 
            // LCG
            // 
            this.LCG.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.LCG.GroupBordersVisible = false;
            this.LCG.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.emptySpaceItem1,
            this.layoutControlItem4,
            this.layoutControlItem5,
            this.emptySpaceItem2,
            this.layoutControlItem6,
            this.layoutControlItem7});
            this.LCG.Name = "Root";
            this.LCG.Size = new System.Drawing.Size(1035, 620);
            this.LCG.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.tl_ModuleAccessRight;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 48);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(510, 412);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.GC_AccesRight;
            this.layoutControlItem2.Location = new System.Drawing.Point(510, 48);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(505, 412);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.btn_SaveUserAccessRight;
            this.layoutControlItem3.Location = new System.Drawing.Point(630, 460);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(30, 30, 30, 30);
            this.layoutControlItem3.Size = new System.Drawing.Size(385, 140);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(510, 460);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(120, 140);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.btn_CollapseAll;
            this.layoutControlItem4.Location = new System.Drawing.Point(254, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(256, 48);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btn_ExpandAll;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(254, 48);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem2.Location = new System.Drawing.Point(510, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 4, 2, 2);
            this.emptySpaceItem2.Size = new System.Drawing.Size(505, 48);
            this.emptySpaceItem2.Text = "emptySpaceItem1";
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.btn_AllowAll;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 460);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(30, 30, 30, 30);
            this.layoutControlItem6.Size = new System.Drawing.Size(244, 140);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.btn_DisallowAll;
            this.layoutControlItem7.Location = new System.Drawing.Point(244, 460);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Padding = new DevExpress.XtraLayout.Utils.Padding(30, 30, 30, 30);
            this.layoutControlItem7.Size = new System.Drawing.Size(266, 140);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // AccessRightMaintenanceFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1035, 620);
            this.Controls.Add(this.layoutControl1);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "AccessRightMaintenanceFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Access Right";
            ((System.ComponentModel.ISupportInitialize)(this.DS_Master)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DT_Module)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GC_AccesRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccessRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsModule)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GV_UserAccess)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tl_ModuleAccessRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private System.Windows.Forms.Button btn_SaveUserAccessRight;
        private DevExpress.XtraGrid.GridControl GC_AccesRight;
        private DevExpress.XtraGrid.Views.Grid.GridView GV_UserAccess;
        private DevExpress.XtraTreeList.TreeList tl_ModuleAccessRight;
        private DevExpress.XtraLayout.LayoutControlGroup LCG;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colAcWebApiModuleDID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colAcWebApiModuleDDesc;
        private System.Data.DataColumn dataColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn colAcWebApiObjectSecurityDesc;
        private DevExpress.XtraGrid.Columns.GridColumn colIsAllow;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private System.Windows.Forms.BindingSource bsModule;
        private System.Data.DataTable dataTable1;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn8;
        private System.Data.DataColumn dataColumn9;
        private System.Windows.Forms.BindingSource bsAccessRight;
        private System.Windows.Forms.Button btn_ExpandAll;
        private System.Windows.Forms.Button btn_CollapseAll;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private System.Windows.Forms.Button btn_DisallowAll;
        private System.Windows.Forms.Button btn_AllowAll;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colParentID;
    }
}
