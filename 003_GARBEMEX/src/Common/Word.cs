namespace GARBEMEX.Common
{
    /// <summary>
    /// Keys for labels, messages and log event codes; the number is the key, so changing one
    /// re-points every lookup made with it. Every member carries an explicit number. A new member
    /// written without one takes the previous value plus one, and C# accepts that even when it
    /// equals a later member. For example, a name added after Success with no number becomes 1, the
    /// same key as Information, so always give a new member an unused number. The ranges are 0–515
    /// for screen words and messages, 10000 up for event texts, 20000 up for warnings, 30000 up for
    /// errors, and 40000 up for further keys of every kind.
    /// </summary>
    public enum Word
    {
        /// <summary>
        /// 0 is a real key here, so a Word field left at its default reads as Success, not as "no
        /// key".
        /// </summary>
        Success = 0, // "成功",
        Information = 1, // "情報",
        Warning = 2, // "警告",
        Error = 3, // "エラー",
        FatalError = 4, // "致命的であるエラー",
        UnexpectedError = 5, // "予期しないエラー"
        StandardEdition = 6, // "Standard Edition Version"
        Language = 7, // "Language",
        System = 8, // "System",
        Windows = 9,
        Linux = 10,
        IPAddress = 11,
        HostAddress = 12,
        HostName = 13,
        Port = 14,
        Community = 15, //"CommunityName"
        Initialization = 16, //"初期化",
        Start = 17, //"開始",
        Stop = 18, //"停止",
        Pause = 19, //"一時停止",
        Continue = 20, //"再開",
        ServiceStart = 21, //"サービスを開始",
        ServiceStop = 22, //"サービスを停止"
        CharactersLength = 23, //"文字数"
        Create = 24, // "作成"
        Edit = 25, // "編集"
        Title = 26, // "名称"
        Change = 27, // "変更"
        Update = 28, // "更新"
        Updating = 29,//"更新中"
        Running = 30,//"実行中",
        Save = 31, // "保存"
        Delete = 32, // "削除"
        Execute = 33, // "実行"
        Try = 34, // "試す"
        Cancel = 35, // "取消"
        GoBack = 36, //"戻る"
        Unsupported = 37, // "未対応"
        /// <summary>
        /// NumN is N + 46 (Num1 = 47, Num31 = 77), which covers every day of a month. Day d maps to
        /// (Word)(46 + d), e.g. day 12 gives 58, which is Num12.
        /// </summary>
        Yes = 38,//"はい",
        On = 39, // "オン",
        Off = 40, // "オフ",
        ConnectionType = 41, // "接続タイプ"
        Connect = 42, // "接続"
        Disconnect = 43, // "切断"
        Export = 44, // "エクスポート"
        Import = 45, // "インポート"
        File = 46, // "ファイル"
        Num1 = 47, // "1"
        Num2 = 48, // "2"
        Num3 = 49, // "3"
        Num4 = 50, // "4"
        Num5 = 51, // "5"
        Num6 = 52, // "6"
        Num7 = 53, // "7"
        Num8 = 54, // "8"
        Num9 = 55, // "9"
        Num10 = 56, // "10"
        Num11 = 57, // "11"
        Num12 = 58, // "12"
        Num13 = 59, // "13"
        Num14 = 60, // "14"
        Num15 = 61, // "15"
        Num16 = 62, // "16"
        Num17 = 63, // "17"
        Num18 = 64, // "18"
        Num19 = 65, // "19"
        Num20 = 66, // "20"
        Num21 = 67, // "21"
        Num22 = 68, // "22"
        Num23 = 69, // "23"
        Num24 = 70, // "24"
        Num25 = 71, // "25"
        Num26 = 72, // "26"
        Num27 = 73, // "27"
        Num28 = 74, // "28"
        Num29 = 75, // "29"
        Num30 = 76, // "30"
        Num31 = 77, // "31"
        sPlus = 78, // "秒 +",
        s = 79, // "秒",
        /// <summary>
        /// Runs Sunday first, the same order as System.DayOfWeek where Sunday is 0. So 89 +
        /// (int)day gives the key, e.g. 89 + 3 = 92 for Wednesday.
        /// </summary>
        m = 80, // "分",
        h = 81, //"時間",
        once = 82, //"回",
        day = 83, //"日単位",
        week = 84, //"週単位",
        month = 85, //"月単位",
        Between = 86, // "~",
        After = 87, // "後",
        Before = 88, // "前",
        Sunday = 89, // "日曜",
        Monday = 90, // "月曜",
        Tuesday = 91, // "火曜",
        Wednesday = 92, // "水曜",
        Thursday = 93, // "木曜",
        Friday = 94, // "金曜",
        Saturday = 95, // "土曜",
        BracketsV = 96, // "[V]",
        BracketsHz = 97, // "[Hz]",
        BracketsPercent = 98, //"[%]",
        BracketsTemperature = 99,//"[℃]",
        Split = 100, //"分割",
        Login = 101, // "ログイン",
        Logout = 102, // "ログアウト",
        User = 103, // "ユーザ",
        LoginId = 104, // "ログインID",
        NewLoginId = 105, // "新ログインID",
        OldPassword = 106, // "旧パスワード",
        Password = 107, // "パスワード",
        PasswordConfirm = 108, // "パスワード再入力",
        NewPassword = 109, // "新パスワード",
        NewPasswordConfirm = 110, // "新パスワード再入力",
        MustPasswordFormat = 111, // "パスワードの入力エラー（xxを入力してください）"
        Pattern = 112, // "パターン",
        Others = 113, // "その他",
        /// <summary>
        /// Wa, The and Below hold bare particles in their noted texts. They only read correctly
        /// when joined after another key's text, so the caller sets the word order.
        /// </summary>
        Wa = 114, // "は",
        The = 115, // "の",
        Below = 116, // "以下",
        NewLine = 117, // "改行",
        Disabled = 118, //"無効",
        DateTime = 119, // "日時"
        Category = 120, // "区分"
        Item = 121, // "項目"
        SubItem = 122, // "子項目"
        Action = 123, // "動作"
        Detail = 124, // "詳細"
        Comments = 125, // "コメント"
        CommentsOfOutletA = 126, // "出力アウトレットAのコメント"
        CommentsOfOutletB = 127, // "出力アウトレットBのコメント"
        CommentsOfOutletC = 128, // "出力アウトレットCのコメント"
        Level = 129, // "レベル"
        Mode = 130, // "モード" 
        Normal = 131, // "正常"
        Abnormal = 132, // "異常" 
        Flow = 133, // "流れ" 
        CommunicationData = 134, // "通信データ"
        Upload = 135, // "↑"
        Download = 136, // "↓"
        /// <summary>
        /// The noted texts of MinLength and MaxLength open and close a bracket between them. Use
        /// them as a pair around the length numbers, or the bracket is left unbalanced.
        /// </summary>
        MinLength = 137, // "（n文字以上["
        MaxLength = 138, // "]下以内）"
        FirstPage = 139, // "[<<"
        PreviousPage = 140, // "≪"
        NextPage = 141, // "≫"
        LastPage = 142, // "≫>>"
        /// <summary>
        /// From here to Duplicated the noted texts begin with a particle or a verb ending. Each
        /// needs a noun from another key in front of it, e.g. a Title text followed by IsCreated.
        /// </summary>
        BeforeChange = 143, // "変更前の"
        AfterChange = 144, // "変更後の"
        IsCreated = 145, // "は作成された。"
        IsUpdated = 146, // "は更新された。"
        IsDeleted = 147, // "は削除された。"
        IsUsed = 148, // "が使用されている。"
        IsUsedBy = 149, // "に使用されている。"
        IsAlready = 150, // "は"
        Finishes = 151, // "終了"
        Finished = 152, // "しました。"
        Failed = 153, // "が失敗した。"
        /// <summary>
        /// The noted text has two placeholders, %0s and %1s, and the entities &amp;lt; and
        /// &amp;gt;. The entities show as angle brackets only when the text is inserted as HTML
        /// markup; as plain text they appear literally.
        /// </summary>
        BeingEdited = 154, //" %0s(ログインID) &lt;%1s&gt; さんが編集中です。" 
        Duplicated = 155, // "と重複する。"
        HasDeleted = 156, // "削除されました。前の画面に戻ります。"
        NotNewest = 157, // "最新情報ではないため"
        FileFormatError = 158, // "ファイルフォーマットエラー"
        PleaseReloadPage = 159, // "画面をリロードしてください"
        PleaseRetry = 160, // "やり直してください。"
        NothingHasChange = 161, // "何も変わっていません。"
        UnavalibleAddress = 162, // "無効なアドレス"
        SquareBracketsLeft = 163, // "["
        SquareBracketsRight = 164,// "]"
        Colon = 165, // ":"  
        Period = 166, // "."
        /// <summary>
        /// The noted text is the full-width ideographic space (U+3000), which is wider than an
        /// ASCII space.
        /// </summary>
        Space = 167, // "　"
        AtSign = 168, // "@"
        TheSelected = 169, // "選択した"
        NotExist = 170, // "は存在しない"
        SettingHasNotBeenSaved = 171, // "現在の設定は保存されていません。"
        EnableAndSave = 172, // "有効と保存"
        EnableWithoutSave = 173, // "有効と保存しない"
        WouldYouLikeToChangeToPrimaryModeAndEnable = 174, // "Primary Modeに変更して有効にしますか？"
        WouldYouLikeToChangeToSecondaryModeAndEnable = 175, // "Secondary Modeに変更して有効にしますか？"
        WouldYouLikeToChangeToSNMPModeAndEnable = 176, // "SNMP Modeに変更して有効にしますか？"
        CanNotBeEnabled = 177, // "有効にできません。"
        CanNotBeDisabled = 178, // "無効にできません。"
        IsEnabled = 179, // "が有効にされました。"
        IsDisabled = 180, // "が無効にされました。"
        MaybeNetworkDisconnected = 181, // "ネットワークが切断されている可能性があります。"
        FailedToGetData = 182, // "データの取得に失敗しました。"
        MaybeDataOfInstallationDirectoryCorrupted = 183, // "インストールフォームが壊れている可能性があります。"
        HaveToBeDisabled = 184, // "が無効にされる必要がある。"
        /// <summary>
        /// These noted texts end in a space so that a value can follow directly.
        /// </summary>
        DelayTime = 185, // "遅延時間 "
        RemainingTime = 186, // "残り時間 "
        OSShutdowning = 187, // "OSシャットダウンが進行中 "
        TaskRunning = 188, // "実行中の作業あり "
        UpsRestartSetting = 189, //"再起動設定"
        SystemError = 190, // "システムエラー"
        DatabaseError = 191, //"DBエラー" 
        /// <summary>
        /// The order here (Shutdown, ServiceStart, AcFail, AcRecovery) differs from TriggerType
        /// (AcFail 2, AcRecovery 3, Shutdown 4, ServiceStart 5). No fixed offset converts one to
        /// the other.
        /// </summary>
        TriggerShutdown = 192, //"シャットダウン！" 
        TriggerServiceStart = 193, //"サービスの開始！" 
        TriggerAcFail = 194,//"停電！" 
        TriggerAcRecovery = 195, //"停電復帰！" 
        TaskStart = 196, //"作業の開始。" 
        TaskStartWaiting = 197, //"作業の開始を待つ。" 
        ScriptStart = 198,//"スクリプト開始" 
        ScriptFinish = 199, //"スクリプト終了" 
        TaskEndWaiting = 200, // "作業終了を待つ" 
        TaskFinish = 201, // "作業終了。" 
        SmartTask = 202, // "スマート作業" 
        Task = 203, // "作業" 
        TaskList = 204, // "作業一覧" 
        TryTask = 205, // "作業を実行する。" 
        TaskCreate = 206, // "作業作成" 
        TaskEdit = 207, // "作業編集" 
        TaskName = 208, // "作業名" 
        TaskTrigger = 209, // "トリガ" 
        TargetInfo = 210, // "ターゲット情報" 
        ScriptDelayTime = 211, // "スクリプト遅延時間" 
        ScriptTimeoutTime = 212, // "スクリプトタイムアウト時間" 
        ScriptWaitTime = 213, // "スクリプト待ち時間" 
        TaskOperation = 214, // "作業操作" 
        TaskDelete = 215, // "作業削除" 
        ConfirmTaskDelete = 216, // "本当に作業を削除しますか？" 
        ThereAreNotAnyScripts = 217, // "スクリプトがありません。" 
        PleaseCreateScriptFirst = 218, // "作業を作成前は、スクリプトを作成してください。" 
        Target = 219, // "ターゲット"
        TargetList = 220, // "ターゲット一覧" 
        TargetCreate = 221, // "ターゲット作成" 
        TargetEdit = 222, // "ターゲット編集" 
        TargetAddress = 223, // "ターゲットアドレス" 
        TargetUser = 224, // "ターゲットユーザ" 
        TargetPassword = 225, // "ターゲットパスワード" 
        TargetConnectionType = 226, // "ターゲット接続タイプ" 
        TargetPort = 227, // "ターゲットポート" 
        TargetEncoding = 228, // "ターゲット文字コード" 
        TargetEncodingHint = 229, // "（デフォルトはシステム文字コード） "
        TargetOSType = 230, // "ターゲットOS種類" 
        TargetOperation = 231, // "ターゲット操作" 
        TargetDelete = 232, // "ターゲット削除" 
        ConfirmTargetDelete = 233, // "本当にターゲットを削除しますか？" 
        TargetGroupAlreadyExist = 234, // "ターゲットグループがすでに存在する。" 
        Script = 235, // "スクリプト" 
        ScriptList = 236, // "スクリプト一覧" 
        ScriptCreate = 237, // "スクリプト作成" 
        ScriptEdit = 238, // "スクリプト編集" 
        ScriptParameter = 239, // "スクリプトパラメータ" 
        ScriptParamEdit = 240, // "スクリプトパラメータ編集" 
        ScriptName = 241, // "スクリプト名" 
        ScriptOperation = 242, // "スクリプト操作" 
        ScriptPrompt = 243, // "スクリプトプロンプト" 
        ScriptEndPrompt = 244, // "スクリプト終了プロンプト" 
        ScriptCommand = 245, // "スクリプトコマンド" 
        /// <summary>
        /// The noted text refers to {2}, the third format argument. With string.Format, fewer than
        /// three arguments throws FormatException.
        /// </summary>
        AddNewLineHint = 246, // "（改行を追加したい場合は{2}を使う）"
        ScriptDelete = 247, // "スクリプト削除" 
        ConfirmScriptDelete = 248, // "本当にスクリプトを削除しますか？" 
        ScriptShow = 249, // "スクリプトを表示"
        ChooseAScriptFile = 250, // "スクリプトファイルを選択"
        TaskRefresh = 251, // "作業更新"
        TaskStatus = 252, //"作業状況"
        TaskExecute = 253, //作業を実行
        ScriptLogDownload = 254, // "スクリプトログダウンロード"
        TaskWaiting = 255, // "待つ中"
        TaskSSHError = 256, // "SSH接続エラー"
        TaskAuthenticationError = 257, // "認証エラー"
        ScriptTimeout = 258,// "スクリプトタイムアウト"
        TaskConnectionError = 259, // "接続エラー"
        TaskConnectionTimeoutError = 260, // "接続タイムアウトエラー"
        PrivilegeNotEnough = 261, // "権限不足"

        EventLog = 262, // イベントログ
        HistoryLog = 263, // 歴史ログ
        TaskLog = 264, // 作業ログ
        UPSDataLog = 265, // UPSデータログ
        MaxLogNum = 266, // ログ最大数
        MaxEventLogNum = 267, // イベントログ最大数
        MaxTaskLogNum = 268, // 作業ログ最大数
        ScriptLogEnabled = 269, // "スクリプトログ有効"
        MaxHistoryNum = 270, // 歴史ログ最大数
        MaxUPSDataLogWeeks = 271, // UPSデータログ最大週数
        NormalInterval = 272, // "通常時間隔"
        OnBatteryInterval = 273, // "バッテリー給電時間隔"
        LogSetting = 274, // ログ設定
        ThereAreNotAnyLogs = 275, // "ログがありません。"

        InputVoltage = 276, // 入力電圧
        InputFrequency = 277, // 入力周波数
        OutputVoltage = 278, // 出力電圧
        OutputFrequency = 279, // 出力周波数
        BatteryLevel = 280, // バッテリー残量
        OutputLoad = 281, // 出力負荷
        BatteryVoltage = 282, // バッテリー電圧
        InternalTemperature = 283, // 内部温度
        UpsDisconnect = 284, // UPS切断
        UPSConnected = 285, // UPS通信接続済み
        UPSDisconnected = 286, // UPS通信切断済み

        Model = 287, // 形名
        WorkStatus = 288, // 動作状態
        NormalOutput = 289, // 正常出力
        Standby = 290, // 待機
        BatteryOutput = 291, // 電池給電
        UPSStatus = 292, // UPS動作状態
        UPSNormal = 293, // 正常
        BatteryNormal = 294, // 電池正常
        BatteryAbnormal = 295, // 電池異常
        BatteryWeak = 296, // 電池警告
        DateOfUPSInstallation = 297, // UPS設置日
        DateOfBatteryReplacement = 298, // 電池交換日
        BatteryStatus = 299,  // バッテリー状態
        Deterioration = 300, // 劣化
        CanNotBeUsedInCurrentMode = 301, // 本設定は現在モードでは使用できません。
        ThisUPSDoesNotImplementThisFeature = 302, // このUPSはこの機能を実装していません。
        CanNotChangeWhilePowerFailure = 303, // 停電中は変更できません。
        ConnectionTimeout = 304, // 伝送タイムアウト
        UPSIsStopping = 305, // UPSは停止中です。
        UPSTesting = 306, // UPSはテスト中です。
        UPSTestFinished = 307, // UPSテストは完了しました。
        UPSTestIsCanceled = 308, // UPSテストはキャンセルされました。
        /// <summary>
        /// OK and NG share the same noted text, so the outcome is carried only by which key is
        /// chosen.
        /// </summary>
        UPSTestResultOK = 309, // "詳細結果は[ログ]-[UPSデータログ]で確認"
        UPSTestResultNG = 310, // "詳細結果は[ログ]-[UPSデータログ]で確認"
        Top = 311, // 最上階
        ShutdownSet = 312, // 停電関連設定
        Log = 313, // ログ
        AdvancedSetting = 314, // 応用設定
        Schedule = 315, // スケジュール
        UPS = 316, // UPS
        CooperationShutdown = 317, // 協調シャットダウン
        CooperationMode = 318, // 協調モード
        CooperationModeSelection = 319, // 協調モード選択
        PrimaryAddress = 320, // 主アドレス
        PrimaryMode = 321, // 主モード
        PrimaryModeInit = 322, // 主モード設定開始
        PrimarySetting = 323, // 主設定
        SecondaryMode = 324, // 副モード
        SecondaryModeInit = 325, // 副モード設定開始
        SecondaryModeDisplay = 326, // 副モード表示
        SecondarySetting = 327, // 副設定
        SNMPMode = 328, // SNMPモード
        SNMPModeInit = 329, // SNMPモード設定開始
        SNMPModeDisplay = 330, // SNMPモード表示
        SNMPSetting = 331, // SNMP設定
        SNMPConnected = 332, // SNMP伝送済み
        SNMPWaitTimeFinish = 333, // SNMP待ち時間が終了
        CooperationConnected = 334, // 協調接続済み
        ConfirmCooperationServer = 335, // 協調サーバの確認

        OperationMode = 336, // "動作モード",
        NormalShutdownMode = 337, // "通常シャットダウンモード",
        CustomizeShutdownMode = 338, // "カスタマイズシャットダウンモード",
        Shutdown = 339, // "シャットダウン",
        Hibernate = 340, // "休止",
        OSShutdownMode = 341, // "OSシャットダウンモード",
        OutputStopTime = 342, // "出力停止時間",
        OutputStopTimeOfOutletA = 343, // "出力アウトレットAの停止時間",
        OutputStopTimeOfOutletB = 344, // "出力アウトレットBの出力停止時間",
        OutputStopTimeOfOutletC = 345, // "出力アウトレットCの出力停止時間",
        OutletA = 346, // "出力アウトレットA",
        OutletB = 347, // "出力アウトレットB",
        OutletC = 348, // "出力アウトレットC",
        CountdownStartTiming = 349, // "カウントダウン開始時期",
        CountdownStartTimingOfOutletA = 350, // "出力アウトレットAのカウントダウン開始時期",
        CountdownStartTimingOfOutletB = 351, // "出力アウトレットBのカウントダウン開始時期",
        CountdownStartTimingOfOutletC = 352, // "出力アウトレットCのカウントダウン開始時期",
        AfterDelay = 353, // "停電指定時間後",
        AfterSmartTaskComplete = 354, // "スマートタスク完了後",
        UPSStopMode = 355, // "UPS停止モード",
        RunUntilBatteryRunsOut = 356, // "バッテリー残量不足まで",
        MaximumBackupTime = 357, // バックアップ可能時間最大値まで,
        FailedWhileShutdownProcessing = 358, // "シャットダウン処理失敗",
        ACFailSaveDataInvalid = 359, // "ログ保存データ無効",
        UpsStillOutput = 360, // "接続切断後のUPS出力継続",
        OsShutdownExpectationTime = 361, // "開始予測時間",
        TaskTime = 362, // "作業予測時間",

        OsWord = 363, //"OS",
        ConcentWord = 364, //"単位",
        /// <summary>
        /// Validation messages for the outlet ordering rule: A holds the largest value, and B and C
        /// must not exceed A.
        /// </summary>
        BLessThanA = 365, //"Bは以下です Aよりも小さい数字",
        CLessThanA = 366, //"C は以下です Aよりも小さい数字",
        AShouldBeMax = 367, //"Aは最も大きい数字です",
        ShutdownStart = 368, //"シャットダウン開始",

        Basic = 369, //"基本",
        Option = 370, //"オプション",

        EmergencyShutdown = 371, //"緊急時シャットダウン",
        AbnormalityOccurrenceShutdown = 372, //"異常発生時シャットダウン",

        SettingFile = 373, //"設定ファイル",
        ChooseASettingFile = 374, // "設定ファイルを選択"
        ExportSettingFile = 375, // "設定ファイルをエクスポート"
        ImportSettingFile = 376, // "設定ファイルをインポート"
        SettingFileImportSuccess = 377, // "設定ファイルインポート成功"

        COMSetting = 378, // "COM設定"
        COMPort = 379, // "COMポート"
        ConnectWithUPSByCOM = 380, // "COMでUPSと接続"
        DisconnectWithUPSByCOM = 381, // "COMでUPSから切断"
        ThereAreNotAnyCOMPorts = 382, // "使えるCOMポートない"
        WouldYouDisconnectUSBOfUPS = 383, // "UPSのUSBケーブルを抜いてもいいですか？"
        CanNotDetectUPSFromSelectedCOMPort = 384, // "選択したCOMポートからUPSを検出できません。"

        UserManagement = 385, // "ユーザ管理"
        ChangeLoginInfo = 386, // "ログイン情報変更"
        ChangePassword = 387, // "パスワード変更"
        PasswordIncorrect = 388, // "パスワードが間違っている。"
        UserNameOrPasswordIncorrect = 389, // "ログインIDかパスワードを間違って入れた。"
        PasswordNotSame = 390, // "パスワードが同じではありません"
        /// <summary>
        /// %d is a C-style placeholder, not a .NET format item. string.Format leaves it as it is,
        /// so the retry count has to be put in separately.
        /// </summary>
        TimeoutAndRetry = 391, // "接続タイムアウト!リトライ中（%d回目）…"
        PageTransitionAfterInitialization = 392, //"初期化が完了してないと、ページ移動する。"  

        NecessaryToLogin = 393, // "ログインが必要"
        BecomeLogout = 394, // "ログアウトになりました。"
        ConfirmLoginChange = 395, // "ログインを変更してもいいですか。"

        HasChangedPassword = 396, // "パスワードは変更できました。"
        LogoutForPasswordChange = 397, // "パスワードが変更したため、ログアウトする"
        LogoutForLoginChange = 398, // "ログイン情報が変更したため、ログアウトする"

        CreateSchedule = 399, // "スケジュール作成"
        EditSchedule = 400, // "スケジュール編集"
        DeleteSchedule = 401, // "スケジュール削除"
        ConfirmDeleteSchedule = 402, // "スケジュールを削除してもいいですか。"
        OSShutdown = 403, // "OSシャットダウン"
        TaskExecution = 404, // "作業実行"
        UPSStopOutput = 405, // "UPS停止+出力"
        UPSStopOutputMode = 406, // "UPS停止+出力モード"
        UPSStopTemporarily = 407, // "UPS電源を一時的に止める"
        UPSStopDuration = 408, // "UPS停止時間"
        UPSAlwaysStop = 409, // "UPSを常に止める"
        OnlyOnce = 410, // "一度限り"
        EveryWeek = 411, // "毎週"
        MinOneDay = 412, // "最低1日"
        MinOneMinute = 413, // "最低1分"
        Every1Week = 414, // "1週間ごと"
        EveryXWeeks = 415, // "Y週間ごと"
        EveryMonth = 416, // "毎月"
        Every1Month = 417, // "1ヶ月ごと"
        EveryXMonths = 418, // "Yヶ月ごと"
        AlwaysLastDayOfMonth = 419, // "常に月の最終日"
        /// <summary>
        /// This and NotExecIfTheDayNotExist293031 (40099) state opposite rules for months that lack
        /// day 29, 30 or 31. Take a monthly run set for the 31st in a 28-day February: under this
        /// text it runs on the 28th, under the other it does not run that month.
        /// </summary>
        IfTheDayNotExist293031 = 420, // "毎月の末日が29・30・31日の場合、いずれか短い日の「末日」に実行する"
        StartDay = 421, // "開始日付"
        StartTime = 422, // "開始時間"
        ExecDay = 423, // "実行日付"
        HasExpired = 424, // "は過ぎた"
        HasExecuted = 425, // "は実行済み"
        StartTimeIsNotValid = 426, // "開始時間は間違っている。"
        ThereAreNotAnySchedules = 427, // "スケジュールがない。"
        DateIsOutOfRange = 428, // "日付は範囲外"
        PleaseInputTheCorrectDate = 429, // "正しい日付を入力してください。"
        CanNotRemoveStartDay = 430, // "開始日付は間違っているため、削除できません"
        UPSSetting = 431, // "UPS設置"
        UPSBasicSetting = 432, // "UPS基本設計"
        NeedAcStandby = 433, // "AC待機を必須"
        CanNotBeExecutedInTheMode = 434, // "は本モードで実行できません"
        /// <summary>
        /// Listed Normal, Low, High rather than low to high, so the numbers 435–437 do not rank
        /// sensitivity.
        /// </summary>
        SensitivityNormal = 435, // "通常"
        SensitivityLow = 436, // "低い"
        SensitivityHigh = 437, // "高い"
        BuzzerAllDisable = 438, // "全てを無効"
        BuzzerDisableBackupAlarmOnly = 439, // "バックアップ警報だけ無効"
        BuzzerAllEnable = 440, // "全てを有効"
        ReadFailed = 441, // "読込み失敗"
        AfAn = 442,// "停電判断感度"
        /// <summary>
        /// AfAnTooltip sits one above AfAn; the same pairing holds for ACAR (444/445) and CSfCSn
        /// (455/456).
        /// </summary>
        AfAnTooltip = 443, // "主な設置環境にあわせて、停電判断する感度を調整してください。設置環境を守りために、通常、適宜かつ低下が推奨する。" 
        ACAR = 444, // "AC自動復帰"
        ACARTooltip = 445, // "停電を判断した後、入力電圧が自動res立つ定格入力電圧に戻った場合、UPSは自動復帰を行います。"
        FfFn = 446, // "オン/オフ状態復帰"
        RBD = 447, // "停電後停止"
        OUT = 448, // "停止出力"
        BsBaBfBn = 449, // "電池警告感度"
        SS = 450, // "過負荷感度"
        RBV = 451, // "停電後開始電圧"
        OAD = 452, // "リモート警告音オフ"
        OBD = 453, // "ブザー警報オフ"
        OCD = 454, // "出力再起動してもよいか"
        CSfCSn = 455, // "UPSアラーム自動消音"
        CSfCSnTooltip = 456, // "UPSアラーム自動消音を有効にすると、データ変化があっても、UPSアラーム音が約30秒繰返す。変化がなければ、アラーム音が鳴動00〜30秒間だけ後自動的に消音化にしようとする。" 

        /// <summary>
        /// These labels, 457–477, are in the same order as the error events 30007–30027. Label +
        /// 29550 gives the event, e.g. BatteryLow 457 + 29550 = 30007 and Overload 464 + 29550 =
        /// 30014.
        /// </summary>
        BatteryLow = 457, // "電池警告"
        BatteryFault = 458, // "電池異常"
        BatteryDisconnect = 459, // "バッテリー切断エラー"
        BatteryOverCharge = 460, // "バッテリー過充電エラー"
        BatteryUnderCharge = 461, // "バッテリー充電不良"
        BatteryPacketMisconnection = 462, // "バッテリー錯組み合わせ"
        UPSFaultDetect = 463,// "自己診断異常"
        Overload = 464, // "過負荷"
        OutputVoltageOver = 465, // "出力過電圧"
        OutputVoltageLow = 466, // "出力電圧低下"
        DCBusVoltageAbnormal = 467, // "DCバス電圧異常"
        OutputShortAbnormal = 468, // "出力短絡"
        OverTemperature = 469, // "温度過昇"
        BMSOverCurrent = 470, // "バッテリー充放電電流異常"
        BMSInternalError = 471, // "バッテリー制御システム異常"
        ChargerFail = 472, // "充電不良"
        BMSCellOverVoltage = 473, // "バッテリーモジュール異常高電圧"
        BMSCellUnderVoltage = 474, // "バッテリーモジュール異常低電圧"
        TransformerAbnormal = 475, // "トランス温度過昇"
        FanAbnormal = 476, // "ファン異常"
        BatteryReplaceWarning = 477, // "電池交換警告"

        ManualPage = 478, // "取扱説明書ページ"
        UPSProductHomePage = 479, // "UPS製品情報ページ"
        Help = 480, // "ヘルプ"
        VersionInfomation = 481, // "バージョン情報"
        PASInformation = 482, // "PAS情報"
        ConnectUPSInformation = 483, // "接続UPS情報"
        PCInformation = 484, // "PC情報"

        PowerAttendant = 485, // "パワーアテンダント"
        VersionNumber = 486, // "バージョン番号"
        ReleaseTime = 487, // "リリース時刻"
        License = 488, // "ライセンス"
        LicenseID = 489, // "ライセンスID"
        Copyright = 490, // "著作権"
        SerialNumber = 491, // "シリアル番号"
        FirmwareVersion = 492, // "ファームウェアバージョン"
        OSVersion = 493, // "OSバージョン"
        DotNetVersion = 494, // ".Net Frameworkバージョン"

        CommandSend = 495, // "コマンドを送り"
        UPSMaint = 496, // "UPSメンテナンス"
        ChangeAdminPassword = 497, // "管理者権限でパスワードを変更する"
        CommandInput = 498, // "コマンド入力"
        CommandResponse = 499, // "コマンドレスポンス"
        Send = 500, // "送信"

        Buzzer = 501, // "ブザー"
        Beep = 502, // "にぶー"
        Test = 503, // "テスト"
        ImmediateShutdown = 504, // "即時シャットダウン"
        ImmediateShutdownMessage = 505, // "即時シャットダウンを行いますか？"
        FunctionTest = 506, // "機能テスト"
        UPSFunctionTest = 507, // "UPS機能テスト"
        FunctionTestExecuted = 508, // "機能テストを行いました。"
        ImmediateShutdownStart = 509, // "即時シャットダウンを開始します。"
        ImmediateShutdownExecution = 510, // "即時シャットダウンを実行しました。"
        OutputOfOutletA = 511, // "アウトプットアウトレットAの出力"
        OutputOfOutletB = 512, // "アウトプットアウトレットBの出力"
        OutputOfOutletC = 513, // "アウトプットアウトレットCの出力"
        OutputControl = 514, // "出力制御"
        UPSControl = 515, // "UPS制御"

        /// <summary>
        /// Block marker. Event texts follow from 10001, and the block can grow up to 19999 before
        /// it reaches WarningStart.
        /// </summary>
        NormalStart = 10000, // 開始
        Beat = 10001, // 正常通信状態
        PowerRecovery = 10002, // 通常運転へ復帰
        PrimaryModeStart = 10003, // "協調シャットダウン「主サーバ」起動イベント"
        CooperationPrimaryComplete = 10004, // "協調シャットダウン「主サーバ」実行完了"
        PrimaryModeStop = 10005, // "協調シャットダウン[主サーバ]終了イベント"
        SecondaryModeStart = 10006, // "協調シャットダウン[副サーバ]起動イベント"
        CooperationSecondaryComplete = 10007, // "協調シャットダウン[副サーバ]実行完了"
        SecondaryModeStop = 10008, // "協調シャットダウン[副サーバ]終了イベント"
        PowerRecoveryMessage = 10009, // "再起動しても無効にするため、本OSで実行中の作業は実行しない。"
        CooperationShutdownMessage = 10010, // "協調シャットダウンのコマンドを受信したため、本OSと直結のUPSを強制的に出力停止させる。"
        CooperationShutdownWithoutTaskMessage = 10011, // "協調シャットダウンのコマンドを受信したため、強制的にUPS出力を停止させ、その後OSシャットダウンのみを行う。"
        /// <summary>
        /// The noted text holds {0} and {1}, as ReconnectByHibernation's does; pass two values with
        /// either key.
        /// </summary>
        CooperationReconnectToHost = 10012, // "[{0}]に[{1}]通信で再接続"
        SNMPModeStart = 10013, // SNMPモード開始
        SNMPModeStop = 10014, // SNMPモード終了
        SNMPRecovery = 10015, // SNMPモード回復
        PowerRecoveryDetected = 10016, // 停電の回復を検出しました
        ResumeFromHibernate = 10017, // "休止から回復。"
        ReconnectByHibernation = 10018, // "休止から回復。[{0}]に[{1}]通信で再接続"
        FunctionTestBySchedule = 10019, // スケジュールによって機能テストを行いました
        FunctionTestByScheduleUnsupported = 10020, // スケジュールによって機能テストを行おうとしましたが、本UPSは機能テストをサポートしません。
        FunctionTestByScheduleFailed = 10021, // スケジュールによって機能テストを行おうとしましたが、バッテリー低下などの原因で実行できません。

        /// <summary>
        /// These recoveries are in the same order as the faults 30008–30026, and fault − 19986
        /// gives the recovery (30008 − 19986 = 10022). BatteryLowEvent has no partner: 30007 −
        /// 19986 = 10021, which is FunctionTestByScheduleFailed.
        /// </summary>
        BatteryFaultEventRecovery = 10022, //"バッテリー異常回復。"
        BatteryDisconnectEventRecovery = 10023, //"バッテリー切断エラー回復。"
        BatteryOverChargeEventRecovery = 10024, //"バッテリー過充電エラー回復。"
        BatteryUnderChargeEventRecovery = 10025, //"バッテリー充電不良回復。"
        BatteryPacketMisconnectionEventRecovery = 10026, //"バッテリー錯組み合わせ回復。"
        UPSFaultDetectEventRecovery = 10027, //"自己診断異常回復。"
        OverloadEventRecovery = 10028, //"過負荷回復。"
        OutputVoltageOverEventRecovery = 10029, //"出力過電圧回復。"
        OutputVoltageLowEventRecovery = 10030, //"出力電圧低下回復。"
        DCBusVoltageAbnormalEventRecovery = 10031, //"DCバス電圧異常回復。"
        OutputShortAbnormalEventRecovery = 10032, //"出力短絡回復。"
        OverTemperatureEventRecovery = 10033, //"温度過昇回復。"
        BMSOverCurrentEventRecovery = 10034, //"バッテリー充放電電流異常回復。"
        BMSInternalErrorEventRecovery = 10035, //"バッテリー制御システム異常回復。"
        ChargerFailEventRecovery = 10036, //"充電不良回復。"
        BMSCellOverVoltageEventRecovery = 10037, //"バッテリーモジュール異常高電圧回復。"
        BMSCellUnderVoltageEventRecovery = 10038, //"バッテリーモジュール異常低電圧回復。"
        TransformerAbnormalEventRecovery = 10039, //"トランス温度過昇回復。"
        FanAbnormalEventRecovery = 10040, //"ファン異常回復。"

        /// <summary>
        /// The same offset continues: BatteryReplaceWarningEvent 30027 gives 10041, and the
        /// expansion battery events 30028–30035 give 10042–10049.
        /// </summary>
        BatteryReplaced = 10041,  //"電池が交換されました"
        BMSCommunicationErrorEventRecovery = 10042, // "拡張バッテリー通信エラー回復"
        EBMInternalErrorEventRecovery = 10043, // "拡張バッテリー内部エラー回復"
        EBMCellOverTemperatureEventRecovery = 10044, // "拡張バッテリー温度過高回復"
        EBMCellUnderTemperatureEventRecovery = 10045, // "拡張バッテリー温度過低回復"
        EBMCellOverVoltageEventRecovery = 10046, // "拡張バッテリー過電圧回復"
        EBMCellUnderVoltageEventRecovery = 10047, // "拡張バッテリー低電圧回復"
        EBMOverCurrentEventRecovery = 10048, // "拡張バッテリー過電流回復"
        EBMHeatSinkOverTemperatureEventRecovery = 10049, // "拡張バッテリーヒートシンク温度過高回復" 

        MailSent = 10050, // "メール送信済み"
        UPSRedundancyStarted = 10051, // "UPS冗長化開始"
        UPSRedundancyStopped = 10052, // "UPS冗長化終了"
        OutputStepConditionEvent = 10053, // "出力ステップ条件到達"
        OutputStepConditionFinishEvent = 10054, // "出力ステップ条件終了"
        /// <summary>
        /// These two recoveries sit 19982 below their events, not 19986: 30037 gives 10055 and
        /// 30038 gives 10056.
        /// </summary>
        OverloadTimeoutEventRecovery = 10055, // "過負荷タイムアウト回復"
        ConnectionTimeoutEventRecovery = 10056, // "伝送タイムアウト回復"

        /// <summary>
        /// Block marker. Warnings run from 20001 to 20012, and the block has room up to 29999.
        /// </summary>
        WarningStart = 20000,  // 開始
        OSShutdownIsStarted = 20001, // 20001 "OSシャットダウン開始"
        OSHibernationIsStarted = 20002, // 20002 "OS休止開始"
        PowerFailure = 20003, // 20003 停電エラー
        PowerFailureMessage = 20004, // 20004 停電のエラーを検出しました
        PowerFailureDetected = 20005, // 20005 停電お知らせ
        CooperationHostDisconnected = 20006, // "相手ホスト切断"
        CooperationClientDisconnected = 20007, // "子機切断"
        CooperationDataAbnormal = 20008, // "データ異常"
        CooperationConnectionTimeoutError = 20009, // "接続タイムアウトエラー"
        CooperationServerMiss = 20010, // "不明システムからのアクセス"
        SNMPTimeout = 20011, // "SNMPタイムアウト"
        ShutdownBySchedule = 20012, // "スケジュールによる即時シャットダウンを開始した"

        /// <summary>
        /// Block marker. Errors run from 30001 to 30038, and the block has room up to 39999.
        /// </summary>
        ErrorStart = 30000, // エラー
        CooperationServerFailed = 30001, // "協調シャットダウン[主サーバ]設定説明エラー"
        /// <summary>
        /// The noted texts here and at 30003 contain {0}; pass one value with either key.
        /// </summary>
        PortListenFailed = 30002, // "ポート監視起動失敗。設定されたポート[{0}]を監視出来ませんでした。"
        CooperationCommunicationError = 30003, // "協調シャットダウン[{0}]との通信に障害が発生"
        CooperationClientFailed = 30004, // "協調シャットダウン[副サーバ]設定説明エラー" 
        SNMPDataOutOfRange = 30005, // "SNMPモードのデータ範囲外"
        SNMPDataAbnormal = 30006, // "SNMPモードのデータ異常"

        BatteryLowEvent = 30007, //"バッテリー電圧低下"
        BatteryFaultEvent = 30008, //"バッテリー異常エラー"
        BatteryDisconnectEvent = 30009, //"バッテリー切断エラー"
        BatteryOverChargeEvent = 30010, //"バッテリー過充電エラー"
        BatteryUnderChargeEvent = 30011, //"バッテリー充電不良"
        BatteryPacketMisconnectionEvent = 30012, //"バッテリー錯組み合わせ"
        UPSFaultDetectEvent = 30013, //"自己診断異常"
        OverloadEvent = 30014, //"過負荷"
        OutputVoltageOverEvent = 30015, //"出力過電圧"
        OutputVoltageLowEvent = 30016, //"出力電圧低下"
        DCBusVoltageAbnormalEvent = 30017, //"DCバス電圧異常"
        OutputShortAbnormalEvent = 30018, //"出力短絡"
        OverTemperatureEvent = 30019, //"温度過昇"
        BMSOverCurrentEvent = 30020, //"バッテリー充放電電流異常"
        BMSInternalErrorEvent = 30021, //"バッテリー制御システム異常"
        ChargerFailEvent = 30022, //"充電不良"
        BMSCellOverVoltageEvent = 30023, //"バッテリーモジュール異常高電圧"
        BMSCellUnderVoltageEvent = 30024, //"バッテリーモジュール異常低電圧"
        TransformerAbnormalEvent = 30025, //"トランス温度過昇"
        FanAbnormalEvent = 30026, //"ファン異常"
        BatteryReplaceWarningEvent = 30027, //"電池交換警告"
        BMSCommunicationErrorEvent = 30028, // "拡張バッテリー通信エラー"
        EBMInternalErrorEvent = 30029, // "拡張バッテリー内部エラー"
        EBMCellOverTemperatureEvent = 30030, // "拡張バッテリー温度過高"
        EBMCellUnderTemperatureEvent = 30031, // "拡張バッテリー温度過低"
        EBMCellOverVoltageEvent = 30032, // "拡張バッテリー過電圧"
        EBMCellUnderVoltageEvent = 30033, // "拡張バッテリー低電圧"
        EBMOverCurrentEvent = 30034, // "拡張バッテリー過電流"
        EBMHeatSinkOverTemperatureEvent = 30035, // "拡張バッテリーヒートシンク温度過高"

        MailServerAuthFail = 30036, // "メールサーバ認証失敗"
        OverloadTimeoutEvent = 30037, // "過負荷タイムアウト"
        ConnectionTimeoutEvent = 30038, // "伝送タイムアウト"

        /// <summary>
        /// Block marker. Keys above it mix labels, prompts and event texts, and all lie above every
        /// other block.
        /// </summary>
        Additional = 40000, // 追記

        SerialSetting = 40001, // "シリアル設定"
        SerialPort = 40002, // "シリアルポート"
        ThereAreNotAnySerialPorts = 40003, // "使えるシリアルポートない"
        WouldYouDisconnectUSBOfUPSSerial = 40004, // "UPSのUSBケーブルやシリアルケーブルを抜いてもいいですか？"
        CanNotDetectUPSFromSelectedSerialPort = 40005, // "選択したシリアルポートからUPSを検出できません。"

        ExtendedBattery1 = 40006, // "拡張バッテリー１"
        ExtendedBattery2 = 40007, // "拡張バッテリー２"
        ExtendedBattery3 = 40008, // "拡張バッテリー３"
        WithUnlock1 = 40009, // "ロック解除無"
        WithUnlock2 = 40010, // "ロック解除有"
        WithLock = 40011, // "ロック有"
        Without = 40012, // "拡張バッテリー無"
        /// <summary>
        /// These labels, 40013–40020, follow the events 30028–30035 in the same order. Label − 9985
        /// gives the event, e.g. 40013 − 9985 = 30028.
        /// </summary>
        BMSCommunicationError = 40013, // "拡張バッテリー通信エラー"
        EBMInternalError = 40014, // "拡張バッテリー内部エラー"
        EBMCellOverTemperature = 40015, // "拡張バッテリー温度過高"
        EBMCellUnderTemperature = 40016, // "拡張バッテリー温度過低"
        EBMCellOverVoltage = 40017, // "拡張バッテリー過電圧"
        EBMCellUnderVoltage = 40018, // "拡張バッテリー低電圧"
        EBMOverCurrent = 40019, // "拡張バッテリー過電流"
        EBMHeatSinkOverTemperature = 40020, // "拡張バッテリーヒートシンク温度過高"
        /// <summary>
        /// Numbered per battery: ExtendedBatteryN is 40005 + N, ExtendedBatteryNError is 40020 + N,
        /// and the replacement date key is 40025 + N.
        /// </summary>
        ExtendedBattery1Error = 40021, // "拡張バッテリー1異常"
        ExtendedBattery2Error = 40022, // "拡張バッテリー2異常"
        ExtendedBattery3Error = 40023, // "拡張バッテリー3異常"
        UpsBodyBatteryError = 40024, // UPS本体のバッテリーに異常
        UpsBodyError = 40025, // UPS本体に異常
        DateOfExtendedBattery1Replacement = 40026, // "拡張バッテリー1交換日"
        DateOfExtendedBattery2Replacement = 40027, // "拡張バッテリー2交換日"
        DateOfExtendedBattery3Replacement = 40028, // "拡張バッテリー3交換日"
        ExtendedBatteryId = 40029, // "拡張バッテリーID"
        MaxBatteryTemperature = 40030, // "最高電池温度"
        HeatSinkTemperature = 40031, // "ヒートシンク温度"
        LogWeeks = 40032, // "の最大週間数"
        LogWriteIntervalNormal = 40033, // "好調時ログ繰返し取得間隔"
        LogWriteIntervalOnBattery = 40034, // "バッテリー給電時ログ繰返し取得間隔"
        LogWriteInterval = 40035, // "ログ繰返し取得間隔"
        EBMLog = 40036, // "拡張バッテリーログ"
        MaxEBMLogWeeks = 40037, // "拡張バッテリーログ最大週数"
        EBMLogInterval = 40038, // "拡張バッテリーログ取得間隔"
        OutputIsLocked = 40039, // "出力はロック解除されていないため履行できませんでした。"
        BatteryLifeOver = 40040, // "バッテリーが寿命を迎えたため、スケジュールによる機能テストを行うことはできません。"
        InvalidValue = 40041, // 無効な値
        MatchFormatRequested = 40042, // フォーマットにマッチする値を入力してください
        ConsolePrompt = 40043, // コンソールプロンプト
        UPSMonitor = 40044, // "UPS監視"
        No = 40045, // "いいえ"
        UPSBackupMode = 40046, // "UPSバックアップモード"
        Countdown = 40047, // "カウントダウン"
        EnterQToQuit = 40048, // "Qを入力して終了"
        EnterBToGoBack = 40049, // "Bを入力して戻る"
        EnterMToGoMain = 40050, // "Mを入力してメインメニュー"
        EnterSToSave = 40051, // "Sを入力して保存"
        EnterDToDelete = 40052, // "Dを入力して削除"
        EnterEscToCancel = 40053, // "Esc キーを押して取消"
        EnterOToLogout = 40054, // "Oを入力してログアウト"
        EnterCToConnect = 40055, // "Cを入力して接続"
        EnterDToDisconnect = 40056, // "Dを入力して切断"
        EnterCToCreate = 40057, // "Cを入力して作成"
        EnterUpDownToMove = 40058, // "↑↓を入力して移動"
        EnterAnyKeyToContinue = 40059, // "任意のキーを押して継続してください。"
        MainMenu = 40060, // "メインメニュー"
        SaveAndGoBack = 40061, // "保存して戻る"
        GoBackWithoutSave = 40062, // "保存せず戻る"
        AbnormalShutdownOption = 40063, // "異常発生時の動作"
        Checked = 40064, // "有"
        Unchecked = 40065, // "無"
        SavePath = 40066, // "保管場所"
        EBMLogWeeks = 40067, // "データ保持期間"
        Year = 40068, // "年"
        Percent = 40069, // "%"
        PathDoesNotExist = 40070, // "パスが消失しました。"
        FileDoesNotExist = 40071, // "ファイルが消失しました。"
        FolderMustNotBeImported = 40072, // "フォルダーはインポートできない。" 
        /// <summary>
        /// Each of these three noted texts has three C-style %s placeholders, which string.Format
        /// does not fill.
        /// </summary>
        RoleChangedToPrimary = 40073, // "%sロールが、プライマリに変更しました。[%s]%s変更を有効にしています。"
        RoleChangedToSecondary = 40074, // "%sロールが、セカンダリに変更しました。[%s]%s変更を有効にしています。"
        RoleChangedToSNMP = 40075, // "%sロールが、SNMPに変更しました。[%s]%s変更を有効にしています。"
        EventLogDownload = 40076, // "イベントログダウンロード"
        HistoryLogDownload = 40077, // "歴史ログダウンロード"
        TaskLogDownload = 40078, // "作業ログダウンロード"
        UPSDataLogDownLoad = 40079, // "UPSデータログダウンロード"
        EBMLogDownload = 40080, // "拡張バッテリーログダウンロード"
        Completed = 40081, // "完成"
        CooperationStatus = 40082, // "協調状態"
        Setting = 40083, // "設定"
        PleaseInputPrimaryAddress = 40084, // "協調シャットダウンを開始する前は、主サーバアドレスを入力してください。"
        NecessaryToStopCooperationToChangeSetting = 40085, // "設定を変更する前は、協調を停止することが必要です。"
        CooperationStart = 40086, // "開始"
        CooperationStop = 40087, // "停止"
        ImportPath = 40088, // "読込元"
        ScheduleList = 40089, // "スケジュール一覧"
        Type = 40090, // "種類"
        WeekExcute = 40091, // "実行"
        WeekNotExcute = 40092, // "非実行"
        ScheduleHasNotBeenCreated = 40093, // "スケジュールがまだ作成していない。"
        CreateAndGoBack = 40094, // "スケジュール作成して戻る"
        GoBackWithoutCreating = 40095, // "スケジュールを作成せず戻る"
        OutputStatus = 40096, // "出力状態"
        PleaseInputAddressBeforeCooperationStart = 40097, // "協調シャットダウンを開始する前は、協調シャットダウンのIPアドレスを入力ください。"
        PleaseInputBackupTimeBeforeSave = 40098, //"協調シャットダウンを保存する前は、バックアップ可能時間を設定すること。"
        NotExecIfTheDayNotExist293031 = 40099, // "本月份は、29-31日まで存在しない場合は、実行しない。"
        TimeOfOutputStartFromUPSStop = 40100, // "UPS停電時から出力開始するまでの時間"
        ReleaseDate = 40101, // "リリース日"
        WindowsManualPage = 40102, // "Windows取扱説明ページ"
        LinuxManualPage = 40103, // "Linux取扱説明ページ"
        UbuntuManualPage = 40104, // "Ubuntuターミナル操作説明ページ"

        Apply = 40105, // "適用"
        None = 40106, // "無"
        PortSetting = 40107, // "ポート設置"
        PortNumberOfThisSoftware = 40108, // "本ソフトのポート番号(HTTP)"
        ConfirmHttpPortChange = 40109, // "httpポートを変更してもよいですか。"
        /// <summary>
        /// The noted text contains \n. When shown in HTML, a newline is only whitespace and does
        /// not break the line by itself.
        /// </summary>
        ThePortNumberIsBusying = 40110, // "ポート番号は\n※使用中です。"

        SMTPSetting = 40111, // "SMTP設定"
        ServerAddress = 40112, // "サーバーアドレス"
        ServerPort = 40113, // "サーバーポート"
        Event = 40114, // "イベント"
        Status = 40115, // "ステータス"
        AccountEdit = 40116, // "アカウント編集"   
        EmailSetting = 40117, // "メール設定"
        EncryptionMethod = 40118, // "暗号化方式"
        TimeOut = 40119, // "タイムアウト時間"
        ReceiverList = 40120, // "受信者一覧"
        AddReceiver = 40121, // "受信者を追加"
        MailAccount = 40122, // "メールアカウント"
        MailType = 40123, // "メールタイプ"
        SMTPOperation = 40124, // "SMTP操作"
        SendMailTime = 40125, // "送信時間参照"
        SMTPIndividual = 40126, // "個別"
        SMTPCategory = 40127, // "分類"
        SMTPInfoSelect = 40128, // "情報を選択"
        SendTestMail = 40129, // "テストメール送信"
        SendOK = 40130, // "送信完了"
        SendNG = 40131, // "送信失敗"

        UPSRedundant = 40132,   // UPS冗長化
        UPSRedundantMode = 40133,   // UPS冗長化モード
        Enable = 40134, // 有効
        Disable = 40135,    // 無効
        RedundantConfiguration = 40136, // 冗長構成
        RedundantConfigurationSetting = 40137, // 冗長構成設定
        CommunicationPort = 40138,  // 伝送ポート
        Operation = 40139,  // 操作
        UPSConnectionInformation = 40140, // UPS接続情報
        ThereAreNotUPSAnyMore = 40141, // UPSがもういない
        NotConnected = 40142,   // 未接続

        Add = 40143,    // "追加"
        Remove = 40144, // "除去"
        AddCOMPort = 40145, // "COMポートを追加"
        AddSerialPort = 40146,  // "シリアルポートを追加"
        UPSListOfUSB = 40147,   //"接続中のUSBのUPSリスト"
        End = 40148,    // "終了"
        NoMoreAvailableCOMPorts = 40149,    // "使えるCOMポートがもうなくなった"
        MustBeSameModel = 40150,    // "同じ種類のモデルに限る"
        NotSupportUPSRedundant = 40151, // "UPS冗長化に対応していません"

        Single = 40152, // 単独
        Redundancy = 40153, // 冗長
        MaxFourUPSForRedundancy = 40154,    // 冗長化最大４台

        /// <summary>
        /// Word1 to Word4 build one sentence in numeric order. A unit count goes right before
        /// Word2, whose noted text starts with a counter.
        /// </summary>
        RedundancyShutdownWord1 = 40155,    // 冗長時のシャットダウンは
        RedundancyShutdownWord2 = 40156,    // 台が停電した場合
        RedundancyShutdownWord3 = 40157,    // またはバッテリー低下した場合
        RedundancyShutdownWord4 = 40158,    // 停電の場合に動作する
        RedundancyShutdownSetting = 40159,  // シャットダウン基準設定
        StopSingleToRedundancy = 40160,     // 単独モードで使用する停電時停止は、冗長運転を行うため設定できません。
        StopRedundancyToSingle = 40161,     // 冗長構成解除後に、UPSの設定をご確認ください。
        NeedMoreThanTwoUPSForRedundancy = 40162, // 冗長化するには２台以上のUPS接続が必要です。
        /// <summary>
        /// Together with 40154 and 40162, these messages set the rule: redundancy needs from two to
        /// four units, and the threshold may not exceed the unit count. With three units the
        /// threshold can be at most 3.
        /// </summary>
        ThresholdMustNotGreaterThanNumberOfUPS = 40163, // 閾値はUPSの台数よりも多くならないこと。
        Battery = 40164, // バッテリー
        Monitoring = 40165, // 監視
        UPSSelect = 40166, // UPS選択
        FailedWhileRedundancy = 40167, // 冗長化中に失敗あり　
        ConnectionEstablished = 40168, // "接続確立"
        ConnectionError = 40169, // "接続エラー"
        InputRecovery = 40170, // "入力回復"

        TLS = 40171, // "TLS"
        STARTTLS = 40172, // "STARTTLS"
        Trigger = 40173, // "トリガ"
        Threshold = 40174, // "閾値"
        Active = 40175, // "稼働中"
        /// <summary>
        /// ReceiverN is 40175 + N, for N from 1 to 8, e.g. Receiver8 = 40183.
        /// </summary>
        Receiver1 = 40176, // "受信者1"
        Receiver2 = 40177, // "受信者2"
        Receiver3 = 40178, // "受信者3"
        Receiver4 = 40179, // "受信者4"
        Receiver5 = 40180, // "受信者5"
        Receiver6 = 40181, // "受信者6"
        Receiver7 = 40182, // "受信者7"
        Receiver8 = 40183, // "受信者8"

        StopCondition = 40184, // "停止条件"
        UPSEventNotEffectWhileNotPrimary = 40185, // "主モード停止が実行しましたので、UPSイベント対震は効かない"
        SingleUPSWorking = 40186, // "単独UPS稼働中"
        RedundancyWorking = 40187, // "冗長化稼働中"
        AlreadyAdded = 40188, // "すでに追加した。"
        Composition = 40189, // "構成"
        VariousSetting = 40190, // "各種設定"
        AboutIcon = 40191, // "アイコンについて"
        ShowPopup = 40192, // "ポップアップ表示"

        ShutdownDelayTask = 40193, // "シャットダウン遅延で実行中の作業"
        OverloadTimeout = 40194, // "過負荷タイムアウト[秒]"
        OutputStepCondition = 40195, // "出力ステップ条件"
        ExternalSetting = 40196, // "ログ・メール設定"
        RemainingTask = 40197, // "残り作業"

        Logined = 40198, // "ログイン成功"
        LoginFailedTimeout = 40199,// "ログイン失敗（接続タイムアウト）"
        LoginFailedUserPassword = 40200,// "ログイン失敗（ユーザ名かパスワード誤り）"
        LoginFailedAbnormal = 40201,// "ログイン失敗（接続異常）"
        HasLogout = 40202, // "ログアウト完了"

        EventLogHasBeenFalsified = 40203, // "イベントログの改竄が行なわれました"
        HistoryLogHasBeenFalsified = 40204, // "歴史ログの改竄が行なわれました"
        TaskLogHasBeenFalsified = 40205, // "作業ログの改竄が行なわれました"
        LoginTimesOver = 40206, // "ログイン回数超過"

        InitiateAnImmediateShutdown = 40207, // "即時シャットダウンを実行"
        PressTheBuzzer = 40208, // "ブザーを止める"
        FunctionTestExecutedLog = 40209, // "機能テストを実行"
        NumberOfEmail = Receiver1, // base of the receiver labels: NumberOfEmail + (N - 1) is ReceiverN
        BatteryReplaceWarningEBM = 40210, // "拡張バッテリー交換警告"
        STR_Single = 40211, // "単独"
        STR_Redundancy = 40212, // "冗長"
    }
}
