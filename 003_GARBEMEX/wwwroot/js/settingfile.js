// Page script of SettingFile/Index: uploads the chosen settings file (the export is a plain link).
async function importSettingFile() {
    const form = new FormData();
    form.append("file", document.getElementById("file").files[0]);
    const response = await fetch("/SettingFile/ImportSettingFile", { method: "POST", body: form, headers: { "X-Requested-With": "XMLHttpRequest" } });
    showResult(response.ok ? await response.json() : { result: -1, message: response.statusText });
}
