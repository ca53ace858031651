// Replacement for PCLCrypto (not served here): the members Crypto.cs calls, doing AES-CBC with PKCS7 padding
// through System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
	public enum SymmetricAlgorithm
	{
		AesCbcPkcs7
	}

	public interface ICryptographicKey
	{
	}

	class AesKey : ICryptographicKey
	{
		public byte[] Material;
	}

	public class SymmetricKeyAlgorithmProvider
	{
		public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial)
		{
			return new AesKey { Material = (byte[])keyMaterial.Clone() };
		}
	}

	public class SymmetricKeyAlgorithmProviderFactory
	{
		public SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
		{
			// The argument is ignored, so every provider does AES-CBC with PKCS7 padding, where
			// PCLCrypto opens the algorithm asked for.
			return new SymmetricKeyAlgorithmProvider();
		}
	}

	public class CryptographicEngine
	{
		public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = ((AesKey)key).Material;
				return aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
			}
		}

		public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = ((AesKey)key).Material;
				return aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
			}
		}
	}

	public class CryptographicBuffer
	{
		public byte[] ConvertStringToBinary(string value, Encoding encoding) => encoding.GetBytes(value);
		public string ConvertBinaryToString(Encoding encoding, byte[] buffer) => encoding.GetString(buffer);
		public string EncodeToBase64String(byte[] buffer) => Convert.ToBase64String(buffer);
		public byte[] DecodeFromBase64String(string value) => Convert.FromBase64String(value);
		public byte[] CreateFromByteArray(byte[] value) => (byte[])value.Clone();
	}

	public static class WinRTCrypto
	{
		public static SymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new SymmetricKeyAlgorithmProviderFactory();
		public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
		public static CryptographicBuffer CryptographicBuffer { get; } = new CryptographicBuffer();
	}
}
