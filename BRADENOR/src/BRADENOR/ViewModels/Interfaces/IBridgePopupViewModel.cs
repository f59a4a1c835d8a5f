namespace BRADENOR.ViewModels.Interfaces
{
    /// <summary>
    /// The popup that moves the account to another device, from this one.
    /// </summary>
    public interface IBridgePopupViewModel
    {
        BridgePopupViewModel.BridgeStep CurrentStep { get; }
        bool IsBusy { get; }
        string PopupMessage { get; }
        string ActionCompletedMessage { get; }
    }

    /// <summary>
    /// The popup that takes in an account from another device. Its view builds its bindings from
    /// hidden names, so nothing more of it is known.
    /// </summary>
    public interface IBridgeClientPopupViewModel
    {
    }
}
