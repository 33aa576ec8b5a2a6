/*
 * Console installer that checks whether the adapter's COM class ID exists in the 32-bit registry
 * view and, after a y/n prompt, either installs or removes it. Install writes Install.reg from the
 * embedded template with the two DLL paths, imports it, then runs regasm on the runtime and
 * management DLLs. Uninstall runs regasm /u on both and deletes the CLSID key. Main creates the
 * two shared static helpers before anything else, since every wrapper below calls through them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Microsoft.Win32;

namespace NullAdapterInstall
{
    class Program
    {
        private static AdapterRegistry ar = null;
        private static AdapterGAC ag = null;
        /// <summary>
        /// Class ID whose registry key marks the adapter as installed, and which uninstall deletes.
        /// </summary>
        private static readonly string CLSID = "{C98D3C74-F722-4F50-8AFC-4C2A9CB1D961}";

        static void Main(string[] args)
        {
            ag = new AdapterGAC();
            ar = new AdapterRegistry();

            // Both DLLs are resolved against the current working directory, not the executable's
            // folder, so the installer must be started from the folder holding them.
            String runTimePath = Path.Combine(Directory.GetCurrentDirectory(), "Gallerel.BizTalk.Adapters.NullAdapter.dll");
            String managementAssemblyPath = Path.Combine(Directory.GetCurrentDirectory(), "Gallerel.BizTalk.Adapters.NullAdapterMgmt.dll");

            String response = "";
            
            Console.WriteLine("\"Gallerel NULL Adapter for Microsoft BizTalk Server 2020\"");
            Console.WriteLine("");
            Console.WriteLine(@"
      _   _    ___    ____    ___   _   _   ___   _____   _____
  _  | \ | |  / _ \  |  _ \  |___| | \ | | |_ _| |_   _| | ____| _
 / \_|  \| |_| | | |_| | | |_ / \__|  \| |__| |____| |___|  _|__/ \
 \_/ | |\  | | |_| | | |_| |  \_/  | |\  |  | |    | |   | |___ \_/
     |_| \_|  \___/  |____/  |___| |_| \_| |___|   |_|   |_____|
");
            Console.WriteLine("Gallerel");
            Console.WriteLine("Web: https://www.vendor.example/");
            Console.WriteLine("Contact: support@vendor.example");
            Console.WriteLine("--------------------------------------------");

            // Are you already installed?
            // Determine if program is installed or not...
            bool installed;
            // Any registry error here, such as lacking write access, aborts before the user is
            // prompted.
            try
            {
                installed = AlreadyInstalled(CLSID);
            }
            catch (Exception exc)
            {
                Console.WriteLine("Make sure to execute this program as a local Administrator!");
                Console.WriteLine("Error : {0}", exc.ToString());
                Console.WriteLine("Installation aborted or failed... Press any key to exit");
                Console.ReadLine();
                return;
            }

            // OK, this program is already installed.
            // Ask user if he/she wnats to delete the installation...
            if (installed)
            {
                Console.WriteLine("\"Gallerel NULL Adapter for Microsoft BizTalk Server 2020\" is installed");
                Console.WriteLine("Do you want to un-install it? (y/n)");

                response = Console.ReadLine();

                // Only an exact lowercase "y" proceeds; anything else, including null at end of
                // input, exits without changes.
                if (response == "y")
                {
                    try
                    {
                        Console.WriteLine("Removing Management Assembly from GAC");
                        // Unregisters the management DLL before the runtime DLL and removes the
                        // CLSID key last; an exception from any step skips the remaining ones.
                        ImportDllToGac(managementAssemblyPath, uninstall: true);

                        Console.WriteLine("Removing Run Time Assembly from GAC");
                        ImportDllToGac(runTimePath, uninstall: true);

                        DeleteFromRegistry(CLSID);

                        Console.WriteLine("Uninstallation complete... Press any key to exit.");
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine("Uninstallation failed...");
                        Console.WriteLine("Error : {0}", exc.ToString());
                        Console.WriteLine("Installation could not be complete... Press any key to exit");
                    }

                    Console.ReadLine();
                }
                else
                {
                    return;
                }
            }
            else
            {
                Console.WriteLine("\"Gallerel NULL Adapter for Microsoft BizTalk Server 2020\" is not installed.");
                Console.WriteLine("Do you want to install it? (y/n)");

                response = Console.ReadLine();

                // Same exact "y" check as the uninstall branch.
                if (response == "y")
                {
                    try
                    {
                        // The generated file is written beside the DLLs and left in place after
                        // import.
                        var registryFile = Path.Combine(Directory.GetCurrentDirectory(), @"Install.reg");

                        Console.WriteLine("Creating reg file...");
                        // Throws FileNotFoundException if either DLL is absent, before anything is
                        // written or imported.
                        CreateInstallRegistry(registryFile, runTimePath, managementAssemblyPath);
                        Console.WriteLine(@"New registry file created ""Install.reg""...");

                        Console.WriteLine("Importing registry file...");
                        // Each step waits for its child process to exit before the next one
                        // starts.
                        ImportRegistryFile(registryFile);
                        Console.WriteLine("Done importing registry file...");

                        Console.WriteLine("Importing Run Time Assembly to GAC");
                        // Only a failure to start regasm throws here; its exit code is not read,
                        // so the next step runs whatever the tool reported.
                        ImportDllToGac(runTimePath);
                        Console.WriteLine("Done");

                        Console.WriteLine("Importing Management Assembly to GAC");
                        ImportDllToGac(managementAssemblyPath);
                        Console.WriteLine("Done");

                        Console.WriteLine("Installation complete... Press any key to exit.");
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine("Installation failed...");
                        Console.WriteLine("Error : {0}", exc.ToString());
                        Console.WriteLine("Installation could not be complete... Press any key to exit");
                    }

                    // Keeps the console open until the user presses Enter.
                    Console.ReadLine();
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Both setters must run on the same AdapterRegistry before saving, since they edit its
        /// shared template text.
        /// </summary>
        private static void CreateInstallRegistry(String registryFile, String runTimeAssemblyPath, String managementAssemblyPath)
        {
            ar.setAssemblyPath(runTimeAssemblyPath);
            ar.setManagementAssemblyPath(managementAssemblyPath);
            ar.saveRegistry(registryFile); // you probably want to run this program as administrator 
        }

        private static void ImportRegistryFile(String registryFile)
        {
            ar.importRegistry(registryFile);
        }

        private static void ImportDllToGac(String path, bool uninstall = false)
        {
            ag.ImportDllToGac(path, uninstall);
        }

        private static void DeleteFromRegistry(String clsId)
        {
            ar.deleteFromRegistry(clsId);
        }

        /// <summary>
        /// True when the CLSID key exists in the 32-bit HKLM view.
        /// </summary>
        private static bool AlreadyInstalled(String clsId)
        {
            return ar.checkIfAlreadyInstalled(clsId);
        }
    }
}
