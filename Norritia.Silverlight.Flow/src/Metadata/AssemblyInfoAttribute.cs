/*
 * Marker attribute whose constructor accepts a string and discards it.
 */
using System;

namespace Metadata
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str) { }
    }
}
