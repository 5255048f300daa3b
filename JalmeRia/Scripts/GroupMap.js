// Stand-in for the web map that the dashboards drew their markers on (it needs the internet and a
// key): GroupMap lists each marker of the page's markers array in the map's place.
function GroupMap() {
    var list = document.getElementById('map');
    list.innerHTML = '';
    for (var i = 0; i < markers.length; i++) {
        var m = markers[i], item = document.createElement('li');
        item.style.color = m.color;
        item.textContent = m.vehicleName + ' (' + m.vehicleType + ', ' + m.display1 + ') at ' + m.latitude + ', ' + m.longitude +
            ': ' + m.display2 + ', ' + m.speed + ' km/h, last data ' + m.datetim;
        list.appendChild(item);
    }
}
