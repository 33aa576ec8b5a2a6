/*
 * Builds a .reg file from an embedded template by filling in two empty assembly-path values, then
 * imports it with the 32-bit registry editor. It can also check for and delete a CLSID key in the
 * 32-bit registry view. The template text lives in one field that the first setter loads, so the
 * setters must run before saveRegistry, and the file must be saved before importRegistry reads it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;

namespace NullAdapterInstall
{
    class AdapterRegistry
    {
        /// <summary>
        /// Template text, rewritten in place by each setter and written out unchanged by
        /// saveRegistry.
        /// </summary>
        private String content;

        public AdapterRegistry()
        {
        }

        /// <summary>
        /// Loads the template only while the field is null or empty, so later calls keep the
        /// already edited text.
        /// </summary>
        private void readRegistry()
        {
            if (String.IsNullOrEmpty(content))
            {
                content = EmbeddedResources.GetString(@"NullAdapterInstall.AdapterReg.reg", Assembly.GetAssembly(typeof(EmbeddedResources)));
            }
        }
        /// <summary>
        /// Sets the path the the NULL Adapter file for the current registration.
        /// Will throw a file not found exception is the assembly is not found.
        /// </summary>
        /// <param name="assemblyPath"></param>
        public void setAssemblyPath(String assemblyPath)
        {
            // Checked before the template is loaded, so a missing file leaves the text untouched.
            if (!File.Exists(assemblyPath))
                throw new FileNotFoundException("File not found", assemblyPath);

            readRegistry();

            // Matches only the key with an empty value, so once it is filled a second call finds
            // no match and the first path stays.
            String regString = @"""OutboundAssemblyPath""=""""";

            Regex regex = new Regex(regString);
            // Backslashes are doubled as .reg syntax requires, so C:\x\a.dll is written as
            // C:\\x\\a.dll.
            content = regex.Replace(content, String.Format(@"""OutboundAssemblyPath""=""{0}""", assemblyPath.Replace(@"\", @"\\")));
        }

        public void setManagementAssemblyPath(String managementAssemblyPath)
        {
            if (!File.Exists(managementAssemblyPath))
                throw new FileNotFoundException("File not found", managementAssemblyPath);

            readRegistry();

            String regString = @"""AdapterMgmtAssemblyPath""=""""";

            Regex regex = new Regex(regString);
            content = regex.Replace(content, String.Format(@"""AdapterMgmtAssemblyPath""=""{0}""", managementAssemblyPath.Replace(@"\", @"\\")));
        }

        public void saveRegistry(String fileName)
        {
            File.WriteAllLines(fileName, new String[] { content });
        }

        public void importRegistry(String filename)
        {
            // The SysWOW64 editor writes into the 32-bit view, which is the view the check and
            // delete below open; /s skips the confirmation prompt.
            Process process = Process.Start(@"C:\Windows\SysWOW64\regedt32.exe", "/s \"" + filename + "\"");
            process.WaitForExit();
        }

        public void deleteFromRegistry(String clsId)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (RegistryKey rkey = key.OpenSubKey(@"SOFTWARE\Classes\CLSID", true))
                {
                    rkey.DeleteSubKeyTree(clsId);
                }
            }
        }

        public bool checkIfAlreadyInstalled(String clsId)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                // Opened with write access, so a caller without write rights gets an exception
                // here instead of false.
                using (RegistryKey rkey = key.OpenSubKey(String.Format(@"SOFTWARE\Classes\CLSID\{0}", clsId), true))
                {
                    if (rkey == null)
                        return false;

                    return true;
                }
            }
        }
    }
}
