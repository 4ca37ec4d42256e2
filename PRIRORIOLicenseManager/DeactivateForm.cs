/*
 * Shows a read-only summary of the registrations it is given, lets the user copy that summary, and
 * deactivates each registration. The constructor stores the list and turns the support address
 * inside the explanation label into a link, and the Load handler builds the summary text. The
 * deactivate button walks the list in order: it releases the license through the service, except
 * for trial and PRIRORIO serials, then deletes the registration file and sets FormMain.IsUpdate.
 * It stops at the first failed service call.
 */
using RalneVia;
using Miranda.Utility.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PRIRORIOLicenseManager
{
    public partial class DeactivateForm : Form
    {
        private List<RegistInfo> registInfoList;

        public DeactivateForm(List<RegistInfo> registInfoList)
        {
            InitializeComponent();

            RtxtDeactivateInfo.SelectionIndent = 4;

            this.registInfoList = registInfoList;

            SetEmailLink();
        }

        private void DeactivateForm_Load(object sender, EventArgs e)
        {
            StringBuilder info = new StringBuilder();
            // User and company names are taken from the first entry that has a non-empty value; if
            // no entry has one, the null-conditional leaves the text after the colon empty.
            info.Append(Properties.Resources.UserName + " : " + registInfoList.FirstOrDefault(x => !String.IsNullOrEmpty(x.UserName))?.UserName).AppendLine();
            info.Append(Properties.Resources.CompanyName + " : " + registInfoList.FirstOrDefault(x => !String.IsNullOrEmpty(x.CompanyName))?.CompanyName).AppendLine();

            for (int i = 0; i < registInfoList.Count; i++)
            {
                RegistInfo regInfo = registInfoList[i];
                info.AppendLine("----------");
                info.AppendLine(String.Format("({0}){1} : {2}", i + 1, Properties.Resources.ProductName, regInfo.ProductName));
                info.AppendLine(String.Format("({0}){1} : {2}", i + 1, Properties.Resources.SerialNo, regInfo.SerialNo));
                // The numbered prefix is written without a line break, so the deactivate-code
                // label that follows shares its line.
                info.Append($"({i + 1})");

                // The deactivate code shown is the Base64 encoding of the license code's UTF-8
                // bytes.
                string encodedTxt = Convert.ToBase64String(Encoding.UTF8.GetBytes(regInfo.LicenseCode));
                info.AppendLine(Properties.Resources.DeactivateCode + " : " + encodedTxt);
            }

            this.RtxtDeactivateInfo.AppendText(info.ToString());
        }

        private void BtnCopy_Click(object sender, EventArgs e)
        {
            // Selecting everything before Copy puts the whole summary on the clipboard, and
            // Select(0, 0) then clears the visible selection.
            RtxtDeactivateInfo.SelectAll();
            RtxtDeactivateInfo.Copy();
            RtxtDeactivateInfo.Select(0, 0);
        }

        private void BtnDeactive_Click(object sender, EventArgs e)
        {
            foreach (var registInfo in this.registInfoList)
            {
                // Trial and PRIRORIO serials skip the service call, but their registration file is
                // still deleted.
                if (!LicenseDefine.IsTrialStr(registInfo.SerialNo) && !LicenseDefine.IsPrirorioLicense(registInfo.SerialNo))
                {
                    LogWriter.Log("Request[{0}] ProductID={1}, MemoryInfo=[{2}]", "ReleaseLicenseCode", registInfo.ProductId, MemoryUtil.GetMemoryInfoString());
                    int ret = FormMain.LicenseService.ReleaseLicenseCode(registInfo.ProductId);
                    // A nonzero result aborts the loop: entries handled before this one stay
                    // released with their files deleted, and the success message is not shown.
                    if (ret != 0)
                    {
                        MessageBox.Show(Properties.Resources.FailDeactivate, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        LogWriter.Error("ReleaseLicenseCode Failed. ProductId is {0}. Error Code is {1}.", registInfo.ProductId, ret);
                        return;
                    }
                    LogWriter.Log("Response[{0}] ProductID={1}, MemoryInfo=[{2}]", "ReleaseLicenseCode", registInfo.ProductId, MemoryUtil.GetMemoryInfoString());
                }
                // A failed delete is only logged; the loop goes on and success is still reported.
                try
                {
                    File.Delete(Path.Combine(LicenseDefine.GetXmlFolderPath(), string.Format(LicenseDefine.RegistFileFormatName, registInfo.ProductId)));
                    FormMain.IsUpdate = true;
                }
                catch
                {
                    LogWriter.Error("Failed to delete files {0}", registInfo.ProductId);
                }
            }
            MessageBox.Show(Properties.Resources.SuccessDeactivate, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            this.Close();
        }

        private void SetEmailLink()
        {
            String linkTxt = RequestCode.LICENSE_EMAIL;
            // The link covers exactly the span where the support address appears in the label text
            // loaded from resources.
            int linkStartPoint = this.LinkLblExplanation.Text.IndexOf(linkTxt);
            this.LinkLblExplanation.Links.Add(linkStartPoint, linkTxt.Length, linkTxt);
        }

        private void LinkLblExplanation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Resetting LinkVisited keeps the link in its unvisited color after every click.
            this.LinkLblExplanation.LinkVisited = false;
            // Opens the default mail handler with a mailto URI that carries the deactivation
            // request subject.
            Process.Start(String.Format("mailto:{0}?subject={1}", RequestCode.LICENSE_EMAIL, Properties.Resources.MAIL_LICENSE_DEACTIVATE_REQ_SUBJECT));
        }
    }
}
