/*
 * Encrypts and decrypts strings with AES, deriving both the key and the IV from a password and
 * salt through PBKDF2 (Rfc2898DeriveBytes). Encrypt turns UTF-8 text into Base64 ciphertext and
 * Decrypt reverses it. The two round-trip only when given the same password, salt and
 * WinRTCompatible flag, and the short Encrypt and Decrypt overloads always pass true. Both swallow
 * every exception and return an empty string instead.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace CaldeZo.GarnoVan.BL.Shared.Utils
{
    public static class PasswordDecrypterEncrypter
    {
        public static string Decrypt(string dataToDecrypt, string password, string salt)
        {
            return DecryptRT(dataToDecrypt, password, salt, true);
        }

        public static string DecryptRT(string dataToDecrypt, string password, string salt, bool WinRTCompatible)
        {
            string ret = "";
            AesManaged aes = null;
            MemoryStream memoryStream = null;
            CryptoStream decryptor = null;

            try
            {
                // The salt must encode to at least 8 UTF-8 bytes or this constructor throws, which
                // the catch below turns into an empty result.
                Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt));
                aes = new AesManaged();
                aes.Key = keyGenerator.GetBytes(aes.KeySize / 8);
                // AesManaged defaults to a 256-bit key and a 128-bit block, so the key takes 32
                // derived bytes. Resetting restarts the derived stream, making the IV equal to the
                // first 16 key bytes; without the reset the IV is derived bytes 33 to 48.
                if (WinRTCompatible)
                {
                    keyGenerator.Reset();
                }
                aes.IV = keyGenerator.GetBytes(aes.BlockSize / 8);
                memoryStream = new MemoryStream();
                decryptor = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write);
                // Invalid Base64 throws here, and a wrong password, salt or flag fails the padding
                // check at FlushFinalBlock; either way ret stays empty.
                byte[] bytes = Convert.FromBase64String(dataToDecrypt);
                decryptor.Write(bytes, 0, bytes.Length);
                decryptor.FlushFinalBlock();
                byte[] plain = memoryStream.ToArray();
                ret = Encoding.UTF8.GetString(plain, 0, plain.Length);
            }
            catch (Exception)
            { }
            finally
            {
                if (decryptor != null)
                {
                    decryptor.Close();
                }
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
                if (aes != null)
                {
                    // Clear releases all resources held by the AES object, including its key.
                    aes.Clear();
                }
            }
            return ret;
        }


        public static string Encrypt(string dataToEncrypt, string password, string salt)
        {
            return EncryptRT(dataToEncrypt, password, salt, true);
        }

        public static string EncryptRT(string dataToEncrypt, string password, string salt, bool WinRTCompatible)
        {
            AesManaged aes = null;
            MemoryStream memoryStream = null;
            CryptoStream cryptoStream = null;

            try
            {
                Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt));
                aes = new AesManaged();
                aes.Key = keyGenerator.GetBytes(aes.KeySize / 8);
                if (WinRTCompatible)
                {
                    keyGenerator.Reset();
                }
                aes.IV = keyGenerator.GetBytes(aes.BlockSize / 8);
                memoryStream = new MemoryStream();
                cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                byte[] secret = Encoding.UTF8.GetBytes(dataToEncrypt);
                cryptoStream.Write(secret, 0, secret.Length);
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception)
            {
                // Any failure yields an empty string, while a successful encryption, even of empty
                // text, is never empty because padding adds a full 16-byte block.
                return "";
            }
            finally
            {
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
                if (aes != null)
                {
                    aes.Clear();
                }
            }
        }
    }
}
