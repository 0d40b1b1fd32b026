// The search boxes: ask the site's lookup handler by key, list the matches under the box; picking one puts its text
// in the box and its id in the box's _hidden twin (or hands both to onPick).
function lookup(box, key, extra, onPick) {
    var list = document.getElementById(box.id + '_list');
    if (!list) {
        list = document.createElement('div');
        list.id = box.id + '_list';
        list.style.cssText = 'position:absolute;background:#fff;border:1px solid #999;z-index:10';
        box.parentNode.insertBefore(list, box.nextSibling);
    }
    var xhr = list.request = new XMLHttpRequest(); // only the newest answer is shown
    xhr.open('GET', '/Lookup.ashx?key=' + key + '&q=' + encodeURIComponent(box.value) + (extra || ''));
    xhr.onload = function () {
        if (list.request !== xhr) return;
        list.innerHTML = '';
        xhr.responseText.split('\n').forEach(function (line) {
            if (!line) return;
            var id = line.substring(0, line.indexOf('|')), text = line.substring(line.indexOf('|') + 1);
            var item = document.createElement('div');
            item.textContent = text;
            item.style.cursor = 'pointer';
            item.onclick = function () {
                list.innerHTML = '';
                if (onPick) { onPick(id, text); return; }
                box.value = text;
                document.getElementById(box.id + '_hidden').value = id;
            };
            list.appendChild(item);
        });
    };
    xhr.send();
}
function CallAjax(obj, key, e) { lookup(obj, key); }
function CallDPAjax(obj, key, e) { lookup(obj, key); }
function showOptions(obj, key, e) { lookup(obj, key); }
// the instruments that the chosen client traded
function ajaxshowOption(obj, key, e) {
    lookup(obj, 'ClientInstruments', '&client=' + encodeURIComponent(document.getElementById('txtClient_hidden').value), InstrumentPicked);
}
