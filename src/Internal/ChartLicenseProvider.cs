/*
 * Supplies licenses through the .NET LicenseProvider mechanism and keeps one ChartLicense in a
 * static field shared by every caller. GetLicense builds that license under a lock through
 * LicenseHelper and passes this provider in as the IResourceLookup argument. The lookup reads a
 * key from a subkey of HKEY_CLASSES_ROOT\Licenses and reports the reason for any failure through a
 * ResourceKind ref value. Later calls reuse the cached license: they save its key at design time,
 * or re-prepare it when the Row flag is set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Text;
using Microsoft.Win32;

namespace DravoTec.WinForms.Internal
{
	sealed class ChartLicenseProvider : LicenseProvider, IResourceLookup
	{
		internal static ChartLicense cachedLicense;

		public override System.ComponentModel.License GetLicense(
			LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// The license is rebuilt when nothing is cached yet, or when the cached one carries
			// Edge and the request is design-time. The lock repeats this check, so threads that
			// race past the outer test build the license only once.
			if (cachedLicense == null ||
			    ((cachedLicense.GetStateFlags() & ResourceKind.Edge) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
			{
				lock (LICENSE_SPINLOCK)
				{
					if (cachedLicense == null ||
					    ((cachedLicense.GetStateFlags() & ResourceKind.Edge) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
						cachedLicense = LicenseHelper.GetLicense(context, type, instance, allowExceptions, this);
				}
			}
			else if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
				context.SetSavedLicenseKey(type, cachedLicense.LicenseKey);
			else if ((cachedLicense.GetStateFlags() & ResourceKind.Row) != 0)
			{
				// A cached license flagged Row gets Group added, then is replaced by the result of
				// Prepare(true, false), and that result becomes the new shared cache.
				cachedLicense.SetStateFlags(cachedLicense.GetStateFlags() | ResourceKind.Group);
				cachedLicense = cachedLicense.Prepare(true, false);
			}
			// Every branch reaches this point, so the requesting type is passed to whichever
			// license is cached now, and every caller receives that same object.
			cachedLicense.InitializeCaller(type);
			return cachedLicense;
		}

		private const string LICENSE_TEXT = "License.txt";

		/// <summary>
		/// Skips lines up to and including the first blank line, then joins the following lines
		/// with CRLF until the next blank line or the end of the file. For the lines Header, "", A,
		/// B, "", C the result is "A\r\nB". A file with no blank line yields null. Any read error
		/// is swallowed, and result keeps whatever it last held.
		/// </summary>
		private static string ParseLicenseText(string path)
		{
			if (!File.Exists(path))
				return null;
			string result = null;
			try
			{
				using (StreamReader reader = File.OpenText(path))
				{
					string text;
					result = reader.ReadLine();
					while (result != null && result.Length != 0)
						result = reader.ReadLine();
					if (result != null)
					{
						StringBuilder full = new StringBuilder();
						// The first line after the blank line is appended with no separator in
						// front of it. If the file ends there, ReadLine gives null, nothing is
						// appended, and the result is "".
						full.Append(reader.ReadLine());
						while ((text = reader.ReadLine()) != null && text.Length != 0)
						{
							full.Append("\r\n");
							full.Append(text);
						}
						result = full.ToString();
					}
				}
			}
			catch {}
			if (AdornmentPainter.c(result))
				return null;
			return result;
		}

		static object LICENSE_SPINLOCK = new object();

		/// <summary>
		/// Resolves the file name for LICENSE_TEXT through LicenseHelper.GetResourceString and uses
		/// it as the registry subkey name.
		/// </summary>
		string IResourceLookup.GetLicenseKey(Type type, string text, ref ResourceKind licenseFlags)
		{
			string licenseFile = LicenseHelper.GetResourceString(type, LICENSE_TEXT);
			return ReadRegisteredLicense(licenseFile, text, type, ref licenseFlags);
		}

		/// <summary>
		/// For licenseFile "X" and defaultKey "K" the opened path is Licenses\X\K. The default
		/// value is returned. Failures set licenseFlags: a SecurityException gives Mark, any other
		/// open error gives Toolbar, a missing key gives Row (with a type) or Status (without one),
		/// a null value gives Ribbon, and a read or cast failure gives Status. A successful read
		/// leaves licenseFlags unchanged.
		/// </summary>
		internal static string ReadRegisteredLicense(string licenseFile, string defaultKey, Type type, ref ResourceKind licenseFlags)
		{
			string licenseKey;
			string licensePath = "Licenses\\" + licenseFile;
			RegistryKey licenseReg = null;
			if (defaultKey != null)
				licensePath += "\\" + defaultKey;
			try
			{
				licenseReg = Registry.ClassesRoot.OpenSubKey(licensePath);
			}
			catch (Exception ex)
			{
				if (ex is SecurityException)
					licenseFlags = ResourceKind.Mark;
				else
					licenseFlags = ResourceKind.Toolbar;
				return null;
			}
			if (licenseReg == null)
			{
				if (type != null)
					licenseFlags = ResourceKind.Row;
				else
					licenseFlags = ResourceKind.Status;
				return null;
			}
			try
			{
				licenseKey = (string)licenseReg.GetValue(null);
				licenseReg.Close();
				if (licenseKey == null)
					licenseFlags = ResourceKind.Ribbon;
				return licenseKey;
			}
			catch
			{
				licenseFlags = ResourceKind.Status;
				return null;
			}
		}
	}
}
