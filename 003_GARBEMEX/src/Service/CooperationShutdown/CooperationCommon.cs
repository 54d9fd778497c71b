/*
 * Gives the cooperation classes one static way to log an event: the category is always the
 * localized cooperation-shutdown text, and the message is the event's localized text.
 */
using GARBEMEX.Common;
using GARBEMEX.Service.Logger;

namespace GARBEMEX.Service.CooperationShutdown
{
    /// <summary>
    /// 協調シャットダウン(主サーバ、副サーバ、SNMPクライアント)の共通処理
    /// </summary>
    public class CooperationCommon
    {
        /// <summary>
        /// 協調シャットダウンのイベントをイベントログに記録する
        /// </summary>
        /// <param name="ev">イベント</param>
        /// <param name="data">データ(相手のアドレスなど)</param>
        /// <param name="level">イベントレベル</param>
        public static void LoggingCooperationEvent(Word ev, string data, Word level)
        {
            // Both texts are looked up when the call is made, and the time stamp is local time.
            Logger.Logger.LoggingEvent(new EventLogger()
            {
                DateTime = DateTime.Now,
                Category = Localization.LocalizationDefine[Word.CooperationShutdown],
                Data = data,
                EventMessage = Localization.LocalizationDefine[ev],
                EventNum = ev,
                Level = level,
            });
        }
    }
}
