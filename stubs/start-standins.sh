#!/usr/bin/env bash
# Starts all stand-ins (see README) in the background on ${STANDIN_IP:-127.0.0.1}, each after stopping its previous
# instance for the same address, and returns once they listen. Logs and pid files: ${TMPDIR:-/tmp}/garralia-standins-ADDRESS/.
IP="${STANDIN_IP:-127.0.0.1}"
DIR="$(cd "$(dirname "$0")" && pwd)"
RUN="${TMPDIR:-/tmp}/garralia-standins-$IP"
mkdir -p "$RUN"

# standin NAME "PORTS" COMMAND...
standin() {
    local name=$1 ports=$2 pid i port
    shift 2
    if [ -f "$RUN/$name.pid" ]; then
        pid=$(cat "$RUN/$name.pid")
        kill "$pid" 2>/dev/null
        for i in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    fi
    STANDIN_IP="$IP" nohup "$@" >"$RUN/$name.log" 2>&1 &
    echo $! >"$RUN/$name.pid"
    for port in $ports; do
        for i in $(seq 150); do (echo >"/dev/tcp/$IP/$port") 2>/dev/null && break; sleep 0.2; done
        (echo >"/dev/tcp/$IP/$port") 2>/dev/null || { echo "stand-in $name does not listen on $IP:$port (see $RUN/$name.log)" >&2; return 1; }
    done
}

standin device "22 3492" /usr/bin/python3 "$DIR/device/device.py"
