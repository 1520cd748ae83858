/*
 * An attribute with one string argument, which the constructor does not keep.
 */
using System;

namespace Support
{
    internal class AssemblyInfoAttribute : Attribute 
    {
        public AssemblyInfoAttribute (string str) 
        {}
    }
}
