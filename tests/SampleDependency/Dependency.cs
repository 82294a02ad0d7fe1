using System.Reflection;

namespace SampleDependency
{
    /// <summary>
    /// A library that only the sample add-in's own folder holds.
    /// </summary>
    public static class Dependency
    {
        /// <summary>
        /// Returns this library's assembly, so that a caller can see where it was loaded.
        /// </summary>
        public static Assembly Self() => typeof(Dependency).Assembly;
    }
}
