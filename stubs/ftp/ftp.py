"""Stand-in for the vendor's FTP server (the real one can't be had): a real pyftpdlib server,
read-only, serving stubs/ftp/files with the account in stubs/ftp/account (user password).
Usage: ftp.py <ip> <port>
"""
import os, sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
user, pwd = open(os.path.join(HERE, "account")).read().split()[:2]
auth = DummyAuthorizer()
auth.add_user(user, pwd, os.path.join(HERE, "files"), perm="elr")
FTPHandler.authorizer = auth
FTPHandler.passive_ports = range(60000, 60100)
FTPServer((sys.argv[1], int(sys.argv[2])), FTPHandler).serve_forever()
