/*
 * Passes data through unchanged while reporting no encryption. Byte arrays are returned as given,
 * and strings are only converted to and from UTF-8, with null mapping to null in both directions.
 */
using System.Text;

namespace PrideZa.Core
{
    public class NullEncryptionService : EncryptionBase
    {
        public override EncryptionProviders EncryptionType
        {
            get { return EncryptionProviders.None; }
        }
        public override byte[] Encrypt(byte[] input)
        {
            // Returns the same array rather than a copy, so later changes to it show up on both
            // sides.
            return input;
        }

        public override byte[] Decrypt(byte[] input)
        {
            return input;
        }

        public override byte[] EncryptString(string input)
        {
            if (input == null)
            {
                return null;
            }

            return Encoding.UTF8.GetBytes(input);
        }

        public override string DecryptString(byte[] input)
        {
            if (input == null)
            {
                return null;
            }

            return Encoding.UTF8.GetString(input, 0, input.Length);
        }
    }
}
