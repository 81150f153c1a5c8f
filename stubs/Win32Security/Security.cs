// Stands in for Microsoft.Win32.Security, the Windows access-control (ACL) classes the exporter
// uses to make the exported ds folder writable for the web server's account. Here the rights an
// access-allowed entry grants become this system's permission bits for group and others (the web
// server's account is one of those), set with chmod. No account is looked up, so a Sid of an
// account this machine lacks (such as IUSR_<host>) is accepted.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Win32.Security
{
	[Flags]
	public enum AccessType : uint
	{
		DELETE = 0x00010000,
		GENERIC_EXECUTE = 0x20000000,
		GENERIC_WRITE = 0x40000000,
		GENERIC_READ = 0x80000000
	}

	[Flags]
	public enum AceFlags
	{
		OBJECT_INHERIT_ACE = 0x1,
		CONTAINER_INHERIT_ACE = 0x2
	}

	public enum SECURITY_INFORMATION
	{
		DACL_SECURITY_INFORMATION = 0x4
	}

	public class Sid
	{
		private string accountName;

		public Sid(string accountName)
		{
			this.accountName = accountName;
		}
	}

	public class AceAccessAllowed
	{
		public AccessType Access;

		public AceAccessAllowed(Sid sid, AccessType access, AceFlags flags)
		{
			this.Access = access;
		}
	}

	public class Dacl
	{
		public ArrayList Aces = new ArrayList();

		public void AddAce(AceAccessAllowed ace)
		{
			this.Aces.Add(ace);
		}
	}

	public class SecurityDescriptor
	{
		private Dacl dacl = new Dacl();

		public static SecurityDescriptor GetFileSecurity(string path, SECURITY_INFORMATION info)
		{
			if (!File.Exists(path) && !Directory.Exists(path))
			{
				throw new FileNotFoundException("The system cannot find the file specified.", path);
			}
			return new SecurityDescriptor();
		}

		public Dacl Dacl
		{
			get
			{
				return this.dacl;
			}
		}

		public void SetDacl(Dacl dacl)
		{
			this.dacl = dacl;
		}

		public void SetFileSecurity(string path, SECURITY_INFORMATION information)
		{
			string bits = "";
			foreach (AceAccessAllowed ace in this.dacl.Aces)
			{
				if ((ace.Access & AccessType.GENERIC_READ) != 0 && bits.IndexOf("r") < 0) bits += "r";
				if ((ace.Access & AccessType.GENERIC_WRITE) != 0 && bits.IndexOf("w") < 0) bits += "w";
				if ((ace.Access & AccessType.GENERIC_EXECUTE) != 0 && bits.IndexOf("x") < 0) bits += "x";
			}
			if (bits.Length < 1)
			{
				return;
			}
			// Windows paths come in with backslashes; chmod needs this system's separator.
			ProcessStartInfo info = new ProcessStartInfo("chmod", "go+" + bits + " \"" + path.Replace("\\", "/") + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardError = true;
			Process chmod = Process.Start(info);
			string error = chmod.StandardError.ReadToEnd();
			chmod.WaitForExit();
			if (chmod.ExitCode != 0)
			{
				throw new UnauthorizedAccessException(error.Trim());
			}
		}
	}
}
