/*
 * Signs a small XML config with XmlSigner and checks that Verifier.VerifyFile accepts it.
 * VerifyFile must reject it after a content change, when it is unsigned, and when a valid
 * signature comes from a different RSA key.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using MDLC.Tools.XmlSigning.Verify;
using Xunit;

namespace Common.Tests
{
    public class VerifierTests
    {
        /// <summary>
        /// Each call writes a new temp file, so the tests never share one.
        /// </summary>
        private static string NewConfig()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n    <add key=\"Url\" value=\"https://a.example\" />\n  </appSettings>\n</configuration>\n");
            return path;
        }

        [Fact]
        public void SignedFileVerifiesAndChangedFileDoesNot()
        {
            string path = NewConfig();
            XmlSigner.Program.SignFile(path);
            Assert.True(Verifier.VerifyFile(path));

            // The signature element is left as it is, but the digest it holds no longer matches
            // the changed URL.
            File.WriteAllText(path, File.ReadAllText(path).Replace("https://a.example", "https://b.example"));
            Assert.False(Verifier.VerifyFile(path));
        }

        [Fact]
        public void UnsignedFileAndFileSignedByAnotherKeyFail()
        {
            string path = NewConfig();
            // A file with no signature element fails rather than passing by default.
            Assert.False(Verifier.VerifyFile(path));

            // Signed correctly, but with a key that is not the product's, which the signature names itself.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(path);
            using (RSA otherKey = new RSACryptoServiceProvider(2048))
            {
                SignedXml signedXml = new SignedXml(doc) { SigningKey = otherKey };
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
                Reference reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
                // The enveloped transform leaves the Signature element out of the digest, since
                // that element is added inside the document it signs.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                // The key value is embedded in the signature, so the signature checks out against
                // that key; the failure must come from that key not being the expected one.
                signedXml.KeyInfo.AddClause(new RSAKeyValue(otherKey));
                signedXml.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            }
            doc.Save(path);
            Assert.False(Verifier.VerifyFile(path));
        }
    }
}
