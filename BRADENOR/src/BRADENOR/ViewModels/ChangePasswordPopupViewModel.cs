using App.Providers;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Changes the password the account's keys are encrypted with: the current password, the new
    /// one twice; the keys are encrypted again and the profile saved.
    /// </summary>
    public class ChangePasswordPopupViewModel : RoutableViewModelBase
    {
        private static readonly System.Resources.ResourceManager _rm = new("SELSAVIA-UI.Properties.Resources", typeof(ChangePasswordPopupViewModel).Assembly);

        private readonly IAccountManager _accountManager;
        private readonly IUserDataService _userDataService;
        private readonly ILogger<ChangePasswordPopupViewModel> _logger;
        private string _oldPassword;
        private string _newPassword;
        private string _confirmPassword;
        private string _errorMessage;

        public ChangePasswordPopupViewModel(IAccountManager accountManager, IUserDataService userDataService, ILogger<ChangePasswordPopupViewModel> logger)
        {
            _accountManager = accountManager;
            _userDataService = userDataService;
            _logger = logger;
        }

        public string OldPassword
        {
            get => _oldPassword;
            set => this.RaiseAndSetIfChanged(ref _oldPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => this.RaiseAndSetIfChanged(ref _newPassword, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => this.RaiseAndSetIfChanged(ref _confirmPassword, value);
        }

        /// <summary>Null while there is nothing to tell.</summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                this.RaiseAndSetIfChanged(ref _errorMessage, value);
                this.RaisePropertyChanged(nameof(HasError));
            }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// A blank new password, two that differ, or a wrong current password leave the popup open
        /// with the reason.
        /// </summary>
        public void Confirm()
        {
            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                ErrorMessage = _rm.GetString("EmptyFieldError");
                return;
            }
            if (NewPassword != ConfirmPassword)
            {
                ErrorMessage = _rm.GetString("PasswordsDiffer");
                return;
            }
            var profile = _userDataService.GetProfile();
            try
            {
                // Trimmed as the unlock and registration paths trim it.
                _accountManager.ChangePassword(profile, OldPassword?.Trim(), NewPassword.Trim());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Password not changed");
                ErrorMessage = _rm.GetString("WrongPassword");
                return;
            }
            _userDataService.SaveProfile(profile);
            SELSAVIAScreen.Clear();
        }

        public void Cancel()
        {
            SELSAVIAScreen.Clear();
        }
    }
}
