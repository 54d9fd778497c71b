/*
 * Edits a set of on/off settings keyed by T. The protected m_ptionsCheckStatus starts empty and
 * maps each key to a YesNoCheck holding a label word and a bool. YesNoMenuMaker lists the given
 * keys as "label: Checked/Unchecked". If the pick is a key in the map, ChangeBoolOption asks for a
 * new state and writes it back into the map; any other pick, such as an option key, is returned as
 * is.
 */
using static PAS_console.Localization;
using System.Collections.Generic;

namespace PAS_console
{
    class YesNoSetting<T>
    {
        /// <summary>
        /// The key must be in m_ptionsCheckStatus, or the indexer throws KeyNotFoundException.
        /// </summary>
        protected KeyValuePair<string, T> makeYesNoToShow(T key)
        {
            return new KeyValuePair<string, T>(
                CommonDefine.g_localizer[LocalizationDefine[m_ptionsCheckStatus[key].word]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]] + CommonDefine.g_localizer[LocalizationDefine[m_ptionsCheckStatus[key].value ? Word.Checked : Word.Unchecked]],
            key);

        }
        /// <summary>
        /// Every entry in menus must be a key in the map. Two keys whose labels render the same
        /// make Dictionary.Add throw ArgumentException. After a toggle, returnValue is returned so
        /// the caller can show the menu again.
        /// </summary>
        public T YesNoMenuMaker(string title, in List<T> menus, in List<OptionMenu<T>> options, in T returnValue)
        {
            MenuManager.OutputTitle(title);
            IDictionary<string, T> displayOptions = new Dictionary<string, T>();
            foreach (T menu in menus)
            {
                displayOptions.Add(makeYesNoToShow(menu));
            }
            Dictionary<int, T> optionsForMenu = MenuManager.ListMenu<T>(displayOptions, null);

            T ret = MenuManager.SelectMenu<T>(in optionsForMenu, in options, true);
            if (m_ptionsCheckStatus.ContainsKey(ret))
            {
                return ChangeBoolOption(ret, returnValue);
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// The current state is marked " *". Esc is bound to the current value, so cancelling
        /// writes back the same value. Always returns goBack.
        /// </summary>
        public T ChangeBoolOption(T option, T goBack)
        {
            Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[m_ptionsCheckStatus[option].word]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            bool isChecked = m_ptionsCheckStatus[option].value;
            Dictionary<int, bool> selectChecked = MenuManager.ListMenu<bool>(new Dictionary<string, bool>
            {
                {CommonDefine.g_localizer[LocalizationDefine[Word.Checked]] + (m_ptionsCheckStatus[option].value ? " *" : string.Empty), true},
                {CommonDefine.g_localizer[LocalizationDefine[Word.Unchecked]] + (!m_ptionsCheckStatus[option].value ? " *" : string.Empty), false},
            });
            var options = new List<OptionMenu<bool>>{
                    new OptionMenu<bool>(){menu = isChecked, optionKey = (char)ConsoleKey.Escape, displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterEscToCancel]]}};
            isChecked = MenuManager.SelectMenu<bool>(in selectChecked, in options);
            // Writes through the indexer into the YesNoCheck stored in the map, so the change is
            // visible the next time the menu is drawn.
            m_ptionsCheckStatus[option].value = isChecked;
            return goBack;
        }

        protected Dictionary<T, YesNoCheck> m_ptionsCheckStatus = new Dictionary<T, YesNoCheck>();
    }
}
