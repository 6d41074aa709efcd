/*
 * Computes the MD5 of a string's UTF-8 bytes as 32 lowercase hex characters; BitConverter yields
 * pairs like "0A-1B", so the dashes are stripped.
 */
using System.Security.Cryptography;
using System.Text;

namespace CommonFunc
{
    public class MD5Provider
    {
        private MD5Provider() { }  //将构造函数设为私有的，禁止被实例化

        /// <summary>
        /// 计算字符串的MD5值
        /// </summary>
        /// <param name="message">要计算的字符串</param>
        /// <returns>小写十六进制的MD5字符串</returns>
        public static string Hash(string message)
        {
            // Null and empty both give an empty string, not the hash of empty input.
            if (string.IsNullOrEmpty(message))
                return string.Empty;
           
            var md5 = MD5.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            byte[] bytesCode = md5.ComputeHash(bytes);

            return System.BitConverter.ToString(bytesCode).Replace("-", "").ToLower();
            
        }
    }
}
