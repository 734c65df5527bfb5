/*
 * Embedded interface for one PowerPoint slide, offering Select, its SlideIndex, and Export to a
 * file.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("9149346A-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface _Slide
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2011)]
        void Select();

        [DispId(2018)]
        int SlideIndex
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2018)]
            get;
        }

        /// <summary>
        /// Both strings go to PowerPoint as BSTRs; omitted ScaleWidth and ScaleHeight are sent as
        /// 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2025)]
        void Export([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] [MarshalAs(UnmanagedType.BStr)] string FilterName, [In] int ScaleWidth = 0, [In] int ScaleHeight = 0);
    }
}
