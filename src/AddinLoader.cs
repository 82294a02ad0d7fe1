using System.IO;
using System.Reflection;

namespace ClrAddinLoaderContext
{
    public class AddinLoader
    {
        /// <summary>
        /// Loads an add-in class only if it doesn't already exist in memory, otherwise it loads a COPY of it.
        /// If enabled, loads from one of two locations: a per-add-in AssemblyLoadContext, or the default (Inventor core) AssemblyLoadContext.
        /// </summary>
        /// <param name="addinPath">The path to the add-in DLL.</param>
        /// <param name="bUseInventorAssemblyContext">
        /// If the add-in is located in Inventor's Program Files folder, this is ignored, and the default (Inventor core) AssemblyLoadContext is used.
        /// </param>
        /// <returns>
        /// The loaded assembly.
        /// </returns>
        public static Assembly Load(string addinPath, bool bUseInventorAssemblyContext)
        {
            // Add-ins outside of Inventor's install folder are loaded into a per-add-in AssemblyLoadContext, so that different versions can be loaded at the same time (Inventor 2027 onwards).
            // Sample and factory add-ins shipped with Inventor load into the default AssemblyLoadContext (where shared Framework modules may have been pre-loaded).
            if (!bUseInventorAssemblyContext && IsInInventorDirectory(addinPath))
            {
                // The caller's choice is only overridden in one direction: add-ins in the install
                // folder always use the default context.
                bUseInventorAssemblyContext = true;
            }

            // NOTE: For clarity, this is coded as an if/else, but it can be optimized to use one return line.
            if (bUseInventorAssemblyContext)
            {
                // LoadFrom hands back the already loaded assembly when the same path is loaded
                // again into the default context.
                return Assembly.LoadFrom(addinPath);
            }
            else
            {
                // A new context is created on every call, so loading the same path twice yields
                // two distinct assemblies whose types never compare equal.
                AddinLoadContext addinLoadContext = new AddinLoadContext(addinPath);
                return addinLoadContext.LoadFromAssemblyPath(addinPath);
            }
        }

        private static bool IsInInventorDirectory(string addinPath)
        {
            // The add-in loader itself is in the Inventor directory, so that is used as a cheap way to find where Inventor is installed.
            string? inventorDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string? addinDir = Path.GetDirectoryName(addinPath);

            // Matches only the loader's own folder. An add-in in a subfolder gives a relative path
            // such as "sub" and returns false. A null directory, as from an empty Location, also
            // returns false.
            if (inventorDir is not null && addinDir is not null && Path.GetRelativePath(inventorDir, addinDir) == ".")
            {
                return true;
            }
            return false;
        }
    }
}
