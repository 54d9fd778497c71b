// Page scripts of Logger/Index: the log lists page by page (pages counted from 1), and the log settings.
async function load(id, url, fields) {
    const response = await fetch(url, { method: "POST", body: new URLSearchParams(fields), headers: { "X-Requested-With": "XMLHttpRequest" } });
    document.getElementById(id).innerHTML = await response.text();
}

const serial = () => document.getElementById("upsSerial")?.value ?? "";
const GetEventLog = page => load("eventLog", "/Logger/_EventView", { index: page - 1 });
const GetHistoryLog = page => load("historyLog", "/Logger/_HistoryView", { index: page - 1 });
const GetTaskLog = page => load("taskLog", "/Logger/_TaskView", { index: page - 1 });
const GetUPSDataLog = page => load("upsDataLog", "/Logger/_UPSDataView", { index: page - 1 });
const GetUPSSubDataLog = page => load("upsDataLog", "/Logger/_SubUPSDataView", { index: page - 1, serialNum: serial() });
const GetEBMLog = page => load("ebmLog", "/Logger/_EBMLogView", { index: page - 1 });
const GetSubEBMLog = page => load("ebmLog", "/Logger/_SubEBMLogView", { index: page - 1, serialNum: serial() });
const GetLogSetting = () => load("logSetting", "/Logger/_LogSetting", { index: 0 });

// Keeps only digits in a number field.
function preventNonNumericalInput(input) {
    input.value = input.value.replace(/[^0-9]/g, "");
}

// Shows the browser's reason in the field's tooltip when its value is out of range.
function ChangeTooltipMessage(input) {
    document.querySelector(input.dataset.tooltip).textContent = input.validationMessage;
}

async function ModifyLogSetting() {
    if (!document.getElementById("LogSettingForm").reportValidity()) return;
    showResult(await post("/Logger/ModifyLogSetting", {
        eventNum: value("EventNum"), historyNum: value("HistoryNum"), taskNum: value("TaskNum"),
        enableScriptLog: document.getElementById("ScriptEnabled").checked, upsDataWeek: value("Weeks"),
        normalInterval: value("NormalInterval"), onBatteryInterval: value("OnBatteryInterval"),
        ebmWeek: value("EBMWeeks"), ebmInterval: value("EBMInterval")
    }));
    GetLogSetting();
    GetHistoryLog(1);
}

GetEventLog(1);
GetHistoryLog(1);
GetTaskLog(1);
if (serial()) {
    GetUPSSubDataLog(1);
    GetSubEBMLog(1);
} else {
    GetUPSDataLog(1);
    GetEBMLog(1);
}
GetLogSetting();
