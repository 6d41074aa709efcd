/*
 * Decrypts Base64 DES ciphertext into UTF-8 text with a key and IV fixed in the class; the private
 * constructor leaves the static DecryptString as the only way in.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CommonFunc
{
    /// <summary>
    /// DES解密：ConnectionConfig.Config中的连接字符串以DES加密后的Base64文本保存
    /// </summary>
    public class DESProvider
    {
        private DESProvider() { }

        //项目自己的密钥与向量
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("CmFn2026");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("CmFnIV26");

        /// <summary>
        /// 解密Base64格式的DES密文
        /// </summary>
        /// <param name="encryptedString">密文</param>
        /// <returns>明文</returns>
        public static string DecryptString(string encryptedString)
        {
            byte[] data = Convert.FromBase64String(encryptedString);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (ICryptoTransform transform = des.CreateDecryptor(Key, IV))
            {
                // Mode and padding are the provider's defaults, CBC and PKCS7; input that is not
                // Base64 throws FormatException at the conversion above.
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
