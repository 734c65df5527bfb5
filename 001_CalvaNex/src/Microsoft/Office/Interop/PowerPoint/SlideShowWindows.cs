/*
 * Embedded collection of slide show windows, returned by _Application.SlideShowWindows; its DispId
 * 0 indexer takes an int and returns a SlideShowWindow.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("91493456-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowWindows : Collection
    {
        [DispId(0)]
        SlideShowWindow this[[In] int Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
