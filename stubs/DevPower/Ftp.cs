// Stand-in for the DevPower FTP client, over FluentFTP: only the members the export calls.
using System;
using System.Collections;
using System.IO;
using FluentFTP;
using FluentFTP.Exceptions;

namespace DevPower.Net
{
	public class Ftp
	{
		public int ConnectTimeOutMS = 15000;
		private FtpClient client;

		public class ListItem
		{
			public string Name;
			public ListItemType ItemType;
		}

		public enum ListItemType
		{
			File,
			Folder
		}

		public void Connect(string server, string user, string password, int port, bool passive)
		{
			client = new FtpClient(server, user, password, port);
			client.Config.ConnectTimeout = ConnectTimeOutMS;
			client.Config.DataConnectionType = passive ? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
			client.Connect();
		}

		public string CD
		{
			get { return client.GetWorkingDirectory(); }
			// Sends the change; a refused one leaves the folder as it was, for the caller to check.
			set { client.Execute("CWD " + value); }
		}

		public ArrayList List()
		{
			ArrayList items = new ArrayList();
			foreach (FtpListItem entry in client.GetListing())
			{
				ListItem item = new ListItem();
				item.Name = entry.Name;
				item.ItemType = entry.Type == FtpObjectType.Directory ? ListItemType.Folder : ListItemType.File;
				items.Add(item);
			}
			return items;
		}

		public void MkDir(string name)
		{
			SendCommand("MKD " + name);
		}

		public void PutFile(string localPath)
		{
			string name = localPath.Substring(localPath.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			using (FileStream stream = File.OpenRead(localPath))
			{
				if (client.UploadStream(stream, name) != FtpStatus.Success)
				{
					throw new Exception("Could not upload " + name);
				}
			}
		}

		public void SendCommand(string command)
		{
			FtpReply reply = client.Execute(command);
			if (!reply.Success)
			{
				throw new FtpCommandException(reply);
			}
		}

		public void Disconnect()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}
	}
}
