namespace BrireBex.Core.Utils;

/// <summary>
/// Local HTTP listener that receives the login redirect.
/// </summary>
public interface ICallbackManager
{
    /// <summary>
    /// Represent the url of the callback.
    /// Must be set in all of the application's azure AD
    /// </summary>
    string CallbackUri { get; }

    /// <summary>
    /// Must be called before running the GetOneRequestAsync methode.
    /// </summary>
    void StartListening();

    /// <summary>
    /// Called to close the HTTP connection after closing the GetOneRequestAsync task.
    /// </summary>
    void StopListening();

    /// <summary>
    /// Open a task which wait of a request.
    /// </summary>
    /// <returns> An Http request when task is terminated</returns>
    Task<System.Net.HttpListenerRequest> GetOneRequestAsync();
}
