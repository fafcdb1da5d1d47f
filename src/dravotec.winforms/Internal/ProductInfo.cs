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

        private ProductInfo()
        {
        }

        internal static string ResolvePath(string fileName)
        {
            string str = BaseFolder;
            if (str == null)
            {
                str = GetSubdirectory("bin");
            }
            return Path.Combine(str, fileName);
        }

        internal static string ResolvePath(string fileName, bool asUrl)
        {
            string s = ResolvePath(fileName);
            if (asUrl)
            {
                return ("file:///" + s.Replace("\\", "/"));
            }
            return s;
        }

        public static string GetSubdirectory(string folder)
        {
            string pathName = null;
            IPersistBase base2 = ReadMachineConfiguration(null);
            base2.Serialize("PathName", ref pathName);
            ((IDisposable) base2).Dispose();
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
            string str = RegistryPath;
            if (value != null)
            {
                if (value[0] != '\\')
                {
                    str = str + @"\";
                }
                str = str + value;
            }
            IPersistBase base2 = new RegistryPersist(Registry.LocalMachine, str);
            if (!base2.Start(null, null, PersFlags.Read))
            {
                base2 = new PersistSerializer(PersFlags.Write);
            }
            return base2;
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
