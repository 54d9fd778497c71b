// Page scripts of Users/Index: password and login ID changes through the key exchange (urls 2 and 3).
// A change ends the session, so the page goes back to the sign-in.
function signInAgain(res) {
    if (showResult(res)) setTimeout(() => location.href = "/Top", 3000);
}

async function changePassword() {
    if (!checkNewPassword("newPassword", "newPasswordConfirm")) return;
    signInAgain(await exchange(2, { op: value("oldPassword"), p: value("newPassword") }, {}));
}

async function changeLogin() {
    signInAgain(await exchange(3, { u: value("newLoginId") }, {}));
}
