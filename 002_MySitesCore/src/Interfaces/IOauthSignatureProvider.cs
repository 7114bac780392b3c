/*
 * Computes an OAuth signature from the base string, the consumer secret and an optional token
 * secret.
 */
namespace MySites.Core.Interfaces
{
    public interface IOauthSignatureProvider
    {
        string GetSignature(string sigBaseString, string consumerSecretKey, string requestTokenSecretKey = null);
    }
}
