/*
 * Embedded PowerPoint document window interface, matched by GUID through TypeIdentifier, exposing
 * only Selection and Caption; Selection leads on to SlideRange.SlideNumber.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("91493457-5A91-11CF-8700-00AA0060263B")]
    [DefaultMember("Caption")]
    [TypeIdentifier]
    public interface DocumentWindow
    {
        [DispId(2003)]
        Selection Selection
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2003)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// DispId 0 together with DefaultMember makes Caption the window's default value for
        /// late-bound callers.
        /// </summary>
        [DispId(0)]
        string Caption
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
