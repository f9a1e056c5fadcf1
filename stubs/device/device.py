#!/usr/bin/python3
"""Stand-in for the GARRALIA devices (GARRALIA280/340 driven by WelreDor), not a rebuild of them.

- SSH (exec and SCP) on ${STANDIN_IP:-127.0.0.1}:22 with the accounts of device.config (the same app settings the programs read);
- the device app (welredor) on TCP 3492: one JSON object per request, one JSON object back.
It never touches the machine it runs on: each command the programs send is acted out on the stand-in's own temp folder
(the device's /home, /var/garralia280info, /mnt/media/card/records, ... live under ROOT) and state; nothing runs in a shell.
To extend: add a handler to SSH_COMMANDS (device command -> handler(args, out, err) -> exit status) or to JSON_COMMANDS.
"""
import glob, json, logging, math, os, re, shlex, shutil, socket, struct, sys, tempfile, threading, time, wave
import xml.etree.ElementTree as ET
import paramiko

HERE = os.path.dirname(os.path.abspath(__file__))
IP = sys.argv[1] if len(sys.argv) > 1 else os.environ.get("STANDIN_IP", "127.0.0.1")
ROOT = os.path.join(tempfile.gettempdir(), "garralia-device-" + IP)
CARD = "/mnt/media/card/records"
CARD_SIZE_MB = 7580
SEGMENT = 1448  # TCP payload of one Ethernet frame

settings = {a.get("key"): a.get("value") for a in ET.parse(os.path.join(HERE, "device.config")).iter("add")}
ACCOUNTS = {(settings[k], settings["DevicePwd." + k.split(".", 1)[1]]) for k in settings if k.startswith("DeviceUser.")}

INFO = {"kernel": 4140, "fpga": 23, "uboot": 201807, "pcbissue": 3, "pcbnr": 284000101, "eqnr": 284000555,
        "serialnr": "A1B2C3D4", "batchnr": 12, "batchmonth": 6, "batchyear": 21, "mac": "00:1E:C0:12:34:56",
        "calibrated": 1, "calibratedate": "01/06/2021", "bluetooth": "2.1", "time_zone": 0, "option1": 0,
        "framversion": 2, "bluetoothenabled": 1, "firmware": "1.4.2", "libsdt": "1.4.0", "welredor": "2.3.1",
        "garralia280BatteryMonitor": "1.0.3", "screenremoteapp": "1.1.0", "db_garralia280": "7",
        "db_garralia280_sensor": "3", "db_garralia280_config": "2", "updatepackage_version": "1.2.0"}
state = {"procs": {"garralia280": 201}, "next_pid": 300, "mounted": True, "amp": 20, "preamp": 0, "channel": 0,
         "filter": 0, "mixer": 40000, "samplerate": 44100, "power": {}, "comp": {}, "fpgacomp": 1.0, "meas": None}
lock = threading.Lock()


def local(path):
    """The stand-in's file for a device path (always inside ROOT)."""
    return os.path.join(ROOT, os.path.normpath("/" + path).lstrip("/"))


def seed():
    shutil.rmtree(ROOT, ignore_errors=True)
    for d in ("home", "tmp", "var/garralia280info/Log", CARD[1:]):
        os.makedirs(local(d))
    with open(local("/var/garralia280info/garralia280.db"), "wb") as f:
        f.write(b"SQLite format 3\0" + bytes(4080))
    with open(local("/var/garralia280info/Log/updatePackageVersion.log"), "w") as f:
        f.write("updatePackage#" + INFO["updatepackage_version"])
    apps = "".join('<App name="%s" version="%s"/>' % (n, INFO[k]) for n, k in (
        ("garralia280", "firmware"), ("libsdt", "libsdt"), ("welredor", "welredor"),
        ("garralia280BatteryMonitor", "garralia280BatteryMonitor"), ("screenremoteapp", "screenremoteapp"),
        ("db_garralia280", "db_garralia280"), ("db_garralia280_sensor", "db_garralia280_sensor"),
        ("db_garralia280_config", "db_garralia280_config")))
    with open(local("/var/garralia280info/sdtappInfo.xml"), "w") as f:
        f.write('<Device><Information><InfoVersion Value="%d"/><BluetoothVersion Value="%s"/></Information><Apps>%s</Apps></Device>'
                % (INFO["framversion"], INFO["bluetooth"], apps))
    sd_card(["start"], [], [])
    shutil.copy(local("/var/garralia280info/garralia280.db"), local(CARD))


# ---------------------------------------------------------------- SSH commands: handler(args, out, err) -> exit status

def start_proc(name):
    if name not in state["procs"]:
        state["next_pid"] += 1
        state["procs"][name] = state["next_pid"]


def ls(args, out, err):
    paths = [a for a in args if not a.startswith("-")]
    found = [p for a in paths for p in sorted(glob.glob(local(a)))]
    for p in found:
        out.append("/" + os.path.relpath(p, ROOT) + "\n")
    if not found:
        err.append("ls: %s: No such file or directory\n" % " ".join(paths))
    return 0 if found else 2


def du(args, out, err):
    path = args[-1]
    kb = sum(math.ceil(os.path.getsize(os.path.join(d, f)) / 1024) for d, _, fs in os.walk(local(path)) for f in fs)
    out.append("%d\t%s\n" % (kb, path))
    return 0


def df(args, out, err):
    used = sum(os.path.getsize(os.path.join(d, f)) for d, _, fs in os.walk(local(CARD)) for f in fs) // 2 ** 20
    out.append("Filesystem           1M-blocks      Used Available Use% Mounted on\n")
    out.append("%s %17d %9d %9d %3d%% %s\n" % (args[-1], CARD_SIZE_MB, used, CARD_SIZE_MB - used, used * 100 // CARD_SIZE_MB, "/mnt/media/card"))
    return 0


def cp(args, out, err):
    src, dst = local(args[-2]), local(args[-1])
    if not os.path.isfile(src):
        err.append("cp: can't stat '%s': No such file or directory\n" % args[-2])
        return 1
    shutil.copy(src, dst)
    return 0


def chmod(args, out, err):
    for p in args[1:]:
        if not os.path.exists(local(p)):
            err.append("chmod: %s: No such file or directory\n" % p)
            return 1
        os.chmod(local(p), int(args[0], 8))
    return 0


def rm(args, out, err):
    for a in (a for a in args if not a.startswith("-")):
        for p in glob.glob(local(a)):
            shutil.rmtree(p) if os.path.isdir(p) else os.remove(p)
    return 0


def pidof(args, out, err):
    pids = [str(state["procs"][a]) for a in args if a in state["procs"]]
    out.append(" ".join(pids) + "\n" if pids else "")
    return 0 if pids else 1


def kill(args, out, err):
    pids = [int(a) for a in args if a.isdigit()]
    if not pids:
        err.append("kill: usage: kill [-s sigspec | -n signum | -sigspec] pid\n")
        return 1
    for name, pid in list(state["procs"].items()):
        if pid in pids:
            del state["procs"][name]
    return 0


def boot(args, out, err):
    """reboot and poweroff: the device's programs go back to their state after power-on."""
    state["procs"] = {}
    start_proc("garralia280")
    return 0


def garralia280stop(args, out, err):
    """Stops the device application and starts the welredor server."""
    state["procs"].pop("garralia280", None)
    start_proc("welredor")
    return 0


def garralia280start(args, out, err):
    """Stops the welredor server and starts the device application."""
    state["procs"].pop("welredor", None)
    start_proc("garralia280")
    return 0


def welredor(args, out, err):
    start_proc("welredor")
    return 0


def sd_card(args, out, err):
    """/etc/init.d/S02SDcardMount stop|partition|start on the stand-in's card folder."""
    if args[0] == "stop":
        state["mounted"] = False
    elif args[0] == "partition":
        if state["mounted"]:
            err.append("partition: card is mounted\n")
            return 1
        shutil.rmtree(local(CARD))
        os.makedirs(local(CARD))
    elif args[0] == "start":
        state["mounted"] = True
        open(local(CARD + "/garralia340CardMounted.log"), "w").close()
    return 0


def update_package(args, out, err):
    """Runs /home/updatePackage.self: records the version the package names (version=X.Y.Z),
    or ends with the status of the package's own "exit N" line when N is not 0."""
    path = local("/home/updatePackage.self")
    if not os.access(path, os.X_OK):
        err.append("sh: /home/updatePackage.self: Permission denied\n")
        return 126
    with open(path, "rb") as f:
        package = f.read()
    failed = re.search(rb"^exit ([1-9][0-9]*)", package, re.M)
    if failed:
        err.append("updatePackage: update failed\n")
        return int(failed.group(1))
    found = re.search(rb"version=([0-9.]+)", package)
    if found:
        INFO["updatepackage_version"] = found.group(1).decode()
        with open(local("/var/garralia280info/Log/updatePackageVersion.log"), "w") as f:
            f.write("updatePackage#" + INFO["updatepackage_version"])
    out.append("Update package %s installed\n" % INFO["updatepackage_version"])
    return 0


SSH_COMMANDS = {
    "ls": ls, "du": du, "df": df, "cp": cp, "chmod": chmod, "rm": rm, "pidof": pidof, "kill": kill,
    "reboot": boot, "/sbin/reboot": boot, "poweroff": boot, "/sbin/poweroff": boot,
    "/sbin/garralia280stop": garralia280stop, "/sbin/garralia280start": garralia280start, "/sbin/welredor": welredor,
    "/etc/init.d/S02SDcardMount": sd_card, "/home/updatePackage.self": update_package,
}


def run_line(line):
    """Acts out a command line: ';'-separated commands, ||, !, $(pidof X), nohup, redirections and '&' as a shell would read them."""
    out, err, status = [], [], 0
    with lock:
        line = re.sub(r"\$\(pidof (\w+)\)", lambda m: str(state["procs"].get(m.group(1), "")), line)
        for part in line.split(";"):
            for alternative in part.split("||"):  # a || b: b runs only when a fails
                words = [w for w in shlex.split(alternative) if w not in ("&", "2>&1", "nohup")]
                words = [w for i, w in enumerate(words) if w != ">" and (i == 0 or words[i - 1] != ">")]
                negate = words[:1] == ["!"]
                words = words[1:] if negate else words
                if not words:
                    continue
                handler = SSH_COMMANDS.get(words[0])
                if handler is None:
                    err.append("sh: %s: not found\n" % words[0])
                    status = 127
                else:
                    status = handler(words[1:], out, err)
                if negate:
                    status = 0 if status else 1
                if status == 0:
                    break
    return "".join(out), "".join(err), status


# ---------------------------------------------------------------- SCP (scp -t upload, scp -f download)

def read_line(chan):
    data = b""
    while not data.endswith(b"\n"):
        c = chan.recv(1)
        if not c:
            return None
        data += c
    return data.decode()


def read_exact(chan, n):
    data = b""
    while len(data) < n:
        c = chan.recv(min(65536, n - len(data)))
        if not c:
            break
        data += c
    return data


def scp(chan, words):
    target = words[-1]
    if "-f" in words or any(w.startswith("-") and "f" in w for w in words[1:-1]):
        chan.recv(1)
        path = local(target)
        if not os.path.isfile(path):
            chan.sendall(b"\x01scp: %s: No such file or directory\n" % target.encode())
            return 1
        with open(path, "rb") as f:
            data = f.read()
        chan.sendall(b"C0644 %d %s\n" % (len(data), os.path.basename(target).encode()))
        chan.recv(1)
        chan.sendall(data + b"\0")
        chan.recv(1)
        return 0
    chan.sendall(b"\0")
    while True:
        line = read_line(chan)
        if not line:
            return 0
        if line.startswith("C"):
            mode, size, name = line[1:].strip().split(" ", 2)
            chan.sendall(b"\0")
            data = read_exact(chan, int(size))
            read_exact(chan, 1)
            path = os.path.join(local(target), name) if os.path.isdir(local(target)) else local(target)
            if not os.path.isdir(os.path.dirname(path)):
                chan.sendall(b"\x01scp: %s: No such file or directory\n" % target.encode())
                return 1
            with open(path, "wb") as f:
                f.write(data)
        chan.sendall(b"\0")


# ---------------------------------------------------------------- SSH server

class Server(paramiko.ServerInterface):
    def check_auth_password(self, username, password):
        return paramiko.AUTH_SUCCESSFUL if (username, password) in ACCOUNTS else paramiko.AUTH_FAILED

    def get_allowed_auths(self, username):
        return "password"

    def check_channel_request(self, kind, chanid):
        return paramiko.OPEN_SUCCEEDED if kind == "session" else paramiko.OPEN_FAILED_ADMINISTRATIVELY_PROHIBITED

    def check_channel_exec_request(self, channel, command):
        threading.Thread(target=exec_command, args=(channel, command.decode()), daemon=True).start()
        return True


def exec_command(chan, command):
    time.sleep(0.02)  # lets paramiko answer the exec request before the command's output and close
    try:
        words = shlex.split(command)
        if words and words[0] == "scp":
            status = scp(chan, words)
        else:
            out, err, status = run_line(command)
            chan.sendall(out.encode())
            chan.sendall_stderr(err.encode())
    except Exception as e:
        print("exec %r: %s" % (command, e), flush=True)
        status = 1
    if not chan.closed:
        chan.send_exit_status(status)
        chan.close()


def serve_ssh(sock, host_key):
    while True:
        conn, _ = sock.accept()
        transport = paramiko.Transport(conn)
        transport.add_server_key(host_key)
        transport.start_server(event=threading.Event(), server=Server())


# ---------------------------------------------------------------- device app (welredor) on TCP 3492: handler(value, reply)

def sets(key, reply_key=None):
    def handler(value, reply):
        state[key] = value
        reply[reply_key or key] = value
    return handler


def amplification(key):
    def handler(value, reply):
        state[key] = value
        reply["amplification"] = state["amp"] - state["preamp"]
    return handler


def amplification_param(value, reply):
    state.update(amp=value["amplification"], preamp=value["preamp"], channel=value["channel"])
    reply.update(amplification=state["amp"] - state["preamp"], channel=state["channel"])


def power(key):
    def handler(value, reply):
        state["power"][key] = bool(value)
        reply["status"] = state["power"][key]
    return handler


def setinfo(value, reply):
    for key in ("pcbnr", "eqnr", "batchnr", "batchmonth", "batchyear", "calibrated"):
        if key in value:
            INFO[key] = value[key]
    if "calibratedate" in value:
        INFO["calibratedate"] = "/".join(reversed(value["calibratedate"].split("-")))
    reply["setdeviceinfo"] = 1


def rms():
    return round(0.05 * (state["amp"] - state["preamp"]) * (state["channel"] + 1), 3)


def getrms(value, reply):
    reply.update(rms=rms(), status=0 if rms() < 0.5 else 1 if rms() < 5 else 2)


def setcompensation(value, reply):
    state["comp"][value["comp_id"]] = (value["black_channel"], value["red_channel"])
    reply["setcompensation"] = 1


def getcompensation(value, reply):
    comp = state["comp"].get(value)
    reply.update(status="OK", blackchannel=comp[0], redchannel=comp[1]) if comp else reply.update(status="NOK")


def resetcompensation(value, reply):
    state["comp"].clear()
    reply["resetcompensation"] = 1


def startmeasurement(value, reply):
    state["meas"] = (time.time(), int(value["record"]))
    reply["start"] = 1


def getstatusmeasurement(value, reply):
    start, record = state["meas"] or (0, 0)
    reply["percent"] = min(100, int((time.time() - start) * 100 / record)) if record else 100


def getmeasurement(value, reply):
    """Records the wave (a 1 kHz sine of the settings' level) on the card and answers its figures after an 'ack'."""
    record, rate = state["meas"][1] if state["meas"] else 1, int(state["samplerate"])
    amp = min(32767, int(1000 * rms() * math.sqrt(2)))
    samples = [int(amp * math.sin(2 * math.pi * 1000 * i / rate)) for i in range(rate * record)]
    path = CARD + time.strftime("/%Y%m%d_%H%M%S.wav")
    with wave.open(local(path), "wb") as w:
        w.setnchannels(1), w.setsampwidth(2), w.setframerate(rate)
        w.writeframes(struct.pack("<%dh" % len(samples), *samples))
    peak = max((abs(s) for s in samples), default=0) / 1000
    reply.update(ack=True, rms=rms(), peak=peak, maxrms=rms(), wavesize=os.path.getsize(local(path)), wavepath=path)


JSON_COMMANDS = {
    "hello": lambda v, r: r.update(hello="welredor"),
    "setdate": lambda v, r: r.update(setdate=1), "settime": lambda v, r: r.update(settime=1),
    "settimezone": lambda v, r: (INFO.update(time_zone=int(v)), r.update(settimezone=1)),
    "setchannel": sets("channel"), "setfilter": sets("filter"), "setmixer": sets("mixer"), "setsamplerate": sets("samplerate"),
    "setamp": amplification("amp"), "setamplification": amplification("amp"), "setpreamp": amplification("preamp"),
    "setamplificationparam": amplification_param,
    "setaccpower": power("acc"), "setad2ppower": power("ad2p"), "setblepower": power("ble"),
    "getrms": getrms, "rpmtest": lambda v, r: r.update(rpm=state["mixer"] / 40.0),
    "gettemperature": lambda v, r: r.update(temperature=31.5),
    "getresistor": lambda v, r: r.update(resistor=1000.0 * (int(v) + 1)),
    "getsensorid": lambda v, r: r.update(id=560 + int(v)),
    "getbatteryinfo": lambda v, r: r.update(serial=3401, capacity=5200, status=1, level=87, voltage=7.4, current=-0.35, temperature=29.0),
    "setcompensation": setcompensation, "getcompenstion": getcompensation, "resetcompensation": resetcompensation,
    "setfpgacompensation": lambda v, r: (state.update(fpgacomp=v), r.update(setfpgacompensation=v)),
    "getfpgacompensation": lambda v, r: r.update(getfpgacompensation=state["fpgacomp"]),
    "getdeviceinfo": lambda v, r: r.update(INFO), "setdeviceinfo": setinfo,
    "enablebluetooth": lambda v, r: (INFO.update(bluetoothenabled=v), r.update(enablebluetooth=1)),
    "setdeviceoptions": lambda v, r: (INFO.update(option1=v["options"][0]), r.update(setdeviceoptions=1)),
    "getdbversion": lambda v, r: r.update(version=int(INFO["db_garralia280"])),
    "getsensordbversion": lambda v, r: r.update(version=int(INFO["db_garralia280_sensor"])),
    "startmeasurement": startmeasurement, "getstatusmeasurement": getstatusmeasurement, "getmeasurement": getmeasurement,
}


def serve_json_client(conn):
    buf, decoder = "", json.JSONDecoder()
    with conn:
        while True:
            data = conn.recv(65536)
            if not data:
                return
            buf += data.decode()
            try:
                request, end = decoder.raw_decode(buf.strip())
            except ValueError:
                continue
            buf = ""
            reply = {}
            with lock:
                for key, value in request.items():
                    JSON_COMMANDS.get(key, lambda v, r: r.update(error="unknown command " + key))(value, reply)
            if reply.pop("ack", False):
                conn.sendall(b"ack")
                time.sleep(0.2)
            data = json.dumps(reply).encode()
            for i in range(0, len(data), SEGMENT):  # as over the device's link: a long reply comes in segments, a moment apart
                time.sleep(0.2 if i else 0)
                conn.sendall(data[i:i + SEGMENT])


def serve_json(sock):
    while True:
        conn, _ = sock.accept()
        threading.Thread(target=serve_json_client, args=(conn,), daemon=True).start()


def listen(port):
    sock = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    sock.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    sock.bind((IP, port))
    sock.listen(20)
    return sock


if __name__ == "__main__":
    logging.getLogger("paramiko").setLevel(logging.CRITICAL)  # port probes of the start script are no errors
    seed()
    import garralia270
    garralia270.install(sys.modules[__name__])
    threading.Thread(target=serve_ssh, args=(listen(22), paramiko.RSAKey.generate(2048)), daemon=True).start()
    print("GARRALIA device stand-in on %s (ssh 22, app 3492), folders in %s" % (IP, ROOT), flush=True)
    serve_json(listen(3492))
