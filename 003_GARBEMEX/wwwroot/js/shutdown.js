// Page functions of the shutdown settings: the details form, the abnormal-shutdown options
// (called by the compiled ShutdownOptions view) and the immediate shutdown.
const el = id => document.getElementById(id);
const upsBodyOptions = ["UPSFaultDetect", "BatteryDisconnect", "Overload", "OutputVoltageOver", "OutputVoltageLow",
    "OutputShortAbnormal", "DCBusVoltageAbnormal", "TransformerAbnormal", "OverTemperature", "FanAbnormal"];
const batteryOptions = ["BatteryFault", "BatteryReplaceWarning", "BatteryPacketMisconnection", "BatteryOverCharge", "BatteryUnderCharge",
    "BMSOverCurrent", "BMSInternalError", "ChargerFail", "BMSCellOverVoltage", "BMSCellUnderVoltage"];
// The extended battery options as the form names them; the page's ids say BMSInternalError.
const ebmOptions = ["ConnectionError", "EBMInternalError", "BatteryReplaceWarning", "EBMCellOverTemperature", "EBMCellUnderTemperature",
    "BatteryCellOverVoltage", "BatteryCellUnderVoltage", "EBMOverCurrent", "HeatSinkOverTemperature"];
const ebmIds = n => ebmOptions.map(name => "EV" + n + name.replace("EBMInternalError", "BMSInternalError"));

// Refuses the first input out of its range, with its label and the browser's message.
function invalid(ids) {
    for (const id of ids) {
        const input = el(id);
        if (input && !input.checkValidity()) {
            el("message").textContent = input.labels[0].firstChild.textContent.trim() + ": " + input.validationMessage;
            return true;
        }
    }
    return false;
}

async function ShutdownDetailsSave() {
    if (el("BackupRadio").checked) {
        const countdown = el("mode2Radio2").checked;
        if (countdown && invalid(["BackupTime"])) return;
        showResult(await post("/Shutdown/SaveBackupData", { Id: 1, UpsShutdownMode: 1, BackupTime: countdown ? value("BackupTime") : 0 }));
        return;
    }
    const three = el("SingleOutputTime") == null;
    const outputs = three ? ["ConcentATime", "ConcentBTime", "ConcentCTime"] : ["SingleOutputTime"];
    if (invalid(["WaitTime", "ExpectedTime", ...outputs])) return;
    const fields = { Id: 1, UpsShutdownMode: 0, OsShutdownMode: el("ShutdownModeSelect")?.value ?? 0, WaitTime: value("WaitTime"), OsShutdownExpectationTime: value("ExpectedTime") };
    const others = three ? ["CloseConcentATiming", "CloseConcentBTiming", "CloseConcentCTiming", "AComments", "BComments", "CComments"] : ["SingleComments"];
    for (const id of [...outputs, ...others]) fields[id] = value(id);
    showResult(await post(three ? "/Shutdown/SaveThreeConcentMode1Data" : "/Shutdown/SaveOneConcentMode1Data", fields));
}

async function ShutdownOptionsSave() {
    const fields = {};
    for (const id of ["BatteryLow", ...upsBodyOptions, ...batteryOptions]) fields[id] = el(id).checked;
    if (el("EV1ConnectionError")) {
        for (const n of [1, 2, 3]) ebmIds(n).forEach((id, i) => fields["EV" + n + ebmOptions[i]] = el(id).checked);
    }
    showResult(await post("/Shutdown/SaveShutdownOption", fields));
}

function selectAll(box, ids) {
    for (const id of ids) el(id).checked = el(box).checked;
}
const UpsBodySelectAll = () => selectAll("UpsBody", upsBodyOptions);
const UpsBodyBatterySelectAll = () => selectAll("UpsBodyBattery", batteryOptions);
const EV1SelectAll = () => selectAll("EV1AbnormalSelectAll", ebmIds(1));
const EV2SelectAll = () => selectAll("EV2AbnormalSelectAll", ebmIds(2));
const EV3SelectAll = () => selectAll("EV3AbnormalSelectAll", ebmIds(3));

async function ShutdownImmediately() {
    if (invalid(["ImmediateWaitTime"]) || !confirm(el("ImmediateShutdownBtn").dataset.confirm)) return;
    showResult(await post("/Shutdown/ShutdownImmediately", { waitTime: value("ImmediateWaitTime") }));
}
