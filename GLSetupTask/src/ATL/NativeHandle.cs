/*
 * A four-byte, sequentially laid out struct with no fields of its own; its two static helpers pass
 * raw pointers straight to Module1.CopyHandle and Module1.ReleaseHandle.
 */
namespace ATL
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
    internal struct NativeHandle
    {
        public static unsafe void CopyFrom(NativeHandle* target, NativeHandle* source)
        {
            Module1.CopyHandle(target, source);
        }

        public static unsafe void Release(NativeHandle* handle)
        {
            Module1.ReleaseHandle(handle);
        }
    }
}
