/*
 * Names the encryption kinds a service can report: none or Aes256.
 */
namespace PrideZa.Core
{
    public enum EncryptionProviders
    {
        None,
        Aes256
    } 
}
