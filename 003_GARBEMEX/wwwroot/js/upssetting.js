// UPS settings, UPS control, serial connection and other settings: what the page buttons do.

// Reads again the part (the element with data-url) that holds the element, as the UPS has it now.
async function reloadPart(element) {
    const part = element.closest("[data-url]");
    part.innerHTML = await (await fetch(part.dataset.url)).text();
}

// Posts the value of one input (a checkbox posts whether it is checked) and shows the answer;
// a value the input's own limits refuse is not sent.
async function saveSetting(url, name, id) {
    const input = document.getElementById(id);
    if (!input.checkValidity()) return showResult({ message: input.validationMessage });
    showResult(await post(url, { [name]: input.type === "checkbox" ? input.checked : input.value }));
    await reloadPart(input);
}

async function control(url, fields, button) {
    showResult(await post(url, fields));
    await reloadPart(button);
}

// Connects the serial port; when another UPS connection is active (-3) the user confirms first.
async function connectCOM(button) {
    const com = document.getElementById("ConnectionType").value;
    let res = await post("/COMConnection/TryConnect", { com: com, confirm: true });
    if (res.result === -3 && confirm(button.dataset.confirm)) res = await post("/COMConnection/TryConnect", { com: com, confirm: false });
    showResult(res);
    await reloadPart(button);
}

// Shows the function test's progress that the server's hub pushes (SignalR JSON protocol on a WebSocket).
async function listenFunctionTest() {
    const texts = document.getElementById("selfDiagnosisBtn")?.dataset;
    if (!texts) return;
    const handlers = { FunctionTesting: texts.testing, FunctionTestFinished: texts.finished, FunctionTestCancel: texts.cancel };
    const negotiation = await (await fetch("/MessageHub/negotiate?negotiateVersion=1", { method: "POST" })).json();
    const socket = new WebSocket(location.origin.replace(/^http/, "ws") + "/MessageHub?id=" + negotiation.connectionToken);
    socket.onopen = () => socket.send('{"protocol":"json","version":1}\x1e');
    socket.onmessage = e => e.data.split("\x1e").filter(m => m).map(JSON.parse)
        .forEach(m => m.type === 1 && handlers[m.target] && showResult({ message: handlers[m.target] }));
    setInterval(() => socket.send('{"type":6}\x1e'), 15000);
}
