using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MacMBoxExport
{
	/// <summary>
	/// Encrypts one config line at a time: AES keyed from the SHA-256 of the key, a random IV in
	/// front of the cipher text, all in Base64, so each line stays one line.
	/// </summary>
	public static class Security
	{
		public static string Encrypt(string strText, string strKey)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(strKey));
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(strText), aes.IV);
				byte[] data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return Convert.ToBase64String(data);
			}
		}

		public static string Decrypt(string strText, string strKey)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(strKey));
				byte[] data = Convert.FromBase64String(strText);
				byte[] iv = data[..16];
				return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], iv));
			}
		}
	}
}
