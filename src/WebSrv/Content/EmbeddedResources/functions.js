// Scripts of index.html (the javascript mode of the web pages): the left tree and the content are
// loaded from leftmenu.html, treeview.html and content.html?path=...; values are written through
// SetValue.cgi.
var currentPath = "";
var currentLang = "EN";

function LoadInto(id, url) {
    var request = new XMLHttpRequest();
    request.open("GET", url, true);
    request.onreadystatechange = function () {
        if (request.readyState == 4) {
            document.getElementById(id).innerHTML = request.status == 200 ? request.responseText : "Error " + request.status;
        }
    };
    request.send(null);
}

function WithLang(url) {
    return url + (url.indexOf("?") == -1 ? "?" : "&") + "fullhtml=false&lang=" + encodeURIComponent(currentLang);
}

function RefreshTree() {
    var request = new XMLHttpRequest();
    request.open("GET", WithLang("leftmenu.html"), true);
    request.onreadystatechange = function () {
        if (request.readyState == 4 && request.status == 200) {
            var menu = request.responseText;
            var tree = new XMLHttpRequest();
            tree.open("GET", WithLang("treeview.html"), true);
            tree.onreadystatechange = function () {
                if (tree.readyState == 4) {
                    document.getElementById("lefttree").innerHTML = menu + (tree.status == 200 ? tree.responseText : "");
                }
            };
            tree.send(null);
        }
    };
    request.send(null);
}

function GetContentHTML(path, level) {
    currentPath = path;
    LoadInto("content", WithLang("content.html?path=" + path));
}

function ChangeContent(page, level) {
    LoadInto("content", WithLang(page));
}

function ModifyValue(path, value) {
    var request = new XMLHttpRequest();
    request.open("POST", "SetValue.cgi", true);
    request.onreadystatechange = function () {
        if (request.readyState == 4) {
            alert(request.responseText);
            GetContentHTML(currentPath, 5);
        }
    };
    request.send("path=" + path + "\r\nvalue=" + value);
}

function SetLang(lang) {
    currentLang = lang;
    RefreshTree();
    GetContentHTML(currentPath, 5);
}

function ReverseDisplay(id) {
    var element = document.getElementById(id);
    element.style.display = element.style.display == "none" ? "block" : "none";
}

function GetHelp() {
    window.open("manual.html?path=" + currentPath + "&lang=" + encodeURIComponent(currentLang));
}

function GetRename() {
    window.open("rename.html?path=" + currentPath + "&lang=" + encodeURIComponent(currentLang));
}

window.onload = function () {
    RefreshTree();
    GetContentHTML("", 5);
};
