/*
 * Drives the console Help menu and its version screens, filling them from the HTML page at the
 * server's /VersionInfo path. Show fetches that page once, copies the text of five elements found
 * by id into the m_ fields, then runs a loop that moves between the help main menu, the version
 * submenu and three display screens until the user chooses back or main. The PAS and PC screens
 * print those cached fields, while the connected-UPS screen requests and parses the page again
 * each time it is opened. Each label is looked up through CommonDefine.g_localizer using a Word
 * value mapped by Localization.LocalizationDefine.
 */
using System;
using System.Net.Http;
using System.Text.Json;

using OrchardCore.Localization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Caching.Memory;
using HtmlAgilityPack;

namespace PAS_console
{
    /// <summary>
    /// Keeps the values Show reads from the version page between screen visits; a new instance
    /// starts with all of them empty.
    /// </summary>
    public class HelpMenu
    {
        /// <summary>
        /// Whatever the user picks to leave, b or m, the method returns the goMenu it was given, so
        /// the caller decides where navigation continues. It also returns goMenu at once, before
        /// any menu is shown, when the page request gives null.
        /// </summary>
        async public Task<Menu> Show(Menu goMenu)
        {
            string rawVersionInfomation;
            // The result is used as a response object whose Content is read below; null stands for
            // no page, and the Help menu is then skipped entirely.
            var getResult = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/VersionInfo");
            if(getResult == null)
            {
                return goMenu;
            }
            rawVersionInfomation = await getResult.Content.ReadAsStringAsync();
            var pasHtmlDocument = new HtmlDocument();
            pasHtmlDocument.LoadHtml(rawVersionInfomation);
            // Each value is the element's text exactly as the page holds it; the ids are those the
            // server page uses for its own version display.
            var pasVersionInfomationNode = pasHtmlDocument.GetElementbyId("VersionNumberText");
            // The version number is stored raw here; PASInfomation does the &nbsp; replacement
            // when printing.
            m_VersionNumber = pasVersionInfomationNode.InnerText;
            var pasReleaseTimeNode = pasHtmlDocument.GetElementbyId("ReleaseTimeText");
            m_ReleaseTime = pasReleaseTimeNode.InnerText;
            var pcKernelVersionNode = pasHtmlDocument.GetElementbyId("KernelVersionText");
            m_KernelVersion = pcKernelVersionNode.InnerText;
            var pcHostNameNode = pasHtmlDocument.GetElementbyId("HostNameText");
            m_HostName = pcHostNameNode.InnerText;
            var pcDotNetVersionNode = pasHtmlDocument.GetElementbyId("DotNetVersionText");
            m_DotNetVersion = pcDotNetVersionNode.InnerText;

            // The loop is a small state machine: each case either shows something or asks
            // SelectMenu, then leaves the next state in currentMenu, and only GoBack or GoTop
            // return.
            Menu currentMenu = Menu.HelpMain;
            while(true)
            {
                switch(currentMenu)
                {
                // Both return goMenu unchanged, so inside Help the b and m keys end the same way;
                // the difference only matters to the caller that handles the returned value.
                case Menu.GoBack:
                case Menu.GoTop:
                    return goMenu;

                // Main help screen: a single numbered item, Version information, plus the b and m
                // keys. Whatever SelectMenu returns becomes the next state.
                case Menu.HelpMain:
                {
                    /****************** Menu配列準備 START ******************/
                    MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Help]]);
                    Dictionary<string, Menu> strMenu =
                    new Dictionary<string, Menu>()
                    {
                        {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.VersionInfomation]], Menu.VersionInfo},
                    };
                    Dictionary<int, Menu> menu = MenuManager.ListMenu(strMenu);
                    // Option keys sit beside the numbered list and map a single character to a
                    // Menu value: 'b' to GoBack and 'm' to GoTop.
                    List<OptionMenu<Menu>> option =
                    new List<OptionMenu<Menu>>
                    {
                        new OptionMenu<Menu> {
                            menu            = Menu.GoBack,
                            optionKey       = 'b',
                            displayString   = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] },
                        new OptionMenu<Menu>{
                            menu            = Menu.GoTop,
                            optionKey       = 'm',
                            displayString   = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]]},
                    };
                    /****************** Menu配列準備 END ******************/

                    currentMenu = MenuManager.SelectMenu(menu, option);
                    break;
                }

                // Version submenu listing the three information screens; after each screen the
                // state is set back to this case, so the user returns here rather than to the help
                // main menu.
                case Menu.VersionInfo:
                {
                    /****************** Menu配列準備 START ******************/
                    MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.VersionInfomation]]);
                    Dictionary<string, Menu> strMenu =
                    new Dictionary<string, Menu>()
                    {
                        {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PASInformation]], Menu.PASInfo},
                        {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ConnectUPSInformation]], Menu.UPSInfo},
                        {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PCInformation]], Menu.PCInfo},
                    };
                    Dictionary<int, Menu> menu = MenuManager.ListMenu(strMenu);
                    List<OptionMenu<Menu>> option =
                    new List<OptionMenu<Menu>>
                    {
                        new OptionMenu<Menu> {
                            menu            = Menu.GoBack,
                            optionKey       = 'b',
                            displayString   = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] },
                        new OptionMenu<Menu>{
                            menu            = Menu.GoTop,
                            optionKey       = 'm',
                            displayString   = CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]]},
                    };
                    /****************** Menu配列準備 END ******************/

                    currentMenu = MenuManager.SelectMenu(menu, option);
                    break;
                }

                case Menu.ManualPage:
                    break;

                case Menu.ProductPage:
                    break;

                // Prints the cached values and waits for a key, then returns to the version
                // submenu.
                case Menu.PASInfo:
                    PASInfomation();
                    currentMenu = Menu.VersionInfo;
                    break;

                case Menu.UPSInfo:
                    // Awaited because this screen requests the page again; if that request gives
                    // null, nothing is shown and the version submenu reappears.
                    await ConnectedUPSInformation();
                    currentMenu = Menu.VersionInfo;
                    break;

                case Menu.PCInfo:
                    PCInformation();
                    currentMenu = Menu.VersionInfo;
                    break;
                }
            }
        }

        /// <summary>
        /// Prints the cached version number and release time, then the licence file path, which is
        /// the application base directory with licenses.txt appended. BaseDirectory normally ends
        /// with a path separator, so for example a base of /opt/app/ prints /opt/app/licenses.txt.
        /// The file itself is not opened or checked.
        /// </summary>
        void PASInfomation()
        {
            string licenceFilePath = string.Empty;
            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PASInformation]]);
            // InnerText leaves HTML entities undecoded, so non-breaking spaces are turned into
            // plain spaces, e.g. "1.0&nbsp;A" prints as "1.0 A". Only the version number gets this
            // treatment.
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.VersionNumber]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + m_VersionNumber.Replace("&nbsp;", " "));
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ReleaseTime]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + m_ReleaseTime);
            licenceFilePath = AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.License]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + licenceFilePath + @"licenses.txt");
            CommonDefine.EnterAnyKeyToContinue();
        }

        /// <summary>
        /// Prints the three PC values cached by Show; the kernel version value appears under the OS
        /// version label.
        /// </summary>
        void PCInformation()
        {
            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PCInformation]]);
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.OSVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + m_KernelVersion);
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.HostName]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + m_HostName);
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.DotNetVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + m_DotNetVersion);
            CommonDefine.EnterAnyKeyToContinue();
        }
        /// <summary>
        /// Reads the UPS details from a fresh copy of the page instead of the cached fields, so
        /// what is shown reflects the server at the time of this call. The UPS counts as connected
        /// only when the page has no HelpUpsDisConnectPart element. In that case model and firmware
        /// are read, and the serial only if its element exists. Each extended battery block is read
        /// when its BatteryNPart element exists but printed only while connectedUPS is true.
        /// </summary>
        async Task ConnectedUPSInformation()
        {
            string rawVersionInfomation = string.Empty;
            bool serialHas              = false;
            bool Battery1Has            = false;
            bool Battery2Has            = false;
            bool Battery3Has            = false;
            string UPSType              = string.Empty;
            string UPSSerialNumber      = string.Empty;
            string UPSFirmwareNumber    = string.Empty;
            string Battery1StatusText   = string.Empty;
            string Battery1SerialNumberText = string.Empty;
            string Battery1FirmwareNumberText = string.Empty;
            string Battery2StatusText   = string.Empty;
            string Battery2SerialNumberText = string.Empty;
            string Battery2FirmwareNumberText = string.Empty;
            string Battery3StatusText   = string.Empty;
            string Battery3SerialNumberText = string.Empty;
            string Battery3FirmwareNumberText = string.Empty;
            
            bool connectedUPS;
            var getResult = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/VersionInfo");
            if(getResult == null)
            {
                // Leaves without a title or key wait, so the caller goes straight back to the
                // version submenu.
                return;
            }
            rawVersionInfomation = await getResult.Content.ReadAsStringAsync();
            var pasHtmlDocument = new HtmlDocument();
            pasHtmlDocument.LoadHtml(rawVersionInfomation);
            // Only the presence of this element is used, as the marker for a disconnected UPS; its
            // content is never read.
            var helpNode = pasHtmlDocument.GetElementbyId("HelpUpsDisConnectPart");
            if(helpNode == null)
            {
                var typeTextNode = pasHtmlDocument.GetElementbyId("UPSTypeText");
                UPSType = typeTextNode.InnerText;
                var serialTextNode = pasHtmlDocument.GetElementbyId("UPSSerialNumberText");
                // The serial element may be absent, so serialHas decides whether a serial line is
                // printed later.
                if(serialTextNode != null)
                {
                    UPSSerialNumber = serialTextNode.InnerText;
                    serialHas = true;
                }
                var firmwareTextNode = pasHtmlDocument.GetElementbyId("UPSFirmwareNumberText");
                UPSFirmwareNumber = firmwareTextNode.InnerText;
                connectedUPS = true;
            }
            else
            {
                connectedUPS = false;
            }

            // The three battery blocks are handled the same way, one per BatteryNPart id, each
            // independently of the others.
            var extendedBattery1Node = pasHtmlDocument.GetElementbyId("Battery1Part");
            if(extendedBattery1Node != null)
            {
                Battery1Has = true;
                // The ?. operator gives null for a missing element. Later null checks skip the
                // firmware and serial lines, while a missing status still prints the battery label
                // followed by empty text.
                Battery1StatusText = pasHtmlDocument.GetElementbyId("Battery1StatusText")?.InnerText;
                Battery1SerialNumberText = pasHtmlDocument.GetElementbyId("Battery1SerialNumberText")?.InnerText;
                Battery1FirmwareNumberText = pasHtmlDocument.GetElementbyId("Battery1FirmwareNumberText")?.InnerText;
            }
            var extendedBattery2Node = pasHtmlDocument.GetElementbyId("Battery2Part");
            if(extendedBattery2Node != null)
            {
                Battery2Has = true;
                Battery2StatusText = pasHtmlDocument.GetElementbyId("Battery2StatusText")?.InnerText;
                Battery2SerialNumberText = pasHtmlDocument.GetElementbyId("Battery2SerialNumberText")?.InnerText;
                Battery2FirmwareNumberText = pasHtmlDocument.GetElementbyId("Battery2FirmwareNumberText")?.InnerText;
            }
            var extendedBattery3Node = pasHtmlDocument.GetElementbyId("Battery3Part");
            if(extendedBattery3Node != null)
            {
                Battery3Has = true;
                Battery3StatusText = pasHtmlDocument.GetElementbyId("Battery3StatusText")?.InnerText;
                Battery3SerialNumberText = pasHtmlDocument.GetElementbyId("Battery3SerialNumberText")?.InnerText;
                Battery3FirmwareNumberText = pasHtmlDocument.GetElementbyId("Battery3FirmwareNumberText")?.InnerText;
            }

            MenuManager.OutputTitle(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ConnectUPSInformation]]);
            // Batteries are shown only under a connected UPS; in the disconnected case just the
            // UpsDisconnect message is printed, whatever battery parts the page held.
            if(connectedUPS)
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Model]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + UPSType);
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.FirmwareVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + UPSFirmwareNumber);
                if(serialHas)
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SerialNumber]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + UPSSerialNumber);
                }

                // For each battery present, its status line comes first, then firmware and serial,
                // each only when its text was found.
                if(Battery1Has)
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ExtendedBattery1]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery1StatusText);
                    if(Battery1FirmwareNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.FirmwareVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery1FirmwareNumberText);
                    }
                    if(Battery1SerialNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SerialNumber]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery1SerialNumberText);
                    }
                }
                if(Battery2Has)
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ExtendedBattery2]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery2StatusText);
                    if(Battery2FirmwareNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.FirmwareVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery2FirmwareNumberText);
                    }
                    if(Battery2SerialNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SerialNumber]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery2SerialNumberText);
                    }
                }
                if(Battery3Has)
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ExtendedBattery3]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery3StatusText);
                    if(Battery3FirmwareNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.FirmwareVersion]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery3FirmwareNumberText);
                    }
                    if(Battery3SerialNumberText != null)
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SerialNumber]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]] + Battery3SerialNumberText);
                    }
                }

            }
            else
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UpsDisconnect]]);
            }
            // Runs in both the connected and disconnected cases, so the screen stays until a key
            // is pressed.
            CommonDefine.EnterAnyKeyToContinue();
        }

        /// <summary>
        /// Filled by Show from the fetched page and read by PASInfomation and PCInformation; they
        /// keep the last fetched values for the life of this instance.
        /// </summary>
        string m_VersionNumber      = string.Empty;
        string m_ReleaseTime        = string.Empty;
        string m_KernelVersion      = string.Empty;
        string m_HostName           = string.Empty;
        string m_DotNetVersion      = string.Empty;
    }
}
