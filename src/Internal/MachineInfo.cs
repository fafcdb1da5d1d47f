/*
 * Builds a hardware fingerprint from WMI queries and compares it with a stored license id.
 * System.Management is loaded by reflection and wrapped by ManagementSearcher and
 * ManagementObjectWrapper. AppendWmiValue runs one query and appends property values, each ending
 * in '?'; an optional callback can skip rows or carry a value back. BuildHardwareId chains the
 * queries: adapter MACs, computer manufacturer and model, OS serial number and install date, then
 * the volume serial of the drive that holds the Windows directory. IsLicenseValid compares the
 * resulting fields.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace DravoTec.WinForms.Internal
{
	struct MachineInfo
	{
		/// <summary>
		/// The '?' is appended even when the read fails, so every field keeps its position. A
		/// missing, non-string or null value, where trimming throws, leaves just "?".
		/// </summary>
		static void AppendWmiString(ManagementObjectWrapper obj, string prop1, StringBuilder sb, QueryOptions flags)
		{
			try
			{
				string r = (string)obj.GetProperty(prop1);
				if ((flags & QueryOptions.TrimValues) != 0)
					r = r.Trim();
				sb.Append(r);
			}
			catch
			{
			}
			sb.Append("?");
		}

		/// <summary>
		/// The scope parameter carries the query text, while "root\\cimv2" is the WMI namespace.
		/// With Enumerate, every object that is not skipped is appended and one extra '?' closes
		/// the group, so adapters A and B give "A?B??". Without it, only the first object that is
		/// not skipped is used. The single QueryEventArgs is reused across rows, so the value
		/// returned is WindowsDirectory as last set by the callback.
		/// </summary>
		static object AppendWmiValue(string scope, string prop1, string prop2,
		                             StringBuilder sb, QueryOptions flags, QueryCallback ext)
		{
			QueryEventArgs result = null;
			using (ManagementSearcher query = new ManagementSearcher("root\\cimv2", scope))
			{
				if (ext != null)
					result = new QueryEventArgs();
				foreach (ManagementObjectWrapper obj in query.GetResults())
				{
					if (ext != null)
					{
						result.Management = obj;
						ext(result);
						if (result.IsVirtualMachine)
							continue;
					}
					AppendWmiString(obj, prop1, sb, flags);
					if (prop2 != null)
						AppendWmiString(obj, prop2, sb, flags);
					if ((flags & QueryOptions.Enumerate) == 0)
						break;
				}
				if ((flags & QueryOptions.Enumerate) != 0)
					sb.Append("?");
			}
			if (ext != null)
				return result.WindowsDirectory;
			return null;
		}

		static void ValidateMACs(QueryEventArgs obj)
		{
			string manufacturer;
			string mac;
			try
			{
				manufacturer = (string)obj.Management.GetProperty("Manufacturer");
				mac = (string)obj.Management.GetProperty("MACAddress");
			}
			catch
			{
				obj.IsVirtualMachine = true;
				return;
			}
			// Rows with no manufacturer or MAC, or whose manufacturer starts with a fixed vendor
			// prefix, are skipped. A property read that throws also skips the row.
			obj.IsVirtualMachine = manufacturer == null || manufacturer.Length == 0 || mac == null || mac.Length == 0 || manufacturer.StartsWith("VMware");
		}

		static void ParseOS(QueryEventArgs obj)
		{
			try
			{
				// The directory lets BuildHardwareId take its drive letter. On failure it stays
				// null, and the volume query is skipped.
				obj.WindowsDirectory = (string)obj.Management.GetProperty("WindowsDirectory");
			}
			catch
			{
			}
		}

		/// <summary>
		/// A constant that IsLicenseValid compares in place of the hardware id when Vector is set.
		/// </summary>
		internal static string GetEdition()
		{
			return "Web";
		}

		/// <summary>
		/// A typical result is "A?B??Maker?Model?Serial?Date?Vol?". For "C:\Windows", path[0] and
		/// path[1] give Name='C:'. Any exception outside the per-property catches, including a path
		/// shorter than two characters, makes the whole method return null.
		/// </summary>
		internal static string BuildHardwareId()
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				AppendWmiValue("select MACAddress,Manufacturer from win32_networkadapter where Manufacturer<>'Microsoft'",
				               "MACAddress", null, sb, QueryOptions.Enumerate, new QueryCallback(ValidateMACs));
				AppendWmiValue("select Manufacturer,Model from win32_computersystem",
				               "Manufacturer", "Model", sb, QueryOptions.TrimValues, null);
				string path = (string)AppendWmiValue("select WindowsDirectory,SerialNumber,InstallDate from win32_operatingsystem",
				                                     "SerialNumber", "InstallDate", sb, QueryOptions.Basic, new QueryCallback(ParseOS));
				if (path != null)
				{
					string query = String.Format(CultureInfo.CurrentCulture,
					                             "select VolumeSerialNumber from win32_logicaldisk where DriveType=3 and Name='{0}{1}'",
					                             path[0], path[1]);
					AppendWmiValue(query, "VolumeSerialNumber", null, sb, QueryOptions.Basic, null);
				}
				return sb.ToString();
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// With no id available, the result is true unless Table is set. Otherwise the ids are
		/// split on '?', and the empty element left by a trailing '?' is dropped from each count.
		/// The fields before the first empty field form a group, and any shared entry means a
		/// match. The later fields are compared in pairs, ignoring case. For license "A?B??M?X?"
		/// against current "C??M?Y?", the groups share nothing, M equals M, and X differs from Y,
		/// so 2&lt;&lt;20 is OR-ed into result and false is returned.
		/// </summary>
		internal static bool IsLicenseValid(ResourceKind flags, string licenseId, ref ResourceKind result)
		{
			string current;
			if ((flags & ResourceKind.Vector) != 0)
				current = GetEdition();
			else
				current = BuildHardwareId();
			if (current == null)
				return (flags & ResourceKind.Table) == 0;
			if (current == licenseId)
				return true;

			string[] licenseParts = licenseId.Split('?');
			string[] currentParts = current.Split('?');
			int licenseCount = licenseParts.Length - 1;
			if (licenseParts[licenseCount].Length != 0)
				licenseCount++;
			int currentCount = currentParts.Length - 1;
			if (currentParts[currentCount].Length != 0)
				currentCount++;

			// If there is no empty field, the group end stays 0: no group comparison happens, and
			// the pairwise comparison starts at index 1.
			int licenseGroupEnd = 0;
			int currentGroupEnd = 0;
			for (int i = 0; i < licenseCount; i++)
			{
				if (licenseParts[i].Length == 0)
				{
					licenseGroupEnd = i;
					break;
				}
			}
			for (int i = 0; i < currentCount; i++)
			{
				if (currentParts[i].Length == 0)
				{
					currentGroupEnd = i;
					break;
				}
			}

			for (int i = 0; i < licenseGroupEnd; i++)
			{
				string part = licenseParts[i];
				for (int j = 0; j < currentGroupEnd; j++)
				{
					if (part == currentParts[j])
						return true;
				}
			}

			int field = 1;
			CultureInfo culture = CultureInfo.InvariantCulture;
			int licenseIndex = licenseGroupEnd + 1;
			int currentIndex = currentGroupEnd + 1;
			// Fields beyond the shorter list are not compared.
			while (licenseIndex < licenseCount && currentIndex < currentCount)
			{
				if (string.Compare(licenseParts[licenseIndex], currentParts[currentIndex], true, culture) != 0)
				{
					result = (ResourceKind)((int)result | field << 20);
					return false;
				}
				licenseIndex++;
				currentIndex++;
				field++;
			}
			return true;
		}

		/// <summary>
		/// Hands the current WMI object to a callback and carries its skip decision and captured
		/// value back.
		/// </summary>
		private class QueryEventArgs : EventArgs
		{
			internal ManagementObjectWrapper Management;
			internal bool IsVirtualMachine;
			internal object WindowsDirectory;
		}

		private class ManagementObjectWrapper
		{
			private static Type managementObjectType;
			private object instance;

			/// <summary>
			/// The System.Management type is resolved once into a static field. A null obj creates
			/// a fresh, empty ManagementObject.
			/// </summary>
			public ManagementObjectWrapper(object obj)
			{
				if (managementObjectType == null)
				{
					Assembly assembly = Assembly.Load("System.Management, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					managementObjectType = assembly.GetType("System.Management.ManagementObject");
				}
				instance = obj != null ? obj : Activator.CreateInstance(managementObjectType, null);
			}

			public object GetProperty(string name)
			{
				// "Item" is the name of the indexer, so this reads the property called name.
				return managementObjectType.InvokeMember("Item",
				                                         BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				                                         null, instance, new object[] { name });
			}
		}

		private class ManagementSearcher : IDisposable
		{
			private static Type searcherType;
			private object searcher;

			public ManagementSearcher(string scope, string query)
			{
				if (searcherType == null)
				{
					Assembly assembly = Assembly.Load("System.Management, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					searcherType = assembly.GetType("System.Management.ManagementObjectSearcher");
				}
				searcher = Activator.CreateInstance(searcherType, new object[] { scope, query });
			}

			/// <summary>
			/// The iterator is deferred, so Get runs only on the first enumeration, and each result
			/// is wrapped as it is yielded.
			/// </summary>
			public IEnumerable GetResults()
			{
				IEnumerable collection = (IEnumerable)searcherType.InvokeMember("Get",
				                                                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				                                                                null, searcher, null);
				foreach (object item in collection)
					yield return new ManagementObjectWrapper(item);
			}

			public void Dispose()
			{
				((IDisposable)searcher).Dispose();
			}
		}

		/// <summary>
		/// Bit flags: Enumerate appends every row plus a closing '?', and TrimValues trims each
		/// value.
		/// </summary>
		private enum QueryOptions
		{
			Basic = 0,
			Enumerate = 1,
			TrimValues = 2,
		}

		private delegate void QueryCallback(QueryEventArgs obj);
	}
}
