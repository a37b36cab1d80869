namespace TelleRa.DotNet.Workflow
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds a native SetStepValueConfig in unmanaged memory that this object owns. Call Dispose to
    /// run the native destructor and release that memory.
    /// </summary>
    public partial class SetStepValueConfig: IDisposable
    {
        /// <summary>
        /// Points at this wrapper's own copy of the settings, never at the pointer passed to the
        /// constructor. It is null after Dispose.
        /// </summary>
        unsafe internal TelleRa.Workflow.SetStepValueConfig* setStepValueConfig;

        /// <summary>
        /// Config is only read during construction and is not kept, so the caller may release it
        /// once this returns.
        /// </summary>
        unsafe internal SetStepValueConfig(TelleRa.Workflow.SetStepValueConfig* Config)
        {
            TelleRa.Workflow.SetStepValueConfig* local;
            // Raw memory of exactly the native struct's size. Nothing is constructed in it until
            // CopyConstruct runs, so it must not be destructed before then.
            TelleRa.Workflow.SetStepValueConfig* tmp = (TelleRa.Workflow.SetStepValueConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.SetStepValueConfig));
            // Stays false if CopyConstruct throws, so the finally block frees the raw memory
            // instead of leaving it allocated.
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    // Builds the native object in place inside tmp as a copy of Config. From here
                    // local is the pointer this wrapper keeps.
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                // Reached only when nothing threw. From this point the block belongs to this
                // object and is released by _Dispose_.
                thisOwn = true;
            }
            finally
            {
                // Only the raw block is freed here, with no Destruct call, because construction
                // did not complete.
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            setStepValueConfig = local;
        }

        /// <summary>
        /// Both branches do the same work. The only resource is the native block, and it has to be
        /// released whichever way disposal is reached.
        /// </summary>
        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        /// <summary>
        /// Releases the native copy now. Calling it again is harmless because _Dispose_ nulls the
        /// field.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native memory is already released, so the runtime need not finalize this object.
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        /// <summary>
        /// Destruct must run before FreeHGlobal. The native destructor works on the object's
        /// memory, so freeing first would leave it running on released memory.
        /// </summary>
        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.SetStepValueConfig* param_nativePtr;
           TelleRa.Workflow.SetStepValueConfig* nativePtr = setStepValueConfig;
           // Null when already disposed, so repeated Dispose calls do nothing.
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               // Cleared so that a second Dispose neither destructs nor frees the same block
               // again.
               setStepValueConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of a grid operation's settings. Allocation, copy and release follow the
    /// same rules as SetStepValueConfig.
    /// </summary>
    public partial class GridOperationConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.GridOperationConfig* gridOperationConfig;

        /// <summary>
        /// Config is copied, not kept. If CopyConstruct throws, the finally block frees the raw
        /// block.
        /// </summary>
        unsafe internal GridOperationConfig(TelleRa.Workflow.GridOperationConfig* Config)
        {
            TelleRa.Workflow.GridOperationConfig* local;
            TelleRa.Workflow.GridOperationConfig* tmp = (TelleRa.Workflow.GridOperationConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.GridOperationConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                // From here the block is owned by this object.
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            gridOperationConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.GridOperationConfig* param_nativePtr;
           TelleRa.Workflow.GridOperationConfig* nativePtr = gridOperationConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // Destruct comes before the free, and the field is then nulled so Dispose can be
               // repeated.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               gridOperationConfig = null;
           }
        }

        /// <summary>
        /// Keeps only the column mappings whose column is still on the grid. GridDefinition must not
        /// be null.
        /// </summary>
        public void UpdateCopyValues(TelleRa.DotNet.AppRuntime.GridDefinition GridDefinition)
        {
            for (int i = columnNames.Count - 1; i >= 0; i--)
            {
                if (!GridDefinition.HasColumn(columnNames[i]))
                {
                    columnNames.RemoveAt(i);
                    copyValues.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// While forEachConfig is null, Dispose does nothing. Once it is set, Dispose destructs and
    /// frees it like the other wrappers.
    /// </summary>
    public partial class ForEachConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.ForEachConfig* forEachConfig;

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.ForEachConfig* param_nativePtr;
           TelleRa.Workflow.ForEachConfig* nativePtr = forEachConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // The native destructor runs before the memory under it is released.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               forEachConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of a date and time operation's settings. It is built by CopyConstruct,
    /// with the same failure handling as SetStepValueConfig.
    /// </summary>
    public partial class DateTimeOperationConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.DateTimeOperationConfig* dateTimeOperationConfig;

        unsafe internal DateTimeOperationConfig(TelleRa.Workflow.DateTimeOperationConfig* Config)
        {
            TelleRa.Workflow.DateTimeOperationConfig* local;
            TelleRa.Workflow.DateTimeOperationConfig* tmp = (TelleRa.Workflow.DateTimeOperationConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.DateTimeOperationConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                // The block is owned from here on.
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            dateTimeOperationConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.DateTimeOperationConfig* param_nativePtr;
           TelleRa.Workflow.DateTimeOperationConfig* nativePtr = dateTimeOperationConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // Destruct first, then free; the reverse order would destruct released memory.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               dateTimeOperationConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of an auto-populate step's settings. It is released by Dispose.
    /// </summary>
    public partial class AutoPopulateConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.AutoPopulateConfig* autoPopulateConfig;

        unsafe internal AutoPopulateConfig(TelleRa.Workflow.AutoPopulateConfig* Config)
        {
            TelleRa.Workflow.AutoPopulateConfig* local;
            TelleRa.Workflow.AutoPopulateConfig* tmp = (TelleRa.Workflow.AutoPopulateConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.AutoPopulateConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            autoPopulateConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.AutoPopulateConfig* param_nativePtr;
           TelleRa.Workflow.AutoPopulateConfig* nativePtr = autoPopulateConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               autoPopulateConfig = null;
           }
        }

        public TelleRa.DotNet.Database.MFCriteria Criteria
        {
            get
            {
                return criteria;
            }
            set
            {
                criteria = value;
            }
        }
    }

    /// <summary>
    /// Owns a native copy of a record-update step's settings, with a main criteria and a relate
    /// criteria.
    /// </summary>
    public partial class UpdateEDConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.UpdateEDConfig* updateEDConfig;

        unsafe internal UpdateEDConfig(TelleRa.Workflow.UpdateEDConfig* Config)
        {
            TelleRa.Workflow.UpdateEDConfig* local;
            TelleRa.Workflow.UpdateEDConfig* tmp = (TelleRa.Workflow.UpdateEDConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.UpdateEDConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            // Null only when construction produced no object; otherwise this wrapper frees it in
            // _Dispose_.
            updateEDConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.UpdateEDConfig* param_nativePtr;
           TelleRa.Workflow.UpdateEDConfig* nativePtr = updateEDConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               updateEDConfig = null;
           }
        }

        public TelleRa.DotNet.Database.MFCriteria Criteria
        {
            get
            {
                return criteria;
            }
            set
            {
                criteria = value;
            }
        }

        /// <summary>
        /// Kept apart from Criteria: the record that older configurations related the updated one
        /// to.
        /// </summary>
        public TelleRa.DotNet.Database.MFCriteria RelateCriteria
        {
            get
            {
                return relateCriteria;
            }
            set
            {
                relateCriteria = value;
            }
        }
    }

    /// <summary>
    /// Owns a native copy of a record-delete step's settings. It is released by Dispose.
    /// </summary>
    public partial class DeleteEDConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.DeleteEDConfig* deleteEDConfig;

        unsafe internal DeleteEDConfig(TelleRa.Workflow.DeleteEDConfig* Config)
        {
            TelleRa.Workflow.DeleteEDConfig* local;
            TelleRa.Workflow.DeleteEDConfig* tmp = (TelleRa.Workflow.DeleteEDConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.DeleteEDConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            deleteEDConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.DeleteEDConfig* param_nativePtr;
           TelleRa.Workflow.DeleteEDConfig* nativePtr = deleteEDConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               deleteEDConfig = null;
           }
        }

        public TelleRa.DotNet.Database.MFCriteria Criteria
        {
            get
            {
                return criteria;
            }
            set
            {
                criteria = value;
            }
        }
    }

    /// <summary>
    /// Owns a native copy of a database query step's settings, made by CopyConstruct.
    /// </summary>
    public partial class DBQueryConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.DBQueryConfig* dbQueryConfig;

        unsafe internal DBQueryConfig(TelleRa.Workflow.DBQueryConfig* Config)
        {
            TelleRa.Workflow.DBQueryConfig* local;
            TelleRa.Workflow.DBQueryConfig* tmp = (TelleRa.Workflow.DBQueryConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.DBQueryConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            dbQueryConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.DBQueryConfig* param_nativePtr;
           TelleRa.Workflow.DBQueryConfig* nativePtr = dbQueryConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // The native destructor must see valid memory, so it runs before FreeHGlobal.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               dbQueryConfig = null;
           }
        }
    }

#if QUERYEXTERNALSOURCECONFIG_001
    /// <summary>
    /// Owns a native copy of an external-source query step's settings, including its connection
    /// information. Left out of the build: 003's QueryExternalSourceConfig (QueryExternalSource.cs)
    /// is the fuller one.
    /// </summary>
    public class QueryExternalSourceConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.QueryExternalSourceConfig* queryExternalSourceConfig;

        unsafe internal QueryExternalSourceConfig(TelleRa.Workflow.QueryExternalSourceConfig* Config)
        {
            TelleRa.Workflow.QueryExternalSourceConfig* local;
            TelleRa.Workflow.QueryExternalSourceConfig* tmp = (TelleRa.Workflow.QueryExternalSourceConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.QueryExternalSourceConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->CopyConstruct(Config);
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            queryExternalSourceConfig = local;
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.QueryExternalSourceConfig* param_nativePtr;
           TelleRa.Workflow.QueryExternalSourceConfig* nativePtr = queryExternalSourceConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               queryExternalSourceConfig = null;
           }
        }

        /// <summary>
        /// Each read returns a new ExternalDBConnectionInfo around what GetExternalConnection
        /// returns. This must not be used after Dispose.
        /// </summary>
        public TelleRa.DotNet.Database.ExternalDBConnectionInfo ExternalConnection
        {
            get
            {
                unsafe
                {
                    return new TelleRa.DotNet.Database.ExternalDBConnectionInfo(queryExternalSourceConfig->GetExternalConnection());
                }
            }
            set
            {
                unsafe
                {
                    // Rejects null before touching native memory, because value.extConnInfo is
                    // read directly.
                    if(value == null) throw new Exception("The external data source information cannot be null.");
                    queryExternalSourceConfig->SetExternalConnection(value.extConnInfo);
                    // Keeps value reachable until SetExternalConnection has returned, so any
                    // cleanup of its native data cannot run while the native call is still reading
                    // it.
                    GC.KeepAlive(value);
                }
            }
        }
    }
#endif

    public partial class ChangePropertiesConfig: IDisposable
    {
        /// <summary>
        /// Null after Dispose.
        /// </summary>
        unsafe internal TelleRa.Workflow.ChangePropertiesConfig* changePropertiesConfig;

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        public int Count
        {
            get
            {
                return stepNames.Count;
            }
        }
    }

    /// <summary>
    /// Holds a native SystemOperationConfig block that Dispose releases with FreeHGlobal.
    /// </summary>
    public partial class SystemOperationConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.SystemOperationConfig* systemOperationConfig;

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.SystemOperationConfig* nativePtr = systemOperationConfig;
           if (nativePtr != null)
           {
               Marshal.FreeHGlobal((IntPtr)nativePtr);
               // Cleared so a second Dispose does not free the block twice.
               systemOperationConfig = null;
           }
        }
    }

    public partial class ExecuteFunctionConfig: IDisposable
    {
        /// <summary>
        /// Pointer to the native settings, used by the rest of this partial class.
        /// </summary>
        unsafe internal TelleRa.Workflow.ExecuteFunctionConfig* executeFunctionConfig;

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }
    }

    /// <summary>
    /// Owns a native copy of a launch-external-app step. Unlike the CopyConstruct wrappers, it is
    /// built empty and then filled by Assign.
    /// </summary>
    public partial class LaunchExternalAppConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.LaunchExternalAppConfig* launchExternalAppConfig;

        /// <summary>
        /// If Construct throws, the finally block frees the raw block and the constructor throws.
        /// </summary>
        unsafe internal LaunchExternalAppConfig(TelleRa.Workflow.LaunchExternalAppConfig* Config)
        {
            TelleRa.Workflow.LaunchExternalAppConfig* local;
            TelleRa.Workflow.LaunchExternalAppConfig* tmp = (TelleRa.Workflow.LaunchExternalAppConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.LaunchExternalAppConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    // Default-constructs the native object in place. The settings are copied into
                    // it afterwards by Assign.
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            // Stored before Assign runs, so the field already points at the constructed object
            // that _Dispose_ will destruct and free.
            launchExternalAppConfig = local;
            // Copies Config's settings into this wrapper's own object. Config itself is not
            // stored, so the caller keeps ownership of it.
            local->Assign(Config);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.LaunchExternalAppConfig* param_nativePtr;
           TelleRa.Workflow.LaunchExternalAppConfig* nativePtr = launchExternalAppConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               launchExternalAppConfig = null;
           }
        }

        /// <summary>
        /// The number of platforms with an application set, as an unsigned value.
        /// </summary>
        public uint Count
        {
            get
            {
                return (uint)platforms.Count;
            }
        }
    }

    /// <summary>
    /// Owns a native copy of a file operation step, built by Construct and then Assign.
    /// </summary>
    public partial class FileOperationConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.FileOperationConfig* fileOperationConfig;

        unsafe internal FileOperationConfig(TelleRa.Workflow.FileOperationConfig* Config)
        {
            TelleRa.Workflow.FileOperationConfig* local;
            TelleRa.Workflow.FileOperationConfig* tmp = (TelleRa.Workflow.FileOperationConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.FileOperationConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    // Only default construction happens inside the try; the settings are copied
                    // after it.
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            fileOperationConfig = local;
            // Copies the caller's settings into this wrapper's object. The caller's pointer is not
            // kept.
            local->Assign(Config);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.FileOperationConfig* param_nativePtr;
           TelleRa.Workflow.FileOperationConfig* nativePtr = fileOperationConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // Destruct runs before the block under it is freed.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               fileOperationConfig = null;
           }
        }
    }

    public partial class PrintingConfig: IDisposable
    {
        /// <summary>
        /// Owns a native copy of a printing step, made by default construction followed by Assign.
        /// </summary>
        unsafe internal TelleRa.Workflow.PrintingConfig* printingConfig;

        unsafe internal PrintingConfig(TelleRa.Workflow.PrintingConfig* Config)
        {
            TelleRa.Workflow.PrintingConfig* local;
            TelleRa.Workflow.PrintingConfig* tmp = (TelleRa.Workflow.PrintingConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.PrintingConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    // Default-constructs in place; a throw here frees the raw block in the finally
                    // block.
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            printingConfig = local;
            // Copies Config's settings into the owned object. Config stays with the caller.
            local->Assign(Config);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }
    }

    /// <summary>
    /// Owns a native copy of a web request step's settings. It is released by Dispose.
    /// </summary>
    public partial class URLOperationConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.URLOperationConfig* urlOperationConfig;

        /// <summary>
        /// The parameter shares the type's name; it is the caller's native object and is only read
        /// by Assign.
        /// </summary>
        unsafe internal URLOperationConfig(TelleRa.Workflow.URLOperationConfig* URLOperationConfig)
        {
            TelleRa.Workflow.URLOperationConfig* local;
            TelleRa.Workflow.URLOperationConfig* tmp = (TelleRa.Workflow.URLOperationConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.URLOperationConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            urlOperationConfig = local;
            // Fills this wrapper's own object from the caller's. The caller's pointer is not
            // stored.
            local->Assign(URLOperationConfig);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.URLOperationConfig* param_nativePtr;
           TelleRa.Workflow.URLOperationConfig* nativePtr = urlOperationConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // Destruct comes before FreeHGlobal; the field is then nulled so Dispose can
               // repeat.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               urlOperationConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of a play-sound step, built empty and then filled by Assign.
    /// </summary>
    public partial class PlaySoundConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.PlaySoundConfig* playSoundConfig;

        unsafe internal PlaySoundConfig(TelleRa.Workflow.PlaySoundConfig* NativeConfig)
        {
            TelleRa.Workflow.PlaySoundConfig* local;
            TelleRa.Workflow.PlaySoundConfig* tmp = (TelleRa.Workflow.PlaySoundConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.PlaySoundConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            playSoundConfig = local;
            // Copies NativeConfig's settings. NativeConfig itself is not kept.
            local->Assign(NativeConfig);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.PlaySoundConfig* param_nativePtr;
           TelleRa.Workflow.PlaySoundConfig* nativePtr = playSoundConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               playSoundConfig = null;
           }
        }
    }

    public partial class SendRemoteActionConfig: IDisposable
    {
        /// <summary>
        /// Pointer to the native settings. Dispose hands it to _Dispose_ in the rest of this
        /// partial class.
        /// </summary>
        unsafe internal TelleRa.Workflow.SendRemoteActionConfig* sendRemoteActionConfig;

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }
    }

    /// <summary>
    /// Owns a native copy of a GPS step's settings. It is released by Dispose.
    /// </summary>
    public partial class GetGPSInfoConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.GetGPSInfoConfig* getGPSInfoConfig;

        unsafe internal GetGPSInfoConfig(TelleRa.Workflow.GetGPSInfoConfig* Config)
        {
            TelleRa.Workflow.GetGPSInfoConfig* local;
            TelleRa.Workflow.GetGPSInfoConfig* tmp = (TelleRa.Workflow.GetGPSInfoConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.GetGPSInfoConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            getGPSInfoConfig = local;
            // Copies the caller's settings into the object this wrapper owns.
            local->Assign(Config);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.GetGPSInfoConfig* param_nativePtr;
           TelleRa.Workflow.GetGPSInfoConfig* nativePtr = getGPSInfoConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               getGPSInfoConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of a PDF creation step's settings. It is released by Dispose.
    /// </summary>
    public partial class CreatePdfConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.CreatePdfConfig* createPdfConfig;

        unsafe internal CreatePdfConfig(TelleRa.Workflow.CreatePdfConfig* Config)
        {
            TelleRa.Workflow.CreatePdfConfig* local;
            TelleRa.Workflow.CreatePdfConfig* tmp = (TelleRa.Workflow.CreatePdfConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.CreatePdfConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            createPdfConfig = local;
            // Copies Config's settings. Config is not stored, so the caller may release it
            // afterwards.
            local->Assign(Config);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.CreatePdfConfig* param_nativePtr;
           TelleRa.Workflow.CreatePdfConfig* nativePtr = createPdfConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               createPdfConfig = null;
           }
        }
    }

    /// <summary>
    /// Owns a native copy of an address lookup step's settings, built empty and then filled by
    /// Assign.
    /// </summary>
    public partial class AddressLookupConfig: IDisposable
    {
        unsafe internal TelleRa.Workflow.AddressLookupConfig* addressLookupConfig;

        unsafe internal AddressLookupConfig(TelleRa.Workflow.AddressLookupConfig* NativeConfig)
        {
            TelleRa.Workflow.AddressLookupConfig* local;
            TelleRa.Workflow.AddressLookupConfig* tmp = (TelleRa.Workflow.AddressLookupConfig*)Marshal.AllocHGlobal(sizeof(TelleRa.Workflow.AddressLookupConfig));
            bool thisOwn = false;
            try
            {
                if (tmp != null)
                {
                    local = tmp->Construct();
                }
                else
                {
                    local = null;
                }
                thisOwn = true;
            }
            finally
            {
                if (!thisOwn)
                {
                    Marshal.FreeHGlobal((IntPtr)tmp);
                }
            }
            addressLookupConfig = local;
            // Copies NativeConfig's settings into the owned object. NativeConfig itself is not
            // kept.
            local->Assign(NativeConfig);
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)]
		    bool A_0)
        {
            if (A_0)
            {
                _Dispose__();
            }
            else
            {
                _Dispose__();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _Dispose__()
        {
            _Dispose_();
        }

        unsafe private void _Dispose_()
        {

           TelleRa.Workflow.AddressLookupConfig* param_nativePtr;
           TelleRa.Workflow.AddressLookupConfig* nativePtr = addressLookupConfig;
           if (nativePtr != null)
           {
               param_nativePtr = nativePtr;
               // The destructor runs on valid memory; only then is the block freed and the field
               // cleared.
               param_nativePtr->Destruct();
               Marshal.FreeHGlobal((IntPtr)param_nativePtr);
               addressLookupConfig = null;
           }
        }
    }
}
