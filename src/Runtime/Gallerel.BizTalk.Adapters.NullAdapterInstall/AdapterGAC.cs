/*
 * Runs the .NET Framework 4 regasm.exe on an assembly path, adding /u to unregister, and blocks
 * until the tool exits so the caller's next step starts only afterwards.
 */
using System;
using System.Diagnostics;

namespace NullAdapterInstall
{
    class AdapterGAC
    {
        public void ImportDllToGac(String path, bool uninstall = false)
        {
            Process process = null;

            if (!uninstall)
                process = Process.Start(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\regasm.exe", "\"" + path + "\"");
            else
                process = Process.Start(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\regasm.exe", "\"" + path + "\" /u");

            process.WaitForExit();
        }
    }
}
