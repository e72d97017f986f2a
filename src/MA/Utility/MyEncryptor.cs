using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;

namespace MA.Utility
{
	public class MyEncryptor
	{
		// preferred phrase (stored for convenience)
		private string _Phrase = "";
		// Initialization Vector used by RijndaelManaged
		private byte[] _IV;
		// Key used by RijndaelManaged
		private byte[] _Key;

		public string Phrase
		{
			set
			{
				_Phrase = value;
				GenerateKey(_Phrase);
			}
		}


		/// <summary>
		/// constructor...
		/// </summary>
		/// <param name="SecretPhrase"></param>
		public MyEncryptor( string SecretPhrase )
		{
			Phrase = SecretPhrase;
		}


		#region private functions

		public static string SymmetricDecrypt( string str_to_decrypt, byte[] KEY, byte[] IV )
		{
			byte[] byt_encrypted = Convert.FromBase64String(str_to_decrypt);
			RijndaelManaged objRijndael = new RijndaelManaged();
			// put the encrypted bytes in a memory stream
			MemoryStream objStreamMemory = new MemoryStream();
			objStreamMemory.Write(byt_encrypted, 0, byt_encrypted.Length);
			objStreamMemory.Position = 0;
			// setup the stream to do the decryption
			CryptoStream objCryptoStream = new CryptoStream(objStreamMemory, objRijndael.CreateDecryptor(KEY, IV), CryptoStreamMode.Read);
			// read the decrypted bytes out of the stream
			byte[] byt_decrypted = new byte[objStreamMemory.Length];
			int intDecryptedByteCount = objCryptoStream.Read(byt_decrypted, 0, (int)objStreamMemory.Length);
			// convert only the bytes that were actually decrypted
			return System.Text.Encoding.Unicode.GetString(byt_decrypted, 0, intDecryptedByteCount);
		}

		public static string SymmetricEncrypt( string str_to_encrypt, byte[] KEY, byte[] IV )
		{
			byte[] byt_to_encrypt = System.Text.Encoding.Unicode.GetBytes(str_to_encrypt);
			RijndaelManaged objRijndael = new RijndaelManaged();
			MemoryStream objStreamMemory = new MemoryStream();
			// create a CryptoStream.  we'll write our bytes to this CryptoStream and it will encrypt the bytes then write the encrypted bytes to a stream (the memory stream objStreamMemory).  This is how we get the encrypted bytes.  pretty cool hey?
			CryptoStream objCryptoStream = new CryptoStream(objStreamMemory, objRijndael.CreateEncryptor(KEY, IV), CryptoStreamMode.Write);
			objCryptoStream.Write(byt_to_encrypt, 0, byt_to_encrypt.Length);
			objCryptoStream.FlushFinalBlock();
			long EncryptedLength = objStreamMemory.Position;
			byte[] encryptedBytes = objStreamMemory.GetBuffer();
			byte[] returnBytes = new byte[EncryptedLength];
			for (int i = 0; i < EncryptedLength; i++)
				returnBytes[i] = encryptedBytes[i];
			return Convert.ToBase64String(returnBytes);
		}

		#endregion


		#region public functions
		
		/// <summary>
		/// Versatile function to Encrypt or Decrypt a given string
		/// </summary>
		/// <param name="EncryptValue">
		/// The plain-text string to encrypt -OR- the
		/// Base64 encoded string to decrypt.
		/// </param>
		/// <param name="decrypt">
		/// If true then EncryptValue is a Base64 encoded
		/// binary string that we wish to decrypt -OR-
		/// If false we wish to take a plain-text string
		/// and encrypted it.
		/// </param>
		/// <returns>
		/// The appropriate encrypted or decrypted string.
		/// </returns>
		public string Encrypt(string EncryptValue, bool decrypt)
		{
			if (decrypt)
			{
				return SymmetricDecrypt(EncryptValue, _Key, _IV);
			}
			else
			{
				return SymmetricEncrypt(EncryptValue, _Key, _IV);
			}
		}


		#endregion




		#region key/IV generation functions

		private void GenerateKey( string SecretPhrase )
		{
			/*
			 * SHA384 = 48 bytes
			 * KEY_SIZE = 24 bytes
			 * IV_SIZE = 16 bytes
			 * SHA384 = 24 byte key, 16 byte IV
			 */
			_Key = new byte[24];
			_IV = new byte[16];

			// convert ascii phrase to ascii bytes
			byte[] SecretPhraseBytes = System.Text.Encoding.ASCII.GetBytes(SecretPhrase);

			// compute SHA384 hash bytes of the secret phrase
			SHA384Managed sha384 = new SHA384Managed();
			sha384.ComputeHash(SecretPhraseBytes);

			// byte array to hold hash bytes
			byte[] HashBytes = sha384.Hash;

			//
			// copy the first 24 bytes to _Key
			// copy the next 16 to _IV
			//
			for (int a = 0; a < 24; a++)
				_Key[a] = HashBytes[a];
			for (int a = 24; a < 24 + 16; a++)
				_IV[a - 24] = HashBytes[a];

		}

		#endregion
	}
}
