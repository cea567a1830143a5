/*
 * Encrypts and decrypts strings or bytes with Rijndael (128-bit block by default, 32-byte key
 * here), using a fixed key and vector shared by all instances. Strings become UTF-8 bytes and the
 * ciphertext becomes Base64; Decrypt reverses both steps. Both directions run through Transform.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class SimpleEncrypt
{
    // Placeholder: supply the real 32-byte key.
    private static readonly byte[] key = new byte[32];

    // Placeholder: supply the real 16-byte vector.
    private static readonly byte[] vector = new byte[16];

    /// <summary>
    /// Both transforms are created once in the constructor and kept for the object's lifetime.
    /// </summary>
    private ICryptoTransform encryptor;

    private ICryptoTransform decryptor;

    private UTF8Encoding encoder;

    public SimpleEncrypt()
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        this.encryptor = rijndaelManaged.CreateEncryptor(SimpleEncrypt.key, SimpleEncrypt.vector);
        this.decryptor = rijndaelManaged.CreateDecryptor(SimpleEncrypt.key, SimpleEncrypt.vector);
        this.encoder = new UTF8Encoding();
    }

    public string Encrypt(string unencrypted)
    {
        return Convert.ToBase64String(this.Encrypt(this.encoder.GetBytes(unencrypted)));
    }

    /// <summary>
    /// With the default CBC mode and PKCS7 padding, output is padded up to the next 16-byte
    /// multiple; for example, 20 bytes become 32, and exactly 16 bytes also become 32.
    /// </summary>
    public byte[] Encrypt(byte[] buffer)
    {
        return this.Transform(buffer, this.encryptor);
    }

    /// <summary>
    /// Input must be Base64 of bytes produced by Encrypt with the same key and vector;
    /// Convert.FromBase64String throws on malformed text.
    /// </summary>
    public string Decrypt(string encrypted)
    {
        return this.encoder.GetString(this.Decrypt(Convert.FromBase64String(encrypted)));
    }

    public byte[] Decrypt(byte[] buffer)
    {
        return this.Transform(buffer, this.decryptor);
    }

    protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
        MemoryStream memStream = new MemoryStream();
        // Disposing the CryptoStream at the end of the using block writes the final padded block,
        // so memStream must be read after the block; ToArray still works on the closed
        // MemoryStream.
        using (CryptoStream cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write))
        {
            cryptoStream.Write(buffer, 0, buffer.Length);
        }

        return memStream.ToArray();
    }
}
