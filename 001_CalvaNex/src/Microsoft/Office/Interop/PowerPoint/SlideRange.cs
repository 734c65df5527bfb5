/*
 * Embedded PowerPoint slide range interface, enumerable through IEnumerable, exposing only
 * SlideNumber under DispId 2019; it is returned by Selection.SlideRange.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [DefaultMember("Item")]
    [Guid("9149346B-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideRange : IEnumerable
    {
        [DispId(2019)]
        int SlideNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2019)]
            get;
        }
    }
}
