/*
 * Lists running processes and can end one by id. GetProcesses is the only builder of this Process
 * type. It copies each System.Diagnostics.Process's id, name, thread count and base priority, and
 * keeps the id in the handle field. Kill passes that id to OpenProcess and then TerminateProcess.
 * The nested PROCESSENTRY32 reads and writes the Toolhelp32 process record as a raw byte array at
 * fixed offsets.
 */
using System;

using System.Runtime.InteropServices;

using System.Text;

using System.Diagnostics;
using System.Collections.Generic;


namespace TelleRa.DotNet
{
    public class Process
    {
        private class PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public uint th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public long pcPriClassBase;
            public uint dwFlags;
            public string szExeFile;
            public uint th32MemoryBase;
            public uint th32AccessKey;

            public PROCESSENTRY32()
            {

            }

            /// <summary>
            /// Offsets step by 4 for each four-byte field. The name runs from 36 up to 556, and the
            /// last field ends at 560 + 4 = 564, the value of Size.
            /// </summary>
            private const int SizeOffset = 0;
            private const int UsageOffset = 4;
            private const int ProcessIDOffset = 8;
            private const int DefaultHeapIDOffset = 12;
            private const int ModuleIDOffset = 16;
            private const int ThreadsOffset = 20;
            private const int ParentProcessIDOffset = 24;
            private const int PriClassBaseOffset = 28;
            private const int dwFlagsOffset = 32;
            private const int ExeFileOffset = 36;
            private const int MemoryBaseOffset = 556;
            private const int AccessKeyOffset = 560;
            private const int Size = 564;
            private const int MAX_PATH = 260;

            public PROCESSENTRY32(byte[] aData)
            {
                this.dwSize = GetUInt(aData, SizeOffset);
                this.cntUsage = GetUInt(aData, UsageOffset);
                this.th32ProcessID = GetUInt(aData, ProcessIDOffset);
                this.th32DefaultHeapID = GetUInt(aData, DefaultHeapIDOffset);
                this.th32ModuleID = GetUInt(aData, ModuleIDOffset);
                this.cntThreads = GetUInt(aData, ThreadsOffset);
                this.th32ParentProcessID = GetUInt(aData, ParentProcessIDOffset);
                // pcPriClassBase is a long but is read as a four-byte unsigned value, so it is
                // never negative here.
                this.pcPriClassBase = GetUInt(aData, PriClassBaseOffset);
                this.dwFlags = GetUInt(aData, dwFlagsOffset);
                this.szExeFile = GetString(aData, ExeFileOffset, MAX_PATH);
                this.th32MemoryBase = GetUInt(aData, MemoryBaseOffset);
                this.th32AccessKey = GetUInt(aData, AccessKeyOffset);
            }

            private static uint GetUInt(byte[] aData, int Offset)
            {
                return BitConverter.ToUInt32(aData, Offset);
            }

            /// <summary>
            /// BitConverter uses the machine's byte order, the same order GetUInt reads back.
            /// </summary>
            private static void SetUInt(byte[] aData, int Offset, int Value)
            {
                byte[] newData = BitConverter.GetBytes(Value);
                Buffer.BlockCopy(newData, 0, aData, Offset, newData.Length);
            }

            private static ushort GetUShort(byte[] aData, int Offset)
            {
                return BitConverter.ToUInt16(aData, Offset);
            }

            private static void SetUShort(byte[] aData, int Offset, int Value)
            {
                // The value is narrowed to short so that exactly two bytes are written.
                byte[] newData = BitConverter.GetBytes((short)Value);
                Buffer.BlockCopy(newData, 0, aData, Offset, newData.Length);
            }

            private static string GetString(byte[] aData, int Offset, int Length)
            {

                byte zeroByte = (byte)0;
                // Only the first Length bytes after Offset are searched for the zero, and
                // Array.IndexOf returns an absolute index. For bytes 'a','b','c',0 starting at 36,
                // the zero is at 39, so 39 - 36 = 3 characters are decoded.
                int len = Array.IndexOf(aData, zeroByte, Offset, Length);
                string val = Encoding.ASCII.GetString(aData, Offset, len - Offset);
                return val;
            }


            private static void SetString(byte[] aData, int Offset, string Value)
            {
                // Copies only the encoded characters and writes no terminating zero, so the bytes
                // after them must already be zero.
                byte[] newData = Encoding.ASCII.GetBytes(Value);
                Buffer.BlockCopy(newData, 0, aData, Offset, newData.Length);
            }

            public byte[] ToByteArray()
            {
                byte[] myArray = new byte[Size];
                // Only dwSize is written, because the Toolhelp32 functions read it before filling
                // the record. Every other byte stays zero.
                SetUInt(myArray, SizeOffset, Size);
                return myArray;

            }

            public string Name
            {
                get
                {
                    if (szExeFile.IndexOf('\0') >= 0)
                    {
                        return szExeFile.Substring(0, szExeFile.IndexOf('\0'));
                    }
                    else
                    {
                        return (szExeFile);
                    }
                }
            }

            public ulong PID
            {
                get
                {
                    return (th32ProcessID);
                }
            }

            public ulong BaseAddress
            {
                get
                {
                    return th32MemoryBase;
                }
            }

            public ulong ThreadCount
            {
                get
                {
                    return cntThreads;
                }
            }

            public ulong ParentProcessID
            {
                get
                {
                    return th32ParentProcessID;
                }


            }

            public long PriorityClassBase
            {
                get
                {
                    return pcPriClassBase;
                }
            }

        }

        /// <summary>
        /// These are flag values for the kernel32 declarations below. Kill compares OpenProcess's
        /// result against INVALID_HANDLE_VALUE.
        /// </summary>
        const int TH32CS_SNAPPROCESS = 0x00000002;
        const int TH32CS_SNAPNOHEAPS = 0x40000000;
        const int INVALID_HANDLE_VALUE = -1;
        const int PROCESS_TERMINATE = 0x0001;

        [DllImport("Kernel32.dll")]
        static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processid);
        [DllImport("Kernel32.dll")]
        static extern int Process32First(IntPtr handle, byte[] pe);
        [DllImport("Kernel32.dll")]
        static extern int Process32Next(IntPtr handle, byte[] pe);
        [DllImport("Kernel32.dll")]
        static extern IntPtr OpenProcess(int flags, bool fInherit, int PID);
        [DllImport("Kernel32.dll")]
        static extern bool TerminateProcess(IntPtr hProcess, uint ExitCode);
        [DllImport("Kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        private string processName;
        private IntPtr handle;
        /// <summary>
        /// baseAddress and parentProcessId are always 0 for instances from GetProcesses, the only
        /// caller of the private constructor.
        /// </summary>
        private int threadCount, baseAddress, parentProcessId;
        private long baseClassPriority;

        private Process(IntPtr id, string procname, int threadcount, int baseaddress, int parentProcId, long basePrioirty)
        {
            this.handle = id;
            this.processName = procname;
            this.threadCount = threadcount;
            this.baseAddress = baseaddress;
            this.parentProcessId = parentProcId;
            this.baseClassPriority = basePrioirty;
        }

        public override string ToString()
        {
            return (processName);
        }

        public int BaseAddress
        {
            get
            {
                return (baseAddress);
            }
        }

        public int ThreadCount
        {
            get
            {
                return (threadCount);
            }
        }


        /// <summary>
        /// Returns the process id cast to IntPtr, not an operating-system handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return (this.handle);
            }
        }

        public string ProcessName
        {
            get
            {
                return (processName);
            }
        }

        public int ParentProcessID
        {
            get
            {
                return (parentProcessId);
            }
        }

        public long PriorityClassBase
        {
            get
            {
                return (baseClassPriority);
            }
        }

        public void Kill()
        {
            // Casts the stored id back to Int32 and asks for terminate access. When the result is
            // not -1, the process is ended with exit code 0 and the opened handle is closed.
            IntPtr handle = OpenProcess(PROCESS_TERMINATE, false, (Int32)(this.handle));

            if (handle != (IntPtr)INVALID_HANDLE_VALUE)
            {
                TerminateProcess(handle, 0);
                CloseHandle(handle);
            }
        }

        public static List<Process> GetProcesses()
        {
            List<Process> myList = new List<Process>();

            System.Diagnostics.Process[] myProc = System.Diagnostics.Process.GetProcesses();

            foreach (System.Diagnostics.Process p in myProc)
            {
                // Threads.Count reads the thread list at this moment, and base address and parent
                // id are filled with 0.
                myList.Add(new Process((IntPtr)p.Id, p.ProcessName, p.Threads.Count, 0, 0, p.BasePriority));
            }


            return myList;
        }
    }
}
