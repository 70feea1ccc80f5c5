/*
 * Encrypts and decrypts license data with the platform's default symmetric algorithm. One fixed
 * key and IV pair is used for requests and another for licenses, and data must be decrypted with
 * the same pair that encrypted it. Encrypt accepts any serialized bytes. The decrypt path expects
 * the plaintext to be XML for LicStruct and deserializes it directly from the decrypting stream.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    public class EncryptDecryptLicense
    {
        /// <summary>
        /// The keys and IVs are the ASCII bytes of these strings. Their lengths must be valid for
        /// the default algorithm, or CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        byte[] RequestIV = ASCIIEncoding.ASCII.GetBytes("IV_PLACEHOLDER_1");
        byte[] RequestKey = ASCIIEncoding.ASCII.GetBytes("REQUEST_KEY_PLACEHOLDER_32_BYTES");

        byte[] LicenseIV = ASCIIEncoding.ASCII.GetBytes("IV_PLACEHOLDER_2");
        byte[] LicenseKey = ASCIIEncoding.ASCII.GetBytes("LICENSE_KEY_PLACEHOLDER_32_BYTES");

        public byte[] EncryptRequest(MemoryStream stream)
        {
            return Encrypt(stream, RequestKey, RequestIV);
        }
        public byte[] EncryptLicense(MemoryStream stream)
        {
            return Encrypt(stream, LicenseKey, LicenseIV);
        }
        /// <summary>
        /// The input bytes are decoded as UTF-8 text and written through a StreamWriter, which
        /// encodes UTF-8, into the CryptoStream. The nested usings close the writer and the
        /// CryptoStream first, which flushes the final padded block, before ToArray reads the
        /// ciphertext.
        /// </summary>
        public byte[] Encrypt(MemoryStream stream, byte[] key, byte[] IV)
        {
            byte[] encryptedByteArray = null;
            //Setup rijndael
            SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();


            using (MemoryStream encryptedStream = new MemoryStream())
            {
                using (ICryptoTransform encryptor = rijn.CreateEncryptor(key, IV))
                {
                    using (CryptoStream csEncrypt = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter encryptWriter = new StreamWriter(csEncrypt))
                        {
                            encryptWriter.Write(ASCIIEncoding.UTF8.GetString(stream.ToArray()));
                        }
                    }
                }
                encryptedByteArray = encryptedStream.ToArray();
            }
            rijn.Clear();
            return encryptedByteArray;
        }
        public LicStruct Decrypt_DeserializeLicense(byte[] s)
        {
            LicStruct l = null;
            l=Decrypt_Deserialize(s, LicenseKey, LicenseIV);
            return l;
        }
        public LicStruct Decrypt_DeserializeRequest(byte[] s)
        {
            LicStruct l = null;
            l = Decrypt_Deserialize(s, RequestKey, RequestIV);
            return l;
        }

        /// <summary>
        /// XmlSerializer reads straight from the decrypted text. A wrong key or corrupt data shows
        /// up as an exception from the decryptor or the serializer, which is not caught here.
        /// </summary>
        private LicStruct Decrypt_Deserialize(byte[] s, byte[] RijnKey, byte[] RijnIV)
        {
            LicStruct l = null;
            //Setup rijndael
            SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();

            using (MemoryStream encryptedStream = new MemoryStream(s))
            {
                using (ICryptoTransform encryptor = rijn.CreateDecryptor(RijnKey, RijnIV))
                {
                    using (CryptoStream csEncrypt = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader encryptWriter = new StreamReader(csEncrypt))
                        {
                            XmlSerializer x = new XmlSerializer(typeof(LicStruct));
                            l = x.Deserialize(encryptWriter) as LicStruct;
                        }
                    }
                }
            }
            rijn.Clear();
            return l;
        }

    }

    /// <summary>
    /// Public read-write properties let XmlSerializer round-trip the license; XmlSerializer writes
    /// the byte arrays as base64 text.
    /// </summary>
    public class LicStruct
    {
        public List<byte[]> MACs
        { get; set; }

        public List<uint[]> ReqDevices
        { get; set; }

        public List<uint[]> LicensedDevices
        { get; set; }

        public int RemovedLicenses
        { get; set; }
        public List<string> ListVersionInfo
        { get; set; }
    }
}
