using System.IO;
using System.Reflection;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// Finds the folder of this library or of the running program.
    /// </summary>
    public static class WorkingDirectory
    {
        #region Method(s)
        /// <summary>
        /// True gives the folder of this library, false the folder of the program's entry
        /// assembly (under Mono the process's main module is the runtime, not the program).
        /// </summary>
        public static string GetCurrentDirectory(bool bFromReferencedDLL)
        {
            Assembly assembly = bFromReferencedDLL ? Assembly.GetExecutingAssembly() : Assembly.GetEntryAssembly();
            return Path.GetDirectoryName(assembly.Location);
        }
        #endregion
    }
}
