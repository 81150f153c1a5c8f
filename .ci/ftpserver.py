# FTP server for the tests and the example, on loopback (pyftpdlib): like many hosts, it logs the
# user in to a home folder (/www) inside the served folder.
import os, sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

class HomeFS(AbstractedFS):
	def __init__(self, root, cmd_channel):
		AbstractedFS.__init__(self, root, cmd_channel)
		self.cwd = "/www"

port, user, password, folder = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
os.makedirs(os.path.join(folder, "www"), exist_ok=True)
authorizer = DummyAuthorizer()
authorizer.add_user(user, password, folder, perm="elradfmwMT")
FTPHandler.authorizer = authorizer
FTPHandler.abstracted_fs = HomeFS
FTPServer(("127.0.0.1", port), FTPHandler).serve_forever()
