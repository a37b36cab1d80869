/*
 * Logs on a Windows account through LogonUser and impersonates it on the current thread until
 * EndImpersonation undoes it. The logon token and the impersonation context are kept in fields so
 * that EndImpersonation can release whichever of them was obtained.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Runs the current thread as another Windows account between BeginImpersonation and
    /// EndImpersonation. Where the account cannot be logged on, BeginImpersonation throws.
    /// </summary>
    public class Impersonation
    {
        /// <summary>
        /// The Win32 interactive logon type, passed to LogonUser together with the default logon
        /// provider.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string UserName, string Domain, string Password, int LogonType, int LogonProvider, out IntPtr Token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr Handle);

        private string login;
        private string password;
        private string domain;
        /// <summary>
        /// IntPtr.Zero means no handle is held; EndImpersonation relies on this to skip
        /// CloseHandle.
        /// </summary>
        private IntPtr token = IntPtr.Zero;
        private WindowsImpersonationContext context;

        public Impersonation(string Login, string Password, string Domain)
        {
            login = Login;
            password = Password;
            domain = Domain;
        }

        public void BeginImpersonation()
        {
            try
            {
                // SetLastError = true on the import is what makes Marshal.GetLastWin32Error report
                // the reason LogonUser failed.
                if (!LogonUser(login, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out token))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                context = WindowsIdentity.Impersonate(token);
            }
            catch (Exception ex)
            {
                // Failure at either step first releases whatever was already obtained, such as a
                // token whose impersonation failed, and then rethrows with domain\login in the
                // message.
                EndImpersonation();
                throw new Exception("The user \"" + domain + "\\" + login + "\" could not be impersonated: " + ex.Message);
            }
        }

        /// <summary>
        /// Undoes the impersonation before closing the token it was made from. Fields are reset, so
        /// a second call, or a call after a failed begin, does nothing.
        /// </summary>
        public void EndImpersonation()
        {
            if (context != null)
            {
                context.Undo();
                context = null;
            }
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }
    }
}
