/*
 * Thrown when a file's XML signature is missing or fails to verify; the message names the file.
 */
using System;

namespace MDLC.Tools.XmlSigning.Verify
{
    public class InvalidSignatureException : Exception
    {
        public InvalidSignatureException(string filePath)
            : base(string.Format("The signature of {0} is missing or invalid.", filePath))
        {
        }
    }
}
