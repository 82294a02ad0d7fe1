using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using ClrAddinLoaderContext;

namespace Example
{
    /// <summary>
    /// Plays the host's part (Inventor): loads each add-in named on the command line through the add-in loader.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Only the first argument can be the flag; it is then skipped rather than loaded as an
            // add-in.
            bool bUseInventorAssemblyContext = args.FirstOrDefault() == "--inventor-context";
            foreach (string addinPath in args.Skip(bUseInventorAssemblyContext ? 1 : 0))
            {
                // Relative paths resolve against the current directory.
                Assembly addin = AddinLoader.Load(Path.GetFullPath(addinPath), bUseInventorAssemblyContext);
                Console.WriteLine($"{addin.FullName} {addin.Location} {AssemblyLoadContext.GetLoadContext(addin)}");
            }
        }
    }
}
