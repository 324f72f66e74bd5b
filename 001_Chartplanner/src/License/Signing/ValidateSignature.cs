using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Chartplanner.License.Exceptions;
using Chartplanner.License.Signing;

namespace Chartplanner.License.Signing
{
    /// <summary>
    /// Checks a base64 RSA PKCS#1 v1.5 signature over the SHA-256 hash of the UTF-8 data against
    /// SigningKeys.RSA. Throws instead of returning false.
    /// </summary>
    class ValidateSignature : IValidateSignature
    {
        public void Validate(string data, string signature)
        {
            if (String.IsNullOrEmpty(data))
            {
                throw new LicenseSigningFailureException("License signature not correct. Please contact Dalmefen!", new LicenseSigningFailureException("No data to sign"));
            }
            if (String.IsNullOrEmpty(signature))
            {
                throw new LicenseSigningFailureException("License signature not correct. Please contact Dalmefen!", new LicenseSigningFailureException("No signature"));
            }
            if (!VerifyData(data, signature, SigningKeys.RSA))
            {
                // The inner exception carries the signed text and the signature for logs. The
                // outer message is what users see.
                throw new LicenseSigningFailureException("License signature not correct. Please contact Dalmefen!", new LicenseSigningFailureException("Signature verification failed." + Environment.NewLine + "Data: " + data + Environment.NewLine + "Signature: " + signature));
            }
        }

        private bool VerifyData(string originalMessage, string signedHash, RSA recipientsPublicRsaKey)
        {
            var byteConverter = new UTF8Encoding();
            var originalBytes = byteConverter.GetBytes(originalMessage);
            // Convert.FromBase64String throws FormatException on a malformed signature, and
            // nothing here catches it.
            var signedHashBytes = Convert.FromBase64String(signedHash);
            return VerifyData(originalBytes, signedHashBytes, recipientsPublicRsaKey);
        }

        /// <summary>
        /// The deformatter expects a digest, not raw data, so the SHA-256 hash is computed first.
        /// </summary>
        private bool VerifyData(byte[] originalBytes, byte[] signedHash, RSA recipientsPublicRsaKey)
        {
            byte[] hashedBytes;
            using (SHA256 hashProvider = SHA256.Create())
            {
                hashedBytes = hashProvider.ComputeHash(originalBytes);
            }

            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(recipientsPublicRsaKey);
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter.VerifySignature(hashedBytes, signedHash);
        }
    }

    public class SigningKeys
    {
        /// <summary>
        /// Parses a base64 DER public key by fixed position. Returns null for any layout it does
        /// not expect.
        /// </summary>
        private static RSA CreateRsaProviderFromPublicKey(string publicKeyString)
        {

            byte[] SeqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

            using (MemoryStream mem = new MemoryStream(Convert.FromBase64String(publicKeyString)))
            {
                using (BinaryReader binr = new BinaryReader(mem))    //wrap Memory Stream with BinaryReader for easy reading
                {
                    ushort twobytes = 0;
                    twobytes = binr.ReadUInt16();
                    // ReadUInt16 is little-endian, so bytes 30 81 arrive as 0x8130. A length
                    // marked 0x81 has one length byte after it and 0x82 has two, and both are
                    // skipped. A short-form length returns null.
                    if (twobytes == 0x8130)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8230)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;

                    // The next 15 bytes must equal SeqOID exactly.
                    if (!CompareBytearrays(binr.ReadBytes(15), SeqOID))
                        return null;

                    // --- Scan PKCS 'Package'
                    twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8103) //data read as little endian order (actual data order for Bit String is 03 81)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8203)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;

                    if (binr.ReadByte() != 0x00)    //expect a null byte for the unused bits of the Bit String
                        return null;

                    // ---------  Second sequence (Actual public key ) -------
                    twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8130)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8230)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;

                    // --------------------  Public Key  -------------
                    // ---------  Read Modulus  -----------------------

                    twobytes = binr.ReadUInt16();
                    byte lowbyte = 0x00;
                    byte highbyte = 0x00;

                    if (twobytes == 0x8102) //data read as little endian order (actual data order for Integer is 02 81)
                        lowbyte = binr.ReadByte();  // read next bytes which is bytes in modulus
                    else if (twobytes == 0x8202)
                    {
                        highbyte = binr.ReadByte(); //advance 2 bytes
                        lowbyte = binr.ReadByte();
                    }
                    else
                        return null;
                    // Builds the modulus length from big-endian bytes. Example: 02 82 01 01 gives
                    // highbyte 0x01, lowbyte 0x01, so modsize is 257.
                    byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };   //reverse byte order since asn.1 key uses big endian order
                    int modsize = BitConverter.ToInt32(modint, 0);

                    // DER adds a zero byte before a modulus whose top bit is set. RSAParameters
                    // needs the bare value, so 257 drops to 256.
                    if (binr.PeekChar() == 0x00)
                    {   //if first byte (highest order) of modulus is zero, don't include it
                        binr.ReadByte();    //skip this null byte
                        modsize--;   //reduce modulus buffer size by 1
                    }

                    byte[] Modulus = binr.ReadBytes(modsize);   //read the modulus bytes

                    if (binr.ReadByte() != 0x02)            //expect an Integer for the exponent data
                        return null;
                    // The exponent length is read as one short-form byte, so at most 127 exponent
                    // bytes are read.
                    int expbytes = (int)binr.ReadByte();        // should only need one byte for actual exponent data (for all useful values)
                    byte[] Exponent = binr.ReadBytes(expbytes);

                    RSA rsa = RSA.Create();
                    RSAParameters rsaKeyInfo = new RSAParameters
                    {
                        Modulus = Modulus,
                        Exponent = Exponent
                    };

                    rsa.ImportParameters(rsaKeyInfo);
                    return rsa;

                }
            }
        }

        /// <summary>
        /// Element-wise equality. Arrays of different lengths are never equal.
        /// </summary>
        private static bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i])
                    return false;
                i++;
            }
            return true;
        }

        /// <summary>
        /// Loaded once from license.pk beside the executing assembly. A missing file makes the
        /// first use of SigningKeys throw TypeInitializationException, and an unexpected layout
        /// leaves RSA null.
        /// </summary>
        public static RSA RSA = CreateRsaProviderFromPublicKey(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "license.pk")));
    }
}
