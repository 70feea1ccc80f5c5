/*
 * Holds plain data carriers that are serialized to XML. XmlElement attributes set the element
 * names, and XmlIgnore keeps the XPO Session and the plain-text password out of the output.
 * MailStruct stores its password only as Base64 ciphertext in cryppass. The PasswordD property
 * encrypts on set and decrypts on get through the private Encrypt and Decrypt helpers, which share
 * one static key and IV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADETOR.Communication;
using System.Xml.Serialization;
using QUADETOR.Types;
using DevExpress.Xpo;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using QUADETOR.Lib;

namespace QUADETOR.Remoting.Structures
{
    public class ToFile
    {
        public string FileName { get; set; }

        public QUADETOR.Types.EFileType FileType { get; set; }

        public ToFile()
        {
        }
    }

    public class RunningArcloop
    {
        [XmlElement("ArcParams")]
        public ArcDown ArcDown;

        /// <summary>
        /// Excluded from XML, so a deserialized instance has a null Session until a caller assigns
        /// one.
        /// </summary>
        [XmlIgnore]
        public Session Session;

        [XmlElement("Stats")]
        public LoopStats LoopStats;

        [XmlElement("DeviceUrl")]
        public DeviceUrl DevUrl;

        public RunningArcloop()
        {
        }

        /// <summary>
        /// Sets only the arc parameters and the device address; Session and LoopStats stay null.
        /// </summary>
        public RunningArcloop(ArcDown ArcDwn, DeviceUrl DeviceUrl)
        {
            this.ArcDown = ArcDwn;
            this.DevUrl = DeviceUrl;
        }
    }

    public class MailStruct
    {
        /// <summary>
        /// The key and IV are static and the same for every instance, so a cryppass value decrypts
        /// with any MailStruct.
        /// </summary>
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER_1");
        private static readonly byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");

        [XmlElement("Smtp_IP")]
        public string smtp_IP { get; set; }

        [XmlElement("Smtp_Port")]
        public int smtp_Port { get; set; }

        [XmlElement("Smtp_login_name")]
        public string login { get; set; }

        public bool enabled { get; set; }

        public bool ssl { get; set; }

        [XmlElement("CryptedPassword")]
        public string cryppass { get; set; }

        [XmlElement("Sender")]
        public string sender { get; set; }

        [XmlIgnore]
        public String PasswordD
        {
            get
            {
                if (this.cryppass != null)
                    return this.Decrypt(this.cryppass);
                else
                    return null;
            }
            // If encryption fails, Encrypt returns an empty string and the raw value is stored
            // instead. A null value encrypts the empty text, so the getter later returns an empty
            // string rather than null.
            set
            {
                String encrypt = this.Encrypt(value);
                if (string.IsNullOrEmpty(encrypt))
                {
                    this.cryppass = value;
                }
                else
                {
                    this.cryppass = encrypt;
                }
            }
        }

        public List<String> receiver { get; set; }

        [XmlElement("Path_to_Attachment")]
        public string attachment { get; set; }

        [XmlElement("Last_send")]
        public DateTime LastSend { get; set; }

        public int SendTime { get; set; }

        public static bool ParseEmail(String mail)
        {
            const string MatchEmailPattern =
            @"^(([^<>()[\]\\.,;:\s@\""]+"
            + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@"
            + @"((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}"
            + @"\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+"
            + @"[a-zA-Z]{2,}))$";

            Regex re = new Regex(MatchEmailPattern);
            bool result = re.IsMatch(mail);

            return result;
        }

        private String Encrypt(String input)
        {
            String encrypted = String.Empty;
            try
            {
                // SymmetricAlgorithm.Create() gives the platform's default algorithm. Decrypt must
                // create the same one for the bytes to round-trip.
                SymmetricAlgorithm crypt = SymmetricAlgorithm.Create();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = crypt.CreateEncryptor(key, IV))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter writer = new StreamWriter(cryptoStream, new UTF8Encoding(false)))
                            {
                                writer.Write(input);
                            }
                        }
                    }

                    // This read comes after the inner using blocks end because disposing the
                    // CryptoStream writes the final padded block; reading earlier would cut off
                    // the ciphertext.
                    encrypted = Convert.ToBase64String(memoryStream.ToArray());
                }

                crypt.Clear();
            }
            catch
            {
            }

            return encrypted;
        }

        private String Decrypt(String input)
        {
            String descrypted = String.Empty;
            try
            {
                byte[] encrypted = Convert.FromBase64String(input);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    SymmetricAlgorithm crypt = SymmetricAlgorithm.Create();
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypt.CreateDecryptor(key, IV), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(encrypted, 0, encrypted.Length);
                        // Closing the CryptoStream flushes and unpads the last block into
                        // memoryStream, and ToArray still works on the closed MemoryStream. Bad
                        // Base64 or a mismatched key falls into the empty catch and yields an
                        // empty string.
                        cryptoStream.Close();

                        descrypted = Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
            catch
            {
            }

            return descrypted;
        }
    }

    public class DeviceStatus
    {
        /// <summary>
        /// gets or sets the repeat time
        /// </summary>
        public Int64 RepeatTime { get; set; }

        public Int32 Type { get; set; }

        public Int32 OpID { get; set; }

        public Boolean Enabled { get; set; }

        [XmlElement("DeviceUrl")]
        public DeviceUrl DevUrl;

        public Int32 Range { get; set; }

        public Boolean LastState { get; set; }

        public List<QUADETOR.Remoting.Structures.TimeRange> TimeRange { get; set; }
    }
}
