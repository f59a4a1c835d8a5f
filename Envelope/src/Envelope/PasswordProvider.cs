/*
 * Hands a fixed password to BouncyCastle PEM reading as a new char array on each call. A null
 * password makes GetPassword throw.
 */
namespace Envelope
{
    using Org.BouncyCastle.OpenSsl;

    public class PasswordProvider : IPasswordFinder
    {
        private string _password;
        public PasswordProvider(string password)
        {
            _password = password;
        }
        public char[] GetPassword()
        {
            return _password.ToCharArray();
        }
    }
}
