using System;
using System.Diagnostics;
using System.IO;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the compiler emit a module initializer for net48
    /// </summary>
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace GARRALIA.Tests
{
    internal static class TestDataFolder
    {
        /// <summary>
        /// Each test run keeps the programs' data folders ($PUBLIC/Documents/GARRALIA/...) in a temp folder of its own:
        /// runs at the same time on one machine do not share a static.db
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void SetPublicFolder()
        {
            // The process id in the folder name keeps runs at the same time apart; CreateDirectory
            // leaves an existing folder as it is.
            string root = Path.Combine(Path.GetTempPath(), "garralia-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(root);
            // This changes PUBLIC only for this process, and it runs before any test code reads
            // the variable.
            Environment.SetEnvironmentVariable("PUBLIC", root);
        }
    }
}
