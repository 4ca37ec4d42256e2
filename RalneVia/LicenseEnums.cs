/*
 * Defines the numeric codes used across the licensing code: error codes, display languages,
 * license kinds, license authentication status, an on/off expiration flag, serial-number kinds,
 * and the result codes of a request-reply exchange. RESULT is built from Error values, so a RESULT
 * cast to Error keeps the same meaning. Every member has an explicit number, so reordering members
 * never changes any stored or compared integer value.
 */
namespace RalneVia
{
    /// <summary>
    /// エラー値定義
    /// </summary>
    public enum Error
    {
        /// <summary>
        /// OK is zero, so default(Error) and any zero-initialized Error field read as success.
        /// </summary>
        OK = 0,

        /// <summary>
        /// General codes run from 1 to 27 without gaps, which keeps them apart from the PK_ group
        /// starting at 1001.
        /// </summary>
        INTERNAL_ERR = 1,                      // その他のエラー
        FILE_NOT_FOUND_ERR = 2,                // ファイルが見つかりません
        FILE_OPEN_ERR = 3,                     // ファイルのオープンに失敗しました
        FILE_READ_ERR = 4,                     // ファイルの読み込みに失敗しました
        FILE_WRITE_ERR = 5,                    // ファイルの書き込みに失敗しました
        FILE_FORMAT_ERR = 6,                   // ファイルの形式が不正です
        FILE_COPY_ERR = 7,                     // ファイルのコピーに失敗しました
        FILE_MOVE_ERR = 8,                     // ファイルの移動に失敗しました
        FILE_DELETE_ERR = 9,                   // ファイルの削除に失敗しました
        FILE_LOAD_ERR = 10,                    // ファイルの読み込みに失敗しました
        CREATE_DIRECTORY_ERR = 11,             // フォルダの作成に失敗しました
        DELETE_DIRECTORY_ERR = 12,             // フォルダの削除に失敗しました
        DIRECTORY_NOT_FOUND_ERR = 13,          // フォルダが見つかりません
        COMMUNICATION_FORMAT_ERR = 14,         // 通信形式エラー
        COMMUNICATION_CONNECT_ERR = 15,        // 通信接続エラー
        COMMUNICATION_RECV_ERR = 16,           // 通信受信エラー
        COMMUNICATION_SEND_ERR = 17,           // 通信送信エラー
        COMMUNICATION_LISTEN_ERR = 18,         // 通信待ち受けエラー
        COMMUNICATION_ACCEPT_ERR = 19,         // 受付エラー
        INITIALIZE_ERR = 20,                   // 内部データの初期化に失敗しました 再度実行してくだい。
        STRING_CONVERT_ERR = 21,               // 文字の変換に失敗しました
        OUT_OF_MEMORY_ERR = 22,                // メモリ確保に失敗しました
        TIMEOUT_ERR = 23,                      // タイムアウトエラー
        NOT_SUPPORT_COMMAND = 24,              // ライセンス管理システムのバージョンが古い為、この機能は動作しません。最新のライセンス管理システムをインストールしてください。
        DETECTED_COMPULSION_INTERRUPTION_ERR = 25,// 強制中断が検知されました。
        MEMORY_ALLOC_ERR = 26,                 // ﾒﾓﾘ確保に失敗しました。
        PRODUCT_ID_ERR = 27,                   // 製品IDが正しくありません

        /// <summary>
        /// The PK_ codes skip 1006 to 1009, so casting an int from that gap yields an Error value
        /// with no named member rather than throwing.
        /// </summary>
        PK_NOT_RUN = 1001,                     // PKが起動していないか、ステップ数オーバーです(起因する要因はPK_ERROR.TXTを参照ください)
        PK_READ_PROTECTFILE_ERR = 1002,        // プロテクトファイルの読み込みに失敗しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_LOCKWORD_INVALID = 1003,            // ロックワードが無効です(起因する要因はPK_ERROR.TXTを参照ください)
        PK_NOT_LOCALDISK = 1004,               // ローカルディスクからの起動ではありません(起因する要因はPK_ERROR.TXTを参照ください)
        PK_INFOFILE_ERR = 1005,                // パソコンIDファイルのオープンに失敗しました
        PK_GET_LOCKWORD_ERR = 1010,            // ロックワード取得でエラーが発生しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_GET_PCID_ERR = 1011,                // パソコンID取得でエラーが発生しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_GET_NEXTPCID_ERR = 1012,            // 稼動許可コード取得でエラーが発生しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_SET_PASSWORD_ERR = 1013,            // パスワード設定でエラーが発生しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_SET_NEXTPASSWORD_ERR = 1014,        // 次回用パスワード設定でエラーが発生しました(起因する要因はPK_ERROR.TXTを参照ください)
        PK_INITIALIZE_ERR = 1015,              // HASP初期化に失敗しました
        PK_FINISH_ERR = 1016,                  // HASP終了に失敗しました
    }

    /// <summary>
    /// 言語
    /// </summary>
    public enum LangType
    {
        /// <summary>
        /// Numbering starts at 1, so default(LangType) is 0 and matches no member;
        /// RecvMailInfoBase.Lang keeps that value until a user title line is parsed.
        /// </summary>
        JA = 1,
        EN = 2,
        ZH = 3,
        KO = 4,
    }

    /// <summary>
    /// ライセンス種別
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// None takes -1 so that Normal can stay at 0, which means default(LicenseType) is Normal,
        /// not None.
        /// </summary>
        None = -1,
        /// <summary>
        /// 通常版
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 体験版
        /// </summary>
        TRIAL = 1,
        /// <summary>
        /// PRIRORIO Licenseオプション版
        /// </summary>
        PrirorioLicense = 2,
        /// <summary>
        /// サブスクリプション売り切り版
        /// </summary>
        SubscEntry = 3,
        /// <summary>
        /// サブスクリプション更新版
        /// </summary>
        SubscUpdate = 4
    }

    /// <summary>
    /// 製品ライセンス認証状態
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// Values run from 0 to 12 without gaps; two members use the PC_STS_ prefix instead of
        /// PK_STS_, so a search by prefix misses them.
        /// </summary>
        PK_STS_NOT_PROTECTED = 0,                           // プロテクトされていません
        PK_STS_PROTECTED = 1,                               // プロテクトされています
        PK_STS_USE_COUNT_OVER = 2,                          // 使用回数を超えています
        PK_STS_USE_DAYS_OVER = 3,                           // 使用日数を超えています
        PK_STS_USE_MONTHS_OVER = 4,                         // 使用月数を超えています
        PK_STS_USE_TERM_EXPIRED = 5,                        // 使用期限切れです
        PC_STS_DATE_ROLLBACK = 6,                           // システムの日付が巻き戻されています
        PC_STS_PC_DIFFERENCE = 7,                           // パソコンの識別IDが一致していません
        PK_STS_INFOFILE_INVALID = 8,                        // パソコンIDファイルの内容が不正です
        PK_STS_LOCKWORD_INVALID = 9,                        // ロックワードが不正です
        PK_STS_PASSWORD_INVALID = 10,                       // パスワードが不正です
        PK_STS_OTHER = 11,                                  // その他の理由でプロテクトを解除できません
        PK_STS_NOTUSE_INFOFILE = 12,                        // パソコンIDファイルを使用出来ない製品です
    }

    /// <summary>
    /// ライセンスシステム制限日付
    /// </summary>
    public enum LicenseExpiration
    {
        /// <summary>
        /// Off is 0, so an uninitialized LicenseExpiration reads as Off.
        /// </summary>
        Off = 0,
        On = 1
    }

    /// <summary>
    /// シリアル番号の種類
    /// </summary>
    public enum SerialNoType
    {
        /// <summary>
        /// UNKNOWN is the default value, but RecvMailInfoBase.GetSerialType never returns it; it
        /// returns only PROMOTE, MCRUSE or SALE.
        /// </summary>
        UNKNOWN = 0,
        SALE = 1,
        PROMOTE = 2,
        MCRUSE = 3
    }

    /// <summary>
    /// TcpRequestReply の処理結果 (値は Error の同じ意味のコード)
    /// </summary>
    public enum RESULT
    {
        /// <summary>
        /// Several members share a value: every timeout member equals TIMEOUT_ERR (23) and every
        /// cancel member equals DETECTED_COMPULSION_INTERRUPTION_ERR (25), so the value alone
        /// cannot tell connect, send and receive apart, and ToString on such a value may give any
        /// one of the aliased names.
        /// </summary>
        OK = (int)Error.OK,
        /// <summary>
        /// ERROR_USING takes the INITIALIZE_ERR code (20); Error has no dedicated in-use code.
        /// </summary>
        ERROR_USING = (int)Error.INITIALIZE_ERR,
        ERROR_CONNECT = (int)Error.COMMUNICATION_CONNECT_ERR,
        ERROR_CONNECT_TIMEOUT = (int)Error.TIMEOUT_ERR,
        ERROR_CONNECT_CANCEL = (int)Error.DETECTED_COMPULSION_INTERRUPTION_ERR,
        ERROR_SENDDATA = (int)Error.COMMUNICATION_SEND_ERR,
        ERROR_SENDDATA_TIMEOUT = (int)Error.TIMEOUT_ERR,
        ERROR_SENDDATA_CANCEL = (int)Error.DETECTED_COMPULSION_INTERRUPTION_ERR,
        ERROR_RECVDATA = (int)Error.COMMUNICATION_RECV_ERR,
        ERROR_RECVDATA_TIMEOUT = (int)Error.TIMEOUT_ERR,
        ERROR_RECVDATA_CANCEL = (int)Error.DETECTED_COMPULSION_INTERRUPTION_ERR,
        /// <summary>
        /// Maps to MEMORY_ALLOC_ERR (26), not OUT_OF_MEMORY_ERR (22).
        /// </summary>
        ERROR_RECVDATE_MEMORY = (int)Error.MEMORY_ALLOC_ERR,
        ERROR_ENCODING = (int)Error.STRING_CONVERT_ERR,
    }
}
