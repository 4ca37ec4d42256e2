/*
 * Tests the shared licence library piece by piece. This covers received-mail parsing in four
 * languages, LicenseDefine's licence and serial rules, paths and captions, and XML,
 * compressed-binary, registry and log persistence. It also covers the TcpRequestReply line
 * protocol over loopback. Most tests build their input inline and use temporary folders, unique
 * registry keys or OS-chosen ports; the path test restores the thread culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Miranda.Utility.Log;
using RalneVia;
using RalneVia.RecvMail;
using Xunit;

namespace Security.Tests
{
    public class RecvMailTests
    {
        [Fact]
        public void ActivationMailInJapaneseIsParsed()
        {
            ActivateInfo info = new ActivateInfo();
            // The company line uses a full-width colon and still parses, and values come back
            // without the spaces around the colon.
            info.ImportBody("ユーザー名 : 山田 太郎\r\n会社名：山田製作所\r\n製品名 : Streama\r\nシリアル番号 : PRIRORIO123A-10099001\r\nPCコード : ABCDEF\r\nライセンスコード : X\r\n");

            Assert.Equal(LangType.JA, info.Lang);
            Assert.Equal("山田 太郎", info.User);
            Assert.Equal("山田製作所", info.Company);
            Assert.Equal(new[] { "Streama" }, info.Product);
            Assert.Equal(new[] { "ABCDEF" }, info.PcCode);
            Assert.True(info.CheckUserAndCompany());
            Assert.True(info.CheckLicenseInfo());
            // A serial ending in -10099001 is classed as MCRUSE.
            Assert.Equal(SerialNoType.MCRUSE, info.GetSerialType());
        }

        [Fact]
        public void DeactivationMailInKoreanAndEnglishIsParsed()
        {
            DeactivateInfo ko = new DeactivateInfo();
            // Lines end in LF alone and captions carry (1) numbering; the serial S-1 is classed as
            // SALE.
            ko.ImportBody("사용자 이름 : 김\n회사 이름 : 회사\n(1)제품 이름 : A\n(1)일련 번호 : S-1\n(1)비활성화 코드 : QUI=\n");
            Assert.Equal(LangType.KO, ko.Lang);
            Assert.Equal(new[] { "QUI=" }, ko.DeactCode);
            Assert.True(ko.CheckLicenseInfo());
            Assert.Equal(SerialNoType.SALE, ko.GetSerialType());

            DeactivateInfo en = new DeactivateInfo();
            en.ImportBody("User Name : Taro\nCompany Name : ACME\n(1)Product Name : A\n(1)Serial Number : PRIRORIO121A-10098123\n(1)Deactivation Code : QUI=\n(2)Product Name : B\n(2)Serial Number : S-2\n(2)Deactivation Code : Qg==\n");
            Assert.Equal(LangType.EN, en.Lang);
            Assert.Equal(new[] { "A", "B" }, en.Product);
            Assert.True(en.CheckLicenseInfo());
            // One promotion serial and one plain serial still give PROMOTE for the whole mail.
            Assert.Equal(SerialNoType.PROMOTE, en.GetSerialType());
        }

        [Fact]
        public void MailWithAFieldMissingFailsTheChecks()
        {
            DeactivateInfo noCode = new DeactivateInfo();
            // There is no company line and no deactivation code line, so both checks fail.
            noCode.ImportBody("User Name : Taro\nProduct Name : A\nSerial Number : S-1\n");
            Assert.False(noCode.CheckUserAndCompany());
            Assert.False(noCode.CheckLicenseInfo());

            ActivateInfo emptyPcCode = new ActivateInfo();
            // The PC code caption is present but empty, which passes the user check and fails the
            // licence check.
            emptyPcCode.ImportBody("用户名 : 王\n公司名称 : 公司\n产品名称 : A\n序列号 : S-1\n电脑代码 : \n");
            Assert.Equal(LangType.ZH, emptyPcCode.Lang);
            Assert.True(emptyPcCode.CheckUserAndCompany());
            Assert.False(emptyPcCode.CheckLicenseInfo());
        }

        [Fact]
        public void NoCaptionContainsAnother()
        {
            List<string> captions = new List<string>();
            foreach (LangType lang in Enum.GetValues(typeof(LangType)))
            {
                captions.AddRange(new[] { LicenseDefine.GetStrOfUser(lang), LicenseDefine.GetStrOfCompany(lang), LicenseDefine.GetStrOfProduct(lang),
                    LicenseDefine.GetStrOfSerialNo(lang), LicenseDefine.GetStrOfPcCode(lang), LicenseDefine.GetStrOfLicenseCode(lang),
                    LicenseDefine.GetStrOfDeactiveCode(lang), LicenseDefine.GetStrOfDeactivateDate(lang) });
            }
            // The expected 32 assumes four languages with eight captions each, with none repeated
            // anywhere.
            Assert.Equal(32, captions.Distinct().Count());
            // Also rejects empty captions and any caption that appears inside a different one,
            // such as a short caption within a longer title.
            Assert.DoesNotContain(captions, a => string.IsNullOrEmpty(a) || captions.Any(b => b != a && b.Contains(a)));
        }
    }

    public class LicenseDefineTests
    {
        private static ProtectsInfo Protects(string type, params string[] subTypes)
        {
            // SerialInfo and SubLicenses are used without being created here, so a new
            // ProtectsInfo must already supply them. Serials must match ST- followed by four
            // digits.
            ProtectsInfo protects = new ProtectsInfo { Licenses = new LicenseInfo { LicenseType = type } };
            protects.SerialInfo.Format = @"^ST-\d{4}$";
            protects.SubLicenses.Licenses.AddRange(subTypes.Select(x => new LicenseInfo { LicenseType = x }));
            return protects;
        }

        /// <summary>
        /// A four-digit serial with normal gives Normal. Subscription gives SubscEntry, or
        /// SubscUpdate with Expiration even when capitalised. An unknown type, a five-digit serial
        /// or an empty serial give None. The serial PrirorioLicense wins even though it does not
        /// match the format.
        /// </summary>
        [Theory]
        [InlineData("normal", "ST-1234", false, LicenseType.Normal)]
        [InlineData("subscription", "ST-1234", false, LicenseType.SubscEntry)]
        [InlineData("Subscription", "ST-1234", true, LicenseType.SubscUpdate)]
        [InlineData("other", "ST-1234", false, LicenseType.None)]
        [InlineData("normal", "ST-12345", false, LicenseType.None)]
        [InlineData("normal", "", false, LicenseType.None)]
        [InlineData("normal", "PrirorioLicense", false, LicenseType.PrirorioLicense)]
        public void GetLicenseTypeFollowsSerialAndProtectType(string type, string serial, bool expiration, LicenseType expected)
        {
            Assert.Equal(expected, LicenseDefine.GetLicenseType(Protects(type), new RegistInfo { SerialNo = serial, Expiration = expiration }));
        }

        [Fact]
        public void TrialNeedsATrialSubLicence()
        {
            RegistInfo trial = new RegistInfo { SerialNo = "TRIAL" };
            // A TRIAL serial needs a trial entry among the sub licences; with only normal ones the
            // result is None.
            Assert.Equal(LicenseType.TRIAL, LicenseDefine.GetLicenseType(Protects("normal", "normal", "trial"), trial));
            Assert.Equal(LicenseType.None, LicenseDefine.GetLicenseType(Protects("normal", "normal"), trial));
        }

        [Fact]
        public void GetSerialNoTypeTellsPromoteMcruseAndSale()
        {
            // The tails -10098001 give PROMOTE, -10099999 gives MCRUSE and -10095001 gives SALE.
            Assert.Equal(SerialNoType.PROMOTE, LicenseDefine.GetSerialNoType("PRIRORIO120A-10098001"));
            Assert.Equal(SerialNoType.MCRUSE, LicenseDefine.GetSerialNoType("PRIRORIO129A-10099999"));
            Assert.Equal(SerialNoType.SALE, LicenseDefine.GetSerialNoType("PRIRORIO125A-10095001"));
            // A nine-digit tail falls back to SALE even though it begins like a promotion serial.
            Assert.Equal(SerialNoType.SALE, LicenseDefine.GetSerialNoType("PRIRORIO125A-100980011"));
        }

        [Fact]
        public void PathsAreBuiltFromTheLicenceHome()
        {
            string home = TestHome.Path;
            Assert.Equal(home + @"\Bin\x86Streama", LicenseDefine.GetBinX86FolderPath("01"));
            Assert.Equal(home + @"\Bin\x86Factoria", LicenseDefine.GetBinX86FolderPath("20"));
            Assert.Equal(home + @"\Bin\x86MVInspector", LicenseDefine.GetBinX86FolderPath("30"));
            // Known product IDs append their own folder name to Bin\x86, while ID 00 gets the bare
            // folder.
            Assert.Equal(home + @"\Bin\x86", LicenseDefine.GetBinX86FolderPath("00"));

            // The culture is saved and restored in finally, so later tests are not affected by the
            // switch.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
                Assert.Equal(Path.Combine(home + @"\Conf", "ja"), LicenseDefine.GetXmlFolderPath());
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ko-KR");
                // A Korean culture maps to the en folder.
                Assert.Equal(Path.Combine(home + @"\Conf", "en"), LicenseDefine.GetXmlFolderPath());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MailTitlesArePadded()
        {
            // Titles are padded with spaces before " : ", and the widths differ by language and by
            // title.
            Assert.Equal("Product Name         : ", MailDefine.GetTitleOfProduct(LangType.EN));
            Assert.Equal("製品名" + new string(' ', 14) + " : ", MailDefine.GetTitleOfProduct(LangType.JA));
            Assert.Equal("停用日期" + new string(' ', 16) + " : ", MailDefine.GetTitleOfDeactivateDate(LangType.ZH));
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void XmlAndBinZipFilesRoundTrip()
        {
            // A fresh folder under temp keeps runs apart.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            ProductIdInfo product = new ProductIdInfo { ProductInfo = new ProductInfo { ProductId = "01", Name = "Streama" }, ProtectsInfo = new ProtectsInfo { Licenses = new LicenseInfo { LicenseType = "normal" } } };
            product.ProtectsInfo.SubLicenses.Licenses.Add(new LicenseInfo { LicenseType = "trial" });
            Assert.True(XmlUtil.WriteXml(Path.Combine(dir, "item01.xml"), product, typeof(ProductIdInfo)));
            // The file is read by folder and name pattern, and Single requires that item01.xml is
            // the only match.
            ProductIdInfo readProduct = (ProductIdInfo)XmlUtil.ReadXml(dir, LicenseDefine.ProductIdFileName, typeof(ProductIdInfo)).Single();
            Assert.Equal("Streama", readProduct.ProductInfo.Name);
            Assert.Equal("trial", readProduct.ProtectsInfo.SubLicenses.Licenses.Single().LicenseType);

            RegistInfo regist = new RegistInfo { ProductId = "01", UserName = "山田", ProductName = "not stored", SerialNo = "ST-1234", Expiration = true };
            string registPath = Path.Combine(dir, string.Format(LicenseDefine.RegistFileFormatName, "01"));
            Assert.True(XmlUtil.WriteXml(registPath, regist, typeof(RegistInfo)));
            RegistInfo readRegist = (RegistInfo)XmlUtil.ReadXml(registPath, typeof(RegistInfo));
            // ProductName comes back empty because it is not written, while Expiration keeps its
            // true value.
            Assert.Equal(new object[] { "山田", "ST-1234", true, string.Empty }, new object[] { readRegist.UserName, readRegist.SerialNo, readRegist.Expiration, readRegist.ProductName });

            string zipPath = Path.Combine(dir, "history.bin");
            Assert.True(XmlUtil.WriteBinZip(zipPath, new List<string> { "a", "b" }));
            Assert.Equal(new[] { "a", "b" }, (List<string>)XmlUtil.ReadBinZip(zipPath));
            Assert.True(XmlUtil.WriteBinZip(zipPath, new List<RegistInfo> { regist }));
            Assert.Equal("ST-1234", ((List<RegistInfo>)XmlUtil.ReadBinZip(zipPath)).Single().SerialNo);
            Assert.True(XmlUtil.WriteBinZip(zipPath, new System.Collections.Hashtable { { "a", 1 } }));
            // A Hashtable can be written, but reading it back returns null.
            Assert.Null(XmlUtil.ReadBinZip(zipPath));

            // Missing files, missing folders and unreadable XML give null instead of an exception.
            Assert.Null(XmlUtil.ReadXml(Path.Combine(dir, "missing.xml"), typeof(RegistInfo)));
            Assert.Null(XmlUtil.ReadBinZip(Path.Combine(dir, "missing.bin")));
            Assert.Null(XmlUtil.ReadXml(Path.Combine(dir, "missing"), "*.xml", typeof(RegistInfo)));
            File.WriteAllText(registPath, "not xml");
            Assert.Null(XmlUtil.ReadXml(registPath, typeof(RegistInfo)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RegistryValuesAreWrittenAndReadUnderCurrentUser()
        {
            string subKey = @"SOFTWARE\SecurityTests\" + Guid.NewGuid().ToString("N");
            RegistryInfo dword = new RegistryInfo { Key = Registry.CurrentUser, SubKey = subKey, Name = LicenseDefine.REGNAME_SUBSC_REMIND };
            // The DWORD is read back as its decimal text.
            dword.SetDwordValue(LicenseDefine.SUBSC_REMIND_INTERVAL);
            Assert.Equal("7", dword.GetRegistryValue());

            RegistryInfo text = new RegistryInfo { Key = Registry.CurrentUser, SubKey = subKey, Name = "Text" };
            text.SetStringValue("値");
            Assert.Equal("値", text.GetRegistryValue());

            // Without a Key the read throws NullReferenceException, and a subkey that does not
            // exist throws ArgumentException.
            Assert.Throws<NullReferenceException>(() => new RegistryInfo { SubKey = subKey, Name = "Missing" }.GetRegistryValue());
            Assert.Throws<ArgumentException>(() => new RegistryInfo { SubKey = subKey + @"\None", Name = "Text" }.GetRegistryValue());
            // The whole test key is removed afterwards.
            Registry.CurrentUser.DeleteSubKeyTree(subKey);
        }

        [Fact]
        public void LogWriterAppendsTimeStampedLinesAndIgnoresCallsBeforeInitialize()
        {
            // This call comes before Initialize, so nothing reaches the new file, which must end
            // up with two lines.
            LogWriter.Log("before {0}", "initialize");
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Log");
            LogWriter.Initialize(dir, "test.log", 1, 5);
            LogWriter.Log("Start {0}", 1);
            // There are no arguments, so the brace is not parsed as a format item.
            LogWriter.Error("brace { kept");
            string[] lines = File.ReadAllLines(Path.Combine(dir, "test.log"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("Start 1", lines[0]);
            Assert.EndsWith("brace { kept", lines[1]);
            // Each line starts with the date and time in yyyy/MM/dd HH:mm:ss form.
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}", lines[0]);
        }
    }

    public class TcpRequestReplyTests
    {
        [Fact]
        public void RequestAndReplyCrossLoopbackInShiftJis()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A null event means no cancel signal is given.
            ManualResetEvent none = null;

            TcpRequestReply client = new TcpRequestReply();
            Assert.Equal(0, client.InitializeClient(IPAddress.Loopback.ToString(), port, ref none, 5000, 5000, 5000));
            // A second InitializeClient on the same object is refused with ERROR_USING.
            Assert.Equal((int)RESULT.ERROR_USING, client.InitializeClient(IPAddress.Loopback.ToString(), port, ref none, 5000, 5000, 5000));
            Assert.Equal(0, client.ConnectService());
            TcpClient accepted = listener.AcceptTcpClient();

            TcpRequestReply server = new TcpRequestReply();
            Assert.Equal(0, server.InitializeServer(ref none, 5000, 5000));
            // The server side only wraps a connection that the listener has already accepted.
            server.SetTcpClient(ref accepted);

            // Japanese text must survive the Shift-JIS round trip, and the server first sees a
            // Type line added by SendRequest.
            Assert.Equal(0, client.SendRequest("User: 山田 太郎\r\nNoColon\r\n"));
            string[] line = null;
            Assert.Equal(0, server.RecvData(ref line));
            // Each line is split at its first colon with the value's leading space kept; a line
            // without a colon gives one element.
            Assert.Equal(new[] { "Type", " Request" }, line);
            Assert.Equal(0, server.RecvData(ref line));
            Assert.Equal(new[] { "User", " 山田 太郎" }, line);
            Assert.Equal(0, server.RecvData(ref line));
            Assert.Equal(new[] { "NoColon" }, line);

            Assert.Equal(0, server.SendReply(3, "Time: 12:30\r\n"));
            // The first reply line is read without being checked, and the next one carries the
            // status passed to SendReply.
            Assert.Equal(0, client.RecvData(ref line));
            Assert.Equal(0, client.RecvData(ref line));
            Assert.Equal(new[] { "Status", " 3" }, line);
            Assert.Equal(0, client.RecvData(ref line));
            // 12:30 stays whole, so only the first colon splits the line.
            Assert.Equal(new[] { "Time", " 12:30" }, line);

            server.Close();
            // Once the server closes, the client's read reports ERROR_RECVDATA.
            Assert.Equal((int)RESULT.ERROR_RECVDATA, client.RecvData(ref line));
            client.Close();
            listener.Stop();
        }

        [Fact]
        public void UnconnectedTimedOutAndCancelledTransfersReportTheirOwnErrors()
        {
            ManualResetEvent none = null;
            // An object that was never initialised refuses to send.
            Assert.Equal((int)RESULT.ERROR_USING, new TcpRequestReply().SendRequest("Command: Quit\r\n"));

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ManualResetEvent cancel = new ManualResetEvent(false);
            TcpRequestReply client = new TcpRequestReply();
            // The last timeout is 200 ms, short enough for the empty read below to time out.
            client.InitializeClient(IPAddress.Loopback.ToString(), ((IPEndPoint)listener.LocalEndpoint).Port, ref cancel, 5000, 5000, 200);
            Assert.Equal(0, client.ConnectService());
            TcpClient accepted = listener.AcceptTcpClient();

            string[] line = null;
            // Nothing has been sent yet, so the read waits 200 ms and times out.
            Assert.Equal((int)RESULT.ERROR_RECVDATA_TIMEOUT, client.RecvData(ref line));
            // The raw bytes A:1 with a bare LF parse as A and 1, because no space follows the
            // colon here.
            accepted.GetStream().Write(new byte[] { (byte)'A', (byte)':', (byte)'1', 0x0A }, 0, 4);
            Assert.Equal(0, client.RecvData(ref line));
            Assert.Equal(new[] { "A", "1" }, line);
            // With the cancel event set, the next send stops with ERROR_SENDDATA_CANCEL.
            cancel.Set();
            Assert.Equal((int)RESULT.ERROR_SENDDATA_CANCEL, client.SendRequest("Command: Quit\r\n"));
            client.Close();
            accepted.Close();
            listener.Stop();
        }
    }
}
