/*
 * Wraps the native UPS library entry points reached through UPSLibDefine as static methods that
 * hand back the library's int status, with 0 treated as success wherever a result has to be
 * unpacked. Most members pass their arguments straight through. The rest convert between managed
 * and native forms: bools become 1 or 0 and back, enums become ints and back, and managed strings
 * become NUL-terminated ASCII bytes. Library-allocated NUL-terminated strings or int arrays are
 * copied into string and int[] and then freed. OpenCOM produces the handle that the upsHandle
 * parameters take, and CloseCOM receives it back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GARBEMEX
{
    /// <summary>
    /// Every member is static and the class keeps no fields, so calls share no managed state. The
    /// nested structs are the only part whose shape matters beyond the signatures, because their
    /// field order and buffer lengths define what is exchanged with the library.
    /// </summary>
    public class OmronUPSApi
    {
        /// <summary>
        /// Takes a context pointer, an int event code and a data pointer and passes all three
        /// unchanged to EventDealHandle.EventDeal. Any interpretation of upsEvent or data happens
        /// there, not here.
        /// </summary>
        public static void EventCallback(IntPtr param, int upsEvent, IntPtr data)
        {
            EventDealHandle.EventDeal(param, upsEvent, data);
        }

        /// <summary>
        /// Forwards the callback delegate to the library's initialization entry and returns its
        /// status. This method stores no reference to the delegate, so keeping it reachable for as
        /// long as the native side may call it is left to the caller.
        /// </summary>
        public static int InitOmronUPSLib(UPSLibCallback cb)
        {
            return UPSLibDefine.InitOmronUPSLib(cb);
        }

        /// <summary>
        /// Filled by GetOperatingData. Each field is a fixed-length byte buffer carried inline in
        /// declaration order, with lengths 6, 5, 6, 5, 5, 4 and 5, so 36 bytes in all. Changing a
        /// length or reordering fields shifts every later field against the layout the other side
        /// reads or writes. The bytes are kept raw and any decoding is left to the caller.
        /// </summary>
        public struct UPSOperatingData
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] InputVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] InputFrequency;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] OutputVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] OutputFrequency;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] BatteryVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OutputLoad;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] InternalTemperature;
        }
        /// <summary>
        /// Holds the same seven buffers in the same order, followed by an int AcFail. The buffers
        /// total 36 bytes, which already ends on a 4-byte boundary, so AcFail sits at offset 36
        /// with no padding and the whole struct spans 40 bytes.
        /// </summary>
        public struct UPSOperatingDataFromLib
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] InputVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] InputFrequency;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] OutputVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] OutputFrequency;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] BatteryVoltage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] OutputLoad;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] InternalTemperature;
            public int AcFail;
        }
        /// <summary>
        /// Asks the library for an array of pointers plus its length and copies each pointer into
        /// upsList as an IntPtr. Only the outer array is freed here; the pointers it held are
        /// handed out unchanged and nothing they point to is released. A nonzero status gives a
        /// null list, and so does success with a count of 0.
        /// </summary>
        public static unsafe int GetUPSList(out List<IntPtr> upsList)
        {
            int ret;
            int pUPSListNum = 0;
            // Starts as null; the library writes the address of its array through &pUpsList.
            void** pUpsList = null;
            upsList =new List<IntPtr>();
            ret = UPSLibDefine.GetUPSList(&pUpsList, out pUPSListNum);
            // Both conditions are needed before indexing, so a successful call that reports no
            // devices lands in the else branch and the array pointer is left alone.
            if (0 == ret && pUPSListNum > 0)
            {
                for (var i = 0; i < pUPSListNum; ++i)
                {
                    // nint and IntPtr are the same type, so this cast only reinterprets the void*
                    // as a pointer-sized integer and copies no data.
                    upsList.Add((nint)(pUpsList[i]));
                }
                // NativeMemory.Free releases through the C runtime allocator, so the outer array
                // must come from an allocation that this allocator can release. It is freed only
                // after every entry has been copied out of it.
                NativeMemory.Free(pUpsList);
            }
            else
            {
                // Replaces the empty list created above, so callers test for null rather than for
                // Count == 0.
                upsList = null;
            }

            return ret;
        }

        /// <summary>
        /// Collects the port names the library reports. Each entry is read one byte at a time up to
        /// its NUL terminator and then decoded as ASCII; for example, bytes 'C','O','M','1',0 give
        /// "COM1". The whole list is then handed back to FreeCOMList instead of NativeMemory.Free.
        /// A nonzero status gives null, while success with zero entries gives an empty list.
        /// </summary>
        public static unsafe int GetCOMList(out List<string> comList)
        {
            var ret = -1;
            comList = new List<string>();
            byte** pComList;
            int pComListNum;
            // The list pointer and its count both come back through pointers to these locals;
            // neither is read unless ret is 0.
            ret = UPSLibDefine.GetCOMList(&pComList, &pComListNum);
            if (ret == 0)
            {
                for (var i = 0; i < pComListNum; ++i)
                {
                    int j = 0;
                    List<byte> bytelist = new List<byte>();
                    while (true)
                    {
                        // The NUL byte ends the name and is not copied, so each entry must be
                        // NUL-terminated for the loop to stop inside it.
                        if (*((byte*)pComList[i] + j) == '\0')
                        {
                            break;
                        }

                        bytelist.Add(*((byte*)pComList[i] + j));
                        j++;
                    }
                    // Encoding.ASCII turns any byte above 0x7F into '?', so only 7-bit names
                    // survive unchanged.
                    comList.Add(Encoding.ASCII.GetString(bytelist.ToArray()));
                }

                // Runs only on success and only after every name has been copied, because the loop
                // reads the strings out of this same list.
                UPSLibDefine.FreeCOMList(pComList);
            }
            else
            {
                comList = null;
            }

            return ret;
        }

        /// <summary>
        /// Builds a NUL-terminated ASCII copy of the port name, so "COM3" becomes the 5 bytes
        /// 'C','O','M','3',0. It then receives the device handle through the out parameter, and
        /// CloseCOM later takes that handle back.
        /// </summary>
        public static int OpenCOM(string comName, out IntPtr handle)
        {
            var ret = -1;
            List<byte> comNameBytelist = new List<byte>();
            // Encoding.ASCII.GetBytes turns any non-ASCII character into '?', so such a name
            // reaches the library altered.
            comNameBytelist.AddRange(Encoding.ASCII.GetBytes(comName));
            // The explicit 0 byte is the terminator; without it the library would get a byte array
            // with no end marker.
            comNameBytelist.Add(0);
            ret = UPSLibDefine.OpenCOM(comNameBytelist.ToArray(), out handle);
            return ret;
        }

        /// <summary>
        /// Passes only the handle and returns the status; this class starts no thread or loop of
        /// its own.
        /// </summary>
        public static int StartEventThreadForCOM(IntPtr upsHandle)
        {
            return UPSLibDefine.StartEventThreadForCOM(upsHandle);
        }

        /// <summary>
        /// Forwards the handle and returns the status; nothing here clears or tracks the caller's
        /// handle variable.
        /// </summary>
        public static int CloseCOM(IntPtr upsHandle)
        {
            return UPSLibDefine.CloseCOM(upsHandle);
        }

        /// <summary>
        /// The new struct exists only because of the out rule. It is overwritten by the out
        /// argument of the call, so its contents never reach the library, and the readings the
        /// caller sees are whatever UPSLibDefine.GetOperatingData writes.
        /// </summary>
        public static int GetOperatingData(IntPtr upsHandle, out UPSOperatingData upsData)
        {
            upsData = new UPSOperatingData();
            return UPSLibDefine.GetOperatingData(upsHandle, out upsData);
        }

        /// <summary>
        /// On status 0, the library's string pointer is copied into modelName and freed by
        /// UPSLibBytePointerDataDeal, so the raw pointer is dead afterwards. On any other status
        /// nothing is read or freed and modelName is null. The other string getters below follow
        /// this same pattern.
        /// </summary>
        public static unsafe int GetModelName(IntPtr upsHandle, out string modelName)
        {
            int ret;
            byte* pModelName;
            ret = UPSLibDefine.GetModelName(upsHandle, &pModelName);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pModelName, out modelName);
            }
            else
            {
                modelName = null;
            }

            return ret;
        }

        /// <summary>
        /// Uses the same pattern as GetModelName: on success the buffer is converted and freed, and
        /// on failure serialNumber is null and nothing is freed.
        /// </summary>
        public static unsafe int GetSerialNumber(IntPtr upsHandle, out string serialNumber)
        {
            byte* bSerialNumber;
            var ret = UPSLibDefine.GetSerialNumber(upsHandle, &bSerialNumber);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(bSerialNumber, out serialNumber);
            }
            else
            {
                serialNumber = null;
            }

            return ret;
        }

        /// <summary>
        /// The battery remaining capacity (in percent) of your UPS. Acquirable range: 0 to 100 (%)
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="batteryLevel"></param>
        /// <returns></returns>
        public static int GetCurrentBatteryLevel(IntPtr upsHandle, out int batteryLevel)
        {
            // batteryLevel is whatever the library writes; this wrapper does not check it against
            // 0 to 100.
            return UPSLibDefine.GetCurrentBatteryLevel(upsHandle, out batteryLevel);
        }

        /// <summary>
        /// Sets a backup time.
        /// The backup time is defined as the period from the time when AC supply stops (i.e., power failure occurs) to the time when the UPS stops its backup operation.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="backupTime"></param>
        /// <returns></returns>
        public static int SetBackupTime(IntPtr upsHandle, int backupTime)
        {
            // backupTime is passed unchanged and not clamped. The bounds the library accepts come
            // from GetBackupTimeSettingRange, so checking against them first is left to the
            // caller.
            return UPSLibDefine.SetBackupTime(upsHandle, backupTime);
        }

        /// <summary>
        /// Returns a backup time setting of your UPS.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="backupTime"></param>
        /// <returns></returns>
        public static int GetBackupTimeSetting(IntPtr upsHandle, out int backupTime)
        {
            return UPSLibDefine.GetBackupTimeSetting(upsHandle, out backupTime);
        }

        /// <summary>
        /// Returns values to the variables min and max.
        /// It is assigned the minimum value of a setting range that is taken by the API when the SetBackupTime function is called.
        /// It is assigned the maximum value of a setting range that is taken by the API when the SetBackupTime function is called.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetBackupTimeSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            // min and max come straight from the library in that order; the same applies to every
            // ...Range method below that returns two ints.
            return UPSLibDefine.GetBackupTimeSettingRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Sets the battery remaining capacity (in percent) at which your UPS can turn on.
        /// Acquirable range: 0 to 100 (%)
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int SetMinimumBatteryLevelForPowerOn(IntPtr upsHandle, int percent)
        {
            return UPSLibDefine.SetMinimumBatteryLevelForPowerOn(upsHandle,percent);
        }

        /// <summary>
        /// Returns the setting of the minimum battery remaining capacity level (unit: percent) at which the UPS can turn on.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int GetMinimumBatteryLevelForPowerOnSetting(IntPtr upsHandle, out int percent)
        {
            return UPSLibDefine.GetMinimumBatteryLevelForPowerOnSetting(upsHandle, out percent);
        }


        /// <summary>
        /// Pairs with SetMinimumBatteryLevelForPowerOn in the same way GetBackupTimeSettingRange
        /// pairs with SetBackupTime.
        /// </summary>
        public static int GetMinimumBatteryLevelForPowerOnSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetMinimumBatteryLevelForPowerOnSettingRange(upsHandle, out min, out max);
        }


        /// <summary>
        /// true becomes 1 and false becomes 0. Every bool setter in this class uses this same
        /// encoding.
        /// </summary>
        public static int SetEnableAutoPowerOn(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetEnableAutoPowerOn(upsHandle, enable ? 1 : 0);
        }

        /// <summary>
        /// The stored int is turned into a bool by BoolReturnCheck whatever the status. temp starts
        /// at 0, so if the library does not write it, enable comes out false. Only the return value
        /// tells a false setting apart from a failed read, and every bool getter below works the
        /// same way.
        /// </summary>
        public static int GetEnableAutoPowerOnSetting(IntPtr upsHandle, out bool enable)
        {
            var ret = -1;
            var temp = 0;
            ret = UPSLibDefine.GetEnableAutoPowerOnSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }



        /// <summary>
        /// Sets the battery remaining capacity (in percent) at which your UPS can go into alarm.
        /// Acquirable range: 0 to 50 (%)
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int SetBatteryLowDetectionLevel(IntPtr upsHandle, int percent)
        {
            // percent goes through unchanged; the documented 0 to 50 range is not enforced here.
            return UPSLibDefine.SetBatteryLowDetectionLevel(upsHandle, percent);
        }

        /// <summary>
        /// Returns the setting of the battery remaining capacity level (unit: percent) at which UPS can go into alarm.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int GetBatteryLowDetectionLevelSetting(IntPtr upsHandle, out int percent)
        {
            return UPSLibDefine.GetBatteryLowDetectionLevelSetting(upsHandle, out percent);
        }

        /// <summary>
        /// Returns values to the variables min and max.
        /// It is assigned the minimum value of a setting range that is taken by the API when the SetBatteryLowDetectionLevel function is called.
        /// It is assigned the maximum value of a setting range that is taken by the API when the SetBatteryLowDetectionLevel function is called.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetBatteryLowDetectionLevelSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            // Gives the bounds that apply to SetBatteryLowDetectionLevel, which does no clamping
            // of its own.
            return UPSLibDefine.GetBatteryLowDetectionLevelSettingRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Stops the power supply from Outlet A.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="delayTime"></param>
        /// <returns></returns>
        public static int StopOutputOfOutletA(IntPtr upsHandle, int delayTime)
        {
            // delayTime is passed through unchanged; GetStopOutputOfOutletARange returns the
            // library's min and max for it. Outlets B and C below repeat the same pairing, each
            // with its own entry point.
            return UPSLibDefine.StopOutputOfOutletA(upsHandle, delayTime);
        }

        public static int GetStopOutputOfOutletARange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetStopOutputOfOutletARange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Uses the same shape as the outlet A call, with outlet B's library entry.
        /// </summary>
        public static int StopOutputOfOutletB(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.StopOutputOfOutletB(upsHandle, delayTime);
        }

        public static int GetStopOutputOfOutletBRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetStopOutputOfOutletBRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Uses the same shape again, with outlet C's library entry.
        /// </summary>
        public static int StopOutputOfOutletC(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.StopOutputOfOutletC(upsHandle, delayTime);
        }

        public static int GetStopOutputOfOutletCRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetStopOutputOfOutletCRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Shuts your UPS down.
        /// Setting delay time value ranges depend on the version of the firmware.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="delayTime"></param>
        /// <returns></returns>
        public static int Shutdown(IntPtr upsHandle, int delayTime)
        {
            // delayTime is not range-checked here; ShutdownDelayTimeRange reports the library's
            // bounds.
            return UPSLibDefine.Shutdown(upsHandle, delayTime);
        }

        /// <summary>
        /// Takes a single delay, just as Shutdown does, but calls a separate library entry.
        /// </summary>
        public static int ShutdownManualReboot(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.ShutdownManualReboot(upsHandle, delayTime);
        }

        /// <summary>
        /// Both delays go to one library call in argument order, shutdownDelayTime first and
        /// rebootAfter second. ShutdownDelayTimeRange and ShutdownRebootTimeRange return the bounds
        /// for each of them.
        /// </summary>
        public static int ShutdownAndReboot(IntPtr upsHandle, int shutdownDelayTime, int rebootAfter)
        {
            return UPSLibDefine.ShutdownAndReboot(upsHandle, shutdownDelayTime, rebootAfter);
        }
        public static int ShutdownDelayTimeRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.ShutdownDelayTimeRange(upsHandle, out min, out max);
        }

        public static int ShutdownRebootTimeRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.ShutdownRebootTimeRange(upsHandle, out min, out max);
        }
        /// <summary>
        /// Takes only the handle, with no delay argument.
        /// </summary>
        public static int ShutdownCancel(IntPtr upsHandle)
        {
            return UPSLibDefine.ShutdownCancel(upsHandle);
        }

        /// <summary>
        /// Sets the buzzer mode.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int SetBuzzer(IntPtr upsHandle, BuzzerMode mode)
        {
            // The enum is sent as its numeric value, so BuzzerMode's values must equal the codes
            // the library expects. Renumbering the enum changes what is sent.
            return UPSLibDefine.SetBuzzer(upsHandle, (int)mode);
        }

        /// <summary>
        /// Returns a buzzer mode setting.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int GetBuzzerSetting(IntPtr upsHandle, out BuzzerMode mode)
        {
            int ret = -1;
            int temp;
            // temp is an out argument, so it always holds a value when the cast below runs.
            ret = UPSLibDefine.GetBuzzerSetting(upsHandle, out temp);
            // The cast happens whatever ret is. C# accepts any int in an enum cast, so a code the
            // enum does not name produces an unnamed BuzzerMode value instead of an error.
            mode = ((BuzzerMode)temp);
            return ret;
        }

        /// <summary>
        /// Receives a library-allocated int array and its length, copies and frees it through
        /// UPSLibIntPointerDataDeal, and casts each element to BuzzerMode. For example, a native
        /// array {0, 2} with num 2 becomes two BuzzerMode values carrying codes 0 and 2. Any
        /// nonzero status leaves the result null and frees nothing.
        /// </summary>
        public static unsafe int GetBuzzerSettingRange(IntPtr upsHandle, out BuzzerMode[] buzzerSettingRange)
        {
            int ret = 0;
            int* pMode;
            int num;
            // The array pointer and the count both come back through pointers to these locals and
            // are used only when ret is 0.
            ret = UPSLibDefine.GetBuzzerSettingRange(upsHandle, &pMode, &num);
            if (ret == 0)
            {
                int[] cmode;
                UPSLibIntPointerDataDeal(pMode, num, out cmode);
                if (cmode != null)
                {
                    // Array.ConvertAll builds a new BuzzerMode array of the same length, so the
                    // int array and the enum array share no storage.
                    buzzerSettingRange = Array.ConvertAll(cmode, value => (BuzzerMode)value);
                }
                else
                {
                    buzzerSettingRange = null;
                }
            }
            else
            {
                buzzerSettingRange = null;
            }

            return ret;
        }


        /// <summary>
        /// Sets a time (delay time) from the output of the parent outlet to the output of the child outlet.
        /// Setting ranges of the delay time vary depending on the version of firmware that your UPS has.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="delayTime"></param>
        /// <returns></returns>
        public static int SetParentOutputDelayTime(IntPtr upsHandle, int delayTime)
        {
            // delayTime passes through unchanged, and no check against
            // GetParentOutputDelayTimeSettingRange happens here.
            return UPSLibDefine.SetParentOutputDelayTime(upsHandle, delayTime);
        }

        /// <summary>
        /// Returns the setting of the time (delay time) to be set by guaranteeing a time (delay time) from the output of the parent outlet to the output of the child outlet.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="pDelayTime"></param>
        /// <returns></returns>
        public static int GetParentOutputDelayTimeSetting(IntPtr upsHandle, out int pDelayTime)
        {
            return UPSLibDefine.GetParentOutputDelayTimeSetting(upsHandle, out pDelayTime);
        }

        /// <summary>
        /// Returns values to the variables min and max.
        /// It is assigned the minimum value of a setting range that is taken by the API .
        /// It is assigned the maximum value of a setting range that is taken by the API.
        /// </summary>
        /// <param name="upsHandle"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetParentOutputDelayTimeSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetParentOutputDelayTimeSettingRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Outlets A, B and C each get a set, get and range trio for their output delay. The trios
        /// differ only in which library entry they call.
        /// </summary>
        public static int SetOutputDelayTimeOfOutletA(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.SetOutputDelayTimeOfOutletA(upsHandle, delayTime);
        }

        public static int GetOutputDelayTimeOfOutletASetting(IntPtr upsHandle, out int delayTime)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletASetting(upsHandle, out delayTime);

        }

        /// <summary>
        /// Gives the min and max for outlet A's delay, with no link to the value
        /// SetOutputDelayTimeOfOutletA last sent.
        /// </summary>
        public static int GetOutputDelayTimeOfOutletASettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletASettingRange(upsHandle, out min, out max);
        }

        public static int SetOutputDelayTimeOfOutletB(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.SetOutputDelayTimeOfOutletB(upsHandle, delayTime);
        }

        public static int GetOutputDelayTimeOfOutletBSetting(IntPtr upsHandle, out int delayTime)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletBSetting(upsHandle, out delayTime);

        }

        public static int GetOutputDelayTimeOfOutletBSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletBSettingRange(upsHandle, out min, out max);
        }

        public static int SetOutputDelayTimeOfOutletC(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.SetOutputDelayTimeOfOutletC(upsHandle, delayTime);
        }
        public static int GetOutputDelayTimeOfOutletCSetting(IntPtr upsHandle, out int delayTime)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletCSetting(upsHandle, out delayTime);
        }

        public static int GetOutputDelayTimeOfOutletCSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetOutputDelayTimeOfOutletCSettingRange(upsHandle, out min, out max);

        }

        /// <summary>
        /// Uses the same 1 or 0 encoding as the other bool setters. GetOutputOfOutletASetting reads
        /// back through one entry, while GetOutputStatusOfOutletA reads through a separate entry
        /// and is decoded the same way.
        /// </summary>
        public static int SetOutputOfOutletA(IntPtr upsHandle,bool enable)
        {
            return UPSLibDefine.SetOutputOfOutletA(upsHandle, enable ? 1 : 0);
        }

        public static int GetOutputOfOutletASetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputOfOutletASetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// BoolReturnCheck maps only 1 to true, so any other value written by this entry, such as
        /// 2, reads as false.
        /// </summary>
        public static int GetOutputStatusOfOutletA(IntPtr upsHandle, out bool status)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputStatusOfOutletA(upsHandle, out temp);
            BoolReturnCheck(temp, out status);
            return ret;
        }


        /// <summary>
        /// Outlet B copies outlet A's setter and two getters, each pointed at outlet B's entries.
        /// </summary>
        public static int SetOutputOfOutletB(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetOutputOfOutletB(upsHandle, enable ? 1 : 0);
        }

        public static int GetOutputOfOutletBSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputOfOutletBSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        public static int GetOutputStatusOfOutletB(IntPtr upsHandle, out bool status)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputStatusOfOutletB(upsHandle, out temp);
            BoolReturnCheck(temp, out status);
            return ret;
        }

        /// <summary>
        /// Outlet C repeats the same trio again with outlet C's entries.
        /// </summary>
        public static int SetOutputOfOutletC(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetOutputOfOutletC(upsHandle, enable ? 1 : 0);
        }

        public static int GetOutputOfOutletCSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputOfOutletCSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        public static int GetOutputStatusOfOutletC(IntPtr upsHandle, out bool status)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetOutputStatusOfOutletC(upsHandle, out temp);
            BoolReturnCheck(temp, out status);
            return ret;
        }

        /// <summary>
        /// Sends the flag as 1 or 0; GetFourWeekTestSetting decodes it back through
        /// BoolReturnCheck.
        /// </summary>
        public static int SetFourWeekTest(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetFourWeekTest(upsHandle, enable ? 1 : 0);
        }

        public static int GetFourWeekTestSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetFourWeekTestSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// Uses the same flag encoding as SetFourWeekTest, through the cold start entry.
        /// </summary>
        public static int SetColdStart(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetColdStart(upsHandle, enable ? 1 : 0);
        }

        public static int GetColdStartSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetColdStartSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// Stores a flag through its own entry; FunctionTest further down is a separate call that
        /// takes no flag.
        /// </summary>
        public static int SetFunctionTest(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetFunctionTest(upsHandle, enable ? 1 : 0);
        }

        public static int GetFunctionTestSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetFunctionTestSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// The enum goes over as its numeric value, just as BuzzerMode does in SetBuzzer.
        /// </summary>
        public static int SetAutoRebootModeForBS(IntPtr upsHandle, AutoRebootModeForBS mode)
        {
            return UPSLibDefine.SetAutoRebootModeForBS(upsHandle, (int)mode);
        }

        /// <summary>
        /// The result is cast back to AutoRebootModeForBS whatever the status, with the same
        /// unchecked cast as GetBuzzerSetting.
        /// </summary>
        public static int GetAutoRebootModeForBSSetting(IntPtr upsHandle, out AutoRebootModeForBS mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetAutoRebootModeForBSSetting(upsHandle, out temp);
            mode = ((AutoRebootModeForBS)temp);
            return ret;
        }

        /// <summary>
        /// year, month and day go as three separate ints with no validation here, so a month of 13
        /// passes through unchanged and only the library can accept or reject it.
        /// </summary>
        public static int SetDateOfUPSInstallation(IntPtr upsHandle, int year, int month, int day)
        {
            return UPSLibDefine.SetDateOfUPSInstallation(upsHandle, year, month, day);
        }

        /// <summary>
        /// The three out ints are filled by the library in year, month, day order, and nothing here
        /// combines them into a DateTime.
        /// </summary>
        public static int GetDateOfUPSInstallationSetting(IntPtr upsHandle, out int year, out int month, out int day)
        {
            return UPSLibDefine.GetDateOfUPSInstallationSetting(upsHandle, out year, out month, out day);
        }

        /// <summary>
        /// Takes the same three-int date form as SetDateOfUPSInstallation, through the battery
        /// replacement entry.
        /// </summary>
        public static int SetDateOfBatteryReplacement(IntPtr upsHandle, int year, int month, int day)
        {
            return UPSLibDefine.SetDateOfBatteryReplacement(upsHandle, year, month, day);
        }

        public static int GetDateOfBatteryReplacementSetting(IntPtr upsHandle, out int year, out int month, out int day)
        {
            return UPSLibDefine.GetDateOfBatteryReplacementSetting(upsHandle, out year, out month, out day);
        }

        /// <summary>
        /// Takes only the handle and returns the status; IsBeepBuzzerSupported further down is a
        /// separate query this method does not consult.
        /// </summary>
        public static int BeepBuzzer(IntPtr upsHandle)
        {
            return UPSLibDefine.BeepBuzzer(upsHandle);
        }

        public static int SetBSSignalGoIntoEffectTime(IntPtr upsHandle, int time)
        {
            return UPSLibDefine.SetBSSignalGoIntoEffectTime(upsHandle, time);
        }

        public static int GetBSSignalGoIntoEffectTimeSetting(IntPtr upsHandle, out int time)
        {
            return UPSLibDefine.GetBSSignalGoIntoEffectTimeSetting(upsHandle, out time);
        }

        /// <summary>
        /// Unlike the min and max range calls, this range is a list. The library returns an int
        /// array and its length, which UPSLibIntPointerDataDeal copies and frees. A length of 0
        /// gives an empty array rather than null, and a nonzero status gives null.
        /// </summary>
        public static unsafe int GetBSSignalGoIntoEffectTimeRange(IntPtr upsHandle, out int[] rangeOfBsArray)
        {
            int ret = -1;
            int* pRangeOfBS;
            int num;
            ret = UPSLibDefine.GetBSSignalGoIntoEffectTimeRange(upsHandle, &pRangeOfBS, &num);
            if (ret == 0)
            {
                UPSLibIntPointerDataDeal(pRangeOfBS, num, out rangeOfBsArray);
            }
            else
            {
                rangeOfBsArray = null;
            }

            return ret;
        }

        /// <summary>
        /// Forwards the delay unchanged; its bounds come from
        /// GetShutdownDelayTimeByBSSignalSettingRange.
        /// </summary>
        public static int SetShutdownDelayTimeByBSSignal(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.SetShutdownDelayTimeByBSSignal(upsHandle, delayTime);
        }

        public static int GetShutdownDelayTimeByBSSignalSetting(IntPtr upsHandle, out int delayTime)
        {
            return UPSLibDefine.GetShutdownDelayTimeByBSSignalSetting(upsHandle, out delayTime);
        }

        public static int GetShutdownDelayTimeByBSSignalSettingRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetShutdownDelayTimeByBSSignalSettingRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// Forwards the delay unchanged; GetBUSignalDelayTimeRange returns its min and max.
        /// </summary>
        public static int SetBUSignalDelayTimeAfterACFail(IntPtr upsHandle, int delayTime)
        {
            return UPSLibDefine.SetBUSignalDelayTimeAfterACFail(upsHandle, delayTime);
        }

        public static int GetBUSignalDelayTimeAfterACFailSetting(IntPtr upsHandle, out int delayTime)
        {
            return UPSLibDefine.GetBUSignalDelayTimeAfterACFailSetting(upsHandle, out delayTime);
        }

        public static int GetBUSignalDelayTimeRange(IntPtr upsHandle, out int min, out int max)
        {
            return UPSLibDefine.GetBUSignalDelayTimeRange(upsHandle, out min, out max);
        }

        /// <summary>
        /// The version comes back as library text and is copied and freed in the same way as the
        /// model name.
        /// </summary>
        public static unsafe int GetUPSFirmwareVersion(IntPtr upsHandle, out string upsFirmwareVersion)
        {
            int ret = -1;
            byte* pFirmwareVersion;
            ret = UPSLibDefine.GetUPSFirmwareVersion(upsHandle, &pFirmwareVersion);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pFirmwareVersion, out upsFirmwareVersion);
            }
            else
            {
                upsFirmwareVersion = null;
            }
            return ret;
        }

        /// <summary>
        /// minute is written by the library and passed through with no unit conversion.
        /// </summary>
        public static int GetEstimatedRunTime(IntPtr upsHandle, out int minute)
        {
            return UPSLibDefine.GetEstimatedRunTime(upsHandle, out minute);
        }

        /// <summary>
        /// The mode is sent as its int value, just as the other enum setters send theirs.
        /// </summary>
        public static int SetBSSignalAcceptableMode(IntPtr upsHandle, BSSignalAcceptableMode mode)
        {
            return UPSLibDefine.SetBSSignalAcceptableMode(upsHandle, (int)mode);
        }

        public static int GetBSSignalAcceptableModeSetting(IntPtr upsHandle, out BSSignalAcceptableMode mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetBSSignalAcceptableModeSetting(upsHandle, out temp);
            mode = ((BSSignalAcceptableMode)temp);
            return ret;
        }

        /// <summary>
        /// Takes only the handle, unlike SetFunctionTest, which sends a 1 or 0 flag through a
        /// different entry.
        /// </summary>
        public static int FunctionTest(IntPtr upsHandle)
        {
            return UPSLibDefine.FunctionTest(upsHandle);
        }

        /// <summary>
        /// count comes straight from the library; nothing here ties it to the unit index accepted
        /// by the two calls below.
        /// </summary>
        public static int GetBatteryUnitCount(IntPtr upsHandle, out int count)
        {
            return UPSLibDefine.GetBatteryUnitCount(upsHandle, out count);
        }

        /// <summary>
        /// unit is passed as given. The temperature comes back as text rather than a number and is
        /// freed after conversion on success; on failure it is null.
        /// </summary>
        public static unsafe int GetBatteryUnitTemperature(IntPtr upsHandle, int unit, out string temperature)
        {
            int ret = -1;
            byte* pTemperature;
            ret = UPSLibDefine.GetBatteryUnitTemperature(upsHandle, unit, &pTemperature);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pTemperature, out temperature);

            }
            else
            {
                temperature = null;
            }

            return ret;
        }

        /// <summary>
        /// Works like GetBatteryUnitTemperature, including the null result on failure and the
        /// freeing of the buffer on success.
        /// </summary>
        public static unsafe int GetBatteryUnitVoltage(IntPtr upsHandle, int unit, out string voltage)
        {
            int ret = -1;
            byte* pVoltage;
            ret = UPSLibDefine.GetBatteryUnitVoltage(upsHandle, unit, &pVoltage);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pVoltage, out voltage);

            }
            else
            {
                voltage = null;
            }

            return ret;
        }

        /// <summary>
        /// The life counter flags follow the usual pattern, with 1 or 0 on the way out and
        /// BoolReturnCheck on the way back.
        /// </summary>
        public static int SetBatteryLifeCounterEnable(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetBatteryLifeCounterEnable(upsHandle, enable ? 1 : 0);
        }

        public static int GetBatteryLifeCounterEnableSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetBatteryLifeCounterEnableSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        public static int SetUPSLifeCounterEnable(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetUPSLifeCounterEnable(upsHandle, enable ? 1 : 0);
        }

        public static int GetUPSLifeCounterEnableSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetUPSLifeCounterEnableSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// outputVoltage is sent unchanged. The accepted values are listed by
        /// GetOutputVoltageSettingRange rather than given as a min and max.
        /// </summary>
        public static int SetOutputVoltage(IntPtr upsHandle, int outputVoltage)
        {
            return UPSLibDefine.SetOutputVoltage(upsHandle, outputVoltage);
        }

        public static int GetOutputVoltageSetting(IntPtr upsHandle, out int outputVoltage)
        {
            return UPSLibDefine.GetOutputVoltageSetting(upsHandle, out outputVoltage);
        }

        /// <summary>
        /// Works like GetBSSignalGoIntoEffectTimeRange: it copies and frees a library int array on
        /// success and gives null on failure.
        /// </summary>
        public static unsafe int GetOutputVoltageSettingRange(IntPtr upsHandle, out int[] voltageRange)
        {
            int ret = -1;
            int* pOutputVoltage;
            int num;
            ret = UPSLibDefine.GetOutputVoltageSettingRange(upsHandle, &pOutputVoltage, &num);
            if (ret == 0)
            {
                UPSLibIntPointerDataDeal(pOutputVoltage, num, out voltageRange);
            }
            else
            {
                voltageRange = null;
            }

            return ret;
        }

        /// <summary>
        /// The sensitivity mode goes over as its int value.
        /// </summary>
        public static int SetSensitivity(IntPtr upsHandle, SensitivityMode mode)
        {
            return UPSLibDefine.SetSensitivity(upsHandle, (int)mode);
        }

        public static int GetSensitivitySetting(IntPtr upsHandle, out SensitivityMode mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetSensitivitySetting(upsHandle, out temp);
            mode = ((SensitivityMode)temp);
            return ret;
        }

        /// <summary>
        /// Mirrors GetBuzzerSettingRange: the int array is copied and freed, then each element is
        /// cast to SensitivityMode, so undefined codes stay unnamed enum values.
        /// </summary>
        public static unsafe int GetSensitivitySettingRange(IntPtr upsHandle, out SensitivityMode[] sensitivityRange)
        {
            int ret = 0;
            int* pMode;
            int num;
            ret = UPSLibDefine.GetSensitivitySettingRange(upsHandle, &pMode, &num);
            if (ret == 0)
            {
                int[] cmode;
                UPSLibIntPointerDataDeal(pMode, num, out cmode);
                if (cmode != null)
                {
                    sensitivityRange = Array.ConvertAll(cmode, value => (SensitivityMode)value);
                }
                else
                {
                    sensitivityRange = null;
                }
            }
            else
            {
                sensitivityRange = null;
            }
            return ret;
        }

        /// <summary>
        /// faultCode is the library's raw int, with no mapping to a message or enum here.
        /// </summary>
        public static int GetFaultCode(IntPtr upsHandle, out int faultCode)
        {
            return UPSLibDefine.GetFaultCode(upsHandle, out faultCode);
        }

        /// <summary>
        /// Sends the mode as an int; the getter below casts it back with no check.
        /// </summary>
        public static int SetFrequencySynchronousMode(IntPtr upsHandle, FrequencySynchronousMode mode)
        {
            return UPSLibDefine.SetFrequencySynchronousMode(upsHandle, (int)mode);
        }

        public static int GetFrequencySynchronousModeSetting(IntPtr upsHandle, out FrequencySynchronousMode mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetFrequencySynchronousModeSetting(upsHandle, out temp);
            mode = ((FrequencySynchronousMode)temp);
            return ret;
        }

        /// <summary>
        /// Sends the flag as 1 or 0. This class has no getter that reads it back.
        /// </summary>
        public static int ForcingBatteryMode(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.ForcingBatteryMode(upsHandle, enable ? 1 : 0);
        }

        /// <summary>
        /// Sends the transfer sensitivity as its int value; GetTransferSensitivitySetting casts it
        /// back.
        /// </summary>
        public static int SetTransferSensitivity(IntPtr upsHandle, TransferSensitivityMode mode)
        {
            return UPSLibDefine.SetTransferSensitivity(upsHandle, (int)mode);
        }

        public static int GetTransferSensitivitySetting(IntPtr upsHandle, out TransferSensitivityMode mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetTransferSensitivitySetting(upsHandle, out temp);
            mode = ((TransferSensitivityMode)temp);
            return ret;
        }

        /// <summary>
        /// The BMS and DC-DC start flags follow the same set and get pattern as the other bool
        /// pairs.
        /// </summary>
        public static int SetBMSFunction(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetBMSFunction(upsHandle, enable ? 1 : 0);
        }

        public static int GetBMSFunctionSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetBMSFunctionSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        public static int SetDCDCStart(IntPtr upsHandle, bool enable)
        {
            return UPSLibDefine.SetDCDCStart(upsHandle, enable ? 1 : 0);
        }

        public static int GetDCDCStartSetting(IntPtr upsHandle, out bool enable)
        {
            int ret = -1;
            int temp = 0;
            ret = UPSLibDefine.GetDCDCStartSetting(upsHandle, out temp);
            BoolReturnCheck(temp, out enable);
            return ret;
        }

        /// <summary>
        /// The language goes over as its enum's numeric value, so LCDLanguage values must match the
        /// library's codes.
        /// </summary>
        public static int SetLCDLanguage(IntPtr upsHandle, LCDLanguage language)
        {
            return UPSLibDefine.SetLCDLanguage(upsHandle, (int)language);
        }

        public static int GetLCDLanguageSetting(IntPtr upsHandle, out LCDLanguage language)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetLCDLanguageSetting(upsHandle, out temp);
            language = (LCDLanguage)temp;
            return ret;
        }

        /// <summary>
        /// Sends the auto-off mode as an int, and GetLCDAutoOffSetting casts it back unchecked.
        /// </summary>
        public static int SetLCDAutoOff(IntPtr upsHandle, LCDAutoOffMode mode)
        {
            return UPSLibDefine.SetLCDAutoOff(upsHandle, (int)mode);
        }

        public static int GetLCDAutoOffSetting(IntPtr upsHandle, out LCDAutoOffMode mode)
        {
            int ret = -1;
            int temp;
            ret = UPSLibDefine.GetLCDAutoOffSetting(upsHandle, out temp);
            mode = ((LCDAutoOffMode)temp);
            return ret;
        }

        /// <summary>
        /// Returns one raw int per outlet without the bool decoding used by the single-outlet
        /// getters, so callers see the library's codes exactly as written.
        /// </summary>
        public static int GetAllOutletsStatus(IntPtr upsHandle, out int A, out int B, out int C)
        {
            return UPSLibDefine.GetAllOutletsStatus(upsHandle, out A, out B, out C);
        }

        /// <summary>
        /// Uses the same three raw ints as GetAllOutletsStatus, but through the setting entry.
        /// </summary>
        public static int GetAllOutletsSetting(IntPtr upsHandle, out int A, out int B, out int C)
        {
            return UPSLibDefine.GetAllOutletsSetting(upsHandle, out A, out B, out C);
        }

        /// <summary>
        /// Gives one delay per outlet in A, B, C order, read in a single call instead of the three
        /// per-outlet getters.
        /// </summary>
        public static int GetAllOutletsOutputDelayTime(IntPtr upsHandle, out int A, out int B, out int C)
        {
            return UPSLibDefine.GetAllOutletsOutputDelayTime(upsHandle, out A, out B, out C);
        }

        /// <summary>
        /// The capability queries from here on leave their answer as a raw int in result, separate
        /// from the status return, and do not turn it into a bool.
        /// </summary>
        public static int IsMultiOutlet(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsMultiOutlet(upsHandle, out result);
        }

        public static int IsControllableA(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsControllableA(upsHandle, out result);
        }

        public static int IsFrequencySupported(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsFrequencySupported(upsHandle, out result);
        }

        public static int IsNotSupportODOS(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsNotSupportODOS(upsHandle, out result);
        }

        public static int IsBeepBuzzerSupported(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsBeepBuzzerSupported(upsHandle, out result);
        }

        public static int IsDoFunctionTestSupported(IntPtr upsHandle, out int result)
        {
            return UPSLibDefine.IsDoFunctionTestSupported(upsHandle, out result);
        }

        public static int GetRatedVoltage(IntPtr upsHandle, out int ratedVoltage)
        {
            return UPSLibDefine.GetRatedVoltage(upsHandle, out ratedVoltage);
        }
        /// <summary>
        /// Holds four consecutive ints, so 16 bytes, in the order UPS, EBM1, EBM2, EBM3. The field
        /// order fixes which value lands in which field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct TraceAbility
        {
            public int UPS;
            public int EBM1;
            public int EBM2;
            public int EBM3;
        }
        /// <summary>
        /// Passed by ref, so the caller's struct goes in and is written back in place; a caller
        /// must initialize it first, for example with default.
        /// </summary>
        public static int GetOutputStatusOfTraceAbility(IntPtr upsHandle, ref TraceAbility traceAbility)
        {
            return UPSLibDefine.GetOutputStatusOfTraceAbility(upsHandle, ref traceAbility);
        }

        /// <summary>
        /// The three EBM serial number getters differ only in the library entry they call. Each
        /// copies and frees the returned string on success and gives null on failure.
        /// </summary>
        public static unsafe int GetEBM1SerialNumber(IntPtr upsHandle, out string serialNumer)
        {
            int ret = -1;
            byte* pSerialNumber;
            ret = UPSLibDefine.GetEBM1SerialNumber(upsHandle, &pSerialNumber);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pSerialNumber, out serialNumer);
            }
            else
            {
                serialNumer = null;
            }

            return ret;
        }

        public static unsafe int GetEBM2SerialNumber(IntPtr upsHandle, out string serialNumer)
        {
            int ret = -1;
            byte* pSerialNumber;
            ret = UPSLibDefine.GetEBM2SerialNumber(upsHandle, &pSerialNumber);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pSerialNumber, out serialNumer);
            }
            else
            {
                serialNumer = null;
            }

            return ret;
        }

        public static unsafe int GetEBM3SerialNumber(IntPtr upsHandle, out string serialNumer)
        {
            int ret = -1;
            byte* pSerialNumber;
            ret = UPSLibDefine.GetEBM3SerialNumber(upsHandle, &pSerialNumber);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pSerialNumber, out serialNumer);
            }
            else
            {
                serialNumer = null;
            }

            return ret;
        }

        /// <summary>
        /// The EBM firmware version getters follow the same copy, free and null-on-failure pattern
        /// as the serial number getters above.
        /// </summary>
        public static unsafe int GetEBM1FirmwareVersion(IntPtr upsHandle, out string firmwareVersion)
        {
            int ret = -1;
            byte* pFirmwareVersion;
            ret = UPSLibDefine.GetEBM1FirmwareVersion(upsHandle, &pFirmwareVersion);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pFirmwareVersion, out firmwareVersion);
            }
            else
            {
                firmwareVersion = null;
            }

            return ret;
        }

        public static unsafe int GetEBM2FirmwareVersion(IntPtr upsHandle, out string firmwareVersion)
        {
            int ret = -1;
            byte* pFirmwareVersion;
            ret = UPSLibDefine.GetEBM2FirmwareVersion(upsHandle, &pFirmwareVersion);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pFirmwareVersion, out firmwareVersion);
            }
            else
            {
                firmwareVersion = null;
            }

            return ret;
        }

        public static unsafe int GetEBM3FirmwareVersion(IntPtr upsHandle, out string firmwareVersion)
        {
            int ret = -1;
            byte* pFirmwareVersion;
            ret = UPSLibDefine.GetEBM3FirmwareVersion(upsHandle, &pFirmwareVersion);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(pFirmwareVersion, out firmwareVersion);
            }
            else
            {
                firmwareVersion = null;
            }

            return ret;
        }
        /// <summary>
        /// Holds two 8-byte buffers back to back, 16 bytes in all, with MaxTemperature first. The
        /// temperatures stay raw bytes and any decoding is left to the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EBMTemperature
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] MaxTemperature;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] HeatSinkTemperature;
        }

        /// <summary>
        /// Passed by ref like TraceAbility. The same struct type serves EBM1, EBM2 and EBM3, and
        /// only the library entry changes.
        /// </summary>
        public static int GetEBM1Temperature(IntPtr pUpsHandle, ref EBMTemperature temperature)
        {
            return UPSLibDefine.GetEBM1Temperature(pUpsHandle, ref temperature);
        }

        public static int GetEBM2Temperature(IntPtr pUpsHandle, ref EBMTemperature temperature)
        {
            return UPSLibDefine.GetEBM2Temperature(pUpsHandle, ref temperature);
        }

        public static int GetEBM3Temperature(IntPtr pUpsHandle, ref EBMTemperature temperature)
        {
            return UPSLibDefine.GetEBM3Temperature(pUpsHandle, ref temperature);
        }

        /// <summary>
        /// Appends a NUL char to cmd before encoding it as ASCII, so "XY" becomes the bytes
        /// 'X','Y',0. On success the reply is copied and freed like the other strings. Unlike them,
        /// failure gives string.Empty rather than null, so callers cannot tell an empty reply from
        /// a failure without ret.
        /// </summary>
        public static unsafe int SendCommand(IntPtr upsHandle, string cmd, out string response)
        {
            int ret = -1;
            byte* Cresponse;
            // "\x00" is a C# hex escape. It yields a single char 0 here because nothing follows
            // the two zeros, and that char encodes to the terminating 0 byte.
            ret = UPSLibDefine.SendCommand(upsHandle, Encoding.ASCII.GetBytes(cmd + "\x00"), &Cresponse);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(Cresponse, out response);
            }
            else
            {
                response = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Takes no handle and returns nothing, so any status from the library is not surfaced.
        /// </summary>
        public static void FinishOmronUPSLib()
        {
            UPSLibDefine.FinishOmronUPSLib();
        }

        /// <summary>
        /// Only 1 maps to true; 0, 2 and -1 all map to false. Every bool getter in this class
        /// relies on this strict decoding.
        /// </summary>
        public static void BoolReturnCheck(int temp, out bool enable)
        {
            if (temp == 1)
            {
                enable = true;
            }
            else
            {
                enable = false;
            }
        }
        /// <summary>
        /// Deal with byte* pointer return *
        /// </summary>
        /// <param name="data"></param>
        /// <param name="outputMessage"></param>

        public static unsafe void UPSLibBytePointerDataDeal(byte* data, out string outputMessage)
        {
            // Walks the buffer one byte at a time until the first 0 byte, which is not copied. For
            // example, 'O','K',0 gives "OK", and a buffer whose first byte is 0 gives an empty
            // string. data must be non-null, since the first read dereferences it.
            int index = 0;
            List<byte> byteList = new List<byte>();
            while (true)
            {
                if (((byte*)data)[index] == '\0')
                {
                    break;
                }

                byteList.Add(((byte*)data)[index]);
                index++;
            }

            // ASCII decoding replaces any byte above 0x7F with '?'.
            outputMessage = Encoding.ASCII.GetString(byteList.ToArray());
            // The buffer is freed after decoding, so every caller must treat its pointer as dead
            // once this returns and must not free it again. The buffer must come from an
            // allocation that NativeMemory.Free can release.
            NativeMemory.Free((void*)data);
        }



        /// <summary>
        /// Deal with int* pointer return
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <param name="outputData"></param>
        public static unsafe void UPSLibIntPointerDataDeal(int* data, int count, out int[] outputData)
        {
            // count sets the array length. A count of 0 gives an empty array, and the buffer is
            // still freed. A negative count makes new int[count] throw OverflowException before
            // anything is freed.
            outputData = new int[count];
            for (int i = 0; i < count; i++)
            {
                // Copies element by element, so outputData owns its values once the native buffer
                // is released below.
                outputData[i] = ((int*)data)[i];
            }

            // Freed only after the copy, because the loop reads from this buffer.
            NativeMemory.Free((void*)data);
        }

        /// <summary>
        /// Enumerate the UPSs connected by USB.
        /// </summary>
        /// <param name="serialNums"></param>
        /// <param name="modelNames"></param>
        /// <param name="count"></param>
        public static unsafe void EnumerateUPSByUSB(out List<string> serialNums, out List<string> modelNames, out int count)
        {
            // In C# a pointer type in a declaration applies to every declarator, so both
            // pSerialNum and pModelName are byte**.
            byte** pSerialNum, pModelName;
            UPSLibDefine.EnumerateUPSByUSB(&pSerialNum, &pModelName, out count);
            // count alone decides what happens next. With a count of 0 or less, both lists are
            // null and neither native array is read or freed.
            if (count > 0)
            {
                serialNums = new List<string>();
                modelNames = new List<string>();
                // Entries are added in pairs, so index i in serialNums and index i in modelNames
                // both come from index i of the two native arrays.
                for (int i = 0; i < count; ++i)
                {
                    var bSerialNums = new List<byte>();
                    var bModelNames = new List<byte>();

                    var index = 0;
                    while (true)
                    {
                        // Both inner loops stop at the first 0 byte and do not copy it, just as
                        // UPSLibBytePointerDataDeal does.
                        if (*((byte*)pSerialNum[i] + index) == '\0')
                        {
                            break;
                        }

                        bSerialNums.Add(*((byte*)pSerialNum[i] + index));
                        index++;
                    }

                    index = 0;
                    while (true)
                    {
                        if (*((byte*)pModelName[i] + index) == '\0')
                        {
                            break;
                        }

                        bModelNames.Add(*((byte*)pModelName[i] + index));
                        index++;
                    }

                    serialNums.Add(Encoding.ASCII.GetString(bSerialNums.ToArray()));
                    modelNames.Add(Encoding.ASCII.GetString(bModelNames.ToArray()));

                    // Each string is freed right after it is decoded, and the two outer arrays
                    // only after the loop, since the loop still indexes them.
                    NativeMemory.Free(pSerialNum[i]);
                    NativeMemory.Free(pModelName[i]);
                }

                NativeMemory.Free(pSerialNum);
                NativeMemory.Free(pModelName);
            }
            else
            {
                serialNums = null;
                modelNames = null;
            }

        }

        /// <summary>
        /// Sends the port name NUL-terminated, just as OpenCOM does. On success the serial number
        /// and then the model name are each copied and freed. On failure both outs are null and
        /// nothing is freed.
        /// </summary>
        public static unsafe int DetectUPSByCOM(string comName, out string serialNum, out string modelName)
        {
            int ret = -1;
            byte* bSerialNum;
            byte* bModelName;
            List<byte> comNameBytelist = new List<byte>();
            comNameBytelist.AddRange(Encoding.ASCII.GetBytes(comName));
            comNameBytelist.Add(0);
            ret = UPSLibDefine.DetectUPSByCOM(comNameBytelist.ToArray(), &bSerialNum, &bModelName);
            if (ret == 0)
            {
                UPSLibBytePointerDataDeal(bSerialNum, out serialNum);
                UPSLibBytePointerDataDeal(bModelName, out modelName);
            }
            else
            {
                serialNum = null;
                modelName = null;
            }

            return ret;
        }



    }
}
