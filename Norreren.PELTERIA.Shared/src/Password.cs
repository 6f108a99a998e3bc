using System;
using System.Text;

using System.IO;
using System.Security.Cryptography;

using Norreren.PELTERIA.Shared.Exceptions;

namespace Norreren.PELTERIA.Shared
{
    ///<summary>Class that represents a password id.</summary>
    public class Password
    {

        ///<summary>holds the encrypted password id.</summary>
        private string m_password;

        ///<summary>holds the encryption key.</summary>
        private string m_key;

        /// <summary>
        /// The constructor of the Password class.
        /// </summary>
        public Password()
        {
        }

        /// <summary>
        /// The constructor of the Password class.
        /// </summary>
        /// <param name="password">The password to encrypt.</param>
        public Password(string password)
        {
            // Encrypts under the default Key, so this instance can decrypt the text only with that
            // same key.
            this.m_password = encryptString(password, Key);
        }

        /// <summary>
        /// The constructor of the Password class.
        /// </summary>
        /// <param name="password">The password to encrypt.</param>
        /// <param name="key">The key that will be used to encrypt the password.</param>
        public Password(string password, string key)
        {
            // The key is kept so that getDecryptedText decrypts with the key the text was
            // encrypted under.
            this.m_key = key;
            this.m_password = encryptString(password, key);
        }

        ///<summary>Property that returns the encrypted password as string.</summary>
        public string EncryptedText
        {
            // get the encrypted password
            get { return this.m_password; }
            // Lets stored ciphertext be placed into an instance made by the parameterless
            // constructor; decryption then uses the default key.
            set { this.m_password = value; }
        }

        ///<summary>Property that returns the encryption key</summary>
        private string Key
        {
            get
            {
                // Without an explicit key, the string form of Constants.HHCAPPStartMutexGuid is
                // used, so every instance built without a key shares one key.
                if (this.m_key == null)
                {
                    this.m_key = Constants.HHCAPPStartMutexGuid.ToString();

                }
                return this.m_key;
            }
        }

        ///<summary>Returns the decrypted text.</summary>
        ///<returns>Returns the decrypted text as string.</returns>
        public string getDecryptedText()
        {
            return this.decryptString(this.m_password, Key);
        }

        /// <summary>
        /// Overwrites the Equals method
        /// </summary>
        /// <param name="pwd">The password to compare to</param> 
        /// <returns>True if it equals, False otherwise</returns>
        public override bool Equals(object pwd)
        {

            if (pwd == null)
            {
                return false;
            }

            // A string is compared with the decrypted text by String.Equals, which is ordinal and
            // case-sensitive.
            if (pwd is String)
            {
                if (this.getDecryptedText().Equals(pwd) == true)
                {
                    return true;
                }
                return false;
            }
            // Two Password objects match when their decrypted texts match, even if they were
            // encrypted under different keys.
            if (pwd is Password)
            {
                if (this.Equals((object)((Password)pwd).getDecryptedText()))
                {
                    return true;
                }
                return false;
            }
            // Any other type throws rather than returning false.
            throw (new InvalidPasswordException("Can not compare passwords! Password supplied is of type:" + pwd.GetType().ToString()));
        }

        /// <summary>
        /// Overwrites the GetHashCode method
        /// </summary>
        /// <returns>The hash code of the password id.</returns>
        public override int GetHashCode()
        {
            // Calculates the hash code
            return base.GetHashCode();
        }

        /// <summary>
        /// Used to encrypt the password id.
        /// </summary>
        /// <param name="InputText">The password id to encrypt.</param>
        /// <param name="Password">The key used for encryption.</param>
        /// <returns>Returns the encrypted password as string.</returns>
        private string encryptString(string InputText, string Password)
        {
            try
            {
                // Create a Rihndael Managed Encryption Object
                RijndaelManaged RijndaelCipher = new RijndaelManaged();

                // Represent the various texts as Unicode strings
                // Convert the Password string to a byte array
                byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);
                // The salt is the ASCII digits of the key's length; a 36-character key gives the
                // salt "36". PasswordDeriveBytes then yields a 32-byte key followed by a 16-byte
                // IV from one stream, so decryptString must request them in that same order.
                byte[] SaltBytes = System.Text.Encoding.ASCII.GetBytes(Password.Length.ToString());

                // Create a Key based on the salt and the supplied password
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, SaltBytes);

                // Create an encryptor from the Key and IV
                ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

                // Create the output stream
                MemoryStream memStream = new MemoryStream();

                // Attach a Crypto Stream to the output and encrypt the data
                CryptoStream cryptoStream = new CryptoStream(memStream, Encryptor, CryptoStreamMode.Write);
                // The input is UTF-16, two bytes per character. With RijndaelManaged's default CBC
                // mode and PKCS7 padding, a 3-character password is 6 bytes, padded to one 16-byte
                // block, which becomes 24 Base64 characters. The same text and key always give the
                // same output, since key and IV come from them alone.
                cryptoStream.Write(PlainText, 0, PlainText.Length);

                // Flush the Data
                cryptoStream.FlushFinalBlock();

                // Get the encrypted data byte array
                byte[] EncryptedData = memStream.ToArray();

                // FlushFinalBlock has already written the padded last block, so closing after
                // ToArray loses nothing.
                memStream.Close();
                cryptoStream.Close();

                // Base 64 encode the encrypted output and return it
                string encryptedContent = System.Convert.ToBase64String(EncryptedData);

                return encryptedContent;
            }
            catch (Exception e)
            {
                // Any failure, including a null input or key, is reported as
                // InvalidPasswordException carrying only the inner message.
                throw (new InvalidPasswordException("Failed to encrypt password! Description of the error is: " + e.Message));
            }

        }

        /// <summary>
        /// Used to decrypt the password id.
        /// </summary>
        /// <param name="InputText">The password id to decrypt.</param>
        /// <param name="Password">The key used for decryption.</param>
        /// <returns>Returns the decrypted password as string.</returns>
        private string decryptString(string InputText, string Password)
        {
            try
            {
                // Create a Rihndael Managed Encryption Object
                RijndaelManaged RijndaelCipher = new RijndaelManaged();

                // Base64 decode the string, obtaining the raw bytes
                byte[] EncryptedData = System.Convert.FromBase64String(InputText);
                // Salt, key and IV must be derived exactly as in encryptString, or the text does
                // not decrypt.
                byte[] SaltBytes = System.Text.Encoding.ASCII.GetBytes(Password.Length.ToString());

                // Now get the key
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, SaltBytes);

                // Create a decryptor from the Key and IV
                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

                // Create the stream that will hold the decrypted data
                MemoryStream memStream = new MemoryStream(EncryptedData);

                // Attach a crypto stream to the memory stream to decrypt the data
                CryptoStream cryptoStream = new CryptoStream(memStream, Decryptor, CryptoStreamMode.Read);
                // The ciphertext length is an upper bound for the plaintext because padding only
                // adds bytes; DecryptedCount trims the buffer to what was produced.
                byte[] PlainText = new byte[EncryptedData.Length];

                int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);

                memStream.Close();
                cryptoStream.Close();

                // Convert the byte array back into a string
                string decryptedContent = System.Text.Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);

                return decryptedContent;
            }
            catch (Exception e)
            {
                // Bad Base64, a wrong key and padding errors all end here as
                // InvalidPasswordException.
                throw (new InvalidPasswordException("Failed to decrypt password! Description of the error is: " + e.Message));
            }

        }
    }
}
