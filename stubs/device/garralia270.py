"""GARRALIA270 part of the device stand-in (device.py): what a GARRALIA270 holds and does for MiveDor's TransferForm.

Files: /var/lock/garralia270appInfo.xml (the device XML), /home/static.db (a measurement database of the current schema,
version 9, its tables made from the CREATE TABLE statements of the program's own mappers, with tree and measurement nodes,
measurements of several types (sensor serial numbers 41, 42, 51, ... 82) and tbl_trans_wavefiles rows whose .wav files exist)
and the UAS database (/home/predmain_garralia270_mk2.db of this mk2, PCB issue 9).
Commands beside device.py's: the app's start (/sbin/garralia270app; it stops with ! pidof garralia270app > /dev/null || kill $(pidof garralia270app)), the database
shared mode (touch / rm -f /var/lock/garralia270dbshared), test -e, and reboot starting the app again.
The key upload exchange of MiveDor's Synchronisation/Base/Messages.cs on the port of the app setting GARRALIA270.KeyPort:
the key received is kept in /home/garralia270.key.
The JSON request {"garralia270seed": 1} on 3492 lays the device out anew (a test's starting point); with "empty" instead of 1,
it is an mk1 (PCB issue 3, UAS database /home/predmain.db) whose /home/static.db holds no measurements; with "old", its kernel
version is 900.
"""
import os
import re
import socket
import sqlite3
import struct
import threading
import wave

SRC = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', '..', '003_MiveDor', 'src')
DEVICE_XML = """<?xml version="1.0" encoding="utf-8"?>
<DeviceInformation><EqNr>27012345</EqNr><PcbNr>2701</PcbNr><SerialNr>27AB01</SerialNr><PcbIssue>9</PcbIssue><KernelVersion>960</KernelVersion>
<FpgaVersion>12</FpgaVersion><FirmwareVersion>1010</FirmwareVersion><UBootVersion>3</UBootVersion></DeviceInformation>
"""
# (node_id, name, parent, node_key 1 tree / 2 measurement, soft id, measurement table)
NODES = [(1, 'NodeTree', 931926, 0, None, None), (2, 'Pump A', 1, 1, None, None), (3, 'Motor B', 1, 1, None, None),
         (4, 'Thickness', 2, 2, '0x0201', 'tbl_tran_measur_ultrabasic'), (5, 'Bearing temperature', 2, 2, '0x0901', 'tbl_tran_measur_tempbasic'),
         (6, 'Shaft speed', 3, 2, '0x0801', 'tbl_tran_measur_rpmbasic'), (7, 'Vibration', 3, 2, '0x0C01', 'tbl_tran_measur_accelerobasic'),
         (8, 'Vibration recording', 3, 2, '0x0E01', 'tbl_tran_measur_acceleroextended')]
WAVE_TABLE = 'tbl_tran_measur_acceleroextended'


def schema():
    """CREATE TABLE statements of the mappers of the current layer (MiveDor/DAL/SQLitePersistenceLayer.cs)."""
    layer = open(os.path.join(SRC, 'MiveDor', 'DAL', 'SQLitePersistenceLayer.cs')).read()
    statements = {}
    for name in re.findall(r'new (\w+Mapper)\(\)', layer):
        for folder in ('MiveDor/DAL/SQLite',):
            path = os.path.join(SRC, folder, name + '.cs')
            if os.path.exists(path):
                text = open(path).read()
                table = re.search(r'm_tableName\s*=\s*"(\w+)"', text)
                for m in re.finditer(r'"(CREATE TABLE(?:[^"\\]|\\.)*)"((?:\s*\+\s*"(?:[^"\\]|\\.)*")*)', text, re.I):
                    sql = m.group(1) + ''.join(re.findall(r'"((?:[^"\\]|\\.)*)"', m.group(2)))
                    sql = sql.replace('{0}', table.group(1) if table else '')
                    statements.setdefault(re.match(r'CREATE TABLE\s+(\w+)', sql, re.I).group(1), sql)
                break
    return statements.values()


def insert(db, table, values):
    """Inserts a row, giving every column not named a value of its declared type."""
    row = dict(values)
    for _, col, typ, _, _, pk in db.execute('PRAGMA table_info(%s)' % table):
        typ = typ.lower()
        if col not in row and not pk:
            row[col] = ('2026-11-0%d 10:15:00' % (1 + values.get('mes_id', 1)) if 'date' in typ else 0 if 'bit' in typ
                        else 12.0 if 'float' in typ or 'double' in typ else 1 if 'int' in typ else 'x')
    db.execute('INSERT INTO %s (%s) VALUES (%s)' % (table, ','.join(row), ','.join('?' * len(row))), list(row.values()))


def make_database(path, measurements=True):
    db = sqlite3.connect(path)
    for sql in schema():
        db.execute(sql)
    insert(db, 'tbl_device_information', {'dev_kernel': 960, 'dev_firmware': 1010, 'dev_fpga': 12, 'dev_eqNr': 27012345})
    insert(db, 'tbl_pc_information', {'pc_sqlite_version': 9})
    insert(db, 'tbl_mast_operators', {'op_name': 'default'})
    for node_id, name, parent, key, soft_id, table in NODES:
        insert(db, 'tbl_mast_nodes', {'node_id': node_id, 'node_name': name, 'node_parentid': parent, 'node_key': key, 'node_order': node_id})
        if soft_id:
            insert(db, 'tbl_mast_categorydetail', {'node_id': node_id, 'soft_id': soft_id})
            for mes_id in (1, 2) if measurements else ():
                insert(db, table, {'mes_id': mes_id, 'node_id': node_id, 'mes_softid': soft_id, 'mes_flag': mes_id % 2,
                                   'mes_senserial': node_id * 10 + mes_id})
                if table == WAVE_TABLE:
                    insert(db, 'tbl_trans_wavefiles', {'mes_id': mes_id, 'node_id': node_id, 'wave_name': '/home/rec_%04d.wav' % mes_id,
                                                       'sample_rate': 8000, 'noof_samples': 800, 'bits_persample': 16})
    db.commit()
    db.close()


def install(dev):
    """Adds the GARRALIA270 to the device stand-in module dev: its files, commands, JSON seed request and key exchange port."""

    def seed(value=None, reply=None):
        for folder in ('/home', '/var/lock', '/sbin', '/uboot', '/lib'):
            os.makedirs(dev.local(folder), exist_ok=True)
        for path in ('/home/static.db', '/home/predmain.db', '/home/predmain_garralia270_mk2.db', '/home/garralia270.key',
                     '/var/lock/garralia270dbshared'):
            if os.path.exists(dev.local(path)):
                os.remove(dev.local(path))
        with open(dev.local('/var/lock/garralia270appInfo.xml'), 'w') as f:
            f.write(DEVICE_XML.replace('960', '900' if value == 'old' else '960').replace('>9<', '>3<' if value == 'empty' else '>9<'))
        make_database(dev.local('/home/static.db'), value != 'empty')
        make_database(dev.local('/home/predmain.db' if value == 'empty' else '/home/predmain_garralia270_mk2.db'))
        for mes_id in (1, 2):
            with wave.open(dev.local('/home/rec_%04d.wav' % mes_id), 'wb') as w:
                w.setnchannels(1), w.setsampwidth(2), w.setframerate(8000)
                w.writeframes(b'\x00\x10' * 800)
        dev.start_proc('garralia270app')
        if reply is not None:
            reply['garralia270seed'] = 1

    def app(args, out, err):
        dev.start_proc('garralia270app')
        return 0

    def touch(args, out, err):
        for path in args:
            open(dev.local(path), 'a').close()
        return 0

    def test(args, out, err):
        return 0 if args[0] == '-e' and os.path.exists(dev.local(args[1])) else 1

    def reboot(args, out, err):
        dev.boot(args, out, err)
        return app(args, out, err)

    dev.SSH_COMMANDS.update({'/sbin/garralia270app': app, 'touch': touch, 'test': test, 'reboot': reboot})
    dev.JSON_COMMANDS['garralia270seed'] = seed
    seed()
    key_server = dev.listen(int(dev.settings['GARRALIA270.KeyPort']))
    threading.Thread(target=serve_keys, args=(dev, key_server), daemon=True).start()


def read_message(conn):
    """Reads one STX-framed message (STX, length high, length low, type, ..., ETX)."""
    data = conn.recv(3)
    while len(data) >= 3 and len(data) < struct.unpack('>H', data[1:3])[0]:
        more = conn.recv(struct.unpack('>H', data[1:3])[0] - len(data))
        if not more:
            break
        data += more
    return data


def serve_keys(dev, server):
    """Key size request 0x76 -> reply 0x77, key 0x78 -> reply 0x79 (code 0 and a text); keeps the key."""
    while True:
        conn, _ = server.accept()
        with conn:
            size_request = read_message(conn)
            if len(size_request) != 7 or size_request[3] != 0x76:
                continue
            conn.sendall(bytes([0x02, 0, 6, 0x77, 0, 0x03]))
            key_message = read_message(conn)
            ok = len(key_message) == struct.unpack('>H', size_request[4:6])[0] and key_message[3] == 0x78
            if ok:
                with open(dev.local('/home/garralia270.key'), 'wb') as f:
                    f.write(key_message[4:-1])
            text = b'Key accepted' if ok else b'Key refused'
            conn.sendall(bytes([0x02, 0, len(text) + 6, 0x79, 0 if ok else 1]) + text + bytes([0x03]))
