/*
 * Runs the UPS-triggered shutdown sequence for an AC power failure, a manual request, an abnormal
 * or low-battery condition, a schedule, or a forced request. The AC-failure and manual paths go
 * from Shutdown to ShutdownDelayStart, which either runs WaitTimeEnd at once or arms a one-shot
 * countdown timer that calls it later. ShutdownWaitTimeInterrupt and ShutdownContinue pause,
 * resume or abandon that countdown. AbnormalShutdown, ScheduleShutdownStart and
 * ForceShutdownAllUPSs run the same steps directly: notify linked clients, stop outlets marked for
 * before the shutdown tasks, run those tasks, stop the remaining outlets, send the UPS shutdown
 * command, then end the OS. The static flags, timer, stopwatch and remaining time are shared by
 * all these methods, and each sequence claims _shutdownStarted under _lock, so normally only one
 * sequence proceeds until ResumeFromHibernate clears the flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

using Microsoft.AspNetCore.Mvc.Localization;

using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Models;
using GARBEMEX.Models.ShutdownData;
using GARBEMEX.Models.SmartTaskData;
using GARBEMEX.Service;
using GARBEMEX.Service.CooperationShutdown;
using GARBEMEX.Service.LocalProcess;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;

namespace GARBEMEX
{
    public static class UpsShutdown
    {
        /// <summary>
        /// Set when a nonzero countdown is armed. It is cleared only when the countdown is
        /// abandoned or after resuming from hibernation, so it stays true once the shutdown itself
        /// has begun.
        /// </summary>
        private static bool _delayStarted = false;
        /// <summary>
        /// Set by a non-AC-failure Shutdown call. When true, WaitTimeEnd sends the UPS the Always
        /// stop mode instead of Normal.
        /// </summary>
        private static bool _UPSManualShutdown = false;
        /// <summary>
        /// Claimed under _lock by every shutdown sequence so that later requests return early. A
        /// battery-low abnormal shutdown is the only caller that proceeds even when it is already
        /// set.
        /// </summary>
        private static bool _shutdownStarted = false;
        /// <summary>
        /// Guards the three flags and _waitTimer against the timer thread, task-pool threads and UI
        /// callers.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// The countdown timer. Null means no countdown is pending or paused. WaitTimeEnd treats
        /// null as a cancelled countdown.
        /// </summary>
        private static Timer _waitTimer;
        /// <summary>
        /// Measures only the current running stretch of the countdown. It is reset on every pause,
        /// so each stretch can be subtracted from the remaining time once.
        /// </summary>
        private static Stopwatch _stopWatch = new Stopwatch();
        /// <summary>
        /// Holds the time still remaining in the countdown, not the time elapsed. It starts at
        /// WaitTime and shrinks by each stopwatch stretch.
        /// </summary>
        private static TimeSpan _elapsedTime;
        /// <summary>
        /// Holds the most recently started background shutdown task from ShutdownDelayStart or
        /// AbnormalShutdown.
        /// </summary>
        private static Task _shutdownTask = null;
        private static Dictionary<UPSInstance, Timer> delayInstances = new Dictionary<UPSInstance, Timer>();

        /// <summary>
        /// The UPS list of the running countdown. ShutdownWaitTimeInterrupt uses it to re-delay the
        /// other failed UPSs when one of them recovers.
        /// </summary>
        private static List<UPSInstance> delayingInstances;

        /// <summary>
        /// ShutdownParameter を利用し、シャットダウンの処理判定を行う
        /// </summary>
        /// <param name="acFail">AC断発生の場合は true</param>
        /// <param name="ManualdelayTime">AC断発生以外のシャットダウンで、待機時間がある場合、待機時間（秒）</param>
        public static void Shutdown(bool acFail = true, int ManualdelayTime = 0, List<UPSInstance> instances = null)
        {
            var rmi = CommonDefine.RoleManagerInstance;
            // Linked clients are told of the power failure only for a real AC failure, before any
            // parameters are read.
            if (rmi.Enabled && acFail) rmi.SendToAllClient(new CooperationData() { Event = Word.PowerFailureMessage });
            int shutdownTiming;
            ShutdownParameter shutdowpParameter;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (var _c = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    // Shutdown settings live in the single row with Id 1. Single throws if that
                    // row is missing, so nothing below runs.
                    shutdowpParameter = _c.ShutdownParameters.Where(sd => sd.Id == 1).Single().ShallowCopy();
                }
                shutdownTiming = shutdowpParameter.UpsShutdownMode;
            }
            // On a manual request, WaitTime is replaced in memory by the requested delay. Nothing
            // is saved, because the context is already disposed and SaveChanges is never called.
            if (!acFail)
            {
                _UPSManualShutdown = true;
                shutdowpParameter.WaitTime = ManualdelayTime;
                ShutdownDelayStart(shutdowpParameter, $"{Environment.NewLine}{Environment.NewLine}{(string)CommonDefine.Localizer[LocalizationDefine[Word.RemainingTime]]}", instances);
                return;
            }
            // Only mode 0 starts the AC-failure countdown. With any other mode this call does
            // nothing beyond the client notification above.
            if (shutdownTiming == 0)
            {
                ShutdownDelayStart(shutdowpParameter, $"{(string)CommonDefine.Localizer[LocalizationDefine[Word.PowerFailure]]}{Environment.NewLine}{Environment.NewLine}{(string)CommonDefine.Localizer[LocalizationDefine[Word.RemainingTime]]}", instances);
            }
        }

        /// <summary>
        /// ShutdownParameter を利用し、シャットダウン実行前の遅延処理を行う
        /// </summary>
        /// <param name="s">シャットダウンパラメータ</param>
        public static void ShutdownDelayStart(ShutdownParameter s, string iconStr, List<UPSInstance> instances)
        {
            var roleManager = CommonDefine.RoleManagerInstance;

            // Monitor is used instead of a lock block so the lock can be released before the slow
            // work. Every branch below calls Exit exactly once.
            Monitor.Enter(_lock);
            // シャットダウンまでに遅延がなければ、はじめに遅延の処理を行わず、直接シャットダウンの処理を行う
            if (s.WaitTime == 0)
            {
                // With no wait time, the shutdown runs at once unless a sequence has already
                // claimed it.
                if (!_shutdownStarted)
                {
                    roleManager.IsShutdowning = true;
                    Monitor.Exit(_lock);
                    // Runs on a pool thread. With WaitTime 0, WaitTimeEnd skips its timer check
                    // and only tests _shutdownStarted.
                    _shutdownTask = Task.Run(() => WaitTimeEnd(s, instances));
                    var im = IconManager.GetInstance();
                    im.SendIconEvent(IconManager.IconEvent.ShowIconWindow, "");
                }
                else
                {
                    Monitor.Exit(_lock);
                }
            }
            // 遅延が設定されている場合、遅延の処理を行い、シャットダウンの開始を遅らせる。
            else if (!_delayStarted && !_shutdownStarted)
            {
                // Reached only when no countdown and no shutdown are running, so a repeated
                // power-failure event cannot restart the countdown.
                roleManager.IsShutdowning = true;
                _delayStarted = true;
                Monitor.Exit(_lock);
                // The timer's handler captures this instances argument directly. The field set
                // next is used only by ShutdownWaitTimeInterrupt.
                WaitingTime(s, instances);
                delayingInstances = instances;

                // アイコンに停電情報知らせる
                _stopWatch.Reset();
                _stopWatch.Start();
                // Splits the wait seconds into hours, minutes and seconds. For example, 3725 gives
                // 1 h, 2 min, 5 s.
                _elapsedTime = new TimeSpan(s.WaitTime / 3600, (s.WaitTime % 3600) / 60, s.WaitTime % 60);
                var iconmanager = IconManager.GetInstance();
                string time = $"{Environment.NewLine}{Environment.NewLine}{(string)CommonDefine.Localizer[LocalizationDefine[Word.RemainingTime]]}";
                iconmanager.SendIconEvent(IconManager.IconEvent.DisplayText, iconStr);
                // The remaining time is shown as two-digit fields, so 3725 seconds appears as
                // 01:02:05.
                string remain = string.Format("{0:00}:{1:00}:{2:00}", _elapsedTime.Hours, _elapsedTime.Minutes, _elapsedTime.Seconds);
                iconmanager.SendIconEvent(IconManager.IconEvent.DisplayTime, remain);
                iconmanager.SendIconEvent(IconManager.IconEvent.DisplayButton, "");
                iconmanager.SendIconEvent(IconManager.IconEvent.EnableButton, (string)CommonDefine.Localizer[LocalizationDefine[Word.Pause]]);
                iconmanager.SendIconEvent(IconManager.IconEvent.ShowIconWindow, "");
            }
            else
            {
                // A countdown or shutdown is already underway, so the duplicate request is
                // dropped.
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// UPS 接続異常などの理由にて、シャットダウンを行う場合の処理です。
        /// </summary>
        /// <param name="batteryLow">UPSのバッテリー残量低下によるシャットダウンの場合はtrue</param>
        public static void AbnormalShutdown(bool batteryLowFlag, UPSInstance instance = null, List<UPSInstance> instances = null)
        {
            ShutdownParameter s;
            var roleManager = CommonDefine.RoleManagerInstance;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (var _c = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    s = _c.ShutdownParameters.Where(sd => sd.Id == 1).Single().ShallowCopy();
                }
            }
            // No countdown is involved. The abnormal sequence starts straight away on a pool
            // thread, without checking _delayStarted.
            roleManager.IsShutdowning = true;
            _shutdownTask = Task.Run(() => AbnormalShutdownStart(s, batteryLowFlag, instance, instances));
        }

        private static void WaitingTime(ShutdownParameter s, List<UPSInstance> instances)
        {
            // 停電発生後シャットダウンまでの時限処理
            if (_waitTimer != null)
            {
                // An existing timer is only re-armed. Its Elapsed handler, and the s and instances
                // that handler captured, stay as they were first attached.
                _waitTimer.Interval = s.WaitTime * 1000;
                _waitTimer.Enabled = true;
            }
            else
            {
                _waitTimer = new System.Timers.Timer();
                // WaitTime is in seconds and Interval in milliseconds, so 300 becomes 300000.
                _waitTimer.Interval = s.WaitTime * 1000;
                _waitTimer.Enabled = true;
                // Fires once. Repeating is not needed because WaitTimeEnd disposes the timer.
                _waitTimer.AutoReset = false;
                _waitTimer.Elapsed += (sender, e) =>
                {
                    // Runs on a thread-pool thread when the countdown expires.
                    WaitTimeEnd(s, instances);
                };
            }
        }

        internal static void WaitTimeEnd(ShutdownParameter s, List<UPSInstance> instances)
        {
            lock (_lock)
            {
                // For a timed shutdown, the timer must still exist here. If it is null, the
                // countdown was abandoned or already handled, or another sequence cancelled it, so
                // this call ends without shutting down.
                if (s.WaitTime != 0)
                {
                    if (_waitTimer != null)
                    {
                        _waitTimer.Dispose();
                        _waitTimer = null;
                    }
                    else
                    {
                        return;
                    }
                }
                // Only the first caller past this check performs the shutdown. Any later one
                // returns.
                if (_shutdownStarted)
                {
                    return;
                }
                else
                {
                    _shutdownStarted = true;
                }
            }

            var iconmanager = IconManager.GetInstance();
            // Removes the pause button because the countdown can no longer be interrupted.
            iconmanager.SendIconEvent(IconManager.IconEvent.HideButton, "");

            var roleManager = CommonDefine.RoleManagerInstance;
            if (roleManager.Enabled) roleManager.SendToAllClient(new CooperationData() { Event = Word.CooperationShutdownMessage });
            // Single-UPS setup: one instance from UPSInstance, handled in three phases around the
            // shutdown-trigger tasks.
            if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
            {
                var instance = UPSInstance.GetUPSInstance();
                if (instance != null)
                {
                    // Stop timing 0 stops the outlets configured to close before the shutdown
                    // tasks run.
                    StopUpsOutletABC(instance, s, 0);
                }
                // Tasks still run when no UPS instance is found. Only the outlet and UPS commands
                // are skipped.
                TaskManager.ExecuteTaskForShutdownTrigger();
                if (instance != null)
                {
                    // Stop timing 1 stops the outlets configured to close after the tasks, just
                    // before the UPS shutdown command.
                    StopUpsOutletABC(instance, s, 1);
                    if (_UPSManualShutdown)
                    {
                        UpsShutdownFunc(instance, s, UPSStopMode.Always);
                    }
                    else
                    {
                        UpsShutdownFunc(instance, s, UPSStopMode.Normal);
                    }
                }
            }
            else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
            {
                // In redundant mode, timing-0 outlets are stopped on every line first. The tasks
                // then run once for all lines, and only then does each line get its timing-1
                // outlets and shutdown command.
                if (instances != null)
                {
                    foreach (var instance in instances)
                    {
                        if (instance != null)
                        {
                            StopUpsOutletABC(instance, s, 0);
                        }
                    }
                    TaskManager.ExecuteTaskForShutdownTrigger();
                    // ラインごとにシャットダウン制御する
                    foreach (var instance in instances)
                    {
                        if (instance != null)
                        {
                            StopUpsOutletABC(instance, s, 1);
                            if (_UPSManualShutdown)
                            {
                                UpsShutdownFunc(instance, s, UPSStopMode.Always);
                            }
                            else
                            {
                                UpsShutdownFunc(instance, s, UPSStopMode.Normal);
                            }
                        }
                    }
                }
                else
                {
                    // Without a UPS list, only the tasks run and no UPS receives a command. If
                    // redundancy is configured but not started, neither happens.
                    TaskManager.ExecuteTaskForShutdownTrigger();
                }
            }
            // The OS shutdown-mode setting is honoured only when HibernateSupport returns 1.
            // Otherwise OsTerminal gets true, the same value a Shutdown setting produces.
            if (OSManager.HibernateSupport() == 1)
            {
                OSManager.OsTerminal(s.OsShutdownMode == (int)OSShutdownMode.Shutdown);
            }
            else
            {
                OSManager.OsTerminal(true);
            }
        }

        private static void AbnormalShutdownStart(ShutdownParameter s, bool batteryLow = false, UPSInstance instance = null, List<UPSInstance> instances = null)
        {
            lock (_lock)
            {
                // Cancels any pending countdown so that its later expiry finds no timer and
                // returns.
                if (s.WaitTime != 0)
                {
                    if (_waitTimer != null)
                    {
                        _waitTimer.Dispose();
                        _waitTimer = null;
                    }
                }
                // A battery-low call skips this early return, so it repeats the sequence even
                // after another shutdown has begun.
                if (_shutdownStarted && !batteryLow)
                {
                    // バッテリー低下の時は複数回実行される
                    return;
                }
                else
                {
                    _shutdownStarted = true;
                }
            }
            var iconmanager = IconManager.GetInstance();
            iconmanager.SendIconEvent(IconManager.IconEvent.HideButton, "");

            var roleManagerInstance = CommonDefine.RoleManagerInstance;
            if (roleManagerInstance.Enabled)
            {
                // On battery low, clients get a message variant without tasks, and the shutdown
                // tasks below are skipped too.
                if (batteryLow)
                {
                    // バッテリー低下タイプのシャットダウンでは、PowerAttendant Client にもクライアントより停電が通知され、同時にシャットダウン処理を行います。
                    roleManagerInstance.SendToAllClient(new CooperationData() { Event = Word.CooperationShutdownWithoutTaskMessage });
                }
                else
                {
                    roleManagerInstance.SendToAllClient(new CooperationData() { Event = Word.CooperationShutdownMessage });
                }
            }
            if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
            {
                // The caller's instance is used when given. Otherwise the default instance is
                // used.
                var instance1 = instance ?? UPSInstance.GetUPSInstance();
                if (instance1 != null)
                {
                    StopUpsOutletABC(instance1, s, 0);
                }
                if (!batteryLow)
                {
                    TaskManager.ExecuteTaskForShutdownTrigger();
                }
                if (instance1 != null)
                {
                    StopUpsOutletABC(instance1, s, 1);
                    // Battery low sends Normal mode, and other abnormal causes send Always.
                    UpsShutdownFunc(instance1, s, batteryLow ? UPSStopMode.Normal : UPSStopMode.Always);
                }
            }
            else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
            {
                var instance2 = instance ?? UPSInstance.GetUPSInstance();
                if (instance2 != null)
                {
                    // The listed lines are handled only when instance2 exists. Each listed line,
                    // and then instance2, gets its timing-0 outlets stopped.
                    if (instances != null)
                    {
                        // ラインごとにシャットダウン制御する
                        foreach (var insta in instances)
                        {
                            StopUpsOutletABC(insta, s, 0);
                        }
                    }
                    StopUpsOutletABC(instance2, s, 0);
                }
                if (!batteryLow)
                {
                    TaskManager.ExecuteTaskForShutdownTrigger();
                }
                if (instance2 != null)
                {
                    if (instances != null)
                    {
                        foreach (var insta in instances)
                        {
                            StopUpsOutletABC(insta, s, 1);
                            // Listed lines are always sent Normal mode. Only instance2 gets the
                            // mode chosen by batteryLow.
                            UpsShutdownFunc(insta, s, UPSStopMode.Normal);
                        }
                    }
                    StopUpsOutletABC(instance2, s, 1);
                    UpsShutdownFunc(instance2, s, batteryLow ? UPSStopMode.Normal : UPSStopMode.Always);
                }
            }

            if (OSManager.HibernateSupport() == 1)
            {
                OSManager.OsTerminal(s.OsShutdownMode == (int)OSShutdownMode.Shutdown);
            }
            else
            {
                OSManager.OsTerminal(true);
            }
        }

        public static void ScheduleShutdownStart(ShutdownParameter s, int scheduleTime)
        {
            lock (_lock)
            {
                // As in AbnormalShutdownStart, a pending countdown is cancelled before the
                // shutdown is claimed.
                if (s.WaitTime != 0)
                {
                    if (_waitTimer != null)
                    {
                        _waitTimer.Dispose();
                        _waitTimer = null;
                    }
                }
                if (_shutdownStarted)
                {
                    return;
                }
                else
                {
                    _shutdownStarted = true;
                }
            }
            var iconmanager = IconManager.GetInstance();
            iconmanager.SendIconEvent(IconManager.IconEvent.HideButton, "");

            var roleManager = CommonDefine.RoleManagerInstance;
            if (roleManager.Enabled) roleManager.SendToAllClient(new CooperationData() { Event = Word.CooperationShutdownMessage });
            if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
            {
                var instance = UPSInstance.GetUPSInstance();
                if (instance != null)
                {
                    StopUpsOutletABC(instance, s, 0);
                }
                TaskManager.ExecuteTaskForShutdownTrigger();
                if (instance != null)
                {
                    StopUpsOutletABC(instance, s, 1);
                    // Schedule mode passes scheduleTime to the UPS along with the shutdown delay.
                    UpsShutdownFunc(instance, s, UPSStopMode.Schedule, scheduleTime);
                }
            }
            else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
            {
                // Uses every instance known to the redundancy model rather than a caller-supplied
                // list.
                foreach (var instance in PowerAttendant.Models.UPSRedundant.Instances)
                {
                    if (instance != null)
                    {
                        StopUpsOutletABC(instance, s, 0);
                    }
                }
                TaskManager.ExecuteTaskForShutdownTrigger();
                // ラインごとにシャットダウン制御する
                foreach (var instance in PowerAttendant.Models.UPSRedundant.Instances)
                {
                    if (instance != null)
                    {
                        StopUpsOutletABC(instance, s, 1);
                        UpsShutdownFunc(instance, s, UPSStopMode.Schedule, scheduleTime);
                    }
                }
            }
            if (OSManager.HibernateSupport() == 1)
            {
                OSManager.OsTerminal(s.OsShutdownMode == (int)OSShutdownMode.Shutdown);
            }
            else
            {
                OSManager.OsTerminal(true);
            }

        }

        /// <summary>
        /// Shuts down every redundant line, whatever the shutdown priority; like the other
        /// sequences it claims _shutdownStarted and warns the linked clients first.
        /// </summary>
        public static void ForceShutdownAllUPSs(ShutdownParameter s)
        {
            lock (_lock)
            {
                if (_shutdownStarted)
                {
                    return;
                }
                else
                {
                    _shutdownStarted = true;
                }
            }
            var roleManager = CommonDefine.RoleManagerInstance;
            if (roleManager.Enabled) roleManager.SendToAllClient(new CooperationData() { Event = Word.CooperationShutdownMessage });
            // Iterates all redundant instances without checking IsRedundancy. It neither cancels
            // the countdown timer nor hides the pause button.
            foreach (var instance in PowerAttendant.Models.UPSRedundant.Instances)
            {
                if (instance != null)
                {
                    StopUpsOutletABC(instance, s, 0);
                }
            }
            TaskManager.ExecuteTaskForShutdownTrigger();
            foreach (var instance in PowerAttendant.Models.UPSRedundant.Instances)
            {
                if (instance != null)
                {
                    StopUpsOutletABC(instance, s, 1);
                    UpsShutdownFunc(instance, s, UPSStopMode.Always);
                }
            }
            if (OSManager.HibernateSupport() == 1)
            {
                OSManager.OsTerminal(s.OsShutdownMode == (int)OSShutdownMode.Shutdown);
            }
            else
            {
                OSManager.OsTerminal(true);
            }
        }

        /// <summary>
        /// シャットダウン処理のための関数
        /// </summary>
        public static void UpsShutdownFunc(UPSInstance upsInstance, ShutdownParameter s, UpsShutdown.UPSStopMode mode, int scheduleTime = 0)
        {
            int shutdownTime;
            int res;

            // The UPS shutdown delay is the longest outlet time, so no outlet is cut early. For
            // A=60, B=120, C=90, maxIn is 120 and shutdownTime is 120.
            if (upsInstance.IsThreeConcent) // 3チャンネルタイプの場合はコンセント A, B, C のうち最長の時間を取る
            {
                var maxIn = s.ConcentATime >= s.ConcentBTime ? s.ConcentATime : s.ConcentBTime;
                shutdownTime = s.ConcentCTime >= maxIn ? s.ConcentCTime : maxIn;
            }
            else // 単端子、２端子は時間が1パターン
            {
                shutdownTime = s.SingleOutputTime;
            }
            // Always maps to a manual-reboot call, Schedule to a shutdown with a reboot time, and
            // Normal to a plain shutdown.
            if (mode == UpsShutdown.UPSStopMode.Always)
            {
                res = OmronUPSApi.ShutdownManualReboot(upsInstance._UPSHandle, shutdownTime);
            }
            else if (mode == UPSStopMode.Schedule)
            {
                res = OmronUPSApi.ShutdownAndReboot(upsInstance._UPSHandle, shutdownTime, scheduleTime);
            }
            else
            {
                res = OmronUPSApi.Shutdown(upsInstance._UPSHandle, shutdownTime);
            }
            // A nonzero result is only logged. The caller carries on with the rest of the
            // shutdown.
            if (res != 0)
            {
                CommonDefine.ConvertUPSErrorLog(res, "");
            }
        }

        /// <summary>
        /// 停電情報画面上の一時中断にてダイアログを表示します。一時中断ボタンを押下した時に処理します
        /// </summary>
        /// <param name="hide">true abandons the countdown; false pauses it for ShutdownContinue</param>
        public static void ShutdownWaitTimeInterrupt(bool hide = true, UPSInstance recovery = null)
        {
            lock (_lock)
            {
                // Acts only while a countdown timer exists, whether running or paused.
                if (_waitTimer != null)
                {
                    _waitTimer.Enabled = false;
                    _waitTimer.Dispose();
                    _waitTimer = null;
                    var im = IconManager.GetInstance();
                    if (hide)
                    {
                        // Abandon: clears the delay and manual flags so a new power-failure event
                        // can start a fresh countdown, and hides the countdown window.
                        _delayStarted = false;
                        _UPSManualShutdown = false;
                        CommonDefine.RoleManagerInstance.IsShutdowning = false;
                        _stopWatch.Stop();
                        // Keeps the remaining time current for the re-delay below. For example, a
                        // 300 s countdown abandoned after 100 s leaves 200 s.
                        _elapsedTime -= _stopWatch.Elapsed;
                        _stopWatch.Reset();
                        im.SendIconEvent(IconManager.IconEvent.HideText, "");
                        im.SendIconEvent(IconManager.IconEvent.HideTime, "");
                        im.SendIconEvent(IconManager.IconEvent.HideButton, "");
                        im.SendIconEvent(IconManager.IconEvent.HideIconWindow, "");
                    }
                    else
                    {
                        // Pause: the same subtraction runs, so a 300 s countdown paused after 120
                        // s leaves 180 s.
                        _stopWatch.Stop();
                        _elapsedTime -= _stopWatch.Elapsed;
                        // The new timer gets the remaining milliseconds (180000 in that example).
                        // It is created stopped and has no handler until ShutdownContinue attaches
                        // one.
                        _waitTimer = new Timer(_elapsedTime.TotalMilliseconds);
                        _stopWatch.Reset();
                        im.SendIconEvent(IconManager.IconEvent.EnableButton, (string)CommonDefine.Localizer[LocalizationDefine[Word.Continue]]);
                    }
                }
            }
            // This runs whether or not a timer was found above, using whatever remaining time
            // _elapsedTime last held.
            if (hide && recovery != null && delayingInstances != null)
            {
                if (delayingInstances.Contains(recovery))
                {
                    // The recovered UPS leaves the list. Every other UPS that still has an AC
                    // failure is given the remaining time as its own delay.
                    delayingInstances.Remove(recovery);
                }
                foreach (var ups in delayingInstances)
                {
                    if (ups._acFailHappened)
                    {
                        // The remaining time is passed in milliseconds, so 200 s becomes 200000.
                        ups.ShutdownUPSDelay((int)_elapsedTime.TotalMilliseconds);
                    }
                }
            }
        }
        /// <summary>
        /// Resumes a countdown paused by ShutdownWaitTimeInterrupt. Fresh parameters are read
        /// first, outside _lock.
        /// </summary>
        public static void ShutdownContinue()
        {
            ShutdownParameter s;
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (var _c = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    s = _c.ShutdownParameters.Where(sd => sd.Id == 1).Single().ShallowCopy();
                }
            }
            lock (_lock)
            {
                // A non-null but disabled timer means a paused countdown. A running or absent
                // timer makes this call do nothing.
                if (_waitTimer != null && !_waitTimer.Enabled)
                {
                    var im = IconManager.GetInstance();
                    string remain = string.Format("{0:00}:{1:00}:{2:00}", _elapsedTime.Hours, _elapsedTime.Minutes, _elapsedTime.Seconds);
                    im.SendIconEvent(IconManager.IconEvent.DisplayTime, remain);
                    im.SendIconEvent(IconManager.IconEvent.EnableButton, (string)CommonDefine.Localizer[LocalizationDefine[Word.Pause]]);
                    _waitTimer.Elapsed += (sender, e) =>
                    {
                        // On expiry, the shutdown uses the freshly read parameters and the current
                        // UPS list from GetShutdownUPSs, not the list of the original countdown.
                        WaitTimeEnd(s, UPSInstance.GetShutdownUPSs());
                    };
                    _waitTimer.Start();
                    // The stopwatch restarts from zero because the pause reset it, so the next
                    // pause subtracts only this new stretch.
                    _stopWatch.Start();
                }
            }
        }

        /// <summary>
        /// DB依存部分の主な集約関数
        /// </summary>
        public static int GetDbMaxTimeData()
        {
            // Returns the longest expected run time of the shutdown-trigger tasks, in the same
            // units as their StartDelay, Timeout and WaitTime fields.
            int time;
            // Delay part
            var smarttask = new List<SmartTaskData>();
            lock (MvcGARBEMEXContext.DbLock)
            {
                using (var _c = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
                {
                    smarttask = _c.SmartTaskDatas.Where(sm => sm.TriggerId == (int)TriggerType.Shutdown).ToList();
                }
            }
            if (smarttask.Count() > 0)
            {
                // Only the first task with an empty name is treated specially. It adds just its
                // StartDelay and is removed from the comparison, while any other unnamed entries
                // stay in it.
                var updelaySt = smarttask.Where(st => string.IsNullOrEmpty(st.Name)).FirstOrDefault();
                var updelay = 0;
                if (updelaySt != null)
                {
                    updelay = updelaySt.StartDelay;
                    smarttask.Remove(updelaySt);
                }
                if (smarttask.Count() > 0)
                {
                    // Picks the task with the largest total. With an unnamed delay of 10 and tasks
                    // totalling 35 (5+30+0) and 40 (0+20+20), the result is 40 + 10 = 50.
                    var maxTask = smarttask.OrderByDescending(s => s.StartDelay + s.Timeout + s.WaitTime).First();
                    time = maxTask.StartDelay + maxTask.Timeout + maxTask.WaitTime + updelay;
                }
                else
                {
                    time = updelay;
                }
            }
            else
            {
                // No shutdown-trigger tasks gives 0.
                time = 0;
            }
            return time;
        }

        private static void StopUpsOutletABC(UPSInstance instance, ShutdownParameter s, int stopTiming)
        {
            // Outlet A is stopped only when the instance reports it controllable, while B and C
            // depend only on their timing. Each outlet gets its own close time, and the API
            // results are discarded.
            if (instance.ConcentACouldControll && s.CloseConcentATiming == stopTiming)
            {
                int res = OmronUPSApi.StopOutputOfOutletA(instance._UPSHandle, s.ConcentATime);
            }
            if (s.CloseConcentBTiming == stopTiming)
            {
                int res = OmronUPSApi.StopOutputOfOutletB(instance._UPSHandle, s.ConcentBTime);
            }
            if (s.CloseConcentCTiming == stopTiming)
            {
                int res = OmronUPSApi.StopOutputOfOutletC(instance._UPSHandle, s.ConcentCTime);
            }
        }

        public static void UpdateDialog()
        {
        }
        /// <summary>
        /// Returns only the current running stretch since the last start or reset, not the total
        /// time counted down.
        /// </summary>
        public static TimeSpan GetElapsedTime()
        {
            return _stopWatch.Elapsed;
        }
        /// <summary>
        /// Stays true after the countdown expires, so it reports whether a countdown was started,
        /// not whether one is still running.
        /// </summary>
        public static bool IsDelaying()
        {
            return _delayStarted;
        }

        /// <summary>
        /// Selects which UPS shutdown call UpsShutdownFunc makes.
        /// </summary>
        public enum UPSStopMode { Normal, Always, Schedule };

        /// <summary>
        /// BeforeScript and AfterScript have the values 0 and 1, which StopUpsOutletABC compares
        /// with stopTiming.
        /// </summary>
        public enum ConcentCloseTiming { BeforeScript, AfterScript };

        public enum UpsShutdownMode { Normal, Backup }

        public static void ResumeFromHibernate()
        {
            // Only a machine that had started shutting down resets its state. Flags are cleared
            // without taking _lock.
            if (_shutdownStarted)
            {
                _delayStarted = false;
                _shutdownStarted = false;
                _UPSManualShutdown = false;
                // Clears delayInstances. The countdown time and stopwatch are left as they were.
                delayInstances.Clear();

                if (!PowerAttendant.Models.UPSRedundant.IsRedundancy)
                {
                    var instance = UPSInstance.GetUPSInstance();
                    if (instance != null)
                    {
                        Service.Logger.Logger.LoggingEvent(new EventLogger()
                        {
                            DateTime = DateTime.Now,
                            Category = LocalizationDefine[Word.UPS],
                            Data = "",
                            EventMessage = LocalizationDefine[Word.ReconnectByHibernation],
                            EventNum = Word.ReconnectByHibernation,
                            Level = Word.Information
                        });
                    }
                    // In a single-UPS setup, the UPS library is shut down and initialised again to
                    // reconnect after hibernation.
                    RoleManager.UPSLibFinish(true);
                    RoleManager.UPSLibInitial(true);
                }
                else if (PowerAttendant.Models.UPSRedundant.IsRedundancyStarted)
                {
                    Service.Logger.Logger.LoggingEvent(new EventLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = LocalizationDefine[Word.UPS],
                        Data = "",
                        EventMessage = LocalizationDefine[Word.ReconnectByHibernation],
                        EventNum = Word.ReconnectByHibernation,
                        Level = Word.Information
                    });
                    // In a redundant setup, the whole redundancy layer is torn down and started
                    // again.
                    PowerAttendant.Models.UPSRedundant.FinishRedundancy();
                    PowerAttendant.Models.UPSRedundant.InitialRedundancy();
                }
            }
        }

        public static void ExecuteTaskRecovery(PowerAttendant.Models.ExternalSetting es = null)
        {
            // AC-recovery tasks run only if no shutdown has begun. They and the optional external
            // program are started without waiting for them to finish.
            if (!_shutdownStarted)
            {
                Task.Run(() => Service.TaskManager.ExecuteTaskForTrigger(TriggerType.AcRecovery));
                if (es != null)
                {
                    // A null program path is passed as an empty string, and the timeout is cast to
                    // int.
                    Task.Run(() => LocalProcess.RunProcess(es.ProgramPath ?? "", (int)es.Timeout));
                }
            }
        }
    }
}
