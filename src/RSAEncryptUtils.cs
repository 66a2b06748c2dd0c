/*
 * Encrypts a UTF-8 string with a fixed RSA public key and returns the Base64 ciphertext.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class RSAEncryptUtils
{
    public static string Encrypt(string content)
    {
        //BitStrength:1024
        string publicKeyXML = "<RSAKeyValue><Modulus>h41bfWnv1AqFQRZu9Ae+yseVvbeyA/AY1yhqbruSnTIoNE3ufhRQbDQcy/RWSFPHE+aQQhyKrjYFP1bnui18ErCYbpeAw9QHCpwpB5aEECcZFcqnT65MeXbAGe7xR03wm2bATjqaB720fphG7+jkERGY+zqaZAtRne2bQUGJTf0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        rsa.FromXmlString(publicKeyXML);
        // false selects PKCS#1 v1.5 padding, which limits a 1024-bit key to 117 input bytes;
        // longer content throws CryptographicException.
        byte[] cipherbytes = rsa.Encrypt(Encoding.UTF8.GetBytes(content), false);
        //规范化，将字符串中的+替换成%2B
        return Convert.ToBase64String(cipherbytes).Replace("+", "%2B");
    }
}
