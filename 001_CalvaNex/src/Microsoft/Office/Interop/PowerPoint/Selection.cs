/*
 * Embedded PowerPoint selection interface reduced to SlideRange; it is returned by
 * DocumentWindow.Selection and in turn returns a SlideRange.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("91493454-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Selection
    {
        [DispId(2008)]
        SlideRange SlideRange
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2008)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
