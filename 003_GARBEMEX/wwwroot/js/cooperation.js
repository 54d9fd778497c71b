// Cooperation page: the role tabs, each role's settings, its switch and its connection test.
function showTab(name) {
    for (const tab of ["primary", "secondary", "snmp"]) document.getElementById("pills-" + tab).hidden = tab !== name;
}

// The form fields each role's actions take; an empty SNMP port or community sends the shown default.
const cooperationFields = {
    Primary: () => ({ port: value("PrimaryPort") }),
    Secondary: () => ({ ip: value("SecondaryIPAddress"), port: value("SecondaryPort"), shutdownMode: value("ClientShutdownMode") }),
    SNMPClient: () => ({
        ip: value("IPAddress"), port: value("Port") || document.getElementById("Port").placeholder,
        com: value("Community") || document.getElementById("Community").placeholder,
        delayTime: value("snmpDelay"), shutdownMode: value("SNMPShutdownMode"),
    }),
};

async function modify(role) {
    if (showResult(await post("/Cooperation/Modify" + role, cooperationFields[role]()))) setTimeout(() => location.reload(), 1500);
}

// Enabling asks the server first: -4 (another role is set) and -3 (unsaved values) are confirmed by
// the user, then the values are saved and the role enabled.
async function switchRole(role, box) {
    let res;
    if (box.checked) {
        res = await post("/Cooperation/Enable" + role, { ...cooperationFields[role](), confirm: true, save: false });
        if ((res.result === -4 || res.result === -3) && confirm(res.message)) {
            res = await post("/Cooperation/Enable" + role, { ...cooperationFields[role](), confirm: false, save: true });
        }
    } else {
        res = await post("/Cooperation/Disable" + role, {});
    }
    if (showResult(res)) setTimeout(() => location.reload(), 1500);
    else box.checked = !box.checked;
}

async function tryConnect(role) {
    showResult(await post(role === "Secondary" ? "/Cooperation/TrySecondaryConnect" : "/Cooperation/TrySNMPConnect", cooperationFields[role]()));
}
