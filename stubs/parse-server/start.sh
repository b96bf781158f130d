#!/usr/bin/env bash
# Starts the real Parse Server (npm, package.json) for PokeNotifier: PostgreSQL 15 + PostGIS, a database,
# and index.js on http://localhost:1337/parse in the background, logs in $POKE_LOG_DIR. Idempotent; as root.
set -euo pipefail
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
LOGS="${POKE_LOG_DIR:-/tmp/pokenotifier-logs}"
export PARSE_PORT="${PARSE_PORT:-1337}" PARSE_LOGS_FOLDER="$LOGS/parse-server"
export PARSE_DATABASE_URI="postgres://pokenotifier:pokenotifier@127.0.0.1:5432/pokenotifier"
HEALTH="http://localhost:$PARSE_PORT/parse/health"
mkdir -p "$PARSE_LOGS_FOLDER"
healthy() { curl -fsS -m 2 "$HEALTH" >/dev/null 2>&1; }
if healthy; then echo "parse-server already answers at $HEALTH"; exit 0; fi

if ! dpkg -s postgresql-15-postgis-3 >/dev/null 2>&1 || ! command -v curl >/dev/null; then
    echo "installing postgresql-15-postgis-3 (log: $LOGS/apt.log)"
    export DEBIAN_FRONTEND=noninteractive
    { apt-get update && apt-get install -y postgresql-15 postgresql-15-postgis-3 curl; } >"$LOGS/apt.log" 2>&1
fi
if [ ! -d "$HERE/node_modules/parse-server" ]; then
    echo "npm ci (log: $LOGS/npm.log)"
    (cd "$HERE" && npm ci --no-audit --no-fund) >"$LOGS/npm.log" 2>&1
fi

# Cluster 15/main: made when missing, started when down; then the role and the database with PostGIS.
pg_lsclusters -h | grep -q '^15 *main ' || pg_createcluster 15 main >/dev/null
pg_lsclusters -h | grep -q '^15 *main .*online' || pg_ctlcluster 15 main start
for _ in $(seq 30); do runuser -u postgres -- pg_isready -q -p 5432 && break; sleep 1; done
sql() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt -p 5432 "$@"; }
[ -n "$(sql -c "SELECT 1 FROM pg_roles WHERE rolname = 'pokenotifier'")" ] ||
    sql -c "CREATE ROLE pokenotifier LOGIN PASSWORD 'pokenotifier'"
[ -n "$(sql -c "SELECT 1 FROM pg_database WHERE datname = 'pokenotifier'")" ] ||
    sql -c "CREATE DATABASE pokenotifier OWNER pokenotifier"
sql -d pokenotifier -c "CREATE EXTENSION IF NOT EXISTS postgis"

echo "starting parse-server (log: $LOGS/parse-server.log)"
cd "$HERE"
setsid nohup node index.js >>"$LOGS/parse-server.log" 2>&1 </dev/null &
PID=$!
for _ in $(seq 60); do
    if healthy; then echo "parse-server answers at $HEALTH"; exit 0; fi
    kill -0 $PID 2>/dev/null || break
    sleep 1
done
echo "parse-server did not come up; see $LOGS/parse-server.log" >&2
tail -n 30 "$LOGS/parse-server.log" >&2
exit 1
