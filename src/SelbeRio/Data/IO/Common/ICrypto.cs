/*
 * String-to-string crypto contract: a reversible encrypt/decrypt pair, plus separate DRM
 * encryption and ID hashing.
 */
namespace SelbeRio.Data.IO.Common
{
    public interface ICrypto
    {
        string Encrypt(string originalString);
        string Decrypt(string encryptedString);
        string DRMEncrypt(string originalString);
        string HashID(string id);
    }
}
