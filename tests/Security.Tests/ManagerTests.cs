/*
 * Drives the licence manager's forms against files in the shared test home. Helpers write product
 * and registration XML, open FormMain or DeactivateForm, and press the deactivate button while a
 * timer captures and closes the message box it raises. The checks cover which products are listed
 * and whether the deactivation text parses back as a mail. They also cover which registration
 * files and IsUpdate values remain after a successful release, a trial, or a refused release.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PRIRORIOLicenseManager;
using RalneVia;
using RalneVia.RecvMail;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Needs an X display (DISPLAY); the service of the "Service" collection answers the releases.
    /// </summary>
    [Collection("Service")]
    public class ManagerTests
    {
        private static string RegistPath(string id)
        {
            return Path.Combine(TestHome.Conf, string.Format(LicenseDefine.RegistFileFormatName, id));
        }

        /// <summary>
        /// Always writes the product file, but a null serial skips the registration file, so the
        /// product exists without being registered. ProductName is set afterwards, mirroring how
        /// FormMain fills it from the product file.
        /// </summary>
        private static RegistInfo Register(string id, string name, string serial)
        {
            XmlUtil.WriteXml(Path.Combine(TestHome.Conf, string.Format(LicenseDefine.ProductIdFileFormatName, id)),
                new ProductIdInfo { ProductInfo = new ProductInfo { ProductId = id, Name = name } }, typeof(ProductIdInfo));
            RegistInfo regist = new RegistInfo { ProductId = id, UserName = "Taro Yamada", CompanyName = "Yamada Works", SerialNo = serial, LicenseCode = "LIC-" + id };
            if (serial != null)
            {
                XmlUtil.WriteXml(RegistPath(id), regist, typeof(RegistInfo));
            }
            regist.ProductName = name;
            return regist;
        }

        /// <summary>
        /// Clicks Deactivate and closes the message box it shows, returning the box's text.
        /// </summary>
        private static string Deactivate(params RegistInfo[] registInfos)
        {
            string message = null;
            using (DeactivateForm form = new DeactivateForm(registInfos.ToList()))
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Any modal form other than the deactivation form is taken to be the message
                    // box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x != form && x.Modal);
                    if (box != null)
                    {
                        // Mono's message box draws its text itself and keeps it in a private field.
                        message = string.Join("|", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                            .Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(box)));
                        // Closing it lets the click below return.
                        box.Close();
                    }
                };
                // The form is shown modelessly. PerformClick runs the handler on this thread, and
                // the timer still ticks while the message box runs its modal loop.
                form.Show();
                timer.Start();
                ((Button)form.Controls["BtnDeactive"]).PerformClick();
                timer.Stop();
            }
            // Stays null if no message box was seen.
            return message;
        }

        [Fact]
        public void FormMainListsOnlyRegisteredProducts()
        {
            Register("01", "Streama", "ST-1234");
            // Product 20 has no registration, so only product 01 should appear.
            Register("20", "Factoria", null);
            using (FormMain form = new FormMain())
            {
                form.Show();
                ListView list = (ListView)form.Controls["LvLicense"];
                Assert.Equal(new[] { "Streama|ST-1234" }, list.Items.Cast<ListViewItem>().Select(x => x.Text + "|" + x.SubItems[1].Text));
                Assert.Equal("Taro Yamada", ((RegistInfo)list.Items[0].Tag).UserName);
            }
            File.Delete(RegistPath("01"));
        }

        [Fact]
        public void DeactivateFormTextParsesBackAsDeactivationMail()
        {
            List<RegistInfo> infos = new List<RegistInfo> { Register("01", "Streama", "ST-1234"), Register("30", "MVInspector", "TRIAL") };
            using (DeactivateForm form = new DeactivateForm(infos))
            {
                form.Show();
                string text = form.Controls["RtxtDeactivateInfo"].Text;
                // Entries are numbered, so the second product's code line starts with (2).
                Assert.Contains("(2)Deactivation Code : TElDLTMw", text);

                DeactivateInfo mail = new DeactivateInfo();
                // The form text is parsed as a received deactivation mail, so its layout has to
                // match what ImportBody reads.
                mail.ImportBody(text);
                Assert.Equal("Taro Yamada", mail.User);
                Assert.Equal("Yamada Works", mail.Company);
                Assert.Equal(new[] { "Streama", "MVInspector" }, mail.Product);
                Assert.Equal(new[] { "ST-1234", "TRIAL" }, mail.SerialNo);
                Assert.True(mail.CheckLicenseInfo());
                Assert.Contains(RequestCode.LICENSE_EMAIL, form.Controls["LinkLblExplanation"].Text);
            }
        }

        [Fact]
        public void DeactivateReleasesNormalLicenceAndDeletesRegistration()
        {
            // The test treats this file being rewritten to base as proof that the release reached
            // the service.
            File.WriteAllText(Path.Combine(TestHome.Streama, "info01.dll"), "unlocked");
            RegistInfo regist = Register("01", "Streama", "ST-1234");
            // IsUpdate is static and shared between tests, so it is reset before each check.
            FormMain.IsUpdate = false;

            Assert.Contains("The licence was deactivated.", Deactivate(regist));
            Assert.Equal("base", File.ReadAllText(Path.Combine(TestHome.Streama, "info01.dll")));
            Assert.False(File.Exists(RegistPath("01")));
            Assert.True(FormMain.IsUpdate);
        }

        [Fact]
        public void TrialIsNotSentToServiceButItsFileIsDeleted()
        {
            // Product 30 has no plug-in and no base file: a release request would fail.
            RegistInfo trial = Register("30", "MVInspector", "TRIAL");
            Assert.Contains("The licence was deactivated.", Deactivate(trial));
            Assert.False(File.Exists(RegistPath("30")));
        }

        [Fact]
        public void RefusedReleaseKeepsFileAndShowsFailure()
        {
            RegistInfo regist = Register("20", "Factoria", "FA-0001");
            FormMain.IsUpdate = false;
            Assert.Contains("The licence could not be deactivated.", Deactivate(regist));
            Assert.True(File.Exists(RegistPath("20")));
            Assert.False(FormMain.IsUpdate);
            File.Delete(RegistPath("20"));
        }
    }
}
