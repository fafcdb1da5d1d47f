/*
 * Static helpers that locate installation files. The machine-wide configuration under RegistryPath
 * supplies a base folder, and ResolvePath combines it with a file name, optionally as a file URL.
 * When BaseFolder is set, it replaces the registry lookup entirely.
 */
namespace DravoTec.WinForms.Internal
{
    using DravoTec.WinForms;
    using System;
    using System.Globalization;
    using System.IO;
    using Microsoft.Win32;

    public sealed class ProductInfo
    {
        public const string Version = "7.0";
        public const string VirtualFolder = "dravotec70";
        public const string Name = "DravoTec for .NET";
        internal static string BaseFolder;

        /// <summary>
        /// Private so the class can't be instantiated; every member is static or constant.
        /// </summary>
        private ProductInfo()
        {
        }

        internal static string ResolvePath(string fileName)
        {
            string folder = BaseFolder;
            if (folder == null)
            {
                folder = GetSubdirectory("bin");
            }
            return Path.Combine(folder, fileName);
        }

        internal static string ResolvePath(string fileName, bool asUrl)
        {
            string path = ResolvePath(fileName);
            if (asUrl)
            {
                return ("file:///" + path.Replace("\\", "/"));
            }
            return path;
        }

        public static string GetSubdirectory(string folder)
        {
            string pathName = null;
            IPersistBase persist = ReadMachineConfiguration(null);
            persist.Serialize("PathName", ref pathName);
            ((IDisposable) persist).Dispose();
            // A missing PathName leaves an empty base, so GetSubdirectory("bin") then returns just
            // the relative "bin".
            if (pathName == null)
            {
                pathName = string.Empty;
            }
            if (folder != null)
            {
                pathName = System.IO.Path.Combine(pathName, folder);
            }
            return pathName;
        }

        public static IPersistBase ReadMachineConfiguration(string value)
        {
            string keyPath = RegistryPath;
            if (value != null)
            {
                // When given, value must be non-empty because its first character is read. A
                // separator is added only if value has no leading backslash.
                if (value[0] != '\\')
                {
                    keyPath = keyPath + @"\";
                }
                keyPath = keyPath + value;
            }
            IPersistBase persist = new RegistryPersist(Registry.LocalMachine, keyPath);
            // If the key can't be opened for reading, a write-mode PersistSerializer is returned
            // instead, so callers never get null.
            if (!persist.Start(null, null, PersFlags.Read))
            {
                persist = new PersistSerializer(PersFlags.Write);
            }
            return persist;
        }

        public static string RegistryPath
        {
            get
            {
                CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
                string format = @"Software\SysaVo, Inc.\{0}\{1}";
                object[] args = new object[] { "DravoTec for .NET", "7.0" };
                return string.Format(invariantCulture, format, args);
            }
        }
    }
}
