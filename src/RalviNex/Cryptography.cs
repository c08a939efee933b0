using System;
using System.Configuration;
using System.Text;
using System.Security.Cryptography;

namespace RalviNex
{
    /// <summary>
    /// Holds the symmetric helpers that keep the mail credentials as Base64 ciphertext while they
    /// sit in memory.
    /// </summary>
    class Cryptography
    {
        internal class CryptorEngine
        {
            /// <summary>
            /// Returns Base64 of TripleDES/ECB/PKCS7 ciphertext. With useHashing true, the key is
            /// the 16-byte MD5 digest of the key string, which TripleDES accepts as a two-part key.
            /// With false, the UTF-8 key bytes are used as they are, so the key string must encode
            /// to 16 or 24 bytes or setting tdes.Key throws. A null input throws in GetBytes.
            /// </summary>
            public static string Encrypt(string toEncrypt, bool useHashing)
            {
                byte[] keyArray;
                byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

                System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
                string key = "<encryption-key>";

                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
                else
                    keyArray = System.Text.Encoding.UTF8.GetBytes(key);

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                // PKCS7 always adds 1 to 8 bytes. A 5-byte input becomes one 8-byte block, which
                // is 12 Base64 characters, and an empty string still yields one full padding
                // block.
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }

            /// <summary>
            /// Must be called with the same useHashing flag and key string that Encrypt used.
            /// Otherwise key derivation differs and TransformFinalBlock fails on padding or returns
            /// garbage. Input that is not valid Base64 throws FormatException before any key work.
            /// </summary>
            public static string Decrypt(string cipherString, bool useHashing)
            {
                byte[] keyArray;
                //get the byte code of the string
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);

                System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
                string key = "<encryption-key>";

                if (useHashing)
                {
                    //if hashing was used get the hash code with regards to your key
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    //release any resource held by the MD5CryptoServiceProvider

                    hashmd5.Clear();
                }
                else
                {
                    //if hashing was not implemented get the byte code of the key
                    keyArray = UTF8Encoding.UTF8.GetBytes(key);
                }

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                //set the secret key for the tripleDES algorithm
                tdes.Key = keyArray;
                //mode of operation. there are other 4 modes. 
                //We choose ECB(Electronic code Book)
                tdes.Mode = CipherMode.ECB;
                //padding mode(if any extra byte added)
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                //Release resources held by TripleDes Encryptor                
                tdes.Clear();
                //return the Clear decrypted TEXT
                return UTF8Encoding.UTF8.GetString(resultArray);
            }
        }

    }
}
