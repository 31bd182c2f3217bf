/*
 * Checks that the descriptor generated for an XML vault with AES-256 encryption holds a command
 * name, then its path, mode and encryption arguments.
 */
using System.IO;
using PrideZa;
using PrideZa.Core;
using PrideZa.DAL;
using Xunit;

namespace PrideZa.Tests
{
    public class WpfTests
    {
        [Fact]
        public void KeyFileDescriptorOfXmlVaultNamesItsPathModeAndEncryption()
        {
            string path = Path.Combine(Path.GetTempPath(), "wpf-descriptor.xml");
            var provider = new XmlProvider(path, new Aes256EncryptionService("secret"));

            // Assert.Equal compares the arrays element by element, so both the order and the text
            // of each entry must match.
            Assert.Equal(new[] { "prideza db", "-db=" + path, "-mode=XML", "-encryption=Aes256" },
                PrideZaWPFBLL.GenerateDescriptor(provider));
        }
    }
}
