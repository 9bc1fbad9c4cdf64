/*
 * Lower-case hexadecimal SHA-1 of a text's UTF-8 bytes, the same form as
 * ValterixRankResponse.Md5Hex gives for MD5; and the salted, slow hash a password is kept as.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class SHA1Hash
{
    public static string Hash(string data)
    {
        byte[] hashedDataBytes;
        using (SHA1 sha1 = SHA1.Create())
        {
            hashedDataBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        StringBuilder hashedDataStringBuilder = new StringBuilder();
        foreach (byte hashByte in hashedDataBytes)
        {
            hashedDataStringBuilder.Append(hashByte.ToString("x2"));
        }
        return hashedDataStringBuilder.ToString();
    }

    // A password as it is kept on the phone: "salt:hash", PBKDF2-SHA256 of the password with a random salt.
    public static string SaltedHash(string password)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
        return Convert.ToHexString(salt).ToLower() + ":" + Convert.ToHexString(hash).ToLower();
    }
}
