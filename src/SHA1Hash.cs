/*
 * Lower-case hexadecimal SHA-1 of a text's UTF-8 bytes, the same form as
 * ValterixRankResponse.Md5Hex gives for MD5.
 */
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
}
