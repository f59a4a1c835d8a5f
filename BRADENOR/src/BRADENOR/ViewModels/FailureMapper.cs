using BRADENOR.Services.Interco;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The text key that tells the user why a pairing failed.
    /// </summary>
    public static class FailureMapper
    {
        public static string Message(PairingFailure failure) => "Pairing" + failure;
    }
}
