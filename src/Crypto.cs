using System;
using Xamarin.Forms;

using System.Text;
using PCLCrypto;

namespace priroVan
{
	/// <summary>
	/// Crypto.
	/// </summary>
	public class Crypto
	{
		/// <summary>
		/// Counted in characters; UTF-8 turns 32 ASCII characters into a 32-byte AES-256 key.
		/// </summary>
		private const int KEY_LENGTH = 32;

		/// <summary>
		/// Encrypt the specified input and password.
		/// </summary>
		/// <returns>The encrypt.</returns>
		/// <param name="input">Input.</param>
		/// <param name="password">Password.</param>
		public static string Encrypt (string input, string password)
		{
			byte[] initializationVector = CreateInitializationVector ();

			ICryptographicKey key = CreateKey (password);
			// PKCS7 pads to whole 16-byte blocks. Example: a 5-byte input gives 16 bytes, which is
			// 24 Base64 characters.
			var encryptedData = WinRTCrypto.CryptographicEngine.Encrypt (key, (WinRTCrypto.CryptographicBuffer.ConvertStringToBinary (input, Encoding.UTF8)), initializationVector);

			return WinRTCrypto.CryptographicBuffer.EncodeToBase64String (encryptedData);
		}

		/// <summary>
		/// Encrypt the specified input byte[] and password.
		/// </summary>
		/// <returns>The encrypt.</returns>
		/// <param name="input">Input.</param>
		/// <param name="password">Password.</param>
		public static byte[] Encrypt (byte[] input, string password)
		{
			byte[] initializationVector = CreateInitializationVector ();

			ICryptographicKey key = CreateKey (password);
			var encryptedData = WinRTCrypto.CryptographicEngine.Encrypt (key, input, initializationVector);

			return encryptedData;
		}

		/// <summary>
		/// Decrypt the specified input and password.
		///
		/// Decrypt : Convert String to base64String then decrypt
		/// </summary>
		/// <returns>The decrypt.</returns>
		/// <param name="input">Input.</param>
		/// <param name="password">Password.</param>
		public static string Decrypt (string input, string password)
		{
			// Every call returns the same IV, which lets Decrypt rebuild the one Encrypt used.
			byte[] initializationVector = CreateInitializationVector ();

			ICryptographicKey key = CreateKey (password);
			// Input must be Base64 output from the string Encrypt overload, made with the same
			// password.
			var decryptedData = WinRTCrypto.CryptographicEngine.Decrypt (key, (WinRTCrypto.CryptographicBuffer.DecodeFromBase64String (input)), initializationVector);
			return WinRTCrypto.CryptographicBuffer.ConvertBinaryToString (Encoding.UTF8, decryptedData);
		}

		/// <summary>
		/// Decrypt the specified input byte[] and password.
		/// </summary>
		/// <returns>The decrypt.</returns>
		/// <param name="input">Input.</param>
		/// <param name="password">Password.</param>
		public static byte[] Decrypt (byte[] input, string password)
		{
			byte[] initializationVector = CreateInitializationVector ();

			ICryptographicKey key = CreateKey (password);
			var decryptedData = WinRTCrypto.CryptographicEngine.Decrypt (key, input, initializationVector);
			return decryptedData;
		}

		/// <summary>
		/// Creates the key.
		/// </summary>
		/// <returns>The key.</returns>
		/// <param name="password">Password.</param>
		/// <exception cref="ArgumentException">Password size.</exception>
		private static ICryptographicKey CreateKey (string password)
		{
			var alg = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm (SymmetricAlgorithm.AesCbcPkcs7);
			// Checked before any encrypt or decrypt, so a wrong-length password always throws
			// ArgumentException.
			if (password.Length != KEY_LENGTH) {
				throw new ArgumentException ("Key Input size should be " + KEY_LENGTH.ToString () + " characters.");
			}

			var keyBuffer = WinRTCrypto.CryptographicBuffer.ConvertStringToBinary (password, Encoding.UTF8);

			ICryptographicKey key = alg.CreateSymmetricKey (keyBuffer);
			return key;
		}

		/// <summary>
		/// Creates the initialization vector.
		/// </summary>
		/// <returns>The initialization vector.</returns>
		private static byte[] CreateInitializationVector ()
		{
			// Will use same IV for simplicity
			var iv = WinRTCrypto.CryptographicBuffer.CreateFromByteArray (Encoding.UTF8.GetBytes ("0562478782347659"));

			return iv;
		}
	}
}
