/*
 * Embedded Word application interface reduced to Name; DispId 0 with DefaultMember makes Name its
 * default value, and TypeIdentifier matches the interface to Word's by GUID.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [DefaultMember("Name")]
    [TypeIdentifier]
    public interface _Application
    {
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
