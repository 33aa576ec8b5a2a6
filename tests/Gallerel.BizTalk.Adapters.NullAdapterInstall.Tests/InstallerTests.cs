/*
 * Tests the installer end to end: each test gets a fresh temporary folder holding empty files
 * named like the two adapter assemblies, runs the installer through Run with a one-line answer,
 * and checks its standard output and the Install.reg it leaves there. xUnit builds a new instance
 * for each test, so the constructor and Dispose give every test its own folder and its own
 * registry. A later Run in the same test sees the registry an earlier one wrote, so the tests read
 * the adapter's state from the output of a run answered with n.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NullAdapterInstall.Tests
{
    // Runs the built installer as a user does: `mono <exe>` in a folder holding the adapter assemblies,
    // with the answer on standard input and its own registry under MONO_REGISTRY_PATH.
    public class InstallerTests : IDisposable
    {
        private static readonly String Installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gallerel.BizTalk.Adapters.NullAdapterInstall.exe");
        /// <summary>
        /// A GUID in "N" format has no dashes, and it keeps the folders of different tests apart.
        /// </summary>
        private readonly String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly String runTimePath;
        private readonly String managementAssemblyPath;

        public InstallerTests()
        {
            Directory.CreateDirectory(folder);
            runTimePath = Path.Combine(folder, "Gallerel.BizTalk.Adapters.NullAdapter.dll");
            managementAssemblyPath = Path.Combine(folder, "Gallerel.BizTalk.Adapters.NullAdapterMgmt.dll");
            // The files are left empty; the tests only check that these exact paths show up in
            // Install.reg, or that one is absent.
            File.WriteAllText(runTimePath, "");
            File.WriteAllText(managementAssemblyPath, "");
        }

        public void Dispose()
        {
            // The recursive delete also removes Install.reg and the registry store written during
            // the test.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The registry argument is a name inside the folder; the last test passes a plain file's
        /// name instead of the default.
        /// </summary>
        private String Run(String answer, String registry = "registry")
        {
            // The quotes keep a base directory that contains spaces as one argument to mono.
            var start = new ProcessStartInfo("mono", "\"" + Installer + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, registry);

            using (Process process = Process.Start(start))
            {
                process.StandardInput.WriteLine(answer);
                // Closing input after the answer makes any further read by the installer get end
                // of input instead of waiting.
                process.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full output pipe from stalling
                // both processes; the exit code is never checked.
                String output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void InstallWritesBothPathsAndRegistersTheAdapter()
        {
            Assert.Contains("Installation complete", Run("y"));

            String registryFile = File.ReadAllText(Path.Combine(folder, "Install.reg"));
            Assert.Contains(String.Format(@"""OutboundAssemblyPath""=""{0}""", runTimePath), registryFile);
            Assert.Contains(String.Format(@"""AdapterMgmtAssemblyPath""=""{0}""", managementAssemblyPath), registryFile);
            Assert.Contains("\" is installed", Run("n"));
        }

        [Fact]
        public void UninstallRemovesTheAdapter()
        {
            // The first y installs the adapter, so the next y uninstalls it.
            Run("y");

            Assert.Contains("Uninstallation complete", Run("y"));
            Assert.Contains("\" is not installed.", Run("n"));
        }

        [Fact]
        public void MissingManagementAssemblyFailsTheInstall()
        {
            File.Delete(managementAssemblyPath);

            String output = Run("y");
            Assert.Contains("Installation failed", output);
            Assert.Contains("FileNotFoundException", output);
            Assert.Contains("\" is not installed.", Run("n"));
        }

        [Fact]
        public void UnreadableRegistryAsksForAnAdministrator()
        {
            // The registry path is made to point at an ordinary file, which the installer cannot
            // use as its store.
            File.WriteAllText(Path.Combine(folder, "plain-file"), "");

            Assert.Contains("Make sure to execute this program as a local Administrator!", Run("y", "plain-file"));
        }
    }
}
