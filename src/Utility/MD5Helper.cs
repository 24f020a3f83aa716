/*
 * Computes MD5 hashes of a string's UTF-8 bytes or of a file's contents and returns them as
 * lowercase hexadecimal text, two characters per byte, which gives 32 characters in all. The file
 * variant logs any failure through LogHelper before throwing it again.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CaldeRia.Utility
{
    /// <summary>
    /// MD5码通用类
    /// </summary>
    public class MD5Helper
    {
        /// <summary>
        /// 获取字符串的MD5码值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMD5String(string str)
        {
            MD5 md5 = MD5.Create();
            // UTF-8 fixes the byte encoding, so the same text always yields the same hash.
            byte[] inputByteArray = Encoding.UTF8.GetBytes(str);
            byte[] encryptionResultArray = md5.ComputeHash(inputByteArray);
            md5.Clear();
            StringBuilder stringBuilder = new StringBuilder();
            foreach (byte item in encryptionResultArray)
            {
                // The "x2" format pads each byte to two lowercase digits, so 0x0A becomes "0a",
                // keeping the output a fixed length.
                stringBuilder.Append(item.ToString("x2"));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 获取文件的MD5码
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public static string GetMD5FileString(string path)
        {
            try
            {
                StringBuilder sb = new StringBuilder();//StringBuilder在程序集System.Text.dll中，存放于System.Text命名空间内，是一个可变的字符串类型
                using (FileStream fs = File.OpenRead(path))
                {
                    MD5 md5 = MD5.Create();
                    // ComputeHash reads the stream to its end, so the file is hashed without first
                    // loading it all into memory.
                    byte[] fileMD5 = md5.ComputeHash(fs);
                    md5.Clear();                
                    foreach (byte b in fileMD5)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Failures to open or read the file, such as a missing path, are logged with this
                // label and then passed on to the caller.
                LogHelper.WriteLog(ex, "无法获取MD5码");
                throw ex;
            }
        }
    }
}
