/*
 * Declares P/Invoke entry points for two jobs: browsing SQL Server connection attributes through
 * ODBC in odbc32.dll, and converting between Windows account names, SIDs and SID strings in
 * advapi32.dll, together with the ODBC constants those calls need.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VideoOS.Installation
{
    internal static class NativeMethods
    {
        /// <summary>
        /// These handle types and this attribute follow the usual ODBC 3 order: allocate an
        /// environment handle, set SQL_ATTR_ODBC_VERSION to SQL_OV_ODBC3, then allocate a
        /// connection handle from that environment.
        /// </summary>
        internal const short SQL_HANDLE_ENV = 1;
        internal const short SQL_HANDLE_DBC = 2;
        internal const int SQL_ATTR_ODBC_VERSION = 200;
        internal const int SQL_OV_ODBC3 = 3;
        internal const short SQL_SUCCESS = 0;
        /// <summary>
        /// SQLBrowseConnect returns SQL_NEED_DATA while it still needs more connection attributes,
        /// and lists the missing ones in its output string.
        /// </summary>
        internal const short SQL_NEED_DATA = 99;
        internal const short DEFAULT_RESULT_SIZE = 1024;
        /// <summary>
        /// Connection-string fragment that selects the ODBC driver named "SQL Server".
        /// </summary>
        internal const string SQL_DRIVER_STR = "DRIVER=SQL SERVER";

        [DllImport("odbc32.dll")]
        internal static extern short SQLAllocHandle(short hType,
        IntPtr inputHandle,
        out IntPtr outputHandle);

        [DllImport("odbc32.dll")]
        internal static extern short SQLSetEnvAttr(IntPtr henv,
        int attribute, IntPtr valuePtr, int strLength);

        [DllImport("odbc32.dll")]
        internal static extern short SQLFreeHandle(short hType,
        IntPtr handle);

        /// <summary>
        /// Both StringBuilder buffers are marshalled as ANSI strings, with their lengths passed
        /// separately; outLengthNeeded returns the full output length, which can be larger than the
        /// buffer.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Ansi)]
        internal static extern short SQLBrowseConnect(
        IntPtr hconn,
        StringBuilder inString,
        short inStringLength,
        StringBuilder outString,
        short outStringLength,
        out short outLengthNeeded);

        /// <summary>
        /// The two count arguments are in/out: they carry the buffer capacities in characters, and
        /// if those are too small the call returns false and writes back the sizes needed.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool LookupAccountSid(
            [In, MarshalAs(UnmanagedType.LPTStr)] string systemName,
            IntPtr sid,
            [Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder name,
            ref int cbName,
            StringBuilder referencedDomainName,
            ref int cbReferencedDomainName,
            out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)] public static extern
        bool LookupAccountName(
        [In, MarshalAs(UnmanagedType.LPTStr)] String systemName,
        [In, MarshalAs(UnmanagedType.LPTStr)] String accountName,
        IntPtr sid,
        ref Int32 cbSid,
        StringBuilder referencedDomainName,
        ref Int32 cbReferencedDomainName,
        out Int32 use);
        
        /// <summary>
        /// SetLastError on these declarations lets callers read the Win32 error code with
        /// Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ConvertSidToStringSid(
            IntPtr sid, 
            [In, Out, MarshalAs(UnmanagedType.LPTStr)] 
            ref string pStringSid );

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ConvertStringSidToSid(
            [In, MarshalAs(UnmanagedType.LPTStr)] 
            string pStringSid, 
            ref IntPtr sid );
    }
}
