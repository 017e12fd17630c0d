/*
 * Provides AES string encryption helpers and a key-check handshake built on shared static state.
 * PublieKey_Calculate and PublieKey_Check both turn a caller-supplied MD5 string into the static
 * PublicKey and a 16-character Iv, then compare against an encrypted Evidence token. A successful
 * check turns on the _WithCheck wrappers, which otherwise return text unchanged. The parameterless
 * Encrypt and Decrypt, and the _MD5_Key pair, read PublicKey or Iv, so their output depends on
 * which handshake call ran last. The _EvvaFen pair is a separate CBC scheme with keys sized by
 * GetKey, and two generators build random alphanumeric keys.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AppUpdaterC.Helper
{
    internal static class AESHelper
    {
        /// <summary>
        /// Set only by PublieKey_Check, and it gates the _WithCheck wrappers. Because it is static,
        /// one check affects every caller in the process.
        /// </summary>
        private static bool Is_PublieKey_Vaild = false;

        /// <summary>
        /// Key for the one-argument Encrypt/Decrypt and the _WithCheck wrappers. Either handshake
        /// call replaces it with a 32-character MD5 hex string.
        /// </summary>
        private static string PublicKey = "1234567890123456";

        /// <summary>
        /// Read as the IV by the ECB and MD5-key methods. During the handshake it is replaced by a
        /// 16-character window of a doubled hash.
        /// </summary>
        private static string Iv = "1234567890123456";

        /// <summary>
        /// Fixed plaintext whose ciphertext serves as the evidence value that PublieKey_Check
        /// compares.
        /// </summary>
        private const string Evidence = "evvafen.net";


        /// <summary>
        /// 计算MD5密钥和验证值
        /// </summary>
        /// <param name="key_md5"></param>
        /// <returns></returns>
        public static string PublieKey_Calculate(string key_md5)
        {

            // MD5 hex is 32 lowercase characters, so its UTF-8 bytes form a 32-byte key for
            // Encrypt.
            PublicKey = GetMD5HashFromString(string.Format("{0}{1}", key_md5, "evvafen.net"));
            string hash = GetMD5HashFromString(string.Format("{0}{1}", PublicKey, "evvafen.net"));
            // Doubling the 32-character hash to 64 characters lets any start from 0 to 31 take 16
            // characters without running past the end.
            hash += hash;

            // Next(0, 31) yields 0 to 30, so the chosen window always falls inside the range that
            // PublieKey_Check tries.
            int n = new Random(Guid.NewGuid().GetHashCode()).Next(0, 31);
            Iv = hash.Substring(n, 16);

            // Encrypts Evidence with the new PublicKey and Iv. PublieKey_Check, given the same
            // key_md5, can match this string.
            return Encrypt(Evidence);
        }

        public static bool PublieKey_Check(string key_md5, string key_evidence)
        {

            // Rebuilds the same PublicKey and doubled hash as PublieKey_Calculate, so the same
            // key_md5 gives the same candidate windows.
            PublicKey = GetMD5HashFromString(string.Format("{0}{1}", key_md5, "evvafen.net"));
            string hash = GetMD5HashFromString(string.Format("{0}{1}", PublicKey, "evvafen.net"));
            hash += hash;

            // key_evidence carries no offset, so every start offset from 0 to 31 is tried in
            // order. The first one whose encrypted Evidence matches stays in Iv.
            for (int i = 0; i < 32; i++)
            {
                Iv = hash.Substring(i, 16);
                if (Encrypt(Evidence) == key_evidence)
                {
                    Is_PublieKey_Vaild = true;
                    return true;
                }
            }

            // On failure, Iv is left at the last window tried (offset 31), and the _WithCheck
            // wrappers stop encrypting.
            Is_PublieKey_Vaild = false;
            return false;
        }

        /// <summary>
        /// 封装的AES加密方法
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <returns></returns>
        public static string Encrypt_WithCheck(string str)
        {

            // Before a successful PublieKey_Check, the text comes back as is, so the result alone
            // does not show whether it was encrypted.
            if (Is_PublieKey_Vaild)
            {
                return Encrypt(str, PublicKey);
            }
            else
            {
                return str;
            }

        }
        /// <summary>
        /// 封装的AES解密方法
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <returns></returns>
        public static string Decrypt_WithCheck(string str)
        {
            // Mirrors Encrypt_WithCheck: input passes through unchanged unless the last
            // PublieKey_Check succeeded.
            if (Is_PublieKey_Vaild)
            {
                return Decrypt(str, PublicKey);
            }
            else
            {
                return str;
            }

        }

        /// <summary>
        /// 封装的AES加密方法
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <returns></returns>
        public static string Encrypt(string str)
        {
            // Uses whatever PublicKey the last handshake call left, or the initial 16-character
            // value if neither has run.
            return Encrypt(str, PublicKey);
        }
        /// <summary>
        /// 封装的AES解密方法
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <returns></returns>
        public static string Decrypt(string str)
        {
            return Decrypt(str, PublicKey);
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <param name="key">32位密钥</param>
        /// <returns>加密后的字符串</returns>
        public static string Encrypt(string str, string key)
        {
            //分组加密算法
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            // The key's UTF-8 byte count must be 16, 24 or 32 for the cipher. A 32-character MD5
            // hex key gives 32 bytes.
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);


            using RijndaelManaged rDel = new RijndaelManaged
            {
                Key = keyArray, //秘钥
                Mode = System.Security.Cryptography.CipherMode.ECB, //加密模式
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,//填充模式
                IV = System.Text.Encoding.UTF8.GetBytes(Iv),  //偏移量  
            };
            using System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
            // TransformFinalBlock adds PKCS7 padding, so the output is whole 16-byte blocks; for
            // example, 11 input bytes give 16 and 16 give 32.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <param name="key">32位密钥</param>
        /// <returns>解密后的字符串</returns>
        public static string Decrypt(string str, string key)
        {
            //分组加密算法
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            // Input must be Base64 of ciphertext made with the same key and settings; malformed
            // Base64 or padding makes the framework throw.
            byte[] toDecryptArray = Convert.FromBase64String(str);
            using RijndaelManaged rDel = new RijndaelManaged
            {
                Key = keyArray, //秘钥
                Mode = System.Security.Cryptography.CipherMode.ECB, //加密模式
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,//填充模式
                IV = Encoding.UTF8.GetBytes(Iv),  //  偏移量
            };
            using System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();

            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

            // Bytes are read back as UTF-8, the encoding Encrypt used for the plaintext.
            return System.Text.Encoding.UTF8.GetString(resultArray);
        }


        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <param name="key">16位密钥</param>
        /// <returns>加密后的字符串</returns>
        public static string Encrypt_MD5_Key(string str, string key)
        {

            using MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            // An MD5 hash is always 16 bytes, so any key string yields a 128-bit AES key.
            byte[] keyArray = m.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(key));
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            using RijndaelManaged rDel = new RijndaelManaged
            {
                Key = keyArray, //秘钥
                Mode = System.Security.Cryptography.CipherMode.ECB, //加密模式
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,//填充模式
                IV = System.Text.Encoding.UTF8.GetBytes(Iv),  //偏移量  

            };
            using System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <param name="key">16位密钥</param>
        /// <returns>解密后的字符串</returns>
        public static string Decrypt_MD5_Key(string str, string key)
        {
            using MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            // The same key string given to Encrypt_MD5_Key must be hashed here to recover the
            // text.
            byte[] keyArray = m.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(key));
            byte[] toDecryptArray = Convert.FromBase64String(str);
            using RijndaelManaged rDel = new RijndaelManaged
            {
                Key = keyArray, //秘钥
                Mode = System.Security.Cryptography.CipherMode.ECB, //加密模式
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,//填充模式
                IV = System.Text.Encoding.UTF8.GetBytes(Iv),  //  偏移量
            };
            using System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();

            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

            return System.Text.Encoding.UTF8.GetString(resultArray);
        }


        /// <summary>
        /// 建立AES密钥
        /// </summary>
        /// <param name="aesKeyLength">密钥长度:16、24或32</param>
        /// <returns>任意大小写字符,A-Z,a-z,0-9</returns>
        public static string CreateAESKey(int aesKeyLength)
        {
            string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // Only 16, 24 and 32 pass this test; any other length, such as 20 or 40, falls back to
            // 16.
            if (aesKeyLength % 8 != 0 || aesKeyLength < 16 || aesKeyLength > 32)
            {
                aesKeyLength = 16;
            }
            string returnStr = "";
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < aesKeyLength; i++)
                {
                    rng.GetBytes(buffer);
                    // Four random bytes are read as an unsigned integer and reduced modulo 62 to
                    // pick one of the 62 characters.
                    int j = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
                    returnStr += chars.Substring(j, 1);
                }
            }
            return returnStr;
        }

        public static string CreateKey(int keyLength)
        {
            string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string returnStr = "";
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                // Generates characters the same way as CreateAESKey but with no length rule, so
                // zero or a negative length returns an empty string.
                for (int i = 0; i < keyLength; i++)
                {
                    rng.GetBytes(buffer);
                    int j = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
                    returnStr += chars.Substring(j, 1);
                }
            }
            return returnStr;
        }




        /// <summary>
        /// Encrypt the given string using AES in CBC mode.  The string can be decrypted using 
        /// Decrypt_EvvaFen().  The key and iv parameters must match.
        /// </summary>
        /// <param name="plainText">The text to encrypt.</param>
        /// <param name="key">The key used for encryption.</param>
        /// <param name="iv">The initialization vector.</param>
        public static string Encrypt_EvvaFen(string plainText, string key, string iv = "evvafenevvafen")
        {

            // Key and IV text become bytes that GetKey then sizes; for example, a 3-byte key
            // becomes 16 zero-padded bytes and a 20-byte key becomes 32.
            byte[] key_bytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] iv_bytes = System.Text.Encoding.UTF8.GetBytes(iv);

            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey(key_bytes);
                // The IV must come out at 16 bytes, so iv must encode to at most 16 UTF-8 bytes.
                // The 14-character default is padded to 16.
                aes.IV = GetKey(iv_bytes);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes the UTF-8 text into the CryptoStream, and
                        // disposing that writes the final padded block. ms is therefore read only
                        // after both blocks close.
                        using (StreamWriter sr = new StreamWriter(cs))
                        {
                            sr.Write(plainText);
                        }
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }



        public static string Decrypt_EvvaFen(string cipherText, string key, string iv = "evvafenevvafen")
        {
            // cipherText must be Base64 output from Encrypt_EvvaFen made with the same key and iv.
            byte[] cipher_bytes = Convert.FromBase64String(cipherText);

            byte[] key_bytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] iv_bytes = System.Text.Encoding.UTF8.GetBytes(iv);

            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey(key_bytes);
                aes.Mode = CipherMode.CBC;
                aes.IV = GetKey(iv_bytes);
                aes.Padding = PaddingMode.PKCS7;

                using ICryptoTransform decryptor = aes.CreateDecryptor();
                using (MemoryStream decryptedStream = new MemoryStream())
                {
                    using (CryptoStream decryptStream = new CryptoStream(decryptedStream, decryptor, CryptoStreamMode.Write))
                    {
                        decryptStream.Write(cipher_bytes, 0, cipher_bytes.Length);
                        // FlushFinalBlock decrypts the last block and strips PKCS7 padding before
                        // decryptedStream is read; reading earlier would miss the tail.
                        decryptStream.FlushFinalBlock();
                        byte[] bytes = decryptedStream.ToArray();
                        return Encoding.UTF8.GetString(bytes);
                    }
                }
            }
        }

        /// <summary>
        /// Zero-pads key or IV bytes to a multiple of 16, then trims the result to at most 32
        /// bytes.
        /// </summary>
        private static byte[] GetKey(byte[] keyBytes)
        {
            int lengthOfKey = 16; //128 bits, which equals 16 chars

            // Empty input becomes 16 zero bytes.
            if (keyBytes.Length == 0)
            {
                byte[] data = new byte[1 * lengthOfKey];
                Array.Copy(keyBytes, 0, data, 0, keyBytes.Length);

                keyBytes = data;
            }
            else
            {
                if (keyBytes.Length % lengthOfKey != 0)
                {
                    // Rounds up to the next multiple of 16: 3 bytes give 16, 20 give 32, and 40
                    // give 48 before the trim below.
                    byte[] data = new byte[(keyBytes.Length / lengthOfKey + (keyBytes.Length % lengthOfKey != 0 ? 1 : 0)) * lengthOfKey];
                    Array.Copy(keyBytes, 0, data, 0, keyBytes.Length);

                    keyBytes = data;
                }
            }

            // Lengths that are already a multiple of 16 skip the padding, so 48 or 64 bytes are
            // cut to 32 here, while 16 and 32 pass unchanged.
            if (keyBytes.Length > 32)
            {
                Array.Resize(ref keyBytes, 32); //256 bits, the largest AES key
            }

            return keyBytes;
        }




        /// <summary>
        /// Returns the MD5 of the UTF-8 text as 32 lowercase hex characters without dashes, which
        /// is the form the handshake uses as a 32-byte key.
        /// </summary>
        public static string GetMD5HashFromString(string s)
        {

            try
            {
                return BitConverter.ToString(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
            }
            catch (Exception ex)
            {

                throw ex;
            }


        }


    }
}
