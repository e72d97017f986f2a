#!/bin/bash
# Starts or stops the stand-in for the online backup service (stubs/server) in the background,
# on https://localhost:443 and http://localhost:80 (binding those ports needs root).
# Usage: server.sh start|stop
#   MA_STUB_DATA  the service's data folder (default stubs/server/data)
# The certificate (stubs/make-cert.sh), the pid file and the log stay in stubs/server/data.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
run="$here/server/data"
data="${MA_STUB_DATA:-$run}"
pidfile="$run/server.pid"
dll="$here/server/bin/Release/net10.0/server.dll"
probe="http://localhost/apps.cloudstore.example/checkconn.html"

running() { [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; }

case "$1" in
start)
    if running; then echo "stand-in service already running (pid $(cat "$pidfile"))"; exit 0; fi
    mkdir -p "$run" "$data"
    if [ ! -f "$dll" ] || [ -n "$(find "$here/server" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
        dotnet build -c Release -nologo -v q "$here/server/server.csproj" >"$run/build.log" 2>&1 \
            || { cat "$run/build.log"; exit 1; }
    fi
    bash "$here/make-cert.sh" "$run/cert" >/dev/null
    nohup dotnet "$dll" --data "$data" --urls "https://localhost:443;http://localhost:80" \
        --Kestrel:Certificates:Default:Path="$run/cert/server.crt" \
        --Kestrel:Certificates:Default:KeyPath="$run/cert/server.key" >>"$run/server.log" 2>&1 &
    echo $! >"$pidfile"
    for _ in $(seq 1 100); do
        if curl -sf -o /dev/null "$probe"; then echo "stand-in service running (pid $(cat "$pidfile"), data $data)"; exit 0; fi
        running || break
        sleep 0.3
    done
    echo "stand-in service did not start; see $run/server.log" >&2
    tail -n 20 "$run/server.log" >&2
    running && kill "$(cat "$pidfile")"
    rm -f "$pidfile"
    exit 1
    ;;
stop)
    if running; then
        pid="$(cat "$pidfile")"
        kill "$pid"
        for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
        echo "stand-in service stopped"
    fi
    rm -f "$pidfile"
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
