/*
 * Runs the licence service client against a service that the "Service" collection fixture starts
 * in this process, and checks both the integer code each call returns and the values it writes
 * back through ref parameters. ServiceTests share one client, the running service and the licence
 * home files, so a test that changes a file under TestHome.Streama puts it back.
 * StoppedServiceTests is outside that collection, gets no fixture, and expects a connect error.
 */
using System.IO;
using System.Threading;
using LanriVia;
using RalneVia;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Joining this collection gives these tests the fixture that starts the listening service.
    /// </summary>
    [Collection("Service")]
    public class ServiceTests
    {
        private readonly LicenseServiceIF client = new LicenseServiceIF();

        [Fact]
        public void GetPcInfoAnswersCurrentAndNextIdOfThisMachine()
        {
            string current = null, next = null;
            Assert.Equal(0, client.GetPcInfo("01", false, ref current));
            // The same product asked with the next flag set must answer an id that differs from
            // the current one.
            Assert.Equal(0, client.GetPcInfo("01", true, ref next));
            Assert.False(string.IsNullOrEmpty(current));
            Assert.NotEqual(current, next);
        }

        [Fact]
        public void SetLicenseCodeIsRefusedForCurrentAndNext()
        {
            // Setting the current and the next code are both refused, each with its own error
            // code.
            Assert.Equal((int)Error.PK_SET_PASSWORD_ERR, client.SetLicenseCode("01", false, "CODE-1234"));
            Assert.Equal((int)Error.PK_SET_NEXTPASSWORD_ERR, client.SetLicenseCode("01", true, "CODE-1234"));
        }

        [Fact]
        public void StatusUpdateAndExtendedReportTheProtectedProduct()
        {
            // Each output starts at -9, so the asserts prove the call wrote every ref parameter.
            int status = -9, count = -9, days = -9, months = -9;
            Assert.Equal(0, client.GetLicenseStatus("01", ref status, ref count, ref days, ref months));
            Assert.Equal((int)LicenseStatus.PK_STS_PROTECTED, status);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { count, days, months });

            Assert.Equal(0, client.UpdateProtectInfo("01"));

            // Starting at true shows that the call itself wrote false.
            bool extended = true;
            Assert.Equal(0, client.CheckLicenseExtended("01", ref extended));
            Assert.False(extended);
        }

        [Fact]
        public void ReleaseRestoresInfoFileFromBaseAndFailsWithoutBase()
        {
            // TestHome wrote "base" into info01_base.dll, and release must copy that back over
            // this "unlocked" info file.
            File.WriteAllText(Path.Combine(TestHome.Streama, "info01.dll"), "unlocked");
            Assert.Equal(0, client.ReleaseLicenseCode("01"));
            Assert.Equal("base", File.ReadAllText(Path.Combine(TestHome.Streama, "info01.dll")));

            // TestHome creates no info or base file for product 20.
            Assert.Equal((int)Error.PK_INFOFILE_ERR, client.ReleaseLicenseCode("20"));
        }

        [Fact]
        public void PluginMissingOrInfoFileMissingOrBadProductIdAreErrors()
        {
            string pcInfo = null;
            // No if30.dll exists in the home, while ids holding "/" or ".." are answered as format
            // errors.
            Assert.Equal((int)Error.FILE_LOAD_ERR, client.GetPcInfo("30", false, ref pcInfo));
            Assert.Equal((int)Error.COMMUNICATION_FORMAT_ERR, client.GetPcInfo("01/../30", false, ref pcInfo));
            Assert.Equal((int)Error.COMMUNICATION_FORMAT_ERR, client.ReleaseLicenseCode("01/x"));

            string info = Path.Combine(TestHome.Streama, "info01.dll");
            // The finally block moves the info file back so later tests in the shared home still
            // find it.
            File.Move(info, info + ".away");
            try
            {
                Assert.Equal((int)Error.PK_INFOFILE_ERR, client.GetPcInfo("01", false, ref pcInfo));
            }
            finally
            {
                File.Move(info + ".away", info);
            }
        }

        [Fact]
        public void UnknownCommandIsAnswered24()
        {
            ManualResetEvent cancel = null;
            TcpRequestReply request = new TcpRequestReply();
            request.InitializeClient(LicenseServiceIF.IP_ADDRESS, LicenseServiceIF.USEPORT, ref cancel, 5000, 5000, 5000);
            Assert.Equal(0, request.ConnectService());
            Assert.Equal(0, request.SendRequest("Command: Unknown\r\nProductID: 01\r\nEnd: \r\n"));

            string[] line = null;
            Assert.Equal(0, request.RecvData(ref line));
            // RecvData splits each reply line at the colon, so the value keeps its leading space.
            Assert.Equal(new[] { "Type", " Reply" }, line);
            Assert.Equal(0, request.RecvData(ref line));
            Assert.Equal(new[] { "Status", " 24" }, line);
            request.Close();
        }
    }

    public class StoppedServiceTests
    {
        [Fact]
        public void ClientReportsConnectErrorWhenNoServiceListens()
        {
            string pcInfo = "kept";
            Assert.Equal((int)RESULT.ERROR_CONNECT, new LicenseServiceIF().GetPcInfo("01", false, ref pcInfo));
            Assert.Equal("kept", pcInfo);
        }
    }
}
