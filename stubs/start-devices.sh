#!/usr/bin/env bash
# Builds and starts, in the background on 127.0.0.1, the stand-ins of the venue's outside devices and services:
#   stubs/ESD       the Inspur ESD fiscal device   (port ESDSTUB_PORT, default 19100)
#   stubs/GuestAPI  the guest web API (GuestAPI)   (port GUESTAPI_PORT, default 19101)
#   stubs/AccountingAPI  the accounting system's web API (port ACCOUNTINGAPI_PORT, default 19102)
# A stand-in already running is left as it is. Logs and pids: <stub>/bin/<name>.log and .pid.
# Point the venue at them: SdVenues.ESDHostName '127.0.0.1', ESDPort 19100, CRSAddress 'http://127.0.0.1:19101/',
# WebService 'http://127.0.0.1:19102/api'.
# `bash stubs/start-devices.sh stop` stops them.
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export ESDSTUB_PORT="${ESDSTUB_PORT:-19100}" GUESTAPI_PORT="${GUESTAPI_PORT:-19101}" ACCOUNTINGAPI_PORT="${ACCOUNTINGAPI_PORT:-19102}"

start() { # name project-dir port
	local name="$1" dir="$DIR/$2" port="$3"
	local pid="$dir/bin/$name.pid" log="$dir/bin/$name.log"
	mkdir -p "$dir/bin"
	if [ "${ACTION:-start}" = stop ]; then
		[ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null && echo "$name stopped" || true
		rm -f "$pid"; return
	fi
	if [ -f "$pid" ] && kill -0 "$(cat "$pid")" 2>/dev/null; then
		echo "$name already running (pid $(cat "$pid"), log $log)"; return
	fi
	if ! dotnet build "$dir/$2.csproj" -c Release -nologo -v q > "$dir/bin/build.log" 2>&1; then
		cat "$dir/bin/build.log"; exit 1
	fi
	nohup dotnet "$dir/bin/Release/net10.0/$2.dll" "$port" >> "$log" 2>&1 < /dev/null &
	echo $! > "$pid"
	for _ in $(seq 1 60); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.5; done
	(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { echo "$name did not start; see $log"; tail -20 "$log"; exit 1; }
	echo "$name on 127.0.0.1:$port (pid $(cat "$pid"), log $log)"
}

ACTION="${1:-start}"
start esd ESD "$ESDSTUB_PORT"
start guestapi GuestAPI "$GUESTAPI_PORT"
start accountingapi AccountingAPI "$ACCOUNTINGAPI_PORT"
