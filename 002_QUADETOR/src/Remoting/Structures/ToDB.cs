/*
 * Keeps SQL Server connection settings, and stores the password in encrypted form in the
 * serialized Password value. PasswordD is the plain-text view: its setter encrypts the value and
 * adds a marker prefix, and its getter strips the marker and decrypts. A value without the marker
 * is returned unchanged. Equality, hashing and ordering use only the server and database names,
 * written as server\database.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.IO;

namespace QUADETOR.Remoting.Structures
{
    [Serializable]
    public class ToDB : IComparable<ToDB>
    {
        /// <summary>
        /// The same fixed IV and key serve both Encrypt and Decrypt, so a stored value can be read
        /// back only with this same pair.
        /// </summary>
        private byte[] IV = System.Text.Encoding.ASCII.GetBytes("REPLACE_WITH_16B");
        private byte[] key = System.Text.Encoding.ASCII.GetBytes("REPLACE_WITH_YOUR_32_BYTE_KEY___");

        private readonly string EncryptionMarker = "#!#enc#!#";

        [XmlElement("Password")]
        public string Password { get; set; }

        /// <summary>
        /// Writes the input as UTF-16 text through the default symmetric algorithm and returns the
        /// cipher bytes as Base64. Any exception is swallowed and yields an empty string, which the
        /// PasswordD setter takes as the cue to store the value unencrypted.
        /// </summary>
        private string Encrypt(string input)
        {
            string sOutputFilename = string.Empty;

            try
            {
                var algorithm = SymmetricAlgorithm.Create();
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ICryptoTransform desencrypt = algorithm.CreateEncryptor(key, IV))
                    {
                        using (CryptoStream cryptostream = new CryptoStream(ms, desencrypt, CryptoStreamMode.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(cryptostream, Encoding.Unicode))
                            {
                                sw.Write(input);
                            }
                        }
                    }
                    // This is read only after the writer and the crypto stream are disposed,
                    // because disposing flushes the final padded block into the memory stream.
                    sOutputFilename = Convert.ToBase64String(ms.ToArray());
                }
                algorithm.Clear();
            }
            catch
            { }

            return sOutputFilename;
        }

        /// <summary>
        /// Reverses Encrypt in three steps: it decodes the Base64, decrypts into a memory stream
        /// and decodes the bytes as UTF-16. Bad Base64, a wrong key or bad padding gives an empty
        /// string, not an exception.
        /// </summary>
        private string Decrypt(string input)
        {
            string retVal = string.Empty;
            try
            {
                byte[] fyle = Convert.FromBase64String(input);

                using (MemoryStream decMemStream = new MemoryStream())
                {
                    SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create();
                    using (CryptoStream decStream = new CryptoStream(decMemStream, algorithm.CreateDecryptor(key, IV), CryptoStreamMode.Write))
                    {
                        decStream.Write(fyle, 0, fyle.Length);
                        // Close must come before ToArray, so that the last block is decrypted and
                        // its padding removed.
                        decStream.Close();
                        byte[] decFile = decMemStream.ToArray();

                        // A StreamWriter using Encoding.Unicode writes a byte order mark before
                        // the text, so that mark is trimmed here.
                        retVal = Encoding.Unicode.GetString(decFile).TrimStart('\uFEFF');
                    }
                }
            }
            catch
            { }

            return retVal;
        }

        [XmlIgnore]
        public string PasswordD
        {
            get
            {
                if (Password != null)
                {
                    if (Password.StartsWith(EncryptionMarker))
                        return Decrypt(Password.Substring(EncryptionMarker.Length));
                    else
                        return Password;
                }
                else
                    return null;
            }
            set
            {
                string encriptedPass = Encrypt(value);
                if (string.IsNullOrEmpty(encriptedPass))
                    Password = value;
                else
                    Password = EncryptionMarker + encriptedPass;
            }
        }

        public string SQLServerName { get; set; }

        public string DBName { get; set; }

        public string UserID
        {
            get;
            set;
        }

        public ToDB()
        { }

        /// <summary>
        /// Assigns through PasswordD, so the plain password is stored encrypted whenever encryption
        /// succeeds.
        /// </summary>
        public ToDB(string SQL, string DB, string UID, string Pass)
        {
            this.SQLServerName = SQL;
            this.DBName = DB;
            this.UserID = UID;
            this.PasswordD = Pass;
        }

        public override string ToString()
        {
            return SQLServerName + "\\" + DBName;
        }

        /// <summary>
        /// DBName and SQLServerName are compared with case-sensitive string equality, and UserID
        /// and the password play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (!(obj is ToDB)) return false;

            return ((obj as ToDB).DBName == this.DBName && (obj as ToDB).SQLServerName == this.SQLServerName);
        }

        /// <summary>
        /// Hashes the upper-cased server\database text, so two objects that Equals finds equal
        /// always have the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().ToUpper().GetHashCode();
        }

        #region IComparable<ToDB> Members

        /// <summary>
        /// Casts to ToDB, so a non-null argument of any other type throws InvalidCastException. A
        /// null argument sorts first, because comparing a string with null gives a positive result.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.ToString().CompareTo(obj == null ? null : ((ToDB)obj).ToString());
        }

        public int CompareTo(ToDB obj)
        {
            return this.ToString().CompareTo(obj == null ? null : obj.ToString());
        }

        #endregion
    }
}
