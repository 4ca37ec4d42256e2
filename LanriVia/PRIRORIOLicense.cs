/*
 * Holds the shared values used to talk to the licence service: result codes, an extra licence
 * status for a check that could not be made, a CRLF newline string, and the command names. Each
 * command constant copies the matching LicenseDefine value, so senders here and the service use
 * the same text.
 */
using RalneVia;

namespace LanriVia
{
    /// <summary>
    /// ライセンスサービスI/Fの定義
    /// </summary>
    public static class PRIRORIOLicense
    {
        /// <summary>
        /// 処理結果 (Normal はサービスの成功コード 0、他はサービスのコードと重ならない負の値)
        /// </summary>
        public enum MCRLC_R
        {
            Normal = 0,
            Fail = -1,
            InternalError = -2,
            UseIFDataErr = -3,
        }

        /// <summary>
        /// ライセンス状態 (LicenseStatus の値に加えてI/F側の判定失敗)
        /// </summary>
        public enum MCRLC_LicenseStatus
        {
            CheckFailed = -1,
        }

        public const string vbNewLine = "\r\n";

        // サービスへのコマンド
        public const string msCMD_GETPCINFO = LicenseDefine.CMD_GETPCINFO;
        public const string msCMD_SETLICENSECODE = LicenseDefine.CMD_SETLICENSECODE;
        public const string msCMD_RELEASELICENSECODE = LicenseDefine.CMD_RELEASELICENSECODE;
        public const string msCMD_GETLICENSESTATUS = LicenseDefine.CMD_GETLICENSESTATUS;
        public const string msCMD_UPDATEPROTECTINFO = LicenseDefine.CMD_UPDATEPROTECTINFO;
        public const string msCMD_CHECKLICENSEEXTENDED = LicenseDefine.CMD_CHECKLICENSEEXTENDED;
    }
}
