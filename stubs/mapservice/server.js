// Stands in for the pin service: GET /pokemap/index.php?lureOnly=True|False&lat=..&lng=.. answers
// with the pins of pins.json within 2 km (great-circle) of the point, pokestops when lureOnly is
// true, gyms otherwise; coordinates in millionths of a degree, as MapPin reads them.
const http = require("http");
const fs = require("fs");
const path = require("path");

function distanceKm(lat1, lng1, lat2, lng2)
{
    const r = Math.PI / 180;
    const a = Math.sin((lat2 - lat1) * r / 2) ** 2 +
        Math.cos(lat1 * r) * Math.cos(lat2 * r) * Math.sin((lng2 - lng1) * r / 2) ** 2;
    return 2 * 6371 * Math.asin(Math.min(1, Math.sqrt(a)));
}

http.createServer((req, res) =>
{
    const url = new URL(req.url, "http://localhost");
    const arg = (name) => url.searchParams.get(name) || "";
    // The app's HTTP client may write numbers in the phone's culture, e.g. "52,52".
    const lat = parseFloat(arg("lat").replace(",", "."));
    const lng = parseFloat(arg("lng").replace(",", "."));
    const ok = url.pathname === "/pokemap/index.php";
    res.setHeader("Content-Type", "application/json");
    if (!ok || isNaN(lat) || isNaN(lng))
    {
        res.statusCode = ok ? 400 : 404;
        return res.end(JSON.stringify({ error: ok ? "lat and lng must be numbers" : "not found" }));
    }
    const type = arg("lureOnly").toLowerCase() === "true" ? "pokestop" : "gym";
    const pins = JSON.parse(fs.readFileSync(path.join(__dirname, "pins.json"), "utf8"))
        .filter((p) => p.poke_type === type && distanceKm(lat, lng, p.poke_lat / 1e6, p.poke_lng / 1e6) <= 2)
        .map((p) => ({ ...p, realrand: 0, poke_enabled: 1, confirm: 1, cleantitle: p.poke_title.toLowerCase().replace(/\W+/g, "-") }));
    res.end(JSON.stringify(pins));
}).listen(Number(process.env.MAPSERVICE_PORT || 8088), "127.0.0.1");
