#!/usr/bin/env bash
# Starts every stand-in in the background on ${STANDIN_IP:-127.0.0.1} (stops a previous instance first);
# returns once they listen.
cd "$(dirname "$0")"
IP="${STANDIN_IP:-127.0.0.1}"
PY=/usr/bin/python3
RUN="/tmp/standins.$IP"
mkdir -p "$RUN"

start() {  # name port command...
    local name=$1 port=$2; shift 2
    [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null && sleep 0.3
    # fds 3-9 closed: a stand-in must not keep the lock of a caller such as `flock /tmp/main.lock ...`
    "$@" >"$RUN/$name.log" 2>&1 3>&- 4>&- 5>&- 6>&- 7>&- 8>&- 9>&- &
    echo $! >"$RUN/$name.pid"
    for i in $(seq 50); do (echo >"/dev/tcp/$IP/$port") 2>/dev/null && return 0; sleep 0.1; done
    echo "stand-in $name did not start" >&2; cat "$RUN/$name.log" >&2; return 1
}

start extranet 8380 $PY extranet/extranet.py "$IP" 8380
start ftp 21 $PY ftp/ftp.py "$IP" 21
start device 3492 $PY device/device.py "$IP"
