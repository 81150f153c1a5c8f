using System;
using System.IO;

namespace Minotor.Validation
{
	/// <summary>
	/// Checks the text a user typed before a dialog stores it.
	/// </summary>
	public class ValidationClass
	{
		public enum CheckType
		{
			Path
		}

		public static bool Input(string text, CheckType type)
		{
			switch (type)
			{
				case CheckType.Path:
					// A usable path is absolute and holds no character a path cannot hold.
					if (text == null || text.Trim().Length < 1 || text.IndexOfAny(Path.GetInvalidPathChars()) > -1)
					{
						return false;
					}
					try
					{
						return Path.IsPathRooted(text) && Path.GetFullPath(text).Length > 0;
					}
					catch
					{
						return false;
					}
			}
			return false;
		}
	}
}
