#!/usr/bin/env bash
# Starts what PokeNotifier talks to on this machine, standing in for its hosted services:
# PostgreSQL + the real Parse Server (parse-server/start.sh) on http://localhost:1337/parse and the
# pin service (mapservice/server.js) on http://localhost:8088/pokemap/index.php, in the background
# with logs in $POKE_LOG_DIR (default /tmp/pokenotifier-logs). What already answers is left alone.
set -euo pipefail
STUBS="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export POKE_LOG_DIR="${POKE_LOG_DIR:-/tmp/pokenotifier-logs}"
PINS="http://localhost:${MAPSERVICE_PORT:-8088}/pokemap/index.php?lureOnly=True&lat=0&lng=0"
mkdir -p "$POKE_LOG_DIR"

bash "$STUBS/parse-server/start.sh" </dev/null

pins_up() { curl -fsS -m 2 "$PINS" >/dev/null 2>&1; }
if pins_up; then echo "pin service already answers"; exit 0; fi
echo "starting pin service (log: $POKE_LOG_DIR/mapservice.log)"
setsid nohup node "$STUBS/mapservice/server.js" >>"$POKE_LOG_DIR/mapservice.log" 2>&1 </dev/null &
for _ in $(seq 40); do
    if pins_up; then echo "pin service answers"; exit 0; fi
    sleep 0.5
done
echo "pin service did not come up; see $POKE_LOG_DIR/mapservice.log" >&2
exit 1
