using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The main window's state that the menu bar and the popups bound to the main window read:
    /// the routed popups, the screen shown, the menu and the signed-in user.
    /// </summary>
    public interface IMainWindowViewModel : IScreen
    {
        string NavigationState { get; set; }
        string SelectedButton { get; set; }
        bool IsExpanded { get; set; }
        string HeaderText { get; set; }
        string FirstLetterName { get; set; }
        bool IsUpdateAvailableButtonVisible { get; set; }

        void SetComponentUserArray();
        void SetComponentClouds();
        void SetComponentContacts();
        void SetComponentSettings();
        void ShowUpdatePopup();
    }
}
