/*
 * Checks which load context AddinLoader.Load chooses. Each test copies the built sample add-in's
 * folder into a fresh temp folder or into the test base folder, loads it, and compares its
 * AssemblyLoadContext with the default context. Copying into LoaderDir writes into the shared base
 * folder, which the other tests also read from.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using ClrAddinLoaderContext;
using Xunit;

namespace AddinLoaderContext.Tests
{
    public class AddinLoaderTests
    {
        private static readonly string LoaderDir = AppContext.BaseDirectory;
        private static readonly string BuiltAddin = Path.Combine(LoaderDir, "SampleAddin", "SampleAddin.dll");

        private static string CopyAddin(string dir)
        {
            string builtDir = Path.GetDirectoryName(BuiltAddin)!;
            foreach (string file in Directory.GetFiles(builtDir, "*", SearchOption.AllDirectories))
            {
                // Each file keeps its path relative to the built folder, so any subfolder layout
                // that the native library needs is kept.
                string copy = Path.Combine(dir, Path.GetRelativePath(builtDir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                // Overwriting lets repeated copies into the same folder, such as LoaderDir,
                // succeed.
                File.Copy(file, copy, true);
            }
            return Path.Combine(dir, "SampleAddin.dll");
        }

        private static string NewFolder() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        [Fact]
        public void CopiesOutsideLoaderFolderLoadSideBySideWithTheirDependencies()
        {
            Assembly first = AddinLoader.Load(CopyAddin(NewFolder()), false);
            Assembly second = AddinLoader.Load(CopyAddin(NewFolder()), false);

            AssemblyLoadContext? context = AssemblyLoadContext.GetLoadContext(first);
            Assert.Equal("AddinLoadContext", context?.GetType().Name);
            Assert.NotSame(context, AssemblyLoadContext.GetLoadContext(second));

            // Run calls the native library first, so this call also fails if the add-in's native
            // dependency cannot be resolved.
            var dependency = (Assembly)first.GetType("SampleAddin.Addin")!.GetMethod("Run")!.Invoke(null, null)!;
            Assert.Same(context, AssemblyLoadContext.GetLoadContext(dependency));
        }

        [Fact]
        public void FlagLoadsIntoDefaultContext()
        {
            Assembly addin = AddinLoader.Load(CopyAddin(NewFolder()), true);

            Assert.Same(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(addin));
        }

        [Fact]
        public void LoaderFolderMeansDefaultContextButSubfolderDoesNot()
        {
            Assembly inFolder = AddinLoader.Load(CopyAddin(LoaderDir), false);
            // BuiltAddin sits in the SampleAddin subfolder of the base folder, not in the base
            // folder itself.
            Assembly inSubfolder = AddinLoader.Load(BuiltAddin, false);

            Assert.Same(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(inFolder));
            Assert.NotSame(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(inSubfolder));
        }
    }
}
