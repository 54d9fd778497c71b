/*
 * Shows the shutdown settings menu after checking the device's shutdown page. Show fetches that
 * page and shows the menu only when it contains the normal-shutdown radio button. It then loops,
 * and the main menu's choice opens the details or options submenu. Each submenu gets Menu.Shutdown
 * as the value to hand back, so it returns to the main menu. Any other choice ends the loop and
 * returns the caller's menu.
 */
namespace PAS_console.ShutdownParameter
{
	public class ShutdownMenu
	{
		private string m_id;

		public async Task<Menu> Show(Menu goMenu)
		{
			string responseFromNas;
			var response = CommonDefine.GetAsyncForAuth(CommonDefine.UrlOfPA + "/Shutdown");
			// A null response means the page could not be fetched, so no menu is shown.
			if (response == null)
			{
				return goMenu;
			}
			else
			{
				responseFromNas = await response.Content.ReadAsStringAsync();
				HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
				htmlDoc.LoadHtml(responseFromNas);
				var radio = htmlDoc.GetElementbyId("NormalRadio");
				// Without the radio button, the page's centred heading text is printed in place of
				// the menu.
				if (radio == null)
				{
					Console.WriteLine(htmlDoc.DocumentNode.SelectSingleNode("//h5[contains(@class, 'mt-5 text-center')]").InnerText);
					CommonDefine.EnterAnyKeyToContinue();
				}
				else
				{
					Menu go_menu = Menu.Shutdown;

					while (true)
					{
						switch (go_menu)
						{
							case Menu.Shutdown:
								go_menu = showShutdownMainMenu();
								break;
							case Menu.ShutdownDetails:
								{
									ShutdownDetails details = new ShutdownDetails();
									go_menu = await details.Show(Menu.Shutdown);
									break;
								}
							case Menu.ShutdownOptions:
								{
									ShutdownOptions options = new ShutdownOptions();
									go_menu = await options.Show(Menu.Shutdown);
									break;
								}
							// GoBack and GoTop both end here and return goMenu, the caller's
							// value, not the chosen entry.
							default:
								return goMenu;
						}
					}
				}
			}
			return goMenu;
		}

		private Menu showShutdownMainMenu()
		{
			MenuManager.OutputTitle((string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.ShutdownSet]]);

			// ListMenu numbers each entry, and the 'b' and 'm' letter options below are added
			// alongside these numbers.
			Dictionary<int, Menu> menu = MenuManager.ListMenu<Menu>(new Dictionary<string, Menu>{
				 { (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Basic]], Menu.ShutdownDetails }
				,{ (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Option]], Menu.ShutdownOptions}
			}, null, null);

			List<OptionMenu<Menu>> optionMenu = new List<OptionMenu<Menu>> {
				 new OptionMenu<Menu>() { menu = Menu.GoBack, optionKey = 'b', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterBToGoBack]] }
				,new OptionMenu<Menu>() { menu = Menu.GoTop, optionKey = 'm', displayString = (string)CommonDefine.g_localizer[Localization.LocalizationDefine[Word.EnterMToGoMain]] }
			};

			return MenuManager.SelectMenu<Menu>(in menu, in optionMenu, true);
		}
	}
}
