/*
 * Contract for services that encrypt and decrypt bytes, strings and objects with a settable key
 * and report which provider kind they use.
 */
namespace PrideZa.Core
{
    public interface IEncryptionService
    {
        EncryptionProviders EncryptionType { get; }

        string EncryptionKey { get; set; }

        byte[] Encrypt(byte[] input);
        byte[] Decrypt(byte[] input);
        byte[] EncryptString(string input);
        byte[] EncryptObject(object input);
        string DecryptString(byte[] input); 
    }
}
