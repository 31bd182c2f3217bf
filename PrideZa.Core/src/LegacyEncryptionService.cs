/*
 * Encrypts and decrypts with Rijndael in CBC mode with PKCS7 padding. The key is the MD5 hash of a
 * passphrase, and the initialization vector is fixed when the object is built. Setting
 * EncryptionKey rehashes the passphrase, so every later call uses the new key. The byte-array
 * methods push the data through a read-mode CryptoStream and collect the output. The stream
 * methods wrap the caller's stream and hand the wrapper back for the caller to use and dispose.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PrideZa.Core
{
    public class LegacyEncryptionService : EncryptionBase
    {
        private byte[] _key;
        private byte[] _iv;
        private string _passphrase;

        public override EncryptionProviders EncryptionType
        {
            get { return EncryptionProviders.Aes256; }
        }
        public override string EncryptionKey
        {
            get
            {
                return _passphrase;
            }
            set
            {
                _passphrase = value;
                // MD5 yields 16 bytes, which matches the 128-bit key size set on the cipher; a
                // null passphrase is hashed as empty text.
                using (MD5 md = new MD5CryptoServiceProvider())
                {
                    _key = md.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                }
            }
        }
        public byte[] InitializationVector
        {
            get { return _iv; }
        }

        public LegacyEncryptionService(byte[] initializationVector)
        {
            // Derives a key from the empty passphrase so that _key is set even when no passphrase
            // is given.
            EncryptionKey = string.Empty;
            _iv = initializationVector;
        }

        public LegacyEncryptionService(string key, byte[] initializationVector)
            : this(initializationVector)
        {
            EncryptionKey = key;
        }

        public override byte[] Encrypt(byte[] input)
        {
			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{
				rijndaelCipher.Mode = CipherMode.CBC;
				rijndaelCipher.Padding = PaddingMode.PKCS7;
				rijndaelCipher.KeySize = 128;
				// A 128-bit block size makes this Rijndael setup equivalent to AES, with the
				// 16-byte IV given at construction.
				rijndaelCipher.BlockSize = 128;
				rijndaelCipher.IV = _iv;
				rijndaelCipher.Key = _key;

				ICryptoTransform transform = rijndaelCipher.CreateEncryptor();

				using (MemoryStream ms = new MemoryStream(input))
				{
					// Reading through the stream pulls out ciphertext. PKCS7 adds 1 to 16 bytes,
					// so input.Length + 16 always fits the output; for example, 20 bytes in become
					// 32 bytes out, within a 36-byte starting buffer.
					using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Read))
					{
						// Returning dynamically-sized array
						return Utils.ReadAllBytes(cs, input.Length + 16);
					}
				}
			}
        }

        public CryptoStream Encrypt(Stream stream)
        {
			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{
				rijndaelCipher.Mode = CipherMode.CBC;
				rijndaelCipher.Padding = PaddingMode.PKCS7;
				rijndaelCipher.KeySize = 128;
				rijndaelCipher.BlockSize = 128;
				rijndaelCipher.IV = _iv;
				rijndaelCipher.Key = _key;

				ICryptoTransform transform = rijndaelCipher.CreateEncryptor();

				// Bytes written to the returned stream are encrypted into the given stream; the
				// caller must dispose it so the final padded block is written.
				return new CryptoStream(stream, transform, CryptoStreamMode.Write);
			}
        }

        public override byte[] Decrypt(byte[] input)
        {
			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{
				rijndaelCipher.Mode = CipherMode.CBC;
				rijndaelCipher.Padding = PaddingMode.PKCS7;
				rijndaelCipher.KeySize = 128;
				rijndaelCipher.BlockSize = 128;
				rijndaelCipher.IV = _iv;
				rijndaelCipher.Key = _key;

				ICryptoTransform transform = rijndaelCipher.CreateDecryptor();

				using (MemoryStream ms = new MemoryStream(input))
				{
					using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Read))
					{
						// Plaintext is never longer than the ciphertext, so input.Length is enough
						// and ReadAllBytes trims the rest; a wrong key or IV usually fails the
						// padding check with a CryptographicException.
						return Utils.ReadAllBytes(cs, input.Length);
					}
				}
			}
        }

		public CryptoStream Decrypt(Stream stream)
		{
			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{
				rijndaelCipher.Mode = CipherMode.CBC;
				rijndaelCipher.Padding = PaddingMode.PKCS7;
				rijndaelCipher.KeySize = 128;
				rijndaelCipher.BlockSize = 128;
				rijndaelCipher.IV = _iv;
				rijndaelCipher.Key = _key;

				ICryptoTransform transform = rijndaelCipher.CreateDecryptor();

				// Reading the returned stream yields plaintext decrypted from the given stream;
				// the caller owns and disposes both streams.
				return new CryptoStream(stream, transform, CryptoStreamMode.Read);
			}
		}
    }
}
