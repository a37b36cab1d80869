using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// What a workflow function asks the engine to do next, and the line it applies to.
    /// </summary>
    public unsafe partial class WorkflowOperation : IDisposable
    {
        internal TelleRa.Workflow.WorkflowOperation* Operation;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            // A null pointer marks a disposed wrapper, so a second Dispose finds null and does
            // nothing.
            if (Operation != (TelleRa.Workflow.WorkflowOperation*)0)
            {
                TelleRa.Workflow.WorkflowOperation* _op = Operation;
                // Only delete is called here. No separate native call runs on the object first,
                // unlike most wrappers in this file.
                Module1.delete(_op);
                // Clearing the field keeps a second Dispose from releasing the block again.
                Operation = (TelleRa.Workflow.WorkflowOperation*)0;
            }
        }

        public WorkflowOperationType NextOperationType
        {
            get
            {
                return nextOperationType;
            }
        }

        public long LineNumber
        {
            get
            {
                return lineNumber;
            }
        }

        /// <summary>
        /// Both branches end in DisposeManaged, so the true and false paths release the same native
        /// memory.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                DisposeManaged();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            // After Dispose(true) the pointer is null, so finalization has nothing left to
            // release.
            GC.SuppressFinalize(this);
        }
    }
}

namespace TelleRa.DotNet.Database
{
    public unsafe partial class MFDBValues : IDisposable
    {
        /// <summary>
        /// Native value list owned by this wrapper; it is released and set to null on disposal.
        /// </summary>
        internal TelleRa.Database.MFDBValues* vals;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (vals != (TelleRa.Database.MFDBValues*)0)
            {
                // The pointer is copied to a local so the field can still be cleared after the
                // memory is freed.
                TelleRa.Database.MFDBValues* _val = vals;
                // avjx runs on the object before delete frees it; swapping the two would hand
                // freed memory to avjx.
                Module1.avjx(_val);
                Module1.delete(_val);
                vals = (TelleRa.Database.MFDBValues*)0;
            }
        }

        /// <summary>
        /// The one-argument overloads forward with a null column name.
        /// </summary>
        public void AddString(string StringVal)
        {
            AddString(StringVal, null);
        }
        public void AddString(string StringVal, string ColumnName)
        {
            // This overload always passes false as the third argument.
            AddString(StringVal, ColumnName, false);
        }
        public void AddInt32(int Int32Val)
        {
            AddInt32(Int32Val, null);
        }
        public void AddInt64(Int64 Int64Val)
        {
            AddInt64(Int64Val, null);
        }
        public void AddDateTime(DateTime DateTimeVal)
        {
            AddDateTime(DateTimeVal, null);
        }
        public void AddDouble(double DoubleVal)
        {
            // Doubles forward with no column name and the third argument false, like AddString.
            AddDouble(DoubleVal, null, false);
        }
        public void AddByteArray(byte[] ByteArrayVal)
        {
            AddByteArray(ByteArrayVal, null);
        }
        public void AddBoolean([MarshalAs(UnmanagedType.U1)] bool BooleanVal)
        {
            AddBoolean(BooleanVal, null);
        }
        public void AddNull(ColumnDataType ColumnDataType)
        {
            AddNull(ColumnDataType, null);
        }

        /// <summary>
        /// Both branches end in DisposeManaged, so the true and false paths release the same native
        /// memory.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}


namespace TelleRa.DotNet.AppRuntime
{
    /// <summary>
    /// Owns one native result blob; IsPictureType throws when the blob holds no data.
    /// </summary>
    public unsafe partial class ResultBlobValue : TelleRa.DotNet.Serialization.MFISerialize, IDisposable
    {
        internal TelleRa.AppRuntime.ResultBlobValue* resultBlobValue;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (resultBlobValue != (TelleRa.AppRuntime.ResultBlobValue*)0)
            {
                TelleRa.AppRuntime.ResultBlobValue* _resultBlobValue = resultBlobValue;
                // alui runs before delete so it never sees freed memory.
                Module1.alui(_resultBlobValue);
                Module1.delete(_resultBlobValue);
                resultBlobValue = (TelleRa.AppRuntime.ResultBlobValue*)0;
            }
        }

        public bool IsPictureType
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (data != null)
                {
                    return IsPicture();
                }
                else
                {
                    throw new System.Exception("This ResultBlobValue is no longer valid.");
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns its own native grid column definition, built from the pointer passed to the
    /// constructor.
    /// </summary>
    public unsafe partial class GridColumnDefinition : IDisposable
    {
        internal TelleRa.AppRuntime.GridColumnDefinition* gridColumnDef;

        internal GridColumnDefinition(TelleRa.AppRuntime.GridColumnDefinition* GridColumnDefinition)
        {
            // A block of a fixed byte count is allocated, then aohu is handed that block and the
            // caller's pointer. The wrapper stores what aohu returns, never the caller's pointer.
            TelleRa.AppRuntime.GridColumnDefinition* _memory = (TelleRa.AppRuntime.GridColumnDefinition*)Module1.@new(80);
            TelleRa.AppRuntime.GridColumnDefinition* _copy = (TelleRa.AppRuntime.GridColumnDefinition*)0;
            bool constructed = false;
            try
            {
                // If allocation returned null, aohu is skipped and the wrapper ends up holding
                // null, so Dispose later does nothing.
                if (_memory != (TelleRa.AppRuntime.GridColumnDefinition*)0)
                {
                    _copy = Module1.aohu(_memory, GridColumnDefinition);
                }
                // Reached only when aohu returns normally. If aohu throws, the finally block frees
                // the block so it does not leak, and the exception still propagates.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(_memory);
                }
            }
            // The field is set only after the try block completes, so a failed construction never
            // leaves a pointer in it.
            gridColumnDef = _copy;
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (gridColumnDef != ((TelleRa.AppRuntime.GridColumnDefinition*)0))
            {
                // Release goes through this one call with argument 1 and no separate delete,
                // unlike the other wrappers here.
                Module1.ajye(gridColumnDef, 1);
                gridColumnDef = (TelleRa.AppRuntime.GridColumnDefinition*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns its own native grid definition, built the same way as GridColumnDefinition.
    /// </summary>
    public unsafe partial class GridDefinition : TelleRa.DotNet.Serialization.MFISerialize, IDisposable
    {
        internal TelleRa.AppRuntime.GridDefinition* gridDef;

        internal GridDefinition(TelleRa.AppRuntime.GridDefinition* GridDefinition)
        {
            // Same allocate-then-build pattern as GridColumnDefinition, with its own fixed byte
            // count. If aoiq throws, the block is freed and the field is never set.
            TelleRa.AppRuntime.GridDefinition* _memory = (TelleRa.AppRuntime.GridDefinition*)Module1.@new(48);
            TelleRa.AppRuntime.GridDefinition* _copy = (TelleRa.AppRuntime.GridDefinition*)0;
            bool constructed = false;
            try
            {
                if (_memory != (TelleRa.AppRuntime.GridDefinition*)0)
                {
                    _copy = Module1.aoiq(_memory, GridDefinition);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(_memory);
                }
            }
            gridDef = _copy;
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (gridDef != (TelleRa.AppRuntime.GridDefinition*)0)
            {
                TelleRa.AppRuntime.GridDefinition* _gridDef = gridDef;
                // aoir runs before delete so it never sees freed memory.
                Module1.aoir(_gridDef);
                Module1.delete(_gridDef);
                gridDef = (TelleRa.AppRuntime.GridDefinition*)0;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object Obj)
        {
            // Equality is decided by the columns, not by reference. A null argument or any
            // other type gives false.
            if ((Obj != null) && (Obj is GridDefinition))
            {
                return SameColumns(Obj as GridDefinition);
            }
            else
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns one native result grid, released on disposal.
    /// </summary>
    public unsafe partial class ResultGrid : TelleRa.DotNet.Serialization.MFISerialize, IDisposable
    {
        internal TelleRa.AppRuntime.ResultGrid* resultGrid;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (resultGrid != (TelleRa.AppRuntime.ResultGrid*)0)
            {
                TelleRa.AppRuntime.ResultGrid* _resultGrid = resultGrid;
                // aoss runs before delete so it never sees freed memory.
                Module1.aoss(_resultGrid);
                Module1.delete(_resultGrid);
                resultGrid = (TelleRa.AppRuntime.ResultGrid*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns one native result value, released on disposal.
    /// </summary>
    public unsafe partial class ResultValue : IDisposable
    {
        internal TelleRa.AppRuntime.ResultValue* resultValue;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (resultValue != (TelleRa.AppRuntime.ResultValue*)0)
            {
                TelleRa.AppRuntime.ResultValue* _resultValue = resultValue;
                // apdu runs before delete so it never sees freed memory.
                Module1.apdu(_resultValue);
                Module1.delete(_resultValue);
                resultValue = (TelleRa.AppRuntime.ResultValue*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns the native config returned by amhm; the caller's Config pointer is never stored.
    /// </summary>
    public unsafe partial class SyncConfig : IDisposable
    {
        internal TelleRa.AppRuntime.SyncConfig* syncConfig;

        internal SyncConfig(TelleRa.AppRuntime.SyncConfig* Config)
        {
            // The field is cleared before the native call, so if amhm throws, the field holds
            // null.
            syncConfig = null;
            // This returned pointer, not Config, is what disposal later passes to amhi and delete.
            syncConfig = (TelleRa.AppRuntime.SyncConfig*)Module1.amhm(Config);
        }

        private void DisposeManaged()
        {
            if (syncConfig != (TelleRa.AppRuntime.SyncConfig*)0)
            {
                TelleRa.AppRuntime.SyncConfig* _syncConfig = syncConfig;
                Module1.amhi(_syncConfig);
                Module1.delete(_syncConfig);
                syncConfig = (TelleRa.AppRuntime.SyncConfig*)0;
            }
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns one native server info, released on disposal.
    /// </summary>
    public unsafe partial class ServerInfo : IDisposable
    {
        internal TelleRa.AppRuntime.ServerInfo* serverInfo;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (serverInfo != (TelleRa.AppRuntime.ServerInfo*)0)
            {
                TelleRa.AppRuntime.ServerInfo* _serverInfo = serverInfo;
                // aixk runs before delete so it never sees freed memory.
                Module1.aixk(_serverInfo);
                Module1.delete(_serverInfo);
                serverInfo = (TelleRa.AppRuntime.ServerInfo*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The pointer is private, so only this class can set or release it.
    /// </summary>
    public unsafe partial class GridChangeInfo : IDisposable
    {
        private TelleRa.AppRuntime.GridChangeInfo* gridChangeInfo;

        private void DisposeManaged()
        {
            if (gridChangeInfo != (TelleRa.AppRuntime.GridChangeInfo*)0)
            {
                TelleRa.AppRuntime.GridChangeInfo* _gridChangeInfo = gridChangeInfo;
                // Only delete is called; no native call runs on the object first.
                Module1.delete(_gridChangeInfo);
                gridChangeInfo = (TelleRa.AppRuntime.GridChangeInfo*)0;
            }
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace TelleRa.DotNet.DeviceManager
{
    /// <summary>
    /// Never releases native memory. Both disposal paths only clear the pointer, so the device
    /// manager passed in stays with whoever created it.
    /// </summary>
    public unsafe partial class MFDeviceManager : IDisposable
    {
        private TelleRa.DeviceManager.MFDeviceManager* deviceManager;

        internal MFDeviceManager(TelleRa.DeviceManager.MFDeviceManager* DeviceManager)
        {
            // Stores the caller's pointer directly, with no copy.
            deviceManager = DeviceManager;
        }

        private void DisposeManaged()
        {
            // Both disposal paths clear the pointer; the managed one also has the host destroy
            // the devices, so calling either twice has no further effect.
            DestroyDevices();
            deviceManager = (TelleRa.DeviceManager.MFDeviceManager*)0;
        }

        private void DisposeUnmanaged()
        {
            deviceManager = (TelleRa.DeviceManager.MFDeviceManager*)0;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                DisposeManaged();
            }
            else
            {
                DisposeUnmanaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Owns one native grid display info, released on disposal.
    /// </summary>
    public unsafe partial class GridDisplayInfo : IDisposable
    {
        internal TelleRa.ScreenDesign.GridDisplayInfo* displayInfo;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (displayInfo != (TelleRa.ScreenDesign.GridDisplayInfo*)0)
            {
                TelleRa.ScreenDesign.GridDisplayInfo* _displayInfo = displayInfo;
                // aixm runs before delete so it never sees freed memory.
                Module1.aixm(_displayInfo);
                Module1.delete(_displayInfo);
                displayInfo = (TelleRa.ScreenDesign.GridDisplayInfo*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Whether the native style is released on disposal is fixed at construction by ownedPointer.
    /// </summary>
    public unsafe partial class GridStyle : IDisposable
    {
        internal TelleRa.ScreenDesign.GridStyle* gridStyle;
        internal bool ownedPointer;

        // The detached GridStyle is one that has been taken away from the client
        // and the memory is now owned by the .net wrapper.  In this case we want
        // to call the destructor on the GridStyle when we get rid of it.
        internal GridStyle(TelleRa.ScreenDesign.GridStyle* DetachedGridStyle)
        {
            gridStyle = DetachedGridStyle;
            // The one-argument constructor always takes ownership.
            ownedPointer = true;
        }

        // A GridStyle that is not owned is still owned by the client, and
        // so we should not call the destructor, just set the pointer to null.
        internal GridStyle(TelleRa.ScreenDesign.GridStyle* GridStyle, bool OwnedPointer)
        {
            gridStyle = GridStyle;
            ownedPointer = OwnedPointer;
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (gridStyle != (TelleRa.ScreenDesign.GridStyle*)0)
            {
                // A style that is not owned is only cleared, never released, so the client's style
                // stays valid.
                if (ownedPointer == true)
                {
                    TelleRa.ScreenDesign.GridStyle* _gridStyle = gridStyle;
                    Module1.ayrg(_gridStyle);
                    Module1.delete(_gridStyle);
                }
                gridStyle = (TelleRa.ScreenDesign.GridStyle*)0;
            }
        }

        /// <summary>
        /// Fixed text that never reads gridStyle, so it returns the same string after disposal.
        /// </summary>
        public override string ToString()
        {
            return "(Click to change)";
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wraps a native control, with ownership fixed at construction as in GridStyle. The static
    /// helpers read and write Windows Forms control properties by name through reflection.
    /// </summary>
    public unsafe partial class MFControl : IDisposable
    {
        internal TelleRa.ScreenDesign.MFControl* control;
        internal bool ownedPointer;

        // The detached control is one that has been taken away from the client
        // and the memory is now owned by the .net wrapper.  In this case we want
        // to call the destructor on the control when we get rid of it.
        internal MFControl(TelleRa.ScreenDesign.MFControl* DetachedControl)
        {
            control = DetachedControl;
            ownedPointer = true;
        }

        // A control that is not owned is still owned by the client, and
        // so we should not call the destructor, just set the pointer to null.
        internal MFControl(TelleRa.ScreenDesign.MFControl* Control, bool OwnedPointer)
        {
            control = Control;
            ownedPointer = OwnedPointer;
        }

        /// <summary>
        /// The lookup is by public property name on the runtime type of Control. An unknown name
        /// makes GetProperty return null, and the call throws NullReferenceException. A name
        /// matching more than one property throws AmbiguousMatchException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool GetBooleanProperty(string PropertyName, System.Windows.Forms.Control Control)
        {
            // Convert.ToBoolean turns a null property value into false, and a string value must
            // read "True" or "False".
            return Convert.ToBoolean(
                Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null)
                );
        }

        internal static double GetDoubleProperty(string PropertyName, System.Windows.Forms.Control Control)
        {
            return Convert.ToDouble(
                Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null)
                );
        }

        internal static int GetInt32Property(string PropertyName, System.Windows.Forms.Control Control)
        {
            // Convert.ToInt32 rounds fractions to the nearest even integer, e.g. 2.5 gives 2 and
            // 3.5 gives 4. Values beyond the Int32 range throw OverflowException.
            return Convert.ToInt32(
                Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null)
                );
        }

        internal static short GetInt16Property(string PropertyName, System.Windows.Forms.Control Control)
        {
            // Values outside -32768 to 32767 throw OverflowException.
            return Convert.ToInt16(
                Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null)
                );
        }

        internal static byte GetByteProperty(string PropertyName, System.Windows.Forms.Control Control)
        {
            // Values outside 0 to 255 throw OverflowException, e.g. 300.
            return Convert.ToByte(
                Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null)
                );
        }

        /// <summary>
        /// Fills the caller's TempColor and returns that same pointer, so the caller owns the
        /// storage.
        /// </summary>
        internal static TelleRa.DotNet.ScreenDesign.MFColor* GetColorProperty(TelleRa.DotNet.ScreenDesign.MFColor* TempColor, string PropertyName, System.Windows.Forms.Control Control)
        {
            object o = Control.GetType().GetProperty(PropertyName).GetValue(Control, BindingFlags.Public | BindingFlags.GetProperty, null, null, null);
            // The unboxing cast throws InvalidCastException unless the property holds a Color, and
            // NullReferenceException if it holds null.
            Module1.ayji(TempColor, (System.Drawing.Color)o);
            return TempColor;
        }

        /// <summary>
        /// A property with no set accessor makes SetValue throw ArgumentException; an unknown name
        /// throws NullReferenceException as in the getters.
        /// </summary>
        internal unsafe static void SetBooleanProperty(string PropertyName, System.Windows.Forms.Control Control, [MarshalAs(UnmanagedType.U1)] bool Value)
        {
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Value, BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetDoubleProperty(string PropertyName, System.Windows.Forms.Control Control, double Value)
        {
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Convert.ToDouble(Value), BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetInt32Property(string PropertyName, System.Windows.Forms.Control Control, int Value)
        {
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Convert.ToInt32(Value), BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetInt16Property(string PropertyName, System.Windows.Forms.Control Control, Int16 Value)
        {
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Convert.ToInt16(Value), BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetByteProperty(string PropertyName, System.Windows.Forms.Control Control, byte Value)
        {
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Value, BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetStringProperty(string PropertyName, System.Windows.Forms.Control Control, NativeLayouts.NativeDbId* Value)
        {
            // The string handed to the control is the one ayir builds from the native value.
            Control.GetType().GetProperty(PropertyName).SetValue(Control, Module1.ayir(Value), BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetColorProperty(string PropertyName, System.Windows.Forms.Control Control, TelleRa.DotNet.ScreenDesign.MFColor* Value)
        {
            // The native colour is turned into a System.Drawing.Color before the lookup, so a
            // conversion failure leaves the control untouched.
            Color c = Module1.ayjj(Value);
            Control.GetType().GetProperty(PropertyName).SetValue(Control, c, BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        internal unsafe static void SetImageProperty(string PropertyName, System.Windows.Forms.Control Control, TelleRa.DotNet.ScreenDesign.MFImage* Value)
        {
            // This lookup also requires the property type to be exactly Bitmap. A property
            // declared as Image is not found, and the call throws NullReferenceException.
            Control.GetType().GetProperty(PropertyName, typeof(Bitmap)).SetValue(Control, Module1.ayjg(Value), BindingFlags.Public | BindingFlags.SetProperty, null, null, null);
        }

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (control != (TelleRa.ScreenDesign.MFControl*)0)
            {
                // A control that is not owned is only cleared, never released, so the client's
                // control stays valid.
                if (ownedPointer == true)
                {
                    TelleRa.ScreenDesign.MFControl* _control = control;
                    // ayzo runs before delete so it never sees freed memory.
                    Module1.ayzo(_control);
                    Module1.delete(_control);
                }
                control = (TelleRa.ScreenDesign.MFControl*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns one native print output control, released on disposal.
    /// </summary>
    public unsafe partial class PrintOutputControl : IDisposable
    {
        internal TelleRa.ScreenDesign.PrintOutputControl* printOutputControl;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (printOutputControl != (TelleRa.ScreenDesign.PrintOutputControl*)0)
            {
                TelleRa.ScreenDesign.PrintOutputControl* _printOutputControl = printOutputControl;
                // baeb runs before delete so it never sees freed memory.
                Module1.baeb(_printOutputControl);
                Module1.delete(_printOutputControl);
                printOutputControl = (TelleRa.ScreenDesign.PrintOutputControl*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns one native print output info, released on disposal.
    /// </summary>
    public unsafe partial class PrintOutputInfo : IDisposable
    {
        internal TelleRa.ScreenDesign.PrintOutputInfo* printOutputInfo;

        private void Constructor()
        {
            DisposeManaged();
        }

        private void DisposeManaged()
        {
            if (printOutputInfo != (TelleRa.ScreenDesign.PrintOutputInfo*)0)
            {
                TelleRa.ScreenDesign.PrintOutputInfo* _printOutputInfo = printOutputInfo;
                // balj runs before delete so it never sees freed memory.
                Module1.balj(_printOutputInfo);
                Module1.delete(_printOutputInfo);
                printOutputInfo = (TelleRa.ScreenDesign.PrintOutputInfo*)0;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
        {
            // If Disposing equals true, dispose all managed
            // and unmanaged resources.
            if (Disposing)
            {
                // Dispose managed resources.
                Constructor();
            }
            else
            {
                DisposeManaged();
            }
        }

        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Call our helper method.
            // Specifying "true" signifies that
            // the object does not need to be finalized.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
