/*
 * Shows the registered licences and starts their deactivation. On load, the product files in the
 * culture's XML folder are read, and each product that has a registration file becomes a row whose
 * Tag holds its RegistInfo. The button passes the selected RegistInfo objects to a modal
 * DeactivateForm. After the dialog closes, the static IsUpdate flag decides whether the list is
 * rebuilt, and the flag is cleared before the rebuild.
 */
using LanriVia;
using RalneVia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PRIRORIOLicenseManager
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// ライセンスサービスとの通信I/F
        /// </summary>
        public static LicenseServiceIF LicenseService { get; } = new LicenseServiceIF();

        /// <summary>
        /// 登録情報が削除されたら子画面が立てる
        /// </summary>
        public static bool IsUpdate { get; set; }

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            LoadLicenseList();
        }

        // 登録済みのライセンスを一覧に表示
        private void LoadLicenseList()
        {
            LvLicense.Items.Clear();
            string xmlFolderPath = LicenseDefine.GetXmlFolderPath();
            // A null result means the product files could not be read, so the list stays empty.
            List<object> productIdInfos = XmlUtil.ReadXml(xmlFolderPath, LicenseDefine.ProductIdFileName, typeof(ProductIdInfo));
            if (productIdInfos == null)
            {
                return;
            }
            foreach (ProductIdInfo productIdInfo in productIdInfos.Cast<ProductIdInfo>().Where(x => x.ProductInfo != null))
            {
                string registFilePath = Path.Combine(xmlFolderPath, string.Format(LicenseDefine.RegistFileFormatName, productIdInfo.ProductInfo.ProductId));
                RegistInfo registInfo = XmlUtil.ReadXml(registFilePath, typeof(RegistInfo)) as RegistInfo;
                if (registInfo == null)
                {
                    // A product with no registration file is not listed.
                    continue;
                }
                // The name comes from the product file, because the registration file does not
                // keep it.
                registInfo.ProductName = productIdInfo.ProductInfo.Name;
                LvLicense.Items.Add(new ListViewItem(new string[] { registInfo.ProductName, registInfo.SerialNo }) { Tag = registInfo });
            }
        }

        private void BtnDeactivate_Click(object sender, EventArgs e)
        {
            // Several rows may be selected, and their registrations go to the dialog together.
            List<RegistInfo> registInfoList = LvLicense.SelectedItems.Cast<ListViewItem>().Select(x => (RegistInfo)x.Tag).ToList();
            if (registInfoList.Count == 0)
            {
                return;
            }
            using (DeactivateForm deactivateForm = new DeactivateForm(registInfoList))
            {
                deactivateForm.ShowDialog(this);
            }
            if (IsUpdate)
            {
                IsUpdate = false;
                LoadLicenseList();
            }
        }
    }
}
