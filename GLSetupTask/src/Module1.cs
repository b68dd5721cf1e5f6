using System;
using ATL;
using CrtImplementationDetails;
using Xio;

/// <summary>
/// The assembly's native half: copies and releases native handles, and opens and closes data
/// files through the file library. Files still open when the process ends are closed then.
/// </summary>
internal static unsafe class Module1
{
    static Module1()
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(new EventHandler(CloseOpenFiles));
    }

    internal static void CopyHandle(NativeHandle* target, NativeHandle* source)
    {
        *target = *source;
    }

    internal static void ReleaseHandle(NativeHandle* handle)
    {
        *(int*)handle = 0;
    }

    internal static short xio_opn_file(string path)
    {
        return XioFileLibrary.Open(path);
    }

    internal static int xio_cls_file(short handle)
    {
        return XioFileLibrary.Close(handle);
    }

    private static void CloseOpenFiles(object source, EventArgs arguments)
    {
        foreach (short handle in XioFileLibrary.OpenHandles)
        {
            xio_cls_file(handle);
        }
    }
}
