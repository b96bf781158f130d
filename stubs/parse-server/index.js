// Runs the real Parse Server (npm parse-server) for PokeNotifier; start.sh sets up its PostgreSQL.
const path = require("path");
const { ParseServer } = require("parse-server");
const port = Number(process.env.PARSE_PORT || 1337);

ParseServer.startApp({
    appId: process.env.PARSE_APP_ID || "PokeNotifier",
    restAPIKey: process.env.PARSE_REST_KEY || "PokeNotifierRestKey",
    masterKey: process.env.PARSE_MASTER_KEY || "PokeNotifierLocalMasterKey",
    databaseURI: process.env.PARSE_DATABASE_URI,
    cloud: path.resolve(__dirname, "../../cloud/main.js"),
    serverURL: `http://localhost:${port}/parse`,
    mountPath: "/parse",
    port,
    host: "127.0.0.1",
    allowClientClassCreation: true, // the app makes its classes by saving into them
    enforcePrivateUsers: false, // the feed shows who posted
    enableAnonymousUsers: true, // the start page signs up anonymously
    enableSanitizedErrorResponse: false,
    enableProductPurchaseLegacyApi: false,
    mountGraphQL: false,
    logsFolder: process.env.PARSE_LOGS_FOLDER || path.join(__dirname, "logs"),
}).catch((e) => { console.error(e); process.exit(1); });
