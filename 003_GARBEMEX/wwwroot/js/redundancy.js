// UPS redundancy page: single or redundant composition, the group's units and threshold, start and
// stop, and the unit the page monitors.

// Leaving a running composition asks first (-2); the page then shows the new composition.
async function enableRedundancy(enable) {
    let res = await post("/UPSRedundancy/EnableRedundancy", { enable: enable, forceDisconnect: false });
    if (res.result === -2 && confirm(res.message)) res = await post("/UPSRedundancy/EnableRedundancy", { enable: enable, forceDisconnect: true });
    showResult(res);
    setTimeout(() => location.reload(), 1500);
}

async function redundancyAction(url, fields) {
    if (showResult(await post(url, fields ?? {}))) location.reload();
}

// Adds a unit to the group being edited: a serial only once, at most four, all of one model.
function addUnit(serial, com, model) {
    const form = document.getElementById("RedundancyForm");
    const rows = [...form.querySelectorAll("tr[data-serial]")];
    const refused = rows.some(row => row.dataset.serial === serial) ? form.dataset.already
        : rows.length >= 4 ? form.dataset.max
        : rows.length > 0 && value("ModelName") !== model ? form.dataset.same : null;
    if (refused) return showResult({ message: refused });
    document.getElementById("ModelName").value = model;
    const row = document.getElementById("RedundantUnits").insertRow();
    row.dataset.serial = serial;
    row.dataset.com = com;
    for (const text of [serial, com, model]) row.insertCell().textContent = text;
    row.insertCell().innerHTML = `<button type="button" onclick="this.closest('tr').remove()">${form.dataset.remove}</button>`;
}

// A serial port's unit is looked for first: the answer carries its model (message) and serial (type).
// An empty port is not sent.
async function addCOM() {
    const input = document.getElementById("RedundantCOM");
    if (!input.checkValidity()) return showResult({ message: input.validationMessage });
    const com = input.value;
    const res = await post("/UPSRedundancy/FindUPSFromCOM", { com: com });
    if (res.result === 0) addUnit(res.type, com, res.message);
    else showResult(res);
}

async function saveRedundancy() {
    const form = document.getElementById("RedundancyForm");
    const rows = [...form.querySelectorAll("tr[data-serial]")];
    const threshold = document.getElementById("Threshold");
    if (rows.length < 2) return showResult({ message: form.dataset.need });
    if (!threshold.checkValidity() || +threshold.value > rows.length) return showResult({ message: form.dataset.threshold });
    const fields = new URLSearchParams({ TotalCount: rows.length, Threshold: threshold.value, ModelName: value("ModelName") });
    for (const row of rows) {
        fields.append("Serials", row.dataset.serial);
        fields.append("COMs", row.dataset.com);
    }
    if (showResult(await post("/UPSRedundancy/ModifyRedundancy", fields))) setTimeout(() => location.reload(), 1500);
}
