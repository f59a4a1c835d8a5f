using System.Security.Cryptography;
using System.Text;

namespace SELSAVIA.NextcloudGateway
{
    internal static class GatewayTools
    {
        /// <summary>
        /// The only form in which the gateway keeps an application password. An application password
        /// is 256 bits drawn from a secure random source, so a fast cryptographic hash is enough.
        /// </summary>
        public static string HashOf(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));


        /// <summary>The status codes the gateway treats as a successful Nuage call.</summary>
        public static bool IsSuccess(int statusCode) => statusCode >= 200 && statusCode <= 299;
    }
}
