/*
 * Maps a LangType to the relative path of a mail template file, giving Japanese the _ja file and
 * every other language the _en file. Also builds padded "heading : " labels from LicenseDefine's
 * localized headings so that mail fields line up. GetItemPadSize chooses the pad width, and each
 * GetTitleOf* method formats the padded heading through itemFormat.
 */
namespace RalneVia
{
    /// <summary>
    /// Although the class is not static, it has only static methods and constants.
    /// </summary>
    public class MailDefine
    {
        /// <summary>
        /// Each template exists only as a _ja and an _en variant under a relative Resources folder,
        /// so Chinese and Korean use the English file.
        /// </summary>
        private const string File_LicenseCode_ja      = @"Resources\Mail_SendLicenseCode_ja.txt";
        private const string File_LicenseCode_en      = @"Resources\Mail_SendLicenseCode_en.txt";

        private const string File_DeactivateDate_ja   = @"Resources\Mail_SendDeactivateDate_ja.txt";
        private const string File_DeactivateDate_en   = @"Resources\Mail_SendDeactivateDate_en.txt";

        private const string File_SupportStart_ja     = @"Resources\Mail_SendSupportStart_ja.txt";
        private const string File_SupportStart_en     = @"Resources\Mail_SendSupportStart_en.txt";

        private const string File_SupportEnd_ja       = @"Resources\Mail_SendSupportEnd_ja.txt";
        private const string File_SupportEnd_en       = @"Resources\Mail_SendSupportEnd_en.txt";

        private const string File_SupportRemind_ja    = @"Resources\Mail_SendSupportRemind_ja.txt";
        private const string File_SupportRemind_en    = @"Resources\Mail_SendSupportRemind_en.txt";

        /// <summary>
        /// This is public, has no selector method here, and exists only in Japanese.
        /// </summary>
        public  const string File_Help_ja             = @"Resources\Mail_SendHelp_ja.txt";

        private const string File_SubscStart_ja       = @"Resources\Mail_SendSubscStart_ja.txt";
        private const string File_SubscStart_en       = @"Resources\Mail_SendSubscStart_en.txt";

        private const string File_SubscEnd_ja         = @"Resources\Mail_SendSubscEnd_ja.txt";
        private const string File_SubscEnd_en         = @"Resources\Mail_SendSubscEnd_en.txt";

        private const string File_SubscRemind_ja      = @"Resources\Mail_SendSubscRemind_ja.txt";
        private const string File_SubscRemind_en      = @"Resources\Mail_SendSubscRemind_en.txt";

        // ライセンスコード検索用ファイル 取得
        public static string GetTemplateFileOfLicenseCodeMail(LangType langType)
        {
            // Every selector below makes the same two-way choice: only LangType.JA returns the
            // Japanese file, and every other value, including ZH and KO, gets the English one.
            if (LangType.JA == langType)
            {
                return File_LicenseCode_ja;
            }

            return File_LicenseCode_en;
        }

        // 解除日検索用ファイル 取得
        public static string GetTemplateFileOfDeactivateMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_DeactivateDate_ja;
            }

            return File_DeactivateDate_en;
        }

        // サポート情報(開始)送信用ファイル 取得
        public static string GetTemplateFileOfSupportStartMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SupportStart_ja;
            }

            return File_SupportStart_en;
        }


        // サポート情報(終了)送信用ファイル 取得
        public static string GetTemplateFileOfSupportEndMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SupportEnd_ja;
            }

            return File_SupportEnd_en;
        }

        // サポート情報(期限通知)送信用ファイル 取得
        public static string GetTemplateFileOfSupportRemindMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SupportRemind_ja;
            }

            return File_SupportRemind_en;
        }

        // 契約情報(開始)送信用ファイル 取得
        public static string GetTemplateFileOfSubscStartMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SubscStart_ja;
            }

            return File_SubscStart_en;
        }

        // 契約情報(終了)送信用ファイル 取得
        public static string GetTemplateFileOfSubscEndMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SubscEnd_ja;
            }

            return File_SubscEnd_en;
        }

        // 契約情報(期限通知)送信用ファイル 取得
        public static string GetTemplateFileOfSubscRemindMail(LangType langType)
        {
            if (LangType.JA == langType)
            {
                return File_SubscRemind_ja;
            }

            return File_SubscRemind_en;
        }




        // タイトルで設定領域を調整する為の処理（定数ベタ書きをなくすため）
        //  言語ごとの文字数でのコードの整列崩れはバグではなく要望として課題に
        private static int GetItemPadSize(string title, LangType langType)
        {
            // For JA the width becomes 20 minus the title's length, so a 4-character title is
            // padded to width 16. PadRight leaves a title longer than the width unchanged, but a
            // JA title over 20 characters yields a negative width, and PadRight then throws.
            int targetLength = itemFormatLength;

            if (LangType.JA == langType)
            {
                // 全角の為半分で計算
                targetLength = itemFormatLength -  title.Length;
            }

            // 　PadRight(引数)対象外の言語の場合は、
            // 　　itemFormatLength(20)のパディングスペースが入る

            return targetLength;
        }

        /// <summary>
        /// Wraps the padded title as "&lt;title&gt; : ", so a non-Japanese title padded to 20 gives
        /// a 23-character label.
        /// </summary>
        private const string itemFormat = @"{0} : ";
        private const int itemFormatLength = 20;

        // 指定言語の製品名タイトルを取得
        public static string GetTitleOfProduct(LangType langType)
        {
            // Takes the heading text from LicenseDefine, so the label contains the same text that
            // IsProductTitle searches for.
            string title = LicenseDefine.GetStrOfProduct(langType);
            int targetLength = GetItemPadSize(title, langType);
            return string.Format(itemFormat, title.PadRight(targetLength));
        }

        // 指定言語のシリアルタイトルを取得
        public static string GetTitleOfSerialNo(LangType langType)
        {
            // Works like GetTitleOfProduct but uses the serial-number heading.
            string title = LicenseDefine.GetStrOfSerialNo(langType);
            int targetLength = GetItemPadSize(title, langType);
            return string.Format(itemFormat, title.PadRight(targetLength));
        }

        // 指定言語のライセンスコードタイトルを取得
        public static string GetTitleOfLicenseCode(LangType langType)
        {
            // Works like GetTitleOfProduct but uses the license-code heading.
            string title = LicenseDefine.GetStrOfLicenseCode(langType);
            int targetLength = GetItemPadSize(title, langType);
            return string.Format(itemFormat, title.PadRight(targetLength));
        }


        // 指定言語の解除日タイトルを取得
        public static string GetTitleOfDeactivateDate(LangType langType)
        {
            // Works like GetTitleOfProduct but uses the deactivate-date heading.
            string title = LicenseDefine.GetStrOfDeactivateDate(langType);
            int targetLength = GetItemPadSize(title, langType);
            return string.Format(itemFormat, title.PadRight(targetLength));
        }

        /// <summary>
        /// A fixed line of hyphens used as a separator between blocks of text.
        /// </summary>
        public const string RowSeparator = @"-------------------------------------------------------------------------------";
    }
}
