using System.Runtime.InteropServices;

namespace Pluralsight.Crypto
{
    internal static class Win32ErrorHelper
    {
        /// <exception cref="COMException">Translated value of the
        /// Win32 error code after calling <see cref="M:Marshal.GetLastWin32Error()"/>
        /// </exception>
        internal static void ThrowExceptionIfGetLastErrorIsNotZero()
        {
            // win32 HR's are 0x8007xxxx where xxxx is the code
            int errorCode = Marshal.GetLastWin32Error();
            // Zero means the last call succeeded, so nothing is thrown.
            if (errorCode != 0)
                Marshal.ThrowExceptionForHR(HResultFromWin32(errorCode));
        }

        // from http://msdn.microsoft.com/en-us/library/ms681381(VS.85).aspx
        // positive win32 error codes become hresults when doing bitwise OR with 0x80070000.
        private static int HResultFromWin32(int win32ErrorCode)
        {
            // Positive codes keep their low 16 bits and gain facility 7 and the failure bit, so 5
            // becomes 0x80070005; zero or negative values pass through unchanged.
            if (win32ErrorCode > 0)
                return (win32ErrorCode & 0x0000ffff) | (7 << 16) | unchecked((int)0x80000000);
            return win32ErrorCode;
        }
    }
}
