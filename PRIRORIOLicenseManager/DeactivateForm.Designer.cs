namespace PRIRORIOLicenseManager
{
    partial class DeactivateForm
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeactivateForm));
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnCopy = new System.Windows.Forms.Button();
            this.RtxtDeactivateInfo = new System.Windows.Forms.RichTextBox();
            this.BtnDeactive = new System.Windows.Forms.Button();
            this.LblInfoTitle = new System.Windows.Forms.Label();
            this.LinkLblExplanation = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // BtnCancel
            // 
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = true;
            // 
            // BtnCopy
            // 
            resources.ApplyResources(this.BtnCopy, "BtnCopy");
            this.BtnCopy.Name = "BtnCopy";
            this.BtnCopy.UseVisualStyleBackColor = true;
            this.BtnCopy.Click += new System.EventHandler(this.BtnCopy_Click);
            // 
            // RtxtDeactivateInfo
            // 
            resources.ApplyResources(this.RtxtDeactivateInfo, "RtxtDeactivateInfo");
            this.RtxtDeactivateInfo.BackColor = System.Drawing.Color.White;
            this.RtxtDeactivateInfo.Name = "RtxtDeactivateInfo";
            this.RtxtDeactivateInfo.ReadOnly = true;
            // 
            // BtnDeactive
            // 
            resources.ApplyResources(this.BtnDeactive, "BtnDeactive");
            this.BtnDeactive.Name = "BtnDeactive";
            this.BtnDeactive.UseVisualStyleBackColor = true;
            this.BtnDeactive.Click += new System.EventHandler(this.BtnDeactive_Click);
            // 
            // LblInfoTitle
            // 
            resources.ApplyResources(this.LblInfoTitle, "LblInfoTitle");
            this.LblInfoTitle.ForeColor = System.Drawing.Color.Black;
            this.LblInfoTitle.Name = "LblInfoTitle";
            // 
            // LinkLblExplanation
            // 
            resources.ApplyResources(this.LinkLblExplanation, "LinkLblExplanation");
            this.LinkLblExplanation.Name = "LinkLblExplanation";
            this.LinkLblExplanation.TabStop = true;
            this.LinkLblExplanation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLblExplanation_LinkClicked);
            // 
            // DeactivateForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.CancelButton = this.BtnCancel;
            this.Controls.Add(this.LblInfoTitle);
            this.Controls.Add(this.BtnDeactive);
            this.Controls.Add(this.RtxtDeactivateInfo);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnCopy);
            this.Controls.Add(this.LinkLblExplanation);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeactivateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DeactivateForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.Button BtnCopy;
        private System.Windows.Forms.RichTextBox RtxtDeactivateInfo;
        private System.Windows.Forms.Button BtnDeactive;
        private System.Windows.Forms.Label LblInfoTitle;
        private System.Windows.Forms.LinkLabel LinkLblExplanation;
    }
}
