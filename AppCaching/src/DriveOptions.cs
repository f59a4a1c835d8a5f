namespace App.Caching
{
   /// <summary>
   /// Access levels; values other than Unknown are distinct powers of two, so they can be combined
   /// as bit flags.
   /// </summary>
   public enum DriveOptions
   {
      //
      // Summary:
      //     Unknown
      Unknown = -1,

      //
      // Summary:
      //     Read
      Read = 1,

      //
      // Summary:
      //     Write
      Write = 2,

      //
      // Summary:
      //     Delete
      Delete = 4,

      //
      // Summary:
      //     Share
      Share = 8,

      //
      // Summary:
      //     Admin
      Admin = 16
   }

}
