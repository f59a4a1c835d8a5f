/*
 * Marks the Nextcloud drive type and exposes its provider name constant.
 */
using BrireBex.Core.Entity;

namespace App.Caching
{
   public interface INextcloudDrive : IDriveType
   {
      public const string ProviderName = "Nextcloud";
   }
}
