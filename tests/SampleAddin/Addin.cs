using System.Reflection;
using System.Runtime.InteropServices;

namespace SampleAddin
{
    /// <summary>
    /// A sample add-in with a managed and a native dependency in its own folder.
    /// </summary>
    public static class Addin
    {
        [DllImport("e_sqlite3")]
        private static extern int sqlite3_libversion_number();

        /// <summary>
        /// Calls into the native library and returns the managed dependency's assembly.
        /// </summary>
        public static Assembly Run()
        {
            // Forces the native library to be resolved, so a missing library fails here; the
            // version itself is unused.
            sqlite3_libversion_number();
            return SampleDependency.Dependency.Self();
        }
    }
}
