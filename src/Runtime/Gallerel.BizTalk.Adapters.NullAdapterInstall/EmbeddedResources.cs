/*
 * Reads a named manifest resource from an assembly as text, wrapping any failure to open it in an
 * exception that names the resource and the assembly.
 */
using System;
using System.IO;
using System.Reflection;


namespace NullAdapterInstall
{
    class EmbeddedResources
    {
        public static string GetString(string templateName, Assembly assembly)
        {
            // Disposing the reader also closes the underlying stream.
            using (Stream stream = GetStream(templateName, assembly))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static string[] GetNames(Assembly assembly)
        {
            return assembly.GetManifestResourceNames();
        }

        // Gets a stream of the resource
        private static Stream GetStream(string resourceName, Assembly assembly)
        {
            Stream resource = null;
            try
            {
                // Returns null when no resource has that name, so the Flush call below then throws
                // and the catch reports the name that was asked for.
                resource = assembly.GetManifestResourceStream(resourceName);
                resource.Flush();
                return resource;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get resource with name = '" + resourceName + "' from Assembly '" + assembly.GetName()?.ToString(), e);
            }
        }
    }
}
