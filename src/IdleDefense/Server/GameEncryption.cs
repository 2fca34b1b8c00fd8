using System;
using System.Security.Cryptography;
using System.Text;

namespace IdleDefense
{
	/// <summary>
	/// The cipher of the server protocol and of the save data. XOR with a keystream of SHA-256
	/// blocks over (key, block number), written as URL-safe Base64 without padding: deterministic,
	/// symmetric, no ',' in the output, and any key is accepted (RServer's is eight zero bytes,
	/// which DES refuses). The server stand-in (stubs/GameServer/Cipher.cs) behaves the same.
	/// </summary>
	public class GameEncryption : ralderix.IDataEncryption
	{
		private byte[] mKey;

		public GameEncryption(byte[] pKey)
		{
			mKey = pKey;
		}

		public string encryptValue(string pValue)
		{
			var bytes = applyKeystream(Encoding.UTF8.GetBytes(pValue));
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public string decryptValue(string pValue)
		{
			var base64 = pValue.Replace('-', '+').Replace('_', '/');
			base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
			return Encoding.UTF8.GetString(applyKeystream(Convert.FromBase64String(base64)));
		}

		private byte[] applyKeystream(byte[] pData)
		{
			var seed = new byte[mKey.Length + 4];
			Array.Copy(mKey, seed, mKey.Length);
			byte[] block = null;
			for (int i = 0; i < pData.Length; i++)
			{
				if (i % 32 == 0)
				{
					BitConverter.TryWriteBytes(new Span<byte>(seed, mKey.Length, 4), i / 32);
					block = SHA256.HashData(seed);
				}
				pData[i] ^= block[i % 32];
			}
			return pData;
		}
	}
}
