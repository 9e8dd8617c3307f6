using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace MDLC.Tools.XmlSigning.Verify
{
    /// <summary>
    /// Checks the enveloped XML signature of a config or content file against the product's
    /// public key. The key pair is this build's own development pair; its private half signs with
    /// the signing tool's stand-in (stubs/XmlSigner).
    /// </summary>
    public static class Verifier
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>g9K3by5rA+fID7zVp76g4H1Y8FW4V1L5PXmRxo79NumG4YchWxuFxtdmj0jVqtrd1UWYOYakJqe+urlGUaHAVpF1sy4UXzckH520t+FjjpmjbKOErrWhkqMld/yYXiMHUMaYfkPX32oRixukp5nEmpKm/NW920c69cApzxQ0eQr4VJqyjeWwKStj9LYMov9+wqA5SQr8mUgPczrf4EU3eCb/k8V+i00Js+EzGxKMkACys1Bqz4Fv044ix4p/fzxvtCxgJ3W2RcBJi29HThJPiKVVTSwMxlIKkCIKwJmPAOIvip2VVz6dT8aEIvpQqC+jvluEqFq12uWcaDsZ0a6QJw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// True only when the file carries one signature, over the whole document, that this key
        /// verifies. Throws when the file cannot be read or parsed.
        /// </summary>
        public static bool VerifyFile(string path)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(path);
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != "")
            {
                return false;
            }
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKey);
                return signedXml.CheckSignature(rsa);
            }
        }
    }
}
