/*
 * Reads the entry assembly's version details: the assembly version from its metadata, and the file
 * and product versions from the version resource of its file on disk.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace CalvaNex.PlatForm.Upgrade
{
    public static class MainFileVersion
    {
        public static Version AssemblyVersion
        {
            get{
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }
        
        public static Version AssemblyFileVersion
        {
            get{
                // Parsing throws if the file version is missing or is not a dotted numeric string,
                // whereas the product version is returned as plain text.
                return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
            }
        }

        public static string AssemblyInformationalVersion
        {
            get
            {
                return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            }
        }
    }
}
