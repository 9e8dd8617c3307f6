/*
 * Stand-in for the maker's XML signing tool, which signs the product's configs and content files
 * with the maker's private key. This one signs with this build's own development key pair: the
 * private half is dev-signing-key.xml beside this file (embedded into the exe), the public half
 * is in MDLC.Tools.XmlSigning.Verify.Verifier (015).
 *
 * Usage: XmlSigner.exe <file> [<file>...]
 * Signs each file in place: one enveloped RSA-SHA256 signature over the whole document, added as
 * the last child of the root element (a previous signature is replaced).
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace XmlSigner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: XmlSigner.exe <file> [<file>...]");
                return 1;
            }
            foreach (string path in args)
            {
                SignFile(path);
                Console.WriteLine("Signed " + path);
            }
            return 0;
        }

        public static void SignFile(string path)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(path);
            foreach (XmlNode old in doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlNode>().ToList())
            {
                old.ParentNode.RemoveChild(old);
            }
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(ReadKey());
                SignedXml signedXml = new SignedXml(doc) { SigningKey = rsa };
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
                Reference reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            }
            doc.Save(path);
        }

        private static string ReadKey()
        {
            using (StreamReader reader = new StreamReader(typeof(Program).Assembly.GetManifestResourceStream("dev-signing-key.xml")))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
