/*
 * Embedded PowerPoint application interface trimmed to five members: the active window, the active
 * presentation, the slide show window collection, Name and Visible. It is the entry point for
 * reaching DocumentWindow and SlideShowWindows, and through them the slides.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [DefaultMember("Name")]
    [Guid("91493442-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface _Application
    {
        [DispId(2004)]
        DocumentWindow ActiveWindow
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2004)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(2005)]
        Presentation ActivePresentation
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2005)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Returns the collection whose items give SlideShowWindow.View for navigating a running
        /// show.
        /// </summary>
        [DispId(2006)]
        SlideShowWindows SlideShowWindows
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2006)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// DispId 0 together with DefaultMember makes Name the default value for late-bound access.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Visible is an MsoTriState rather than a bool, so showing the application means assigning
        /// msoTrue, which is -1.
        /// </summary>
        [DispId(2030)]
        MsoTriState Visible
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2030)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [DispId(2030)]
            set;
        }
    }
}
