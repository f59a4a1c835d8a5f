/*
 * Carries the login and provider name of a connected account, filled by ConnectionEntityMapper.
 */
namespace BrireBex.Core.Entity
{
    public class ConnectionEntity
    {
        protected string provider;
        protected string login;

        public string Provider { get => provider; set => provider = value; }
        public string Login { get => login; set => login = value; }
    }
}
