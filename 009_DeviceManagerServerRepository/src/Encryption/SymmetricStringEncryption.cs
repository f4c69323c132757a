/*
 * Encrypts and decrypts strings with AES using one key for the whole process, stored as Base64
 * text in a file named keyDB under a configured folder and held in a static memory cache after
 * first use. Encrypt takes the key from the cache or the file, or generates and saves a new one
 * when no file exists; Decrypt only loads a key and never creates one. Ciphertext is Base64 of the
 * random IV followed by the CBC/PKCS7 blocks. Decrypt returns an empty string when the key file is
 * missing, the input is shorter than the IV, or decryption fails.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;

using System.Security.Cryptography;
using System.Text;

using DeviceManagerServer.Repository.Exceptions;

using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.Repository.Encryption;

public class SymmetricStringEncryption : IStringEncryption
{
    private readonly ILogger<SymmetricStringEncryption> logger;
    private static readonly MemoryCache Cache = new(new MemoryCacheOptions());
    private static readonly object KeyFileLock = new();
    /// <summary>
    /// Static, so each constructed instance overwrites the folder used by all instances.
    /// </summary>
    private static string folderPath = string.Empty;
    private static string KeyFilePath => Path.Combine(folderPath, "keyDB");

    public SymmetricStringEncryption(ILogger<SymmetricStringEncryption> logger, Microsoft.Extensions.Configuration.IConfiguration config)
    {
        this.logger = logger;
        folderPath = Environment.ExpandEnvironmentVariables(
            config.GetValue<string>(
                "Security:KeyLocation",
                "%PROGRAMDATA%/Example Vendor/Device Manager Server")
                );
    }

    public string Encrypt(string plainText)
    {
        using var aes = Aes.Create();

        if (Cache.TryGetValue(KeyFilePath.AsSpan(), out string? keyBase64) == true)
        {
            aes.Key = Convert.FromBase64String(keyBase64!);
        }
        else
        {
            // The in-process lock keeps concurrent first calls from each generating and saving a
            // different key.
            lock (KeyFileLock)
            {
                if (File.Exists(KeyFilePath) == true)
                {
                    keyBase64 = ReadKeyFromFile();
                }
                else
                {
                    aes.GenerateKey();
                    keyBase64 = Convert.ToBase64String(aes.Key);

                    EnsureDirectoryExists(folderPath);
                    SaveKeyToFile(keyBase64);
                }
            }

            aes.Key = Convert.FromBase64String(keyBase64);
            Cache.Set(KeyFilePath, keyBase64);
        }

        // These equal the Aes defaults that Decrypt relies on without setting them, so change both
        // together.
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

        using var ms = new MemoryStream();
        // Each Aes instance has a fresh random IV, written unencrypted ahead of the ciphertext.
        // Example: 5 UTF-8 bytes pad to one 16-byte block, so 16 + 16 = 32 bytes, which encode to
        // 44 Base64 characters.
        ms.Write(aes.IV, 0, aes.IV.Length);

        using (var cryptoStream = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
        {
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // Writes the final padded block before ms.ToArray is read.
            cryptoStream.FlushFinalBlock();

            return Convert.ToBase64String(ms.ToArray());
        }
    }

    public string Decrypt(string encrypted)
    {
        using var aes = Aes.Create();
        
        if (Cache.TryGetValue(KeyFilePath.AsSpan(), out string? keyBase64) == false)
        {
            if (File.Exists(KeyFilePath) == false)
            {
                logger.LogFileNotFound("Symmetric String Encryption Key");
                return string.Empty;
            }

            keyBase64 = ReadKeyFromFile();
            Cache.Set(KeyFilePath, keyBase64);
        }

        byte[] iv = new byte[aes.IV.Length];
        byte[] key = Convert.FromBase64String(keyBase64!);

        // Malformed Base64 input throws FormatException here; it is not turned into an empty
        // string.
        using var ms = new MemoryStream(Convert.FromBase64String(encrypted));

        int ivBytesRemaining = iv.Length;
        int ivOffset = 0;

        // Reads the IV prefix in a loop; input shorter than the IV yields an empty string.
        while (ivBytesRemaining > 0)
        {
            int readThisTime = ms.Read(iv, ivOffset, ivBytesRemaining);
            if (readThisTime == 0)
            {
                return string.Empty;
            }
            ivOffset += readThisTime;
            ivBytesRemaining -= readThisTime;
        }

        using var cryptoStream = new CryptoStream(ms, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read);
        string result;
        try
        {
            // StreamReader decodes as UTF-8 by default, matching the encoding Encrypt uses.
            using var reader = new StreamReader(cryptoStream);
            result = reader.ReadToEnd();
        }
        // The old symmetric encryption returned an empty string if decryption failed, so I figured it's best to mimic that behaviour
        catch (CryptographicException)
        {
            return string.Empty;
        }

        return result;
    }

    private static void EnsureDirectoryExists(string path)
    {
        Directory.CreateDirectory(path);
    }

    private static string ReadKeyFromFile()
    {
        return File.ReadAllText(KeyFilePath);
    }

    private static void SaveKeyToFile(string key)
    {
        File.WriteAllText(KeyFilePath, key);
    }
}
