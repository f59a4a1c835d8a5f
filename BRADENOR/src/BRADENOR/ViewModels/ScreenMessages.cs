using BRADENOR.Models;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Asks for an account to be taken in from another device (the welcome page's choice).
    /// </summary>
    public class StorageOptions
    {
    }

    /// <summary>
    /// Tells that a drive connection was signed out and taken off the account screen.
    /// </summary>
    public class UserConnectionRemovedMessage
    {
        public UserConnectionRemovedMessage(UserConnection connection)
        {
            Connection = connection;
        }

        public UserConnection Connection { get; }
    }

    /// <summary>
    /// Thrown when post-quantum keys are asked of a platform that has no ML-KEM.
    /// </summary>
    public class PostQuantumUnsupportedException : Exception
    {
        public PostQuantumUnsupportedException(string message) : base(message)
        {
        }
    }
}

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Stops an encryption run that met a file already encrypted.
    /// </summary>
    public class ServiceException : Exception
    {
    }
}
