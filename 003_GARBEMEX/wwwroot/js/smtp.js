// Page functions of SMTP/Index: the mail server, its receivers and their events, the test mail.
let eventsRow = null;

function numberReceivers() {
    document.querySelectorAll("#receivers label[name=order]").forEach((label, i) => label.textContent = i + 1);
}

async function AddReceiver() {
    const body = document.createElement("tbody");
    Object.assign(body.dataset, { id: 0, type: 0, events: "{}" });
    body.innerHTML = await (await fetch("/SMTP/_NewReceiver", { method: "POST" })).text();
    document.getElementById("receivers").append(body);
    numberReceivers();
}

function SMTPDeleteLine(button) {
    button.closest("tbody").remove();
    numberReceivers();
}

// Events chosen by level show the level; events chosen one by one show the button of the events dialog.
function IndividualModeChange(select) {
    const row = select.closest("tr");
    row.querySelector("[name=EventLevel]").hidden = select.value === "1";
    row.querySelector("[name=OptionTargetButton]").hidden = select.value !== "1";
}

// Shows the browser's reason in the receiver's tooltip and in the page's message.
function ChangeTooltipMessageLocal(input) {
    input.nextElementSibling.textContent = input.validationMessage;
    document.getElementById("message").textContent = input.validationMessage;
}

document.addEventListener("click", event => {
    const button = event.target.closest("[data-bs-target='#eventsModal']");
    if (!button) return;
    eventsRow = button.closest("tbody");
    const events = JSON.parse(eventsRow.dataset.events);
    document.querySelectorAll("#eventsModal input").forEach(box =>
        box.checked = box.value.split(",").every(v => (events[box.dataset.list] ?? []).includes(Number(v))));
    document.getElementById("eventsModal").showModal();
});

function ApplyEvents() {
    const events = JSON.parse(eventsRow.dataset.events);
    document.querySelectorAll("#eventsModal input").forEach(box => events[box.dataset.list] = []);
    document.querySelectorAll("#eventsModal input:checked").forEach(box => events[box.dataset.list].push(...box.value.split(",").map(Number)));
    eventsRow.dataset.events = JSON.stringify(events);
}

// The server and its receivers as SMTPData, or null when a field is refused.
function smtpData() {
    const form = document.getElementById("smtpForm");
    const bad = [...form.querySelectorAll("input")].filter(input => !input.checkValidity());
    if (bad.length > 0) {
        if (bad[0].name !== "RecAddr") document.getElementById("message").textContent = bad[0].validationMessage;
        return null;
    }
    const field = name => form.elements[name].value;
    const data = { id: Number(field("id")), user: field("user"), password: field("password"), serverAddress: field("serverAddress"),
        port: Number(field("port")), encrytMethod: Number(field("encrytMethod")), timeout: Number(field("timeout")), title: field("title") };
    data.smtpDataInfos = [...form.querySelectorAll("#receivers tbody")].map(body => {
        const get = name => body.querySelector(`[name=${name}]`).value;
        return { receiverId: Number(body.dataset.id), smtpDataId: data.id, type: Number(body.dataset.type), receiverMailAddress: get("RecAddr"),
            receiverComment: get("comment"), eventSelection: Number(get("EventSelections")), level: Number(get("EventLevel")), ...JSON.parse(body.dataset.events) };
    });
    return data;
}

// SMTPData as form fields, the receivers and their event lists indexed as MVC binds them.
function asFields(data) {
    const fields = Object.entries(data).filter(([name]) => name !== "smtpDataInfos");
    data.smtpDataInfos.forEach((info, i) => Object.entries(info).forEach(([name, v]) => [].concat(v).forEach(x => fields.push([`SMTPDataInfos[${i}].${name}`, x]))));
    return fields;
}

async function SaveSMTP() {
    const data = smtpData();
    if (!data) return;
    const res = data.id === 0
        ? await (await fetch("/SMTP/CreateSMTPData", { method: "POST", body: JSON.stringify(data), headers: { "Content-Type": "application/json" } })).json()
        : await post("/SMTP/SaveSMTPData", asFields(data));
    if (showResult(res)) {
        document.getElementById("smtpView").innerHTML = await (await fetch("/SMTP/_CreateView")).text();
        numberReceivers();
    }
}

async function SendTestMail() {
    const data = smtpData();
    if (data) showResult(await post("/SMTP/_SendTestMail", asFields(data)));
}

numberReceivers();
