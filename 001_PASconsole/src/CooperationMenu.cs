/*
 * Provides the console screens for viewing and changing the cooperation role (Primary, Secondary
 * or SNMP client) and its settings on a web server. Show fetches the /Cooperation page once and
 * reads the active role, the enable state and every field from the HTML into the instance fields.
 * It also keeps a copy of the loaded values in locals as the last-saved baseline. It then runs an
 * integer state machine in which each show method draws one screen and returns the next id, and
 * Show sends that id to another screen, a save, or a start or stop request. The save and
 * start/stop methods post form data built from the fields through CommonDefine.CommitToServer, and
 * the loop treats a result of 1 as success.
 */
namespace PAS_console;

using HtmlAgilityPack;

using static PAS_console.Localization;

using StatusXDotNet.Interface;
using StatusXDotNet.Model;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using static PAS_console.MenuManager;

/// <summary>
/// Holds one session of the cooperation menus. The fields are working copies that the edit screens
/// change and the save and start methods send, so edits survive moves between screens until Show
/// resets them from its baseline.
/// </summary>
internal class CooperationMenu
{
    /// <summary>
    /// Ids of the three read-only setting screens. They share one int id space with SubMenu and
    /// with the Menu value passed in as goMenu. An id that matches no case in Show's loop ends it
    /// and is returned as a Menu, so these must differ from any Menu value handed in.
    /// </summary>
    private const int PrimarySettingMenu = 99;
    private const int SecondarySettingMenu = 100;
    private const int SNMPSettingMenu = 101;

    /// <summary>
    /// Role the server reports as saved. It is taken from the tab marked active and changes only
    /// after a save succeeds. Start, stop and every back target go by this role.
    /// </summary>
    private RoleType m_role;
    /// <summary>
    /// Role picked on a role selection screen but not yet saved. When it differs from m_role,
    /// leaving an edit menu counts as leaving with unsaved changes and brings up the save prompt.
    /// </summary>
    private RoleType m_changedRole;
    /// <summary>
    /// Whether cooperation for the saved role is running. Show sets it from the role's enable
    /// checkbox, and it flips only when start or stop commits with result 1. While it is true, the
    /// setting screens offer no Setting entry.
    /// </summary>
    private bool m_enabled;

    /// <summary>
    /// Host name shown on the Primary screen; it is read once from the page and is never edited or
    /// sent.
    /// </summary>
    private string? m_hostName;
    /// <summary>
    /// Primary listen port kept as a string. showPrimaryMenu edits it, and SavePrimary and the
    /// Primary start request send it.
    /// </summary>
    private string? m_hostListenPort;
    /// <summary>
    /// Secondary settings: the address and port of the Primary to connect to, and the OS shutdown
    /// mode as "0" (shutdown) or "1" (hibernate), or null when the page selects no option.
    /// </summary>
    private string? m_hostAddress;
    private string? m_hostPort;
    private string? m_clientShutdownMode;

    /// <summary>
    /// SNMP client settings, edited by showSNMPMenu and sent by SaveSNMP and the SNMP start
    /// request. Port and community fall back to the input's placeholder when the page gives no
    /// value, and the delay time is entered in the range 0 to 36000.
    /// </summary>
    private string? m_SNMPIPAddress;
    private string? m_SNMPPort;
    private string? m_SNMPCommunity;
    private string? m_SnmpDelayTime;
    private string? m_SNMPShutdownMode;
    /// <summary>
    /// Internal step ids for Show's loop and the edit menus. All are negative, so none equals the
    /// setting screen ids 99 to 101. The AndGoBack and AndGoTop save steps are the ones handed to
    /// ConfirmSaveWithBack when the user leaves with unsaved edits.
    /// </summary>
    private enum SubMenu
    {
        CooperationModeSelection = -1,
        ListenPort = -2,
        SavePrimarySetting = -3,
        StartPrimary = -4,
        StopPrimary = -5,
        PrimaryMenu = -6,
        HostAddress = -7,
        HostPort = -8,
        ClientShutdownMode = -9,
        SaveSecondarySetting = -10,
        StartSecondary = -11,
        StopSecondary = -12,
        SecondaryMenu = -13,
        SNMPAddress = -14,
        SNMPPort = -15,
        SNMPCommunity = -16,
        SNMPDelayTime = -17,
        SNMPShutdownMode = -18,
        SaveSNMPSetting = -19,
        StartSNMP = -20,
        StopSNMP = -21,
        SNMPMenu = -22,
        SavePrimarySettingAndGoBack = -23,
        SavePrimarySettingAndGoTop = -24,
        SaveSecondarySettingAndGoBack = -25,
        SaveSecondarySettingAndGoTop = -26,
        SaveSNMPSettingAndGoBack = -27,
        SaveSNMPSettingAndGoTop = -28,
        EnableCooperation = -29,
        DisableCooperation = -30,
        CooperationSwitch = -31,
    }


    /// <summary>
    /// Runs the whole cooperation menu session and returns the Menu to go to next. goMenu is both
    /// the fallback when loading fails and the exit target. A successful save replaces it with
    /// PrimaryTopMenu for Primary, or with SecondaryTopMenu for Secondary and SNMP, so a later exit
    /// lands there.
    /// </summary>
    public async Task<Menu> Show(Menu goMenu)
    {
        // A null response means the page could not be loaded, so the caller's menu is returned
        // without showing any screen.
        var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Cooperation");
        if (response == null)
        {
            return goMenu;
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // Every value read below is taken from element ids in this parsed HTML.
        var document = new HtmlDocument();
        document.LoadHtml(responseString);

        // パネルの状態を取得(Primary)
        var primaryPanel = document.GetElementbyId("pills-primary-tab");
        // The three checks run in order and each one overwrites the role, so the last match wins:
        // if the Primary and SNMP tabs are both active, the role becomes SNMPClient. If no tab is
        // active, m_role keeps its earlier value, and if that is none of the three roles the
        // switch below shows an error.
        if (primaryPanel != null && primaryPanel.HasClass("active"))
        {
            // Both copies start equal, so nothing counts as changed until the user picks another
            // role.
            m_role = m_changedRole = RoleType.Primary;
        }
        // パネルの状態を取得(Secondary)
        var secondaryPanel = document.GetElementbyId("pills-secondary-tab");
        if (secondaryPanel != null && secondaryPanel.HasClass("active"))
        {
            m_role = m_changedRole = RoleType.Secondary;
        }
        // パネルの状態を取得(SNMP)
        var snmpPanel = document.GetElementbyId("pills-snmp-tab");
        if (snmpPanel != null && snmpPanel.HasClass("active"))
        {
            m_role = m_changedRole = RoleType.SNMPClient;
        }

        // 各設定値を取得
        m_hostName = HtmlEntity.DeEntitize(document.GetElementbyId("hostname").InnerText).TrimStart().TrimEnd();
        m_hostListenPort = document.GetElementbyId("PrimaryPort").Attributes["value"].Value;
        // Each field is copied into a local that serves as the last-saved baseline. The edit menus
        // compare the fields with these locals to detect unsaved changes, and the setting screens
        // restore the fields from them.
        var lsn_port = m_hostListenPort;
        // DeEntitizeValue decodes entities in the address, and the ?. leaves the field null when
        // the input has no value attribute.
        m_hostAddress = document.GetElementbyId("SecondaryIPAddress").Attributes["value"]?.DeEntitizeValue;
        var sub_address = m_hostAddress;
        m_hostPort = document.GetElementbyId("SecondaryPort").Attributes["value"].Value;
        var sub_port = m_hostPort;
        // The XPath matches the option whose selected attribute is present with an empty value.
        // When no option matches, the mode stays null, which hides the shutdown-mode line on the
        // screens and is sent as "0".
        m_clientShutdownMode = document.DocumentNode.SelectSingleNode("//select[@id='ClientShutdownMode']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
        var sub_cshut_mode = m_clientShutdownMode;

        m_SNMPIPAddress = document.GetElementbyId("IPAddress").Attributes["value"]?.Value;
        var snmp_address = m_SNMPIPAddress;
        // The ?. keeps a missing value attribute from throwing, so the code moves on to the
        // placeholder fallback.
        m_SNMPPort = document.GetElementbyId("Port").Attributes["value"]?.Value;
        // An empty or missing value falls back to the input's placeholder text. The screens, the
        // baseline and the save request then all use the placeholder as the port.
        if (string.IsNullOrEmpty(m_SNMPPort))
        {
            m_SNMPPort = document.GetElementbyId("Port").Attributes["placeholder"].Value;
        }
        var snmp_port = m_SNMPPort;
        m_SNMPCommunity = document.GetElementbyId("Community").Attributes["value"]?.DeEntitizeValue;
        // Same placeholder fallback for the community string; because the baseline copy is taken
        // afterwards, a placeholder value does not count as an edit.
        if (string.IsNullOrEmpty(m_SNMPCommunity))
        {
            m_SNMPCommunity = document.GetElementbyId("Community").Attributes["placeholder"].Value;
        }
        var snmp_comm = m_SNMPCommunity;
        m_SnmpDelayTime = document.GetElementbyId("snmpDelay").Attributes["value"].Value;
        var snmp_dtime = m_SnmpDelayTime;
        m_SNMPShutdownMode = document.DocumentNode.SelectSingleNode("//select[@id='SNMPShutdownMode']/option[@selected='']")?.GetAttributeValue("value", string.Empty);
        var snmp_shut_mode = m_SNMPShutdownMode;

        int id;
        // Picks the starting screen for the saved role and reads that role's enable checkbox. The
        // checkbox counts as on whenever it has a checked attribute, whatever the attribute's
        // value.
        switch (m_role)
        {
            case RoleType.Primary:
                {
                    if (document.GetElementbyId("PrimaryEnabletButton").Attributes["checked"] != null)
                    {
                        m_enabled = true;
                    }

                    id = PrimarySettingMenu;
                    break;
                }

            case RoleType.Secondary:
                {
                    if (document.GetElementbyId("SecondaryEnabletButton").Attributes["checked"] != null)
                    {
                        m_enabled = true;
                    }

                    id = SecondarySettingMenu;

                    break;
                }

            case RoleType.SNMPClient:
                {
                    if (document.GetElementbyId("EnabletButton").Attributes["checked"] != null)
                    {
                        m_enabled = true;
                    }

                    id = SNMPSettingMenu;

                    break;
                }
            default:
                // No known role was found on the page, so an error is shown and the caller's menu
                // is returned unchanged.
                System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UnexpectedError]]);
                CommonDefine.EnterAnyKeyToContinue();
                return goMenu;
        }

        // State machine in which id is the next step. Each case sets id and continues. An id that
        // matches no case reaches the break below and leaves the loop; this is how the b and m
        // exits of the screens end the session.
        while (true)
        {
            switch (id)
            {
                #region 協働稼働設定切り替え
                case (int)SubMenu.CooperationSwitch:
                    // The start/stop screen for the saved role returns EnableCooperation,
                    // DisableCooperation, the role's setting screen for b, or goMenu for m.
                    id = showCooperationSwitchMenu((int)goMenu);
                    continue;
                case (int)SubMenu.EnableCooperation:
                    // CommitToServer runs the start request. Only a result of 1 changes the
                    // status, and in either case the switch screen is shown again with the current
                    // status.
                    if (await CommonDefine.CommitToServer(StartCooperation) == 1)
                    {
                        m_enabled = true;
                    }
                    id = (int)SubMenu.CooperationSwitch;
                    continue;
                case (int)SubMenu.DisableCooperation:
                    // Same handling for stop: the status becomes false only on a result of 1.
                    if (await CommonDefine.CommitToServer(StopCooperation) == 1)
                    {
                        m_enabled = false;
                    }
                    id = (int)SubMenu.CooperationSwitch;
                    continue;
                #endregion

                #region Primary用
                // Coming back to the settings screen of the saved role drops any role picked or
                // value edited but not saved, so leaving and returning discards them.
                case PrimarySettingMenu:
                    if (m_role == RoleType.Primary)
                    {
                        m_changedRole = m_role;
                        m_hostListenPort = lsn_port;
                    }
                    // The read-only screen returns CooperationSwitch, PrimaryMenu, or goMenu for
                    // both b and m.
                    id = showPrimarySetting((int)goMenu);
                    continue;
                case (int)SubMenu.PrimaryMenu:
                    // lsn_port is the saved baseline that the edit menu compares the working port
                    // against.
                    id = showPrimaryMenu(PrimarySettingMenu, (int)goMenu, lsn_port!);
                    continue;

                case (int)SubMenu.SavePrimarySetting:
                    // Save and stay. On success the role becomes Primary, the baseline takes the
                    // saved port so later comparisons start from it, and goMenu moves to the
                    // Primary top menu. On failure the edits stay in the fields. In both cases the
                    // edit menu is shown again.
                    if (await CommonDefine.CommitToServer(SavePrimary) == 1)
                    {
                        m_changedRole = m_role = RoleType.Primary;
                        lsn_port = m_hostListenPort;
                        goMenu = Menu.PrimaryTopMenu;
                    }
                    id = (int)SubMenu.PrimaryMenu;
                    continue;
                case (int)SubMenu.SavePrimarySettingAndGoBack:
                    // Reached from the unsaved-changes prompt when the user leaves with b. On
                    // success the Primary setting screen is shown; on failure the edit menu
                    // returns instead of leaving.
                    if (await CommonDefine.CommitToServer(SavePrimary) == 1)
                    {
                        m_changedRole = m_role = RoleType.Primary;
                        lsn_port = m_hostListenPort;
                        goMenu = Menu.PrimaryTopMenu;
                        id = PrimarySettingMenu;
                    }
                    else
                    {
                        id = (int)SubMenu.PrimaryMenu;
                    }
                    continue;
                case (int)SubMenu.SavePrimarySettingAndGoTop:
                    // Reached from the prompt when the user leaves with m. On success Show returns
                    // the Primary top menu without updating the baseline, which is no longer
                    // needed once the session ends. On failure the edit menu is shown again.
                    if (await CommonDefine.CommitToServer(SavePrimary) == 1)
                    {
                        goMenu = Menu.PrimaryTopMenu;
                    }
                    else
                    {
                        id = (int)SubMenu.PrimaryMenu;
                        continue;
                    }
                    return goMenu;
                    #endregion

                #region Secondary用
                case SecondarySettingMenu:
                    // Secondary version of the same reset: address, port and shutdown mode go back
                    // to the baseline, but only when Secondary is the saved role.
                    if (m_role == RoleType.Secondary)
                    {
                        m_changedRole = m_role;
                        m_hostAddress = sub_address;
                        m_hostPort = sub_port;
                        m_clientShutdownMode = sub_cshut_mode;
                    }
                    id = showSecondarySetting((int)goMenu);
                    continue;
                case (int)SubMenu.SecondaryMenu:
                    // The three baselines are passed so that showSecondaryMenu can tell whether
                    // any field was edited.
                    id = showSecondaryMenu(SecondarySettingMenu, (int)goMenu, sub_address, sub_port, sub_cshut_mode);
                    continue;
                case (int)SubMenu.SaveSecondarySetting:
                    // An empty Primary address stops the save before any request is sent, and the
                    // edit menu returns after the message.
                    if (string.IsNullOrEmpty(m_hostAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                    }
                    else
                    {
                        if (await CommonDefine.CommitToServer(SaveSecondary) == 1)
                        {
                            // On success all three baselines take the saved values and goMenu
                            // moves to the Secondary top menu.
                            m_changedRole = m_role = RoleType.Secondary;
                            sub_address = m_hostAddress;
                            sub_port = m_hostPort;
                            sub_cshut_mode = m_clientShutdownMode;
                            goMenu = Menu.SecondaryTopMenu;
                        }
                    }
                    id = (int)SubMenu.SecondaryMenu;
                    continue;
                case (int)SubMenu.SaveSecondarySettingAndGoBack:
                    // Same address check as the plain save, but here a failure returns to the edit
                    // menu instead of leaving.
                    if (string.IsNullOrEmpty(m_hostAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                        id = (int)SubMenu.SecondaryMenu;
                        continue;
                    }
                    if (await CommonDefine.CommitToServer(SaveSecondary) == 1)
                    {
                        m_changedRole = m_role = RoleType.Secondary;
                        sub_address = m_hostAddress;
                        sub_port = m_hostPort;
                        sub_cshut_mode = m_clientShutdownMode;
                        goMenu = Menu.SecondaryTopMenu;
                        // After a successful save the session returns to the Secondary setting
                        // screen, which now shows the saved values.
                        id = SecondarySettingMenu;
                        continue;
                    }
                    else
                    {
                        id = (int)SubMenu.SecondaryMenu;
                    }
                    continue;
                case (int)SubMenu.SaveSecondarySettingAndGoTop:
                    // Save, then leave with the Secondary top menu. A blank address or a failed
                    // save keeps the user in the edit menu.
                    if (string.IsNullOrEmpty(m_hostAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                        id = (int)SubMenu.SecondaryMenu;
                        continue;
                    }
                    if (await CommonDefine.CommitToServer(SaveSecondary) == 1)
                    {
                        goMenu = Menu.SecondaryTopMenu;
                    }
                    else
                    {
                        id = (int)SubMenu.SecondaryMenu;
                        continue;
                    }
                    return goMenu;
                    #endregion

                #region SNMP用
                case SNMPSettingMenu:
                    // SNMP version of the reset: all five SNMP fields go back to the baseline when
                    // SNMPClient is the saved role.
                    if (m_role == RoleType.SNMPClient)
                    {
                        m_changedRole = m_role;
                        m_SNMPIPAddress = snmp_address;
                        m_SNMPPort = snmp_port;
                        m_SNMPCommunity = snmp_comm;
                        m_SnmpDelayTime = snmp_dtime;
                        m_SNMPShutdownMode = snmp_shut_mode;
                    }
                    id = showSNMPSetting((int)goMenu);
                    continue;
                case (int)SubMenu.SNMPMenu:
                    // All five baselines are passed so that showSNMPMenu can detect an edit to any
                    // of them.
                    id = showSNMPMenu(SNMPSettingMenu, (int)goMenu, snmp_address, snmp_port, snmp_shut_mode, snmp_comm, snmp_dtime);
                    continue;
                case (int)SubMenu.SaveSNMPSetting:
                    // The SNMP save needs a target address. The same message key as in the
                    // Secondary check is shown when the address is empty.
                    if (string.IsNullOrEmpty(m_SNMPIPAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                    }
                    else
                    {
                        if (await CommonDefine.CommitToServer(SaveSNMP) == 1)
                        {
                            m_changedRole = m_role = RoleType.SNMPClient;
                            snmp_address = m_SNMPIPAddress;
                            snmp_port = m_SNMPPort;
                            snmp_dtime = m_SnmpDelayTime;
                            snmp_comm = m_SNMPCommunity;
                            snmp_shut_mode = m_SNMPShutdownMode;
                            // A successful SNMP save sets goMenu to the Secondary top menu, the
                            // same target the Secondary saves use.
                            goMenu = Menu.SecondaryTopMenu;
                        }
                    }
                    id = (int)SubMenu.SNMPMenu;
                    continue;
                case (int)SubMenu.SaveSNMPSettingAndGoBack:
                    // Same address check as the plain SNMP save; a failed save returns to the SNMP
                    // edit menu.
                    if (string.IsNullOrEmpty(m_SNMPIPAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                        id = (int)SubMenu.SNMPMenu;
                        continue;
                    }
                    if (await CommonDefine.CommitToServer(SaveSNMP) == 1)
                    {
                        m_changedRole = m_role = RoleType.SNMPClient;
                        snmp_address = m_SNMPIPAddress;
                        snmp_port = m_SNMPPort;
                        snmp_dtime = m_SnmpDelayTime;
                        snmp_comm = m_SNMPCommunity;
                        snmp_shut_mode = m_SNMPShutdownMode;
                        goMenu = Menu.SecondaryTopMenu;
                        id = SNMPSettingMenu;
                    }
                    else
                    {
                        id = (int)SubMenu.SNMPMenu;
                    }
                    continue;
                case (int)SubMenu.SaveSNMPSettingAndGoTop:
                    // Save, then leave with the Secondary top menu. A blank address or a failed
                    // save keeps the user in the SNMP edit menu.
                    if (string.IsNullOrEmpty(m_SNMPIPAddress))
                    {
                        System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputPrimaryAddress]]);
                        CommonDefine.EnterAnyKeyToContinue();
                        id = (int)SubMenu.SNMPMenu;
                        continue;
                    }
                    if (await CommonDefine.CommitToServer(SaveSNMP) == 1)
                    {
                        goMenu = Menu.SecondaryTopMenu;
                    }
                    else
                    {
                        id = (int)SubMenu.SNMPMenu;
                        continue;
                    }
                    return goMenu;
                    #endregion
            }
            // Reached only when id matched none of the cases above.
            break;
        }
        // The leftover id is returned as a Menu, for example goMenu's value after a b or m exit.
        return (Menu)id;
    }

    /// <summary>
    /// Draws the read-only Primary screen. It shows one entry that leads to the start/stop screen,
    /// a text block of mode, host name, port and status under that entry, and a Setting entry only
    /// while cooperation is stopped. Both b and m return goBackMenu, which Show passes as goMenu,
    /// so either key ends the session.
    /// </summary>
    private int showPrimarySetting(in int goBackMenu)
    {
        OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationShutdown]]);

        var display_data = new Dictionary<string, int>
        {
            { CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryMode]], (int)SubMenu.CooperationSwitch },
        };
        // The text block is keyed by the same localized label as the entry it belongs to. While
        // cooperation is running, a note that it must be stopped before settings change is added
        // after the status.
        var display_texts = new Dictionary<string, string>
        {
            {
                CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryMode]],
                AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]], CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryModeInit]]) +
                    Environment.NewLine + m_hostName +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_hostListenPort) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStatus]],
                        CommonDefine.g_localizer[LocalizationDefine[m_enabled ? Word.Enable : Word.Disable]] +
                        (m_enabled ? (Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.NecessaryToStopCooperationToChangeSetting]]) : string.Empty))
            },
        };
        // Settings can be edited only while cooperation is stopped, so the Setting entry is left
        // out while it is enabled.
        if (!m_enabled)
        {
            display_data.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Setting]], (int)SubMenu.PrimaryMenu);
        }

        var select = ListMenu(display_data, default, display_texts);
        var exit_bindata = new List<OptionMenu<int>>() {
            new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
            new() { menu = goBackMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
        };
        // SelectMenu's result is returned to Show as the next id.
        return SelectMenu(select, exit_bindata);
    }

    /// <summary>
    /// Edit menu for the Primary settings, run as its own loop. goBackMenu is the Primary setting
    /// screen id, goTopMenu is goMenu, and port is the saved baseline. It returns the next id for
    /// Show: a save step, SecondaryMenu or SNMPMenu when another role is picked, or an exit id that
    /// the unsaved-changes prompt may replace.
    /// </summary>
    private int showPrimaryMenu(in int goBackMenu, in int goTopMenu, in string port)
    {
        var sMode = (int)SubMenu.PrimaryMenu;

        while (true)
        {
            // Cases that edit a field go back to PrimaryMenu. Any other id, such as the b, s or m
            // choices, reaches default and leaves the loop.
            switch (sMode)
            {
                case (int)SubMenu.PrimaryMenu:
                    // The port line shows the working value, so an unsaved edit is already visible
                    // here.
                    var display_port = AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_hostListenPort);

                    var display_bindata = new Dictionary<string, int> {
                        {AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]], CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryModeInit]]), (int)SubMenu.CooperationModeSelection},
                        {display_port, (int)SubMenu.ListenPort},
                    };
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.PrimarySetting]]);
                    var select = ListMenu(display_bindata);
                    // s leads to the SavePrimarySetting step in Show. b and m leave the loop and
                    // can be caught by the prompt below.
                    var select_bindata = new List<OptionMenu<int>>() {
                        new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                        new() { menu = (int)SubMenu.SavePrimarySetting, optionKey = 's', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterSToSave]] },
                        new() { menu = goTopMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
                    };
                    sMode = SelectMenu(select, select_bindata);
                    continue;

                case (int)SubMenu.CooperationModeSelection:
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]]);
                    // Role picker; Esc returns the current m_changedRole, so cancelling leaves the
                    // pick unchanged.
                    var display_role_data = new Dictionary<string, RoleType> {
                        {CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryModeInit]], RoleType.Primary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryModeInit]], RoleType.Secondary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SNMPModeInit]], RoleType.SNMPClient},
                    };

                    var role_select = ListMenu(display_role_data);
                    var role_bindata = new List<OptionMenu<RoleType>>() {
                        new() { menu = m_changedRole, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
                    };
                    m_changedRole = SelectMenu(role_select, role_bindata, false);
                    // Picking another role returns straight to Show, which opens that role's edit
                    // menu. This return skips the unsaved-changes prompt below, and the edited
                    // port stays in the field.
                    if (m_changedRole == RoleType.Primary)
                    {
                        sMode = (int)SubMenu.PrimaryMenu;
                    }
                    else if (m_changedRole == RoleType.Secondary)
                    {
                        return (int)SubMenu.SecondaryMenu;
                    }
                    else if (m_changedRole == RoleType.SNMPClient)
                    {
                        return (int)SubMenu.SNMPMenu;
                    }
                    continue;

                case (int)SubMenu.ListenPort:
                    // Port entry limited to 1 to 65535 and prefilled with the current value; an
                    // empty result keeps the old port.
                    var buff_str = CommonDefine.EnterNumberWithText(1, 65535, Word.Port, m_hostListenPort);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_hostListenPort = buff_str;
                    }
                    sMode = (int)SubMenu.PrimaryMenu;
                    continue;

                default:
                    break;
            }
            break;
        }

        // 設定を変えていて保存をしないで戻る時は保存するか確認する
        if (m_hostListenPort != port || m_changedRole != m_role)
        {
            // Example: the saved port is "5000", the user enters "6000" and presses b, so sMode
            // equals goBackMenu and the prompt appears. If the user enters "5000" again, the
            // strings are equal and no prompt appears. goBack is the setting screen of the saved
            // role, so discarding returns there; it stays 0 if m_role is none of the three.
            var goBack = 0;
            if (sMode == goBackMenu)
            {
                if (m_role == RoleType.Primary)
                {
                    goBack = PrimarySettingMenu;
                }
                else if (m_role == RoleType.Secondary)
                {
                    goBack = SecondarySettingMenu;
                }
                else if (m_role == RoleType.SNMPClient)
                {
                    goBack = SNMPSettingMenu;
                }

                // ConfirmSaveWithBack receives the save-and-back step, the discard target and this
                // menu's id, and its result becomes the next id for Show.
                sMode = ConfirmSaveWithBack((int)SubMenu.SavePrimarySettingAndGoBack, goBack, (int)SubMenu.PrimaryMenu);
            }
            // Leaving with m is checked on its own, and here the discard target is goTopMenu
            // itself. A save chosen with s matches neither check and passes through without a
            // prompt.
            if (sMode == goTopMenu)
            {
                sMode = ConfirmSaveWithBack((int)SubMenu.SavePrimarySettingAndGoTop, sMode, (int)SubMenu.PrimaryMenu);
            }
        }
        return sMode;
    }


    /// <summary>
    /// Read-only Secondary screen, built like the Primary one. It shows the Primary address, port,
    /// shutdown mode and status, with a Setting entry only while cooperation is stopped.
    /// </summary>
    private int showSecondarySetting(in int goBackMenu)
    {
        OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationShutdown]]);

        var display_data = new Dictionary<string, int>
        {
            { CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryMode]], (int)SubMenu.CooperationSwitch },
        };
        var cShutModeStr = CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]];
        // Only "1" is shown as hibernate; "0" or any other value is shown as shutdown. The line is
        // left out when the mode is null or empty.
        if (m_clientShutdownMode == "1")
        {
            cShutModeStr = CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]];
        }
        var display_texts = new Dictionary<string, string>
        {
            {
                CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryMode]],
                AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]], CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryModeInit]]) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]], m_hostAddress ?? string.Empty) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_hostPort) +
                    (string.IsNullOrEmpty(m_clientShutdownMode) ? string.Empty :
                        Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]], cShutModeStr)) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStatus]],
                        CommonDefine.g_localizer[LocalizationDefine[m_enabled ? Word.Enable : Word.Disable]] +
                        (m_enabled ? Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.NecessaryToStopCooperationToChangeSetting]] : string.Empty))
            },
        };
        if (!m_enabled)
        {
            display_data.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Setting]], (int)SubMenu.SecondaryMenu);
        }

        var select = ListMenu(display_data, default, display_texts);

        var exit_bindata = new List<OptionMenu<int>>() {
            new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
            new() { menu = goBackMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
        };
        return SelectMenu(select, exit_bindata);
    }


    /// <summary>
    /// Edit menu for the Secondary settings, run the same way as showPrimaryMenu. The three string
    /// parameters are the saved baselines, compared with the fields when the user leaves.
    /// </summary>
    private int showSecondaryMenu(in int goBackMenu, in int goTopMenu, in string address, in string port, in string shutdownMode)
    {
        int sMode = (int)SubMenu.SecondaryMenu;

        while (true)
        {
            switch (sMode)
            {
                case (int)SubMenu.SecondaryMenu:
                    var display_port = AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_hostPort);
                    var display_address = AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]], m_hostAddress ?? string.Empty);

                    var display_data = new Dictionary<string, int> {
                        {AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]], CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryModeInit]]), (int)SubMenu.CooperationModeSelection},
                        {display_address, (int)SubMenu.HostAddress},
                        {display_port, (int)SubMenu.HostPort},
                    };
                    // The shutdown-mode entry is offered only when the page supplied a selected
                    // mode. When the mode is null it cannot be set here, and saves send "0".
                    if (!(m_clientShutdownMode is null))
                    {
                        var cShutModeStr = CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]];
                        if (m_clientShutdownMode == "1")
                        {
                            cShutModeStr = CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]];
                        }
                        display_data.Add(AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]], cShutModeStr), (int)SubMenu.ClientShutdownMode);
                    }

                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.SecondarySetting]]);
                    var select = ListMenu(display_data);
                    var select_bindata = new List<OptionMenu<int>>() {
                        new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                        new() { menu = (int)SubMenu.SaveSecondarySetting, optionKey = 's', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterSToSave]] },
                        new() { menu = goTopMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
                    };
                    sMode = SelectMenu(select, select_bindata);
                    continue;

                case (int)SubMenu.CooperationModeSelection:
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]]);
                    var display_bindata = new Dictionary<string, RoleType> {
                        {CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryModeInit]], RoleType.Primary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryModeInit]], RoleType.Secondary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SNMPModeInit]], RoleType.SNMPClient},
                    };

                    var role_select = ListMenu(display_bindata);
                    var role_bindata = new List<OptionMenu<RoleType>>() {
                        new() { menu = m_changedRole, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
                    };
                    m_changedRole = SelectMenu(role_select, role_bindata, false);
                    // Picking Primary or SNMP returns to Show without the unsaved-changes prompt
                    // below.
                    if (m_changedRole == RoleType.Primary)
                    {
                        return (int)SubMenu.PrimaryMenu;
                    }
                    else if (m_changedRole == RoleType.Secondary)
                    {
                        sMode = (int)SubMenu.SecondaryMenu;
                    }
                    else if (m_changedRole == RoleType.SNMPClient)
                    {
                        return (int)SubMenu.SNMPMenu;
                    }
                    continue;

                case (int)SubMenu.HostAddress:
                    Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                    // Free-text address limited by CommonDefine.maxLength256 and prefilled with
                    // the current value. An empty result keeps the old address, so this screen
                    // cannot clear it.
                    var buff_str = CommonDefine.CommonInput(false, CommonDefine.maxLength256, m_hostAddress);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_hostAddress = buff_str;
                    }
                    sMode = (int)SubMenu.SecondaryMenu;
                    continue;

                case (int)SubMenu.HostPort:
                    // Port entry limited to 1 to 65535; an empty result keeps the old port.
                    buff_str = CommonDefine.EnterNumberWithText(1, 65535, Word.Port, m_hostPort);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_hostPort = buff_str;
                    }
                    sMode = (int)SubMenu.SecondaryMenu;
                    continue;

                case (int)SubMenu.ClientShutdownMode:
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]]);

                    // The mode values are the strings stored in the field and later posted: "0"
                    // for shutdown and "1" for hibernate. Esc keeps the current value.
                    var display_mode_data = new Dictionary<string, string> {
                        {CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]], "0"},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]], "1"},
                    };
                    var mode_select = ListMenu(display_mode_data);
                    var select_mode_bindata = new List<OptionMenu<string>>() {
                        new() { menu = m_clientShutdownMode, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
                    };
                    m_clientShutdownMode = SelectMenu(mode_select, select_mode_bindata, false);
                    sMode = (int)SubMenu.SecondaryMenu;
                    continue;

                default:
                    break;
            }
            break;
        }

        // 設定を変えていて保存をしないで戻る時は保存するか確認する
        if (m_changedRole != m_role || m_hostAddress != address || m_hostPort != port || m_clientShutdownMode != shutdownMode)
        {
            // A role, address, port or mode that differs from the baseline counts as unsaved. The
            // back and top targets are chosen the same way as in showPrimaryMenu.
            var goBack = 0;
            if (sMode == goBackMenu)
            {
                if (m_role == RoleType.Primary)
                {
                    goBack = PrimarySettingMenu;
                }
                else if (m_role == RoleType.Secondary)
                {
                    goBack = SecondarySettingMenu;
                }
                else if (m_role == RoleType.SNMPClient)
                {
                    goBack = SNMPSettingMenu;
                }

                sMode = ConfirmSaveWithBack((int)SubMenu.SaveSecondarySettingAndGoBack, goBack, (int)SubMenu.SecondaryMenu);
            }
            if (sMode == goTopMenu)
            {
                sMode = ConfirmSaveWithBack((int)SubMenu.SaveSecondarySettingAndGoTop, sMode, (int)SubMenu.SecondaryMenu);
            }
        }
        return sMode;
    }


    /// <summary>
    /// Read-only SNMP screen showing the target address, port, community, delay time in seconds,
    /// the optional shutdown mode and the status, with a Setting entry only while cooperation is
    /// stopped.
    /// </summary>
    private int showSNMPSetting(in int goBackMenu)
    {
        var disable = CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]];
        // Label for the shutdown mode: hibernate for "1" and shutdown for anything else.
        if (m_SNMPShutdownMode == "1")
        {
            disable = CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]];
        }

        OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationShutdown]]);

        var display_data = new Dictionary<string, int>
        {
            { CommonDefine.g_localizer[LocalizationDefine[Word.SNMPMode]], (int)SubMenu.CooperationSwitch },
        };
        var display_texts = new Dictionary<string, string>
        {
            {
                CommonDefine.g_localizer[LocalizationDefine[Word.SNMPMode]],
                AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]], CommonDefine.g_localizer[LocalizationDefine[Word.SNMPModeInit]]) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]], m_SNMPIPAddress ?? string.Empty) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_SNMPPort) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Community]], m_SNMPCommunity) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.DelayTime]], m_SnmpDelayTime, Word.s) +
                    (string.IsNullOrEmpty(m_SNMPShutdownMode) ? string.Empty :
                        Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]], disable)) +
                    Environment.NewLine + AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStatus]],
                        CommonDefine.g_localizer[LocalizationDefine[m_enabled ? Word.Enable : Word.Disable]] +
                        (m_enabled ? Environment.NewLine + CommonDefine.g_localizer[LocalizationDefine[Word.NecessaryToStopCooperationToChangeSetting]] : string.Empty))
            },
        };
        if (!m_enabled)
        {
            display_data.Add(CommonDefine.g_localizer[LocalizationDefine[Word.Setting]], (int)SubMenu.SNMPMenu);
        }

        var select = ListMenu(display_data, default, display_texts);

        var exit_bindata = new List<OptionMenu<int>>() {
            new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
            new() { menu = goBackMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
        };
        return SelectMenu(select, exit_bindata);
    }


    /// <summary>
    /// Edit menu for the SNMP settings, run the same way as the other two edit menus. The five
    /// nullable parameters are the saved baselines, compared with the fields when the user leaves.
    /// </summary>
    private int showSNMPMenu(in int goBackMenu, in int goTopMenu, in string? address, in string? port, in string? shutdownMode, in string? community, in string? delayTime)
    {
        int sMode = (int)SubMenu.SNMPMenu;

        while (true)
        {
            switch (sMode)
            {
                case (int)SubMenu.SNMPMenu:
                    var display_port = AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Port]], m_SNMPPort);
                    var display_address = AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]], m_SNMPIPAddress ?? string.Empty);

                    var display_data = new Dictionary<string, int>
                    {
                        { AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]],CommonDefine.g_localizer[LocalizationDefine[Word.SNMPModeInit]]), (int)SubMenu.CooperationModeSelection},
                        { display_address, (int)SubMenu.SNMPAddress},
                        { display_port, (int)SubMenu.SNMPPort},
                        { AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.Community]], m_SNMPCommunity), (int)SubMenu.SNMPCommunity},
                        { AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.DelayTime]], m_SnmpDelayTime,Word.s), (int)SubMenu.SNMPDelayTime},
                    };
                    // As in the Secondary menu, the shutdown-mode entry appears only when the page
                    // supplied a mode.
                    if (!(m_SNMPShutdownMode is null))
                    {
                        var disable = CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]];
                        if (m_SNMPShutdownMode == "1")
                        {
                            disable = CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]];
                        }
                        display_data.Add(AddColonSpace(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]], disable), (int)SubMenu.SNMPShutdownMode);
                    }

                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.SNMPSetting]]);
                    var select = ListMenu(display_data);
                    var select_bindata = new List<OptionMenu<int>>() {
                        new() { menu = goBackMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
                        new() { menu = (int)SubMenu.SaveSNMPSetting, optionKey = 's', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterSToSave]] },
                        new() { menu = goTopMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
                    };
                    sMode = SelectMenu(select, select_bindata);
                    continue;

                case (int)SubMenu.CooperationModeSelection:
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationMode]]);
                    var display_bindata = new Dictionary<string, RoleType> {
                        {CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryModeInit]], RoleType.Primary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryModeInit]], RoleType.Secondary},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.SNMPModeInit]], RoleType.SNMPClient},
                    };

                    var role_select = ListMenu(display_bindata);
                    var role_bindata = new List<OptionMenu<RoleType>>() {
                        new() { menu = m_changedRole, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
                    };
                    m_changedRole = SelectMenu(role_select, role_bindata, false);
                    // Picking Primary or Secondary returns to Show without the unsaved-changes
                    // prompt below.
                    if (m_changedRole == RoleType.Primary)
                    {
                        return (int)SubMenu.PrimaryMenu;
                    }
                    else if (m_changedRole == RoleType.Secondary)
                    {
                        return (int)SubMenu.SecondaryMenu;
                    }
                    else if (m_changedRole == RoleType.SNMPClient)
                    {
                        sMode = (int)SubMenu.SNMPMenu;
                    }
                    continue;

                case (int)SubMenu.SNMPAddress:
                    Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryAddress]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                    // Address entry; an empty result keeps the old value, so the address cannot be
                    // cleared here.
                    var buff_str = CommonDefine.CommonInput(false, CommonDefine.maxLength256, m_SNMPIPAddress);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_SNMPIPAddress = buff_str;
                    }
                    sMode = (int)SubMenu.SNMPMenu;
                    continue;

                case (int)SubMenu.SNMPPort:
                    buff_str = CommonDefine.EnterNumberWithText(1, 65535, Word.Port, m_SNMPPort);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_SNMPPort = buff_str;
                    }
                    sMode = (int)SubMenu.SNMPMenu;
                    continue;

                case (int)SubMenu.SNMPCommunity:
                    Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.Community]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
                    // Community entry with the same length limit; an empty result keeps the old
                    // string.
                    buff_str = CommonDefine.CommonInput(false, CommonDefine.maxLength256, m_SNMPCommunity);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_SNMPCommunity = buff_str;
                    }
                    sMode = (int)SubMenu.SNMPMenu;
                    continue;

                case (int)SubMenu.SNMPDelayTime:
                    // Delay time accepts 0 to 36000 and is shown with the seconds suffix; an empty
                    // result keeps the old value.
                    buff_str = CommonDefine.EnterNumberWithText(0, 36000, Word.DelayTime, m_SnmpDelayTime);
                    if (!string.IsNullOrEmpty(buff_str))
                    {
                        m_SnmpDelayTime = buff_str;
                    }
                    sMode = (int)SubMenu.SNMPMenu;
                    continue;

                case (int)SubMenu.SNMPShutdownMode:
                    OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.OSShutdownMode]]);

                    var display_mode_data = new Dictionary<string, string> {
                        {CommonDefine.g_localizer[LocalizationDefine[Word.Shutdown]], "0"},
                        {CommonDefine.g_localizer[LocalizationDefine[Word.Hibernate]], "1"},
                    };
                    var mode_select = ListMenu(display_mode_data);
                    var select_mode_bindata = new List<OptionMenu<string>>() {
                        new() { menu = m_SNMPShutdownMode, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]] },
                    };
                    m_SNMPShutdownMode = SelectMenu(mode_select, select_mode_bindata, false);
                    sMode = (int)SubMenu.SNMPMenu;
                    continue;

                default:
                    break;
            }
            break;
        }
        // 設定を変えていて保存をしないで戻る時は保存するか確認する
        if (m_changedRole != m_role ||
            m_SNMPIPAddress != address ||
            m_SNMPPort != port ||
            m_SNMPCommunity != community ||
            m_SnmpDelayTime != delayTime ||
            m_SNMPShutdownMode != shutdownMode)
        {
            // Any of the role and the five SNMP fields that differs from the baseline counts as
            // unsaved. A port or community taken from the placeholder is already in the baseline,
            // so it counts as unchanged.
            var goBack = 0;
            if (sMode == goBackMenu)
            {
                if (m_role == RoleType.Primary)
                {
                    goBack = PrimarySettingMenu;
                }
                else if (m_role == RoleType.Secondary)
                {
                    goBack = SecondarySettingMenu;
                }
                else if (m_role == RoleType.SNMPClient)
                {
                    goBack = SNMPSettingMenu;
                }

                sMode = ConfirmSaveWithBack((int)SubMenu.SaveSNMPSettingAndGoBack, goBack, (int)SubMenu.SNMPMenu);
            }
            if (sMode == goTopMenu)
            {
                sMode = ConfirmSaveWithBack((int)SubMenu.SaveSNMPSettingAndGoTop, sMode, (int)SubMenu.SNMPMenu);
            }
        }
        return sMode;
    }
    /// <summary>
    /// Posts the working port to ModifyPrimary. EnsureSuccessStatusCode throws HttpRequestException
    /// on a non-success status; otherwise CheckCommonWebResult gives the result from the response
    /// body. Show calls this only through CommitToServer.
    /// </summary>
    private async Task<bool> SavePrimary()
    {
        var uri = CommonDefine.UrlOfPA + "/Cooperation/ModifyPrimary";
        var formContent = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("port", m_hostListenPort!),
            });
        // using disposes the response once its body has been read.
        using var response = await Program.client.PostAsync(uri, formContent);
        response.EnsureSuccessStatusCode();
        return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Posts the address, port and shutdown mode to ModifySecondary. Show checks beforehand that
    /// the address is not empty, and a null mode is sent as "0".
    /// </summary>
    private async Task<bool> SaveSecondary()
    {
        var uri = CommonDefine.UrlOfPA + "/Cooperation/ModifySecondary";
        var formContent = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("ip", m_hostAddress!),
                new KeyValuePair<string, string>("port", m_hostPort!),
                new KeyValuePair<string, string>("shutdownMode", m_clientShutdownMode ?? "0"),
            });
        using var response = await Program.client.PostAsync(uri, formContent);
        response.EnsureSuccessStatusCode();
        return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Posts all five SNMP fields to ModifySNMPClient; a null shutdown mode is sent as "0".
    /// </summary>
    private async Task<bool> SaveSNMP()
    {
        var uri = CommonDefine.UrlOfPA + "/Cooperation/ModifySNMPClient";
        var formContent = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("ip", m_SNMPIPAddress!),
                new KeyValuePair<string, string>("port", m_SNMPPort!),
                new KeyValuePair<string, string>("com", m_SNMPCommunity!),
                new KeyValuePair<string, string>("delayTime", m_SnmpDelayTime!),
                new KeyValuePair<string, string>("shutdownMode", m_SNMPShutdownMode ?? "0"),
            });
        using var response = await Program.client.PostAsync(uri, formContent);
        response.EnsureSuccessStatusCode();
        return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Start/stop screen that shows the current status and offers only the opposite action. b
    /// returns to the saved role's setting screen and m to goTopMenu.
    /// </summary>
    private int showCooperationSwitchMenu(int goTopMenu)
    {
        // 戻るボタンのリンク先判定
        var goBakMenu = 6;
        // Each of the three checks sets both the title and the back target. When m_role is none of
        // them, no title is printed and the back target keeps its initial value of 6.
        if (m_role == RoleType.Primary)
        {
            OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.PrimaryMode]]);
            goBakMenu = PrimarySettingMenu;
        }
        if (m_role == RoleType.Secondary)
        {
            OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.SecondaryMode]]);
            goBakMenu = SecondarySettingMenu;
        }
        if (m_role == RoleType.SNMPClient)
        {
            OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.SNMPMode]]);
            goBakMenu = SNMPSettingMenu;
        }

        var display_data = new Dictionary<string, int>();
        // While cooperation is running, Stop is the only action offered; while it is stopped,
        // Start is the only one.
        if (m_enabled)
        {
            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStatus]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Start]]);
            display_data.Add(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStop]], (int)SubMenu.DisableCooperation);
        }
        else
        {
            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStatus]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.Stop]]);
            display_data.Add(CommonDefine.g_localizer[LocalizationDefine[Word.CooperationStart]], (int)SubMenu.EnableCooperation);
        }

        var select = ListMenu(display_data);
        var select_bindata = new List<OptionMenu<int>>() {
            new() { menu = goBakMenu, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]] },
            new() { menu = goTopMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]] },
        };
        return SelectMenu(select, select_bindata);
    }

    /// <summary>
    /// Builds the start request for the saved role from the working fields, with confirm and save
    /// both sent as "false", and posts it. It returns false without sending a request when
    /// Secondary or SNMP has no address, or when m_role is none of the three.
    /// </summary>
    private async Task<bool> StartCooperation()
    {
        if (m_role == RoleType.Primary)
        {
            var formcontent = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string, string>("port", m_hostListenPort!),
                    new KeyValuePair<string, string>("confirm", "false"),
                    new KeyValuePair<string, string>("save", "false"),
                });
            return await PostToSwitchStartStop("/Cooperation/EnablePrimary", formcontent);
        }
        else if (m_role == RoleType.Secondary)
        {
            // The address is checked here, so the message appears before any request is sent and
            // CommitToServer receives false.
            if (string.IsNullOrEmpty(m_hostAddress))
            {
                System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputAddressBeforeCooperationStart]]);
                CommonDefine.EnterAnyKeyToContinue();
                return false;
            }
            var formcontent = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string, string>("ip", m_hostAddress!),
                    new KeyValuePair<string, string>("port", m_hostPort!),
                    new KeyValuePair<string, string>("shutdownMode", m_clientShutdownMode ?? "0"),
                    new KeyValuePair<string, string>("confirm", "false"),
                    new KeyValuePair<string, string>("save", "false"),
                });
            return await PostToSwitchStartStop("/Cooperation/EnableSecondary", formcontent);
        }
        else if (m_role == RoleType.SNMPClient)
        {
            if (string.IsNullOrEmpty(m_SNMPIPAddress))
            {
                System.Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.PleaseInputAddressBeforeCooperationStart]]);
                CommonDefine.EnterAnyKeyToContinue();
                return false;
            }
            var formcontent = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string, string>("ip", m_SNMPIPAddress!),
                    new KeyValuePair<string, string>("port", m_SNMPPort!),
                    new KeyValuePair<string, string>("com", m_SNMPCommunity!),
                    new KeyValuePair<string, string>("delayTime", m_SnmpDelayTime!),
                    new KeyValuePair<string, string>("shutdownMode", m_SNMPShutdownMode ?? "0"),
                    new KeyValuePair<string, string>("confirm", "false"),
                    new KeyValuePair<string, string>("save", "false"),
                });
            return await PostToSwitchStartStop("/Cooperation/EnableSNMPClient", formcontent);
        }
        return false;
    }

    /// <summary>
    /// Picks the disable path for the saved role and posts it with no form content; it returns
    /// false when the role is none of the three.
    /// </summary>
    private async Task<bool> StopCooperation()
    {
        if (m_role == RoleType.Primary)
        {
            return await PostToSwitchStartStop("/Cooperation/DisablePrimary", null);
        }
        else if (m_role == RoleType.Secondary)
        {
            return await PostToSwitchStartStop("/Cooperation/DisableSecondary", null);
        }
        else if (m_role == RoleType.SNMPClient)
        {
            return await PostToSwitchStartStop("/Cooperation/DisableSNMPClient", null);
        }
        return false;
    }

    /// <summary>
    /// Shared post for start and stop. The path is appended to the base URL and sent through
    /// Program.client. A non-success status throws from EnsureSuccessStatusCode; otherwise
    /// CheckCommonWebResult decides the result from the body.
    /// </summary>
    private async Task<bool> PostToSwitchStartStop(string path, FormUrlEncodedContent? formContent)
    {
        var uri = CommonDefine.UrlOfPA + path;
        using var response = await Program.client.PostAsync(uri, formContent);
        response.EnsureSuccessStatusCode();
        return CommonDefine.CheckCommonWebResult(await response.Content.ReadAsStringAsync());
    }
}
