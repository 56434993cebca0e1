using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Static AES-style helper: text is UTF-8 encoded, encrypted with the shared Key and IV, and
/// returned as Base64.
/// </summary>
public sealed class CryptoString
{
    static byte[] savedKey = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY!");
    static byte[] savedIV = Encoding.UTF8.GetBytes("PLACEHOLDER_IV!!");

    /// <summary>
    /// Private constructor; all members are static.
    /// </summary>
    CryptoString()
    {  }

    /// <summary>
    /// Setting Key or IV changes every later Encrypt and Decrypt call. Clearing one lets the next
    /// Encrypt generate a replacement.
    /// </summary>
    public static byte[] Key
    {
        get { return savedKey; }
        set { savedKey = value; }
    }

    // Properties to store the secret initialization vector.
    public static byte[] IV
    {
        get { return savedIV; }
        set { savedIV = value; }
    }

    /// <summary>
    /// Only generates a 256-bit key when none is stored. Because the field starts non-null, this
    /// runs only after Key is set to null.
    /// </summary>
    static void RdGenerateSecretKey(RijndaelManaged rdProvider)
    {
        if (savedKey == null)
        {
            // Use the KeySize property on the symmetric key to set the key size.
            rdProvider.KeySize = 256;
            // Automatically generate a symmetric key.
            rdProvider.GenerateKey();
            // Store the automatically generated key.
            savedKey = rdProvider.Key;
        }
    }

    /// <summary>
    /// Same rule as the key: a new IV is made only when the stored one is null.
    /// </summary>
    static void RdGenerateSecretInitVector(RijndaelManaged rdProvider)
    {
        if (savedIV == null)
        {
            // Automatically generate the IV.
            rdProvider.GenerateIV();
            savedIV = rdProvider.IV;
        }
    }

    public static string Encrypt(string originalStr)
    {
        // Declare the stream used to encrypt to an in-memory
        // array of bytes.
        byte[] encrypted;
        byte[] plainBytes = Encoding.UTF8.GetBytes(originalStr);

        // Create a RijndaelManaged object
        // with the specified key and initialization vector.
        using (MemoryStream msEncrypt = new MemoryStream(plainBytes.Length))
        { 
          using (var rdProvider = new RijndaelManaged())
          {
                // Only Encrypt fills missing values, so Decrypt throws if Key or IV is null.
                RdGenerateSecretKey(rdProvider);
                RdGenerateSecretInitVector(rdProvider);

                if (savedKey == null || savedIV == null)
                    throw new NullReferenceException("savedKey and savedIV must be non-null.");

                // Create an encryptor to perform the stream transform.
                using (ICryptoTransform encryptor = rdProvider.CreateEncryptor((byte[])savedKey.Clone(), (byte[])savedIV.Clone()))
                {
                    // Create the streams used for encryption.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                           csEncrypt.Write(plainBytes, 0, plainBytes.Length);
                        // Writes the final padded block. Without it the output is cut short. With
                        // the default 16-byte block and padding, 5 plain bytes become 16 encrypted
                        // bytes, which is 24 Base64 characters.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
        }
        string encryptString = Convert.ToBase64String(encrypted);
        return encryptString;
    }

    public static string Decrypt(string encryptedStr)
    {
        byte[] encryptedBytes = Convert.FromBase64String(encryptedStr);
        // Padding makes the ciphertext at least as long as the plaintext, so this buffer always
        // fits the decrypted bytes.
        byte[] decrytedBytes = new byte[encryptedBytes.Length];
        int decryptedLength = 0;

        // Create an RijndaelManaged object
        // with the specified key and initialization vector.
        using (RijndaelManaged rdProvider = new RijndaelManaged())
        {
            // Create a decryptor to perform the stream transform.
            using (MemoryStream msDecrypt = new MemoryStream(encryptedBytes))
            {
                if (savedKey == null || savedIV == null)
                    throw new NullReferenceException("savedKey and savedIV must be non-null.");

                using (ICryptoTransform decryptor = rdProvider.CreateDecryptor((byte[])savedKey.Clone(), (byte[])savedIV.Clone()))
                {
                    // Create the streams used for decryption.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Read the decrypted bytes from the decrypting stream.
                        int read;
                        // Reads until the buffer is full or the stream ends. Only the first
                        // decryptedLength bytes are decoded.
                        while (decryptedLength < decrytedBytes.Length
                            && (read = csDecrypt.Read(decrytedBytes, decryptedLength, decrytedBytes.Length - decryptedLength)) > 0)
                            decryptedLength += read;
                    }
                }
            }
        }
        
        string DecryptedString = Encoding.UTF8.GetString(decrytedBytes, 0, decryptedLength);
        return DecryptedString;

    }
}
