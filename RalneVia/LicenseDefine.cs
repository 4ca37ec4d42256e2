/*
 * Holds the licensing program's shared constants and lookups: product ID prefixes, file name
 * patterns, IPC command and tag strings, and localized heading texts taken from Resources in four
 * languages. Path helpers build folders under the directory named by the license-home environment
 * variable, adding either a culture subfolder or a product-specific x86 bin folder. Heading
 * helpers work in both directions: GetStrOf* maps a LangType to one text, while the Is* checks and
 * GetLangTypeFromUserTitle test whether a line contains any language's text. GetLicenseType and
 * GetSerialNoType classify serial numbers against fixed markers and regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Threading;
using RalneVia.Properties;

namespace RalneVia
{
    /// <summary>
    /// Every member is static or constant, so the class keeps no state between calls.
    /// </summary>
    public static class LicenseDefine
    {
        /// <summary>
        /// Product IDs are two-character prefixes; GetBinX86FolderPath compares the first two
        /// characters of a full product ID against these.
        /// </summary>
        public const String ProductIdMiranda = "00";
        public const String ProductIdStreama = "01";
        public const String ProductIdFactoria = "20";
        public const String ProductIdMVInspector = "30";

        /// <summary>
        /// This is the name of the environment variable that GetTALLETRALicenseHome reads, not a
        /// path.
        /// </summary>
        public const string TALLETRALicenseHome = "MESWLICENSE_HOME";

        /// <summary>
        /// The first two names are wildcard patterns with '*', while the two format names take one
        /// argument through string.Format, so ProductIdFileFormatName with "5" gives "item5.xml".
        /// </summary>
        public const string PackageIdFileName = "node*.xml";
        public const string ProductIdFileName = "item*.xml";
        public const string HistoryFileName = "history.xml";
        public const string ProductIdFileFormatName = "item{0}.xml";
        public const string RegistFileFormatName = "regist{0}.xml";

        /// <summary>
        /// The language codes are compared with the two-letter ISO name of the current culture, and
        /// the folder names are subfolder names under Conf.
        /// </summary>
        private const string LanguageJa = "ja";
        private const string LanguageEn = "en";
        private const string LanguageZh = "zh";
        private const string LanguageKo = "ko";
        private const string FolderNameJa = "ja";
        private const string FolderNameEn = "en";
        private const string FolderNameZh = "cn";
        private const string FolderNameKo = "ko";

        /// <summary>
        /// Names the environment variable that GetEnvPath reads and SetEnvPath writes.
        /// </summary>
        public const string EnvPath = "Path";

        /// <summary>
        /// The result is "&lt;home&gt;\Conf" joined with "ja" or "en", so a home of "C:\Lic" under
        /// a Japanese culture gives "C:\Lic\Conf\ja". If the variable is unset, home is empty and
        /// the path starts at "\Conf".
        /// </summary>
        public static String GetXmlFolderPath()
        {
            return Path.Combine(GetTALLETRALicenseHome() + @"\Conf", GetCultureFolderName());
        }

        /// <summary>
        /// Only the first two characters of productID choose the folder, and a string shorter than
        /// two characters makes Substring throw. For example, "20..." gives
        /// "&lt;home&gt;\Bin\x86Factoria", while "00..." for Miranda and any unknown prefix fall
        /// through to plain "&lt;home&gt;\Bin\x86".
        /// </summary>
        public static String GetBinX86FolderPath(String productID)
        {
            String productType = productID.Substring(0, 2);
            if (productType.Equals(ProductIdStreama))
            {
                // Path.Combine with a single argument returns it unchanged; the folder comes from
                // plain string concatenation.
                return Path.Combine(GetTALLETRALicenseHome() + @"\Bin\x86Streama");
            }
            else if (productType.Equals(ProductIdFactoria))
            {
                return Path.Combine(GetTALLETRALicenseHome() + @"\Bin\x86Factoria");
            }
            else if (productType.Equals(ProductIdMVInspector))
            {
                return Path.Combine(GetTALLETRALicenseHome() + @"\Bin\x86MVInspector");
            }
            else
            {
                return Path.Combine(GetTALLETRALicenseHome() + @"\Bin\x86");
            }
        }

        /// <summary>
        /// Reads the calling thread's CurrentCulture, so two threads with different cultures can
        /// get different folders. Only Japanese maps to "ja"; every other language, including
        /// Chinese and Korean, gets "en".
        /// </summary>
        private static String GetCultureFolderName()
        {
            String cultureName = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;

            switch (cultureName)
            {
                case LanguageJa:
                    return FolderNameJa;
                case LanguageEn:
                default:
                    return FolderNameEn;
            }
        }

        // ユーザ情報のタイトルからLangTypeを取得
        public static LangType GetLangTypeFromUserTitle(string userTitle)
        {
            // The checks run in the order JA, EN, ZH, KO and the first substring hit wins, so a
            // title containing two languages' texts resolves to the earlier one. A null title
            // throws on Contains.
            if (userTitle.Contains(Resources.User_JA))
            {
                return LangType.JA;
            }
            else if (userTitle.Contains(Resources.User_EN))
            {
                return LangType.EN;
            }
            else if (userTitle.Contains(Resources.User_ZH))
            {
                return LangType.ZH;
            }
            else if (userTitle.Contains(Resources.User_KO))
            {
                return LangType.KO;
            }
            else
            {
                // ベトナム語系タイトルはない為、デフォルトは英語にする
                return LangType.EN;
            }
        }


        private const string CLM_NAME_FULLNAME = "fullname";    // ユーザ情報フルネーム列名（日本語）

        // 指定言語のユーザ情報フルネーム列を取得
        public static string GetColumnNameOfFullName(LangType langType)
        {
            // JA returns the unsuffixed CLM_NAME_FULLNAME, and EN, ZH and KO return it with a
            // language suffix, so KO gives "fullname_ko".
            switch (langType)
            {
                case LangType.JA:
                    return CLM_NAME_FULLNAME;
                case LangType.EN:
                    return "fullname_en";
                case LangType.ZH:
                    return "fullname_zh";
                case LangType.KO:
                    return "fullname_ko";
                default:
                    // ベトナム語系の為、デフォルトは英語にする
                    return "fullname_en";
            }
        }



        // 指定言語の会社名タイトルを取得
        public static string GetStrOfCompany(LangType langType)
        {
            // Each GetStrOf* method below has the same shape: the four listed LangType values pick
            // their own Resources entry, and the default branch catches any other enum value.
            // These are the same texts that the Is* checks search for, so a line built from one of
            // them is recognized again.
            switch (langType)
            {
                case LangType.JA:
                    return Resources.Company_JA;
                case LangType.EN:
                    return Resources.Company_EN;
                case LangType.ZH:
                    return Resources.Company_ZH;
                case LangType.KO:
                    return Resources.Company_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.Company_EN;
            }
        }


        // 指定言語の解除コードタイトルを取得
        public static string GetStrOfDeactiveCode(LangType langType)
        {
            // Returns the deactivate-code heading, the text that IsDeactivateTitle searches for.
            switch (langType)
            {
                case LangType.JA:
                    return Resources.DeactivateCode_JA;
                case LangType.EN:
                    return Resources.DeactivateCode_EN;
                case LangType.ZH:
                    return Resources.DeactivateCode_ZH;
                case LangType.KO:
                    return Resources.DeactivateCode_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.DeactivateCode_EN;
            }
        }


        // 指定言語のマシンコードタイトルを取得
        public static string GetStrOfPcCode(LangType langType)
        {
            switch (langType)
            {
                case LangType.JA:
                    return Resources.PCCode_JA;
                case LangType.EN:
                    return Resources.PCCode_EN;
                case LangType.ZH:
                    return Resources.PCCode_ZH;
                case LangType.KO:
                    return Resources.PCCode_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.PCCode_EN;
            }
        }


        // 指定言語の製品名タイトルを取得
        public static string GetStrOfProduct(LangType langType)
        {
            switch (langType)
            {
                case LangType.JA:
                    return Resources.Product_JA;
                case LangType.EN:
                    return Resources.Product_EN;
                case LangType.ZH:
                    return Resources.Product_ZH;
                case LangType.KO:
                    return Resources.Product_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.Product_EN;
            }
        }


        // 指定言語のシリアルタイトルを取得
        public static string GetStrOfSerialNo(LangType langType)
        {
            switch (langType)
            {
                case LangType.JA:
                    return Resources.SerialNumber_JA;
                case LangType.EN:
                    return Resources.SerialNumber_EN;
                case LangType.ZH:
                    return Resources.SerialNumber_ZH;
                case LangType.KO:
                    return Resources.SerialNumber_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.SerialNumber_EN;
            }
        }

        // 指定言語のユーザタイトルを取得
        public static string GetStrOfUser(LangType langType)
        {
            // Returns the user heading, which GetLangTypeFromUserTitle and IsUserTitle search for
            // in the opposite direction.
            switch (langType)
            {
                case LangType.JA:
                    return Resources.User_JA;
                case LangType.EN:
                    return Resources.User_EN;
                case LangType.ZH:
                    return Resources.User_ZH;
                case LangType.KO:
                    return Resources.User_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.User_EN;
            }
        }

        // 指定言語のライセンスコードタイトルを取得
        public static string GetStrOfLicenseCode(LangType langType)
        {
            switch (langType)
            {
                case LangType.JA:
                    return Resources.LicenseCode_JA;
                case LangType.EN:
                    return Resources.LicenseCode_EN;
                case LangType.ZH:
                    return Resources.LicenseCode_ZH;
                case LangType.KO:
                    return Resources.LicenseCode_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.LicenseCode_EN;
            }
        }

        // 指定言語の解除日タイトルを取得
        public static string GetStrOfDeactivateDate(LangType langType)
        {
            switch (langType)
            {
                case LangType.JA:
                    return Resources.DeactivateDate_JA;
                case LangType.EN:
                    return Resources.DeactivateDate_EN;
                case LangType.ZH:
                    return Resources.DeactivateDate_ZH;
                case LangType.KO:
                    return Resources.DeactivateDate_KO;
                default:
                    // ベトナム語系タイトルはない為、デフォルトは英語にする
                    return Resources.DeactivateDate_EN;
            }
        }

        /// <summary>
        /// Returns true when the line contains the user heading of any of the four languages. The
        /// test is a case-sensitive substring match, so text around the heading is allowed, and a
        /// null argument throws.
        /// </summary>
        public static bool IsUserTitle(string userTitle)
        {
            if (userTitle.Contains(Resources.User_JA) ||
                userTitle.Contains(Resources.User_EN) ||
                userTitle.Contains(Resources.User_ZH) ||
                userTitle.Contains(Resources.User_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same any-language substring test as IsUserTitle, here to the company
        /// heading.
        /// </summary>
        public static bool IsCompanyTitle(string companyTitle)
        {
            if (companyTitle.Contains(Resources.Company_JA) ||
                companyTitle.Contains(Resources.Company_EN) ||
                companyTitle.Contains(Resources.Company_ZH) ||
                companyTitle.Contains(Resources.Company_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same any-language substring test to the product heading.
        /// </summary>
        public static bool IsProductTitle(string productTitle)
        {
            if (productTitle.Contains(Resources.Product_JA) ||
                productTitle.Contains(Resources.Product_EN) ||
                productTitle.Contains(Resources.Product_ZH) ||
                productTitle.Contains(Resources.Product_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same any-language substring test to the serial-number heading.
        /// </summary>
        public static bool IsSerialNumberTitle(string serialNoTitle)
        {
            if (serialNoTitle.Contains(Resources.SerialNumber_JA) ||
                serialNoTitle.Contains(Resources.SerialNumber_EN) ||
                serialNoTitle.Contains(Resources.SerialNumber_ZH) ||
                serialNoTitle.Contains(Resources.SerialNumber_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same any-language substring test to the PC-code heading.
        /// </summary>
        public static bool IsPcCodeTitle(string pcCodeTitle)
        {
            if (pcCodeTitle.Contains(Resources.PCCode_JA) ||
                pcCodeTitle.Contains(Resources.PCCode_EN) ||
                pcCodeTitle.Contains(Resources.PCCode_ZH) ||
                pcCodeTitle.Contains(Resources.PCCode_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same any-language substring test to the deactivate-code heading.
        /// </summary>
        public static bool IsDeactivateTitle(string deactivateCodeTitle)
        {
            if (deactivateCodeTitle.Contains(Resources.DeactivateCode_JA) ||
                deactivateCodeTitle.Contains(Resources.DeactivateCode_EN) ||
                deactivateCodeTitle.Contains(Resources.DeactivateCode_ZH) ||
                deactivateCodeTitle.Contains(Resources.DeactivateCode_KO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IsTrialStr compares TrialSerialNo case-insensitively, but the switch in GetLicenseType
        /// compares it exactly. PrirorioLicenseSerialNo is always compared exactly, and
        /// SubscProtectType is matched case-insensitively against the protect info's license type.
        /// </summary>
        public const string TrialSerialNo = "TRIAL";
        public const string PrirorioLicenseSerialNo = "PrirorioLicense";
        public const string SubscProtectType = "subscription";

        /// <summary>
        /// ToLower on both sides makes "trial", "Trial" and "TRIAL" all match. A null or empty
        /// serial returns false before ToLower is reached.
        /// </summary>
        public static bool IsTrialStr(string serialNo)
        {
            // Debug Tools と同じロジック
            if (string.IsNullOrEmpty(serialNo) == false &&
                TrialSerialNo.ToLower() == serialNo.ToLower())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses an exact, case-sensitive match, so "prirorioLicense" returns false.
        /// </summary>
        public static bool IsPrirorioLicense(string serialNo)
        {
            if (string.IsNullOrEmpty(serialNo) == false &&
                PrirorioLicenseSerialNo == serialNo)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides the license kind from the registered serial and the product's protect info. An
        /// empty serial, or any path that matches none of the cases, returns None.
        /// </summary>
        public static LicenseType GetLicenseType(ProtectsInfo protectsInfo, RegistInfo registInfo)
        {
            string serial = registInfo.SerialNo;
            if (string.IsNullOrEmpty(serial))
            {
                return LicenseType.None;
            }
            // The switch compares exactly, so a lower-case "trial" skips the trial case and is
            // tested against the serial format instead.
            switch (serial)
            {
                case LicenseDefine.TrialSerialNo:
                    // An exact "TRIAL" counts only if at least one sub-license has a license type
                    // that IsTrialStr accepts; otherwise control breaks out to None.
                    if (protectsInfo.SubLicenses.Licenses.Any(x => LicenseDefine.IsTrialStr(x.LicenseType)))
                    {
                        return LicenseType.TRIAL;
                    }
                    break;
                case LicenseDefine.PrirorioLicenseSerialNo:
                    return LicenseType.PrirorioLicense;
                default:
                    // The pattern is read from protect info on every call and this code does not
                    // anchor it, so a match anywhere in the serial counts unless the format itself
                    // anchors it.
                    var regex = new Regex(protectsInfo.SerialInfo.Format);
                    if (regex.IsMatch(serial))
                    {
                        // Compares the enum name "Normal" in lower case, so a license type of
                        // "normal" or "NORMAL" qualifies. A matching serial whose license type is
                        // neither this nor "subscription" ends as None.
                        if (LicenseType.Normal.ToString().ToLower() == protectsInfo.Licenses.LicenseType.ToLower())
                        {
                            return LicenseType.Normal;
                        }
                        else if (LicenseDefine.SubscProtectType.ToLower() == protectsInfo.Licenses.LicenseType.ToLower())
                        {
                            // For subscriptions, the registered Expiration flag splits the result:
                            // true gives SubscUpdate and false gives SubscEntry.
                            if (registInfo.Expiration)
                            {
                                return LicenseType.SubscUpdate;
                            }
                            else
                            {
                                return LicenseType.SubscEntry;
                            }
                        }
                    }
                    break;
            }
            return LicenseType.None;
        }

        /// <summary>
        /// Reads the process environment and turns an unset variable into an empty string, never
        /// null, so the path helpers can concatenate without a null check.
        /// </summary>
        public static string GetTALLETRALicenseHome()
        {
            string value = Environment.GetEnvironmentVariable(TALLETRALicenseHome);
            if (string.IsNullOrEmpty(value))
            {
                value = String.Empty;
            }
            return value;
        }


        public static string GetEnvPath()
        {
            // Reads only the current process's copy of Path.
            string path = Environment.GetEnvironmentVariable(EnvPath, EnvironmentVariableTarget.Process);
            if (string.IsNullOrEmpty(path))
            {
                path = String.Empty;
            }
            return path;
        }


        /// <summary>
        /// The two-argument SetEnvironmentVariable changes only this process's environment, which
        /// child processes started later inherit. Returns false and changes nothing for a null or
        /// empty path, and true otherwise.
        /// </summary>
        public static bool SetEnvPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // とりまエラー無し
                return false;
            }
            Environment.SetEnvironmentVariable(EnvPath, path);
            return true;
        }

        // シリアルNo種別チェック
        public static SerialNoType GetSerialNoType(string serialNo)
        {
            // Order matters here: the promote pattern is tested first, then the machine-use
            // pattern. Anything else is SALE, including strings that match no serial pattern at
            // all. The patterns end with $ but have no ^, so only the end of the serial is pinned.
            // For example, "PRIRORIO121A-10098123" is PROMOTE, "...-10099123" is MCRUSE and
            // "...-10095123" is SALE. A null serial makes IsMatch throw.
            if (new Regex(SERIAL_FMT_MIRANDA_PROMOTE).IsMatch(serialNo))
            {
                // Geneviewプロモーションモードで起動できるシリアルNo
                return SerialNoType.PROMOTE;
            }
            else if (new Regex(SERIAL_FMT_MIRANDA_MCRUSE).IsMatch(serialNo))
            {
                // この機器のみ使用できるシリアルNo
                return SerialNoType.MCRUSE;
            }
            else
            {
                // 一般販売用のシリアルNo
                return SerialNoType.SALE;
            }
        }

        // リストを区切り文字で連結した文字列を取得
        public static string GetStringFromList(List<string> strList, string separator)
        {
            // Aggregate throws on an empty sequence, hence the early return. A one-item list
            // returns that item unchanged, and ["a","b","c"] with ", " gives "a, b, c".
            if (strList == null || strList.Count == 0)
            {
                return string.Empty;
            }
            return strList.Aggregate((x, y) => x + separator + y);
        }

        /// <summary>
        /// All formats share the prefix "PRIRORIO12", one digit and "A". The full formats differ
        /// only in the five digits after the hyphen (10098 promote, 10099 machine use, 10090 to
        /// 10097 sale), and each then needs exactly three digits at the end.
        /// </summary>
        public const string SERIAL_FMT_MIRANDA_PREFIX = "PRIRORIO12[0-9]A";
        // Geneviewプロモーションモードで起動できるシリアルNo
        public const string SERIAL_FMT_MIRANDA_PROMOTE = "PRIRORIO12[0-9]A-10098\\d{3}$";
        // この機器のみ使用できるシリアルNo (実機検査用)
        public const string SERIAL_FMT_MIRANDA_MCRUSE = "PRIRORIO12[0-9]A-10099\\d{3}$";
        // 一般販売用のシリアルNo
        public const string SERIAL_FMT_MIRANDA_SALE = "PRIRORIO12[0-9]A-1009[0-7]\\d{3}$";

        // 期限切れ通知 通知間隔無効値
        public const int SUBSC_REMIND_NONE = -1;
        // 期限切れ通知 初回日
        public const int SUBSC_REMIND_INIT = 60;
        // 期限切れ通知 次回通知までの間隔
        public const int SUBSC_REMIND_INTERVAL = 7;
        // 期限切れ通知間隔 レジストリ
        public const string REGSUBKEY_SUBSC_WORKANALYZESET = @"SOFTWARE\PRIRORIO\Miranda\Subscription\WorkAnalyzeSet";
        /// <summary>
        /// This value name is used together with the subkey above; the code that reads it chooses
        /// the hive.
        /// </summary>
        public const string REGNAME_SUBSC_REMIND = @"RemindDays";

        // IPCソケットサービスのリクエスト
        public const string CMD_GETPCINFO = "GetPcInfo";
        /// <summary>
        /// Each literal is the exact request text, so changing one changes what is sent or matched.
        /// </summary>
        public const string CMD_SETLICENSECODE = "SetLicenseCode";
        public const string CMD_RELEASELICENSECODE = "ReleaseLicenseCode";
        public const string CMD_GETLICENSESTATUS = "GetLicenseStatus";
        public const string CMD_UPDATEPROTECTINFO = "UpdateProtectInfo";
        public const string CMD_CHECKLICENSEEXTENDED = "CheckLicenseExtended";
        public const string CMD_SERVICE_QUIT = "Quit";

        // IPCソケットサービスのリクエスト(Protector)
        public const string PK_CMD_INITIALIZE = "Initialize";
        /// <summary>
        /// Protector commands form a separate set. PK_CMD_CHECKNEXTUNLOCKED carries the text
        /// "QueryIsNextUnlocked", which differs from its constant name.
        /// </summary>
        public const string PK_CMD_FINISH = "Finish";
        public const string PK_CMD_DISPOSEPROTECT = "DisposeProtect";
        public const string PK_CMD_QUERYPCID = "QueryPcID";
        public const string PK_CMD_QUERYNEXTPCID = "QueryNextPcID";
        public const string PK_CMD_QUERYPROTECT = "QueryProtect";
        public const string PK_CMD_QUERYREMAINCOUNT = "QueryRemainCount";
        public const string PK_CMD_QUERYREMAINDAYS = "QueryRemainDays";
        public const string PK_CMD_QUERYREMAINMONTHS = "QueryRemainMonths";
        public const string PK_CMD_SETPASSWORD = "SetPassword";
        public const string PK_CMD_SETNEXTPASSWORD = "SetNextPassword";
        public const string PK_CMD_CHECKNEXTUNLOCKED = "QueryIsNextUnlocked";

        // IPCソケットサービスのデータタグ
        public const string DATA_TYPE = "Type";
        /// <summary>
        /// These literals are the tag names for each field of a request or reply; DATA_END is one
        /// of them.
        /// </summary>
        public const string DATA_COMMAND = "Command";
        public const string DATA_PRODUCTID = "ProductID";
        public const string DATA_EXPIRATION = "Expiration";
        public const string DATA_LICENSECODE = "LicenseCode";
        public const string DATA_STATUS = "Status";
        public const string DATA_PCID = "PcID";
        public const string DATA_LICENSESTATUS = "LicenseStatus";
        public const string DATA_REMAINCOUNT = "RemainCount";
        public const string DATA_REMAINDAYS = "RemainDays";
        public const string DATA_REMAINMONTHS = "RemainMonths";
        public const string DATA_EXTENDED = "Extended";
        public const string DATA_END = "End";

        // IPCソケットサービスのデータ値
        public const string VAL_TYPE_REQUEST = "Request";
        /// <summary>
        /// Values for the DATA_TYPE tag that tell a request from a reply.
        /// </summary>
        public const string VAL_TYPE_REPLY = "Reply";

        /// <summary>
        /// All three timeouts share the value 30 * 1000 = 30000.
        /// </summary>
        public const int CONNECT_TIMEOUT = 30 * 1000;
        public const int SEND_TIMEOUT = 30 * 1000;
        public const int RECV_TIMEOUT = 30 * 1000;

    }
}
