/*
 * Builds a native IfConfig filled from an existing native one, turns its condition into display
 * text, and frees the native object on disposal. The constructor allocates a native block,
 * constructs the object in it, and copies the source in with IfConfig_init_2. GetConfigSummary
 * reads the Advanced, Operand, Operator and Aggregate values to build a one-line summary.
 */
using System;
using TelleRa.Serialization;
using TelleRa.DotNet.Serialization;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class IfConfig : IDisposable
    {
        // Native IfConfig
        unsafe TelleRa.Workflow.IfConfig* ifConfig = null;

        unsafe IfConfig(TelleRa.Workflow.IfConfig* IfConfig)
        {
            // create new native IfConfig
            TelleRa.Workflow.IfConfig* local_ifConfig = (TelleRa.Workflow.IfConfig*)NativeHeap.New(336);

            // If IfConfig_ctor throws, fInit stays false and the finally block deletes the
            // allocated block.
            bool fInit = false;
            try
            {
                if (local_ifConfig != null)
                {
                    ifConfig = WorkflowNative.IfConfig_ctor(local_ifConfig);
                    fInit = true;
                }
                else
                {
                    ifConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                if (!fInit)
                    NativeHeap.Delete(local_ifConfig);
            }

            // init native IfConfig
            TelleRa.Workflow.IfConfig* local_Config = ifConfig;

            // Copying from the source config happens after ifConfig is set, so a throw here still
            // leaves the pointer for CommonDispose.
            WorkflowNativeI.IfConfig_init_2(local_Config, IfConfig);
        }

        /// <summary>
        /// get condition in string format, used for UI
        /// </summary>
        public string GetConfigSummary()
        {
            try
            {
                string uiString = "";

                // An empty Advanced means the condition is kept as up to two simple comparisons;
                // otherwise the Advanced expression text itself is shown.
                if (this.Advanced.Length == 0)
                {
                    // The first comparison always uses index 0 of Operand1, Operand2 and Operator,
                    // and its cloned TextForm starts the summary.
                    MFOperandCompare operandCompare1 = new MFOperandCompare(Operand1[0], Operand2[0], Operator[0]);
                    uiString = (string)operandCompare1.TextForm.Clone();

                    //second compare statement
                    if (Aggregate.Count > 0 && Aggregate[0].Length > 0)
                    {
                        // A non-empty first Aggregate adds a second comparison built from index 1,
                        // with the aggregate placed between the two and a space on each side.
                        uiString += " " + Aggregate[0].ToString() + " ";

                        MFOperandCompare operandCompare2 = new MFOperandCompare(Operand1[1], Operand2[1], Operator[1]);
                        // Only the second TextForm from its fourth character on is appended; its
                        // first three characters are dropped.
                        uiString += operandCompare2.TextForm.Substring(3);
                    }

                    return uiString;
                }

                // Rewrites run in this order: || to OR, && to AND, then == to =. For example "a ==
                // 1 && b == 2" becomes "If a = 1 AND b = 2".
                uiString = Advanced.Replace("||", "OR");
                uiString = uiString.Replace("&&", "AND");
                uiString = uiString.Replace("==", "=");

                return "If " + uiString;
            }
            catch (Exception ex)
            {
                // Any exception above, for instance from indexing a second operand that is not
                // there, is returned as "Unexpected error: " plus its message.
                return "Unexpected error: " + ex.Message;
            }
        }



        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.IfConfig* local_ifConfig = ifConfig;
            // Deinit and then heap delete, each run once; clearing the field makes later calls
            // skip both.
            if (local_ifConfig != null)
            {
                // destroy native IfConfig

                WorkflowNative.IfConfig_deinit(local_ifConfig);
                NativeHeap.Delete(local_ifConfig);
                ifConfig = null;
            }
        }

        ~IfConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal leaves nothing for the finalizer, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
