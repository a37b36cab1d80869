namespace TelleRa.DotNet.Licensing
{
     public partial class SubscriptionValidationRequest
     {
          /// <summary>
          /// Frees the native request; the field is cleared so repeated disposal skips it.
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (subValRequest != null)
               {
                    NativeHeap.Delete(subValRequest);
                    subValRequest = null;
               }
          }
     }
}
