/*
 * Checks a tenant address typed by the user and emits it from ValidateTenantUrl as a normalized
 * https URL. The command is enabled only while the text is non-blank and UriBuilder accepts it.
 */
using System;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;

namespace BRADENOR.ViewModels
{
    public class TenantUrlViewModel : ViewModelBase
    {
        private string _tenantUrl;
        public string TenantUrl
        {
            get => _tenantUrl;
            set => this.RaiseAndSetIfChanged(ref _tenantUrl, value);
        }

        public ReactiveCommand<Unit, string> ValidateTenantUrl { get; }

        public TenantUrlViewModel()
        {
            var canValidate = this.WhenAnyValue(x => x.TenantUrl, url =>
            {
                if (string.IsNullOrWhiteSpace(url))
                    return false;

                try
                {
                    var url_regex = new UriBuilder(url);
                    return true;
                }
                catch (UriFormatException)
                {
                    return false;
                }
            });

            ValidateTenantUrl = ReactiveCommand.Create(() => TenantUrl != null 
                ? new UriBuilder(TenantUrl)
                {
                    Scheme = "https",
                    Port = 443
                }.Uri.ToString().TrimEnd('/') : TenantUrl, canValidate);
        }
    }
}
