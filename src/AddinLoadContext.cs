/*
 * Resolves an add-in's managed and native dependencies with a resolver built from the add-in path
 * and loads each resolved file into this context; names it cannot resolve return null or zero,
 * leaving them to the runtime's default lookup.
 */
using System;
using System.Reflection;
using System.Runtime.Loader;

namespace ClrAddinLoaderContext
{
    internal class AddinLoadContext : AssemblyLoadContext
    {
        private AssemblyDependencyResolver _resolver;
        public AddinLoadContext(string addinPath)
        {
            // The resolver works from the add-in file's location, so dependency paths resolve next
            // to that add-in.
            _resolver = new AssemblyDependencyResolver(addinPath);
        }
        protected override Assembly? Load(AssemblyName assemblyName)
        {
            var assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
            if (assemblyPath is not null)
            {
                return LoadFromAssemblyPath(assemblyPath);
            }
            return null;
        }

        protected override IntPtr LoadUnmanagedDll(String unmanagedDllName)
        {
            // Native libraries follow the same scheme, with zero meaning not found.
            var unmanagedDllPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            if (unmanagedDllPath is not null)
            {
                return LoadUnmanagedDllFromPath(unmanagedDllPath);
            }
            return IntPtr.Zero;
        }
    }
}
