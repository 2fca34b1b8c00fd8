// Stand-in for the server's side of the protocol cipher: behaves exactly like the game's GameEncryption.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// XOR with a keystream of SHA-256 blocks over (key, block number), written as URL-safe Base64
	/// without padding. The server is a separate program, so it keeps its own copy.
	/// </summary>
	public class Cipher
	{
		readonly byte[] mKey;

		public Cipher(byte[] pKey)
		{
			mKey = pKey;
		}

		public string encrypt(string pText)
		{
			var bytes = xor(Encoding.UTF8.GetBytes(pText));
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public string decrypt(string pText)
		{
			var s = pText.Replace('-', '+').Replace('_', '/');
			s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
			return Encoding.UTF8.GetString(xor(Convert.FromBase64String(s)));
		}

		byte[] xor(byte[] pData)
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
