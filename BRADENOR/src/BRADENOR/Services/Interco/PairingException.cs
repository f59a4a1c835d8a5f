using System;

namespace BRADENOR.Services.Interco
{
   /// <summary>
   /// A pairing attempt failed; Failure() tells at which step.
   /// </summary>
   public class PairingException : Exception
   {
      private readonly PairingFailure _failure;

      public PairingException(PairingFailure failure, Exception? innerException)
         : base(failure.ToString(), innerException)
      {
         _failure = failure;
      }

      public PairingFailure Failure() => _failure;
   }
}
