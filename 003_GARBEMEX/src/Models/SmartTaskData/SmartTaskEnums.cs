namespace GARBEMEX.Models.SmartTaskData {
    /// <summary>
    /// Values are Windows code page numbers. On .NET 8, Encoding.GetEncoding accepts all but 65001
    /// and 1200 only after CodePagesEncodingProvider is registered.
    /// </summary>
    public enum CharacterType {
        utf8 = 65001,       // United States: " Unicode (UTF-8)"
        shift_jis = 932,   // Japan (shift-jis)
        gb2312 = 936,       // China (gb2312)
        utf16 = 1200,          // Unicode (UTF-16)
        euc_jp = 51932,     // Japan (euc-jp)
        jis = 50220,        // Japan (jis)
    }

    public enum ConnectionType {
        Local, // ローカル (エージェントレス)
        SSH2, // SSH
        Telnet, // Telnet
    }

    public enum NewLineCode {
        CRLF, // Windowsの改行コード
        LF, // Linuxの改行コード
        CR, // Macの改行コード
    }

    public enum OSType {
        Windows, // Windows
        Linux, // Linux
        Others // その他
    }
    public enum TriggerType {
        Disable = 1, // スケジュールオフ
        AcFail = 2, // 停電エラー
        AcRecovery = 3, // 停電エラー回復
        Shutdown = 4, // シャットダウン
        ServiceStart = 5, // サービス開始
        Customize = 999 // カスタム
    }
}
