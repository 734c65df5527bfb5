/*
 * Embedded PowerPoint slide show view, returned by SlideShowWindow.View. It gives the current
 * Slide and the navigation calls Next, Previous, GotoSlide, First and Last, which act on the
 * running show.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("91493459-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowView
    {
        [DispId(2004)]
        Slide Slide
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2004)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2019)]
        void Next();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2020)]
        void Previous();

        /// <summary>
        /// Leaving out ResetSlide sends msoTrue, which is -1, to PowerPoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2021)]
        void GotoSlide([In] int Index, [In] MsoTriState ResetSlide = MsoTriState.msoTrue);
        void First();
        void Last();
    }
}
