// Page scripts: the key exchange of sign-in and first-run setup, and the live header.
async function post(url, fields) {
    const response = await fetch(url, { method: "POST", body: new URLSearchParams(fields), headers: { "X-Requested-With": "XMLHttpRequest" } });
    return response.headers.get("Content-Type")?.includes("json") ? response.json() : { result: response.ok ? 0 : -1, message: response.statusText };
}

function showResult(res) {
    document.getElementById("message").innerHTML = res.message ?? "";
    return res.result === 0;
}

// Asks the server for a one-time public key and sends the texts encrypted with it (RSA-OAEP, SHA-1).
async function exchange(urlIndex, texts, fields) {
    const random = crypto.randomUUID();
    const key = await post("/Privilege/GetKey", { random: random, url: urlIndex });
    const der = Uint8Array.from(atob(key.key), c => c.charCodeAt(0));
    const publicKey = await crypto.subtle.importKey("spki", der, { name: "RSA-OAEP", hash: "SHA-1" }, false, ["encrypt"]);
    const form = { random: random, ...fields };
    for (const [name, text] of Object.entries(texts)) {
        const data = await crypto.subtle.encrypt({ name: "RSA-OAEP" }, publicKey, new TextEncoder().encode(text));
        form[name] = btoa(String.fromCharCode(...new Uint8Array(data)));
    }
    return post(key.url, form);
}

const value = id => document.getElementById(id).value;

// A new password holds a lower case letter, an upper case letter, a digit and a symbol, 8 to 32 in all,
// as the console asks, and its confirmation is the same.
function checkNewPassword(id, confirmId) {
    const input = document.getElementById(id), again = document.getElementById(confirmId);
    if (!/^(?=.*[a-z])(?=.*[A-Z])(?=.*([\W]|_))(?=.*[0-9]).{8,32}$/.test(input.value)) return showResult({ message: input.dataset.format });
    if (input.value !== again.value) return showResult({ message: again.dataset.notSame });
    return true;
}

async function initialize() {
    if (!checkNewPassword("password", "passwordConfirm")) return;
    const res = await exchange(0, { u: value("loginId"), p: value("password") }, { roleType: value("roleType") });
    if (showResult(res)) location.href = res.type;
}

async function login() {
    if (showResult(await exchange(1, { data1: value("loginId"), data2: value("password") }, {}))) location.reload();
}

async function logout() {
    await post("/Privilege/LogoutAct", {});
    location.href = "/";
}

// Reloads a part of the page from its partial view every 3 seconds.
function refresh(id, url) {
    const load = async () => document.getElementById(id).innerHTML = await (await fetch(url)).text();
    load();
    setInterval(load, 3000);
}

refresh("layoutHeader", "/Header/LayoutHeader");
