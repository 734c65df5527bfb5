/*
 * Embedded PowerPoint slide collection with a Count and an indexer that returns Slide objects,
 * both built on the Collection base interface.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("91493469-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Slides : Collection
    {
        [DispId(11)]
        new int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
        }

        /// <summary>
        /// Index is marshaled as a VARIANT, so any boxed value, such as an int, is passed through.
        /// </summary>
        [DispId(0)]
        Slide this[[In] [MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
