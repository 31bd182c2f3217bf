using System;
using System.Globalization;
using System.Text;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace PrideZa.Core
{
    /// <summary>
    /// Base encryption service. Encryption and Decryption do nothing.
    /// </summary>
    public abstract class EncryptionBase : IEncryptionService
    {
        public virtual EncryptionProviders EncryptionType
        {
            get { return EncryptionProviders.None; }
        }

        #region IEncryptionService Members

        public virtual string EncryptionKey { get; set; }

        public virtual byte[] Encrypt(byte[] input)
        {
            return input;
        }

        public virtual byte[] Decrypt(byte[] input)
        {
            return input;
        }
        #endregion

        protected EncryptionBase()
        {
            EncryptionKey = string.Empty;
        }

        /// <summary>
        /// Encrypts the given string.
        /// </summary>
        /// <param name="value">A string.</param>
        /// <returns>The encrypted string.</returns>
        public virtual byte[] EncryptString(string value)
        {
            if (value == null) return null;
            return Encrypt(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Encrypts the invariant string form of the given value.
        /// </summary>
        /// <param name="value">A value, or null.</param>
        /// <returns>The encrypted string form, or null.</returns>
        public virtual byte[] EncryptObject(object value)
        {
            if (value == null) return null;
            return EncryptString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Decrypts the given string.
        /// </summary>
        /// <param name="value">The encrypted string.</param>
        /// <returns>The decrypted string.</returns>
        public virtual string DecryptString(byte[] value)
        {
            if (value == null) return null;
            byte[] decrypted = Decrypt(value);
            return Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
        }

        /// <summary>
        /// Template method for all encryption operations.
        /// </summary>
        /// <param name="input">Input for encryption.</param>
        /// <param name="bufferedBlockCipher">The BouncyCastle BufferedBlockCipher.</param>
        /// <param name="cipherParameters">BouncyCastle key parameters.</param>
        /// <returns>Encrypted data.</returns>
        protected byte[] Encrypt(byte[] input, BufferedBlockCipher bufferedBlockCipher, ICipherParameters cipherParameters)
        {
            return Process(input, bufferedBlockCipher, cipherParameters, true);
        }

        /// <summary>
        /// Template method for all decryption operations.
        /// </summary>
        /// <param name="input">Input for decryption.</param>
        /// <param name="bufferedBlockCipher">The BouncyCastle BufferedBlockCipher.</param>
        /// <param name="cipherParameters">BouncyCastle key parameters.</param>
        /// <returns>Decrypted data.</returns>
        protected byte[] Decrypt(byte[] input, BufferedBlockCipher bufferedBlockCipher, ICipherParameters cipherParameters)
        {
            return Process(input, bufferedBlockCipher, cipherParameters, false);
        }

        /// <summary>
        /// Uses BouncyCastle to encrypt/decrypt input.
        /// </summary>
        /// <param name="input">Input for encryption/decryption.</param>
        /// <param name="bufferedBlockCipher">The BouncyCastle BufferedBlockCipher.</param>
        /// <param name="cipherParameters">BouncyCastle key parameters.</param>
        /// <param name="forEncryption">True if the operation should be an encryption operation.</param>
        /// <returns>Encrypted/Decrypted data.</returns>
        protected byte[] Process(byte[] input, BufferedBlockCipher bufferedBlockCipher, ICipherParameters cipherParameters, bool forEncryption)
        {
            bufferedBlockCipher.Init(forEncryption, cipherParameters);
            byte[] output = new byte[bufferedBlockCipher.GetOutputSize(input.Length)];
            int count = bufferedBlockCipher.ProcessBytes(input, 0, input.Length, output, 0);
            count += bufferedBlockCipher.DoFinal(output, count);
            if (count == output.Length)
            {
                return output;
            }
            else
            {
                byte[] trimmed = new byte[count];
                Array.Copy(output, 0, trimmed, 0, count);
                return trimmed;
            }
        }

    }

    /// <summary>
    /// An implementation of the AES-256 encryption algorithm based on BouncyCastle.
    /// </summary>
    public class Aes256EncryptionService : EncryptionBase
    {
        /// <summary>
        /// Key bytes.
        /// </summary>
        private byte[] _key;

        /// <summary>
        /// Passphrase as it was set.
        /// </summary>
        private string _passphrase;

        public override EncryptionProviders EncryptionType
        {
            get { return EncryptionProviders.Aes256; }
        }

        /// <summary>
        /// Passphrase used to encrypt and decrypt data.
        /// </summary>
        public override string EncryptionKey
        {
            get
            {
                return _passphrase;
            }
            set
            {
                _passphrase = value;
                _key = Encoding.UTF8.GetBytes(value ?? string.Empty);
                if (_key.Length != 128 / 8 && _key.Length != 192 / 8 && _key.Length != 256 / 8)
                {
                    Array.Resize(ref _key, 128 / 8);
                }
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Aes256EncryptionService()
        {
            EncryptionKey = string.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">Passphrase used to encrypt/decrypt.</param>
        public Aes256EncryptionService(string key)
        {
            EncryptionKey = key;
        }

        /// <summary>
        /// Encryption using AES-256.
        /// </summary>
        /// <param name="input">Input to encrypt.</param>
        /// <returns>Encrypted data.</returns>
        public override byte[] Encrypt(byte[] input)
        {
            ICipherParameters cipherParameters = new KeyParameter(_key);
            var block = new AesEngine();
            IBlockCipherPadding padding = new ZeroBytePadding();
            var bufferedBlockCipher = new PaddedBufferedBlockCipher(block, padding);
            return Encrypt(input, bufferedBlockCipher, cipherParameters);
        }

        /// <summary>
        /// Decryption using AES-256.
        /// </summary>
        /// <param name="input">Input to decrypt.</param>
        /// <returns>Decrypted data.</returns>
        public override byte[] Decrypt(byte[] input)
        {
            ICipherParameters cipherParameters = new KeyParameter(_key);
            var block = new AesEngine();
            IBlockCipherPadding padding = new ZeroBytePadding();
            var bufferedBlockCipher = new PaddedBufferedBlockCipher(block, padding);
            return Decrypt(input, bufferedBlockCipher, cipherParameters);
        }
    }
}
