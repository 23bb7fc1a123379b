/*
 * Encrypts a string with AES in CBC mode under a caller-supplied key and returns the fresh random
 * IV followed by the ciphertext. DecryptStringFromBytes reverses that layout, so data from one
 * method goes straight into the other.
 */
using System.IO;
using System.Security.Cryptography;

namespace MileLia.Droid.Utilities
{
	public class AesHelper
	{
		public static byte[] EncryptStringToBytes(string plainText, byte[] Key)
		{
			byte[] encrypted;
			byte[] IV;

			using (Aes aesAlg = Aes.Create())
			{
				// Setting Key throws CryptographicException unless the key is 16, 24 or 32 bytes.
				aesAlg.Key = Key;
				// A new IV on every call makes the same text encrypt to different bytes each time.
				aesAlg.GenerateIV();
				IV = aesAlg.IV;
				aesAlg.Mode = CipherMode.CBC;

				ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

				using (var msEncrypt = new MemoryStream())
				{
					using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))

					using (var swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(plainText);
					}
					// ToArray runs only after the writer and CryptoStream are disposed, which
					// flushes them and writes the final padded block. With the default PKCS7
					// padding, a 5-byte text becomes 16 ciphertext bytes, or 32 bytes with the IV.
					encrypted = msEncrypt.ToArray();
				}
			}

			//return result
			var combinedIvCt = new byte[IV.Length + encrypted.Length];
			System.Array.Copy(IV, 0, combinedIvCt, 0, IV.Length);
			System.Array.Copy(encrypted, 0, combinedIvCt, IV.Length, encrypted.Length);
			return combinedIvCt;
		}

		public static string DecryptStringFromBytes(byte[] cipherTextCombined, byte[] Key)
		{
			string plaintext = null;

			using (Aes aesAlg = Aes.Create())
			{
				aesAlg.Key = Key;

				// BlockSize is 128 bits, so the first 16 bytes are taken as the IV.
				byte[] IV = new byte[aesAlg.BlockSize / 8];
				// Input shorter than 16 bytes gives a negative size here and throws.
				byte[] cipherText = new byte[cipherTextCombined.Length - IV.Length];

				System.Array.Copy(cipherTextCombined, IV, IV.Length);
				System.Array.Copy(cipherTextCombined, IV.Length, cipherText, 0, cipherText.Length);

				aesAlg.IV = IV;
				aesAlg.Mode = CipherMode.CBC;

				ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

				using (var msDecrypt = new MemoryStream(cipherText))
				{
					using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					using (var srDecrypt = new StreamReader(csDecrypt))
					{
						// A wrong key usually fails the padding check and throws
						// CryptographicException instead of returning text.
						plaintext = srDecrypt.ReadToEnd();
					}
				}
			}

			return plaintext;
		}
	}
}
