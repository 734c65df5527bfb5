/*
 * Embedded PowerPoint slide show window interface exposing only View, the SlideShowView through
 * which the running show is navigated.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [TypeIdentifier]
    [Guid("91493453-5A91-11CF-8700-00AA0060263B")]
    public interface SlideShowWindow
    {
        [DispId(2003)]
        SlideShowView View
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2003)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
