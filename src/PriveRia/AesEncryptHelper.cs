using System;
using System.Security.Cryptography;
using System.Text;

namespace PriveRia
{
    // AES 加解密（与服务器约定）：密钥 = 密钥串 UTF-8 字节的 SHA256（32 字节，AES-256），CBC 模式，IV 为 16 个 0 字节，PKCS7 填充；
    // 明文为 UTF-8。密文在 base64 为 true 时写成 Base64，否则写成小写十六进制。
    // 用途：加密访问令牌（H5 游戏、AR 展示页地址里的 access_token），解密 GetAliOssConfig 返回的 OSS 配置。
    public class AesEncryptHelper
    {
        private readonly byte[] key;
        private readonly bool base64;

        public AesEncryptHelper(string key, bool base64)
        {
            this.key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            this.base64 = base64;
        }

        public string Encrypt(string plain)
        {
            using (Aes aes = Create())
            {
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), new byte[16], PaddingMode.PKCS7);
                return base64 ? Convert.ToBase64String(cipher) : Convert.ToHexString(cipher).ToLowerInvariant();
            }
        }

        public string Decrypt(string cipher)
        {
            using (Aes aes = Create())
            {
                byte[] bytes = base64 ? Convert.FromBase64String(cipher) : Convert.FromHexString(cipher);
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes, new byte[16], PaddingMode.PKCS7));
            }
        }

        private Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Key = key;
            return aes;
        }
    }
}
