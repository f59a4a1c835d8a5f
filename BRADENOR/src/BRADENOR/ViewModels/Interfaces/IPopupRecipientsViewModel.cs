namespace BRADENOR.ViewModels.Interfaces
{
    /// <summary>
    /// The share popup of a file: opened on the selected file, it shares it with the recipients
    /// chosen, or closes unchanged.
    /// </summary>
    public interface IPopupRecipientsViewModel
    {
        Task launch(object sender);
        Task Share();
        void CheckModifications();
        void CloseRecipientsForm();
    }
}
