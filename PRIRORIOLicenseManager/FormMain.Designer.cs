namespace PRIRORIOLicenseManager
{
    partial class FormMain
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.LvLicense = new System.Windows.Forms.ListView();
            this.ColProductName = new System.Windows.Forms.ColumnHeader();
            this.ColSerialNo = new System.Windows.Forms.ColumnHeader();
            this.BtnDeactivate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LvLicense
            // 
            resources.ApplyResources(this.LvLicense, "LvLicense");
            this.LvLicense.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColProductName,
            this.ColSerialNo});
            this.LvLicense.FullRowSelect = true;
            this.LvLicense.HideSelection = false;
            this.LvLicense.Name = "LvLicense";
            this.LvLicense.UseCompatibleStateImageBehavior = false;
            this.LvLicense.View = System.Windows.Forms.View.Details;
            // 
            // ColProductName
            // 
            resources.ApplyResources(this.ColProductName, "ColProductName");
            // 
            // ColSerialNo
            // 
            resources.ApplyResources(this.ColSerialNo, "ColSerialNo");
            // 
            // BtnDeactivate
            // 
            resources.ApplyResources(this.BtnDeactivate, "BtnDeactivate");
            this.BtnDeactivate.Name = "BtnDeactivate";
            this.BtnDeactivate.UseVisualStyleBackColor = true;
            this.BtnDeactivate.Click += new System.EventHandler(this.BtnDeactivate_Click);
            // 
            // FormMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BtnDeactivate);
            this.Controls.Add(this.LvLicense);
            this.Name = "FormMain";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ListView LvLicense;
        private System.Windows.Forms.ColumnHeader ColProductName;
        private System.Windows.Forms.ColumnHeader ColSerialNo;
        private System.Windows.Forms.Button BtnDeactivate;
    }
}
