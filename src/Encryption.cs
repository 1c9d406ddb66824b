using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

/// <summary>
/// Cipher of the Data.Config values, this machine's registration details and the licence check.
/// </summary>
public class Encryption
{
    /// <summary>
    /// The key string that ResourceData passes to Decrypt for every Data.Config value.
    /// </summary>
    private const string DataConfigKey = "YOUR_ENCRYPTION_KEY";

    #region Registration
    /// <summary>
    /// Physical address of the first network interface that has one, as hex digits.
    /// </summary>
    public static string Serial_No
    {
        get
        {
            foreach (NetworkInterface aInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                string address = aInterface.GetPhysicalAddress().ToString();
                if (!address.Equals(string.Empty))
                {
                    return address;
                }
            }
            return string.Empty;
        }
    }

    public static string RegisteredUser
    {
        get { return Environment.UserName; }
    }

    public static string Orginization
    {
        get { return Environment.UserDomainName; }
    }
    #endregion

    #region Licence
    public static bool CheckPID(string product, string serial, string pid, string key)
    {
        return new RensaBex().CheckPID0(serial, pid, key);
    }

    /// <summary>
    /// Stores pid|key as the Data.Config signature when they hold for this machine.
    /// </summary>
    public static bool WriteCPU(string pid, string key)
    {
        if (!CheckPID("TCMSv2 Viewer", Serial_No, pid, key))
        {
            return false;
        }
        return ResourceData.WriteSignature(pid + "|" + key);
    }

    /// <summary>
    /// True only when the stored signature holds a product ID and key for this machine.
    /// </summary>
    public static bool CheckCPU()
    {
        string[] signature = ResourceData.ReadSignature("signature").Split('|');
        return signature.Length > 1 && CheckPID("TCMSv2 Viewer", Serial_No, signature[0], signature[1]);
    }
    #endregion

    #region Cipher
    public static string Encrypt(string plaintext)
    {
        using (SymmetricAlgorithm cipher = CreateCipher(DataConfigKey))
        {
            byte[] data = Encoding.UTF8.GetBytes(plaintext);
            return Convert.ToBase64String(cipher.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    /// <summary>
    /// Gives string.Empty for text that does not decrypt with the key.
    /// </summary>
    public static string Decrypt(string ciphertext, string key)
    {
        try
        {
            using (SymmetricAlgorithm cipher = CreateCipher(key))
            {
                byte[] data = Convert.FromBase64String(ciphertext);
                return Encoding.UTF8.GetString(cipher.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static SymmetricAlgorithm CreateCipher(string key)
    {
        byte[] secret = Encoding.UTF8.GetBytes(key);
        SymmetricAlgorithm cipher = Aes.Create();
        cipher.Key = new SHA256Managed().ComputeHash(secret);
        cipher.IV = new MD5CryptoServiceProvider().ComputeHash(secret);
        return cipher;
    }
    #endregion
}
