using BRADENOR.Models;
using System.Threading.Tasks;

namespace BRADENOR.Services.KeyUpgrades
{
   /// <summary>
   /// One key upgrade offered to the user: check whether it is needed, generate it, then complete
   /// it.
   /// </summary>
   public interface IKeyUpgrade
   {
      string Title { get; }

      /// <summary>The question put to the user.</summary>
      string Message { get; }

      /// <summary>Does this profile need this upgrade?</summary>
      bool IsNeeded(UserProfile profile);

      /// <summary>
      /// Must run before Complete; builds the new key material from the user's password.
      /// </summary>
      void Generate(UserProfile profile, string password);

      /// <summary>
      /// Returns an error message, or null on success.
      /// </summary>
      Task<string?> Complete(UserProfile profile);
   }
}
