// Stand-in for the RGiesecke.DllExport package, which no registry here serves. The real package
// rewrites the built assembly so that marked static methods become native exports; this stand-in
// only supplies the attribute so the code compiles. The methods stay ordinary managed methods.
using System;

namespace RGiesecke.DllExport
{
    /// <summary>Marks a static method as exported (stand-in: no export is made).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DllExportAttribute : Attribute
    {
        public DllExportAttribute()
        {
        }
    }
}
