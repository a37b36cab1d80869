/*
 * Owns a native ObjectDefinition pointer, taken as given by the private constructor, and frees it
 * once through Dispose or the finalizer.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     public partial class ObjectDefinition : MFISerialize, IDisposable
     {
          unsafe TelleRa.Database.ObjectDefinition* objectDef;

          ~ObjectDefinition()
          {
               Dispose(false);
          }

          unsafe void DisposeMFNativeObjects()
          {
               if (objectDef != null)
               {
                    // Clearing the field before the native calls keeps a failed release from
                    // running a second time for the same pointer.
                    TelleRa.Database.ObjectDefinition* tempPointer = this.objectDef;
                    objectDef = null;

                    NativeHelper.Destroy_ObjectDefinition(tempPointer);
                    NativeHelper.Dispose_ObjectDefinition(tempPointer);
               }
          }

          private unsafe ObjectDefinition(TelleRa.Database.ObjectDefinition* NewDefinition)
          {
               // Takes the pointer as is; this wrapper becomes responsible for freeing it.
               this.objectDef = NewDefinition;
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
