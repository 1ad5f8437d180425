/*
 * Runs AES in CBC mode with PKCS7 padding over byte arrays, with the key and IV given as the ASCII
 * bytes of fixed constants. Also provides lowercase hex SHA-256 and MD5 digests.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace RS
{
	public static class Encryption
	{
		private const string AES_KEY = "RSgameApiAesKey0123456789abcdefX";

		private const string AES_IV = "RSgameApiAesIV00";

		public static byte[] GetKey()
		{
			return Encoding.ASCII.GetBytes(AES_KEY);
		}

		public static byte[] GetIV()
		{
			return Encoding.ASCII.GetBytes(AES_IV);
		}

		public static byte[] AES256EncryptByte(byte[] data, byte[] iv, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.KeySize = 256;
				// Setting Key after KeySize resizes the cipher to the key's length, and a key of a
				// size AES does not accept throws. The IV passed in must be 16 bytes.
				aes.Key = key;
				return aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
			}
		}

		public static byte[] AES256DecryptByte(byte[] data, byte[] iv, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.KeySize = 256;
				aes.Key = key;
				return aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
			}
		}

		public static string SHA256Encode(string text)
		{
			return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
		}

		public static string MD5Encode(byte[] data)
		{
			return Convert.ToHexStringLower(MD5.HashData(data));
		}
	}
}
