// Page functions of the schedules: the list, the creator/editor form, delete.
async function loadScheduleForm(url) {
    const response = await fetch(url);
    if (response.ok) {
        document.getElementById("scheduleForm").innerHTML = await response.text();
    } else {
        showResult(JSON.parse(await response.text()));
    }
}

async function reloadScheduleList() {
    document.getElementById("scheduleList").innerHTML = await (await fetch("/Scheduler/_ListView")).text();
}

// Creates the schedule when its id is 0, otherwise modifies it (JSON body, as the actions bind it).
async function saveSchedule() {
    const form = document.getElementById("scheduleEditor");
    const bad = [...form.querySelectorAll("input")].find(input => !input.checkValidity());
    if (bad) {
        document.getElementById("message").textContent = bad.labels[0].firstChild.textContent.trim() + ": " + bad.validationMessage;
        return;
    }
    const schedule = {
        id: Number(value("scheduleId")), title: value("scheduleTitle"), startDay: value("startDay"), startTime: value("startTime"),
        pattern: Number(value("pattern")), weekdays: [...form.querySelectorAll("input[name=weekday]:checked")].map(input => Number(input.value)),
        monthday: Number(value("monthDay")), doLastDay: document.getElementById("doLastDay").checked, action: Number(value("action")),
        upsStop: document.getElementById("upsStop").checked, upsStopPattern: Number(form.querySelector("input[name=upsStopPattern]:checked").value),
        duration: Number(value("duration"))
    };
    const response = await fetch(schedule.id === 0 ? "/Scheduler/CreateSchedule" : "/Scheduler/ModifySchedule", {
        method: "POST", body: JSON.stringify(schedule), headers: { "Content-Type": "application/json", "X-Requested-With": "XMLHttpRequest" }
    });
    const res = response.headers.get("Content-Type")?.includes("json") ? await response.json() : { result: -1, message: response.statusText };
    if (showResult(res)) {
        document.getElementById("scheduleForm").innerHTML = "";
        reloadScheduleList();
    }
}

// A new start day ticks its weekday, as the server answers it.
async function startDayChanged() {
    const res = await post("/Scheduler/CheckDateOfWeek", { date: value("startDay"), dateChange: true });
    if (res.result >= 0) document.querySelector(`input[name=weekday][value="${res.result}"]`).checked = true;
}

// The server refuses unticking the start day's weekday (-1 with its message); the day stays ticked.
async function weekDayChanged(box) {
    if (box.checked) return;
    if (!showResult(await post("/Scheduler/CheckDateOfWeek", { date: value("startDay"), weekDay: box.value, dateChange: false }))) box.checked = true;
}

async function deleteSchedule(id, question) {
    if (!confirm(question)) return;
    if (showResult(await post("/Scheduler/DeleteSchedule", { id: id }))) reloadScheduleList();
}
