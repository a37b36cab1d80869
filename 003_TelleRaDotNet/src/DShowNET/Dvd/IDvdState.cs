/*
 * COM interface for DVD state, bound by its IID; PreserveSig returns the raw HRESULT and hands
 * results back through out parameters.
 */
using System.Runtime.InteropServices;

namespace DShowNET.Dvd
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true),
    Guid("86303d6d-1c4a-4087-ab42-f711167048ef")]
    public interface IDvdState
    {
        [PreserveSig]
        int GetDiscID(out long pullUniqueID);

        [PreserveSig]
        int GetParentalLevel(out int pulParentalLevel);
    }
}
