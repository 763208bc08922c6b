/*
 * Loads a license key from an XML file and checks it. The constructor reads the file's root
 * attributes and its product, options, MAC address, key and authHash nodes into read-only fields.
 * It then verifies an RSA signature over product name, version, MAC address and options against a
 * built-in public key. The license is marked Valid only if that signature checks out and the MAC
 * address in the file equals the one supplied by the caller. Any node that is missing leaves its
 * field as an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ZalmeMex.Features.License
{
    #region Exceptions

    /// <summary>
    /// Thrown by the LicenseKey constructor when the document has no licenseKey root element.
    /// </summary>
    internal class InvalidLicenseFormatException : Exception
    {
        public InvalidLicenseFormatException()
            : base("License key format is invalid.")
        {
        }
    }

    #endregion

    public class LicenseKey
    {
        /// <summary>
        /// FilePath does not hold a directory. It is "factory" or "user" depending on the file's
        /// directory, and "" when the file has no directory name.
        /// </summary>
        public readonly string FileFullPath;
        public readonly string FileName;
        public readonly string FilePath;

        public readonly string LicVersion;
        public readonly string LicCreated;
        public readonly string ProductName;
        public readonly string ProductVersion;
        public readonly string ProductSupplier;
        public readonly string ProductPN;
        public readonly string ProductSN;
        public readonly string Options;
        public readonly string MacAddress;
        public readonly string Key;
        public readonly string AuthHash;

        // true if validated
        public readonly bool Valid;

        // true if license file signature is valid
        public readonly bool SignatureValid;

        /// <summary>
        /// Gets the attribute value of the specified node
        /// or empty string if not found.
        /// Useful if you write a protocole that may receive some unvalid values
        /// </summary>
        public string GetAttributeValueOrEmpty(XmlNode node, string attribute)
        {
            // Returns "" for a null node, a node with no attribute collection, or a missing
            // attribute. Callers can therefore store the result without null checks.
            if (node == null || node.Attributes == null)
            {
                return "";
            }
            XmlAttribute attributeVersion = node.Attributes[attribute];

            if (attributeVersion == null)
            {
                return "";
            }
            return attributeVersion.Value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseKey(string fileFullPath, string systemMac)
        {
            // Every string field starts as "", so any node or attribute missing from the file
            // leaves "" rather than null.
            FilePath = "";
            LicVersion = "";
            LicCreated = "";
            ProductName = "";
            ProductVersion = "";
            ProductSupplier = "";
            ProductPN = "";
            ProductSN = "";
            Options = "";
            MacAddress = "";
            Key = "";
            AuthHash = "";
            Valid = false;
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, the parser does not fetch external resources referenced by the
            // document.
            xmlDoc.XmlResolver = null;

            FileFullPath = fileFullPath;
            // A null path, an empty path or a missing file throws before any reading. A malformed
            // XML file makes Load throw, and that exception leaves the constructor unhandled.
            if (FileFullPath == null)
                throw (new ArgumentNullException("fileFullPath"));
            if (FileFullPath.Length == 0)
                throw (new ArgumentOutOfRangeException("fileFullPath"));
            if (!File.Exists(FileFullPath))
                throw (new FileNotFoundException("License key file does not exist."));

            FileInfo fileInfo = new FileInfo(FileFullPath);
            FileName = fileInfo.Name;
            // The check ignores case, so a directory such as /data/Factory/lic gives "factory" and
            // /data/lic gives "user".
            if (fileInfo.DirectoryName != null)
                FilePath = fileInfo.DirectoryName.IndexOf("factory",
                    StringComparison.InvariantCultureIgnoreCase) == -1
                    ? "user"
                    : "factory";

            using (var stream = File.OpenRead(FileFullPath))
                xmlDoc.Load(stream);

            XmlNode nodeLicenseKey = xmlDoc.SelectSingleNode("/licenseKey");

            // Only a root named exactly licenseKey is accepted.
            if (nodeLicenseKey == null)
            {
                throw new InvalidLicenseFormatException();
            }

            LicVersion = GetAttributeValueOrEmpty(nodeLicenseKey, "version");
            LicCreated = GetAttributeValueOrEmpty(nodeLicenseKey, "created");

            XmlNode nodeProduct = nodeLicenseKey.SelectSingleNode("product");
            // The product name is the node's text, while version, supplier, pn and sn are its
            // attributes.
            if (nodeProduct != null)
            {
                ProductName = nodeProduct.InnerText;
                ProductVersion = GetAttributeValueOrEmpty(nodeProduct, "version");
                ProductSupplier = GetAttributeValueOrEmpty(nodeProduct, "supplier");
                ProductPN = GetAttributeValueOrEmpty(nodeProduct, "pn");
                ProductSN = GetAttributeValueOrEmpty(nodeProduct, "sn");
            }
            XmlNode nodeOption = nodeLicenseKey.SelectSingleNode("options");

            if (nodeOption != null)
            {
                Options = nodeOption.InnerText;
            }
            XmlNode nodeMac = nodeLicenseKey.SelectSingleNode("macAddress");

            if (nodeMac != null)
            {
                MacAddress = nodeMac.InnerText;
            }
            XmlNode nodeKey = nodeLicenseKey.SelectSingleNode("key");

            if (nodeKey != null)
            {
                Key = nodeKey.InnerText;
            }
            XmlNode nodeAuthHash = nodeLicenseKey.SelectSingleNode("authHash");

            if (nodeAuthHash != null)
            {
                AuthHash = nodeAuthHash.InnerText;
            }

            // Valid needs both a valid signature and an exact, case-sensitive match between
            // systemMac and the file's MAC address. A null systemMac therefore never matches.
            SignatureValid = SignatureIsValid();
            Valid = SignatureValid && systemMac == MacAddress;
        }

        /// <summary>
        /// Get the data used for the signature
        /// </summary>
        private byte[] SignatureData
        {
            get
            {
                // The four values are joined with no separators before UTF-8 encoding. So name
                // "AB" with version "1" and name "A" with version "B1" produce the same bytes.
                StringBuilder data = new StringBuilder(100);

                data.Append(ProductName);
                data.Append(ProductVersion);
                data.Append(MacAddress);
                data.Append(Options);

                return Encoding.UTF8.GetBytes(data.ToString());
            }
        }

        /// <summary>
        /// Checks if the signature is valid
        /// </summary>
        /// <returns>true if the signature is valid, false otherwise</returns>
        private bool SignatureIsValid()
        {
            // If any signed field is empty, the check returns false without doing any
            // cryptography.
            if (string.IsNullOrEmpty(MacAddress) || string.IsNullOrEmpty(ProductName) ||
                string.IsNullOrEmpty(ProductVersion) || string.IsNullOrEmpty(Options))
            {
                return false;
            }
            // Only the modulus and exponent are imported, so this provider can verify signatures
            // but cannot sign.
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            // Set the public key
            RSAParameters rsaParams = new RSAParameters
            {
                Modulus =
                    Convert.FromBase64String("16p/BwEFhOdFY+Ozcw9pdAKF79VBwdx+EbSle/WDoqh09e/sPt+VldPOKzXZXoSeXwsBG07aPRPRQ6VjQvjEuQ=="),
                Exponent = Convert.FromBase64String("AQAB")
            };
            provider.ImportParameters(rsaParams);
            // VerifyData hashes SignatureData with SHA-1 and checks Key, decoded from Base64, as a
            // PKCS#1 v1.5 signature. A Key that is not valid Base64 makes Convert throw out of the
            // constructor instead of returning false.
            bool answer = provider.VerifyData(SignatureData, new SHA1CryptoServiceProvider(),
                Convert.FromBase64String(Key));
            return answer;
        }
    }
}
