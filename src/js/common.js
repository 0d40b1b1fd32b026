// Shared page script: SignOff() sends the top window to the sign-in; height() fits the page's frame.
function SignOff() {
    window.top.location.href = '/SignIn.aspx?ReturnUrl=' + encodeURIComponent(window.top.location.pathname + window.top.location.search);
}
function height() {
    if (window.frameElement) window.frameElement.height = document.body.scrollHeight + 20;
}
