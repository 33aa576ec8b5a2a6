// Stand-in for Windows' regedt32.exe, for `regedt32 /s FILE` only: merges the .reg FILE into the
// registry through Microsoft.Win32.Registry (under Mono, the store the installer reads).
// It reads the header line, [HKEY_LOCAL_MACHINE\...] keys, @="..." defaults, "name"="..." strings,
// "name"=dword:XXXXXXXX values and blank lines, which is all that AdapterReg.reg holds.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Regedt32
{
    class Program
    {
        private static readonly Regex keyLine = new Regex(@"^\[HKEY_LOCAL_MACHINE\\(.+)\]$");
        private static readonly Regex valueLine = new Regex(@"^(?:@|""((?:[^""\\]|\\.)*)"")=(?:""((?:[^""\\]|\\.)*)""|dword:([0-9a-fA-F]{8}))$");

        static int Main(string[] args)
        {
            // args[0] is never checked, so whatever comes first is treated as the /s switch.
            String[] lines = File.ReadAllLines(args[1]);
            if (lines.Length == 0 || lines[0].Trim() != "Windows Registry Editor Version 5.00")
            {
                Console.Error.WriteLine("regedt32: {0} is not a registry file", args[1]);
                return 1;
            }

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                RegistryKey key = null;
                for (int i = 1; i < lines.Length; i++)
                {
                    String line = lines[i].Trim();
                    Match match;

                    if (line.Length == 0)
                        continue;

                    if ((match = keyLine.Match(line)).Success)
                    {
                        key?.Dispose();
                        key = baseKey.CreateSubKey(match.Groups[1].Value);
                    }
                    else if (key != null && (match = valueLine.Match(line)).Success)
                    {
                        String name = Unescape(match.Groups[1].Value);
                        if (match.Groups[3].Success)
                            key.SetValue(name, unchecked((int)Convert.ToUInt32(match.Groups[3].Value, 16)), RegistryValueKind.DWord);
                        else
                            key.SetValue(name, Unescape(match.Groups[2].Value));
                    }
                    else
                    {
                        // Lines the real tool accepts, such as [-KEY] deletions, "name"=- removals
                        // and hex: values, stop this stub with exit code 1.
                        Console.Error.WriteLine("regedt32: line {0} of {1} is not understood: {2}", i + 1, args[1], line);
                        key?.Dispose();
                        return 1;
                    }
                }
                key?.Dispose();
            }
            return 0;
        }

        private static String Unescape(String value)
        {
            return Regex.Replace(value, @"\\([\\""])", "$1");
        }
    }
}
