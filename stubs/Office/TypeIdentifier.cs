// Stand-in for the TypeIdentifier marker on the interop interfaces given in 001_CalvaNex/src/Microsoft.
// The C# compiler treats a type marked with System.Runtime.InteropServices.TypeIdentifier in a
// referenced assembly as an embedded copy of a type from a real interop assembly, and refuses to use
// it (CS1748). The given files name the attribute unqualified, so this attribute of the same short
// name, nearer to them than their `using System.Runtime.InteropServices`, is the one they get: it
// marks nothing, and the interfaces stay ordinary types that other projects can use.
using System;

namespace Microsoft.Office
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
