/*
 * Turns text into Base64 ciphertext with Triple DES and back, with the same fixed key and IV both
 * ways, so Decrypt only recovers text that Encrypt produced. Text travels as UTF-8 bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Minotor.ToolBox
{
	/// <summary>
	/// Encrypts the FTP password stored in the project file, and decrypts it for the connection.
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// The 24 key bytes make a three-key Triple DES key; the 8 IV bytes match its 8-byte block.
		/// </summary>
		private static byte[] key = Encoding.ASCII.GetBytes("easyGen.Export.Passwords");
		private static byte[] iv = Encoding.ASCII.GetBytes("Minotor!");

		public static string Encrypt(string text)
		{
			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			byte[] data = Encoding.UTF8.GetBytes(text);
			byte[] result = des.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
			return Convert.ToBase64String(result);
		}

		public static string Decrypt(string text)
		{
			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			byte[] data = Convert.FromBase64String(text);
			byte[] result = des.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
			return Encoding.UTF8.GetString(result);
		}
	}
}
