// The configuration pages call the configuration screen through window.external.

// Hands the inputs of this page to the screen, then opens the next page.
function go(page) { window.external.LoadFromWeb(page); location.href = page; }

// The port this page shows, as the screen set it.
function port() { return document.getElementById("g_CurrentPort").value; }
