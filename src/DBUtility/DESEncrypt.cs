using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DBUtility
{
    /// <summary>
    /// DES加密解密
    /// </summary>
    public class DESEncrypt
    {
        /// <summary>
        /// 数据层加密用的密钥
        /// </summary>
        internal const string DataKey = "YOUR_DES_KEY";

        #region 加密
        /// <summary>
        /// Null text is encrypted as an empty string. The result is Base64.
        /// </summary>
        public string Encrypt(string text, string key)
        {
            using (DES des = Create(key))
            {
                byte[] input = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(input, 0, input.Length));
            }
        }
        #endregion

        #region 解密
        public string Decrypt(string text, string key)
        {
            using (DES des = Create(key))
            {
                // Throws FormatException for text that is not Base64, and usually
                // CryptographicException when the key does not match.
                byte[] input = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
            }
        }

        /// <summary>
        /// 用数据层的密钥解密表中的每个单元格
        /// </summary>
        public static DataTable DataTableDecrypt(DataTable dt)
        {
            DESEncrypt des = new DESEncrypt();
            // Every cell is decrypted in place with DataKey, so every returned column must hold
            // values made by Encrypt. A bad cell throws and leaves the earlier cells already
            // changed. The same table instance is returned.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    row[column] = des.Decrypt(row[column].ToString(), DataKey);
                }
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// 由密钥文本的MD5得到DES的密钥和向量
        /// </summary>
        private static DES Create(string key)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                // The 16-byte MD5 hash is split into an 8-byte key and an 8-byte IV. The same key
                // text therefore always gives the same ciphertext for the same input, and
                // UpdateVirtualName relies on this to match stored values.
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            byte[] desKey = new byte[8];
            byte[] desIV = new byte[8];
            Array.Copy(hash, 0, desKey, 0, 8);
            Array.Copy(hash, 8, desIV, 0, 8);
            DES des = DES.Create();
            des.Key = desKey;
            des.IV = desIV;
            return des;
        }
    }
}
