// Page scripts of Users/Index: password and login ID changes through the key exchange (urls 2 and 3).
// A change ends the session, so the page goes back to the sign-in.
function signInAgain(res) {
    if (showResult(res)) setTimeout(() => location.href = "/Top", 3000);
}

async function changePassword() {
    const input = document.getElementById("newPasswordConfirm");
    if (value("newPassword") !== input.value) {
        showResult({ message: input.dataset.notSame });
        return;
    }
    signInAgain(await exchange(2, { op: value("oldPassword"), p: value("newPassword") }, {}));
}

async function changeLogin() {
    signInAgain(await exchange(3, { u: value("newLoginId") }, {}));
}
