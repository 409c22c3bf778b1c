#!/usr/bin/env bash
# Stand-in for Microsoft SQL Server: starts PostgreSQL 15 and the TDS stand-in on 127.0.0.1, then (re)creates the
# venue database Lordalia0101b from DatabaseHandlers/sql and the booking engine's database BookingEngine from
# SPMS2CRSBookingEngine/sql. Runs as root; safe to run again (it restarts the stand-in).
# Settings: SQLSTUB_PORT (default 1433), SQLSTUB_LOG (default bin/sqlserver.log beside this script).
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$DIR/../.." && pwd)"
PORT="${SQLSTUB_PORT:-1433}"
LOG="${SQLSTUB_LOG:-$DIR/bin/sqlserver.log}"
PIDFILE="$DIR/bin/sqlserver.pid"
export SQLSTUB_PORT="$PORT"

# PostgreSQL 15 (Debian's cluster 15/main)
pg_lsclusters -h | grep -q '^15 \+main ' || pg_createcluster 15 main >/dev/null
pg_lsclusters -h | grep -q '^15 \+main .* online' || pg_ctlcluster 15 main start
for _ in $(seq 1 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
cd /
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 -c "ALTER USER postgres PASSWORD 'postgres'"
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 -f "$DIR/compat.sql" 2>&1 | grep -v 'already exists, skipping' || true

# build and (re)start the stand-in
mkdir -p "$DIR/bin" "$(dirname "$LOG")"
if ! dotnet build "$DIR/SqlServer.csproj" -c Release -nologo -v q > "$DIR/bin/build.log" 2>&1; then
	cat "$DIR/bin/build.log"; exit 1
fi
if [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; then
	kill "$(cat "$PIDFILE")"
	for _ in $(seq 1 20); do kill -0 "$(cat "$PIDFILE")" 2>/dev/null || break; sleep 0.25; done
fi
nohup dotnet "$DIR/bin/Release/net10.0/SqlServer.dll" "$PORT" >> "$LOG" 2>&1 < /dev/null &
echo $! > "$PIDFILE"
for _ in $(seq 1 60); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.5; done
(exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null || { echo "SQL Server stand-in did not start; see $LOG"; tail -20 "$LOG"; exit 1; }

# the venue database, from the program's schema, and the booking engine's database, from its own
dotnet "$DIR/bin/Release/net10.0/SqlServer.dll" --create Lordalia0101b "$ROOT/DatabaseHandlers/sql"
dotnet "$DIR/bin/Release/net10.0/SqlServer.dll" --create BookingEngine "$ROOT/SPMS2CRSBookingEngine/sql"
echo "SQL Server stand-in on 127.0.0.1:$PORT (log: $LOG)"
