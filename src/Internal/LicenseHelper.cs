using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System;
using System.Resources;
using System.Security;
using System.Text;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
	//
	// defines a class that can be used by a license provider to verify license
	// at run-time or at design-time, depending on the environment it runs in.
	/// <exclude/>
	internal struct LicenseHelper
	{
		internal const string hintCRLF = "\r\n";

		private static ResourceSet m_resources;

		//Returns the public key token of the assembly as a hexadecimal string,
		//or null when the assembly is not strongly named.
		internal static string GetPublicKeyTokenString (Assembly assembly)
		{
			if (assembly == null)
				return null;

			// If the assembly is strongly named we can get the public key token from here.
			try
			{
				byte[] publicKeyToken = assembly.GetName ().GetPublicKeyToken ();
				if (publicKeyToken != null)
				{
					StringBuilder token = new StringBuilder (publicKeyToken.Length);
					for (int i = 0; i < publicKeyToken.Length; ++i)
						token.Append (publicKeyToken [i].ToString ("x2", CultureInfo.InvariantCulture));

					return token.ToString ();
				}
				return null;
			}
			catch (SecurityException)
			{
				string hint = assembly.FullName;

				//must munge the info from the fullname
				// FullName will be similar to:
				// assemblyname, whatelse, PublicKeyToken=blahblahblah
				int startNdx = hint.IndexOf ("PublicKeyToken=");
				if (startNdx == -1)
					return null;

				startNdx += "PublicKeyToken=".Length;
				int endNdx = hint.IndexOf (',', startNdx);
				if (endNdx == -1)
					endNdx = hint.Length;

				return hint.Substring (startNdx, endNdx - startNdx);
			}
		}

		internal static string GetCallerAssemblyKey(Type type, string name)
		{
			StackTrace trace = new StackTrace();

			for (int i = 0; i < trace.FrameCount; i++)
			{
				// get the .ctor of the licensed type on the stack
				MethodBase method = trace.GetFrame (i).GetMethod();
				if (!method.DeclaringType.Equals (type))
					continue;
				if (method.IsConstructor == false) 
					continue;

				Assembly typeAssembly = method.DeclaringType.Assembly;
				int j = i + 1;

				// move up past the frames of the licensed type's assembly
				while ((j < trace.FrameCount) &&
					(trace.GetFrame (j).GetMethod ().DeclaringType.Assembly == typeAssembly))
					j++;

				for (; j < trace.FrameCount; j++)
				{
					Assembly assembly = trace.GetFrame (j).GetMethod ().DeclaringType.Assembly;
					String publicKeyToken = GetPublicKeyTokenString (assembly);

					if (publicKeyToken == null)
					{
						if (name == null)
							return null;
						continue; // no key defined for that assembly
					}

					if ((name == null) || (name == publicKeyToken))
						return publicKeyToken;
				}

				return null;
			}

			return null;
		}
		
		public static ChartLicense GetLicense (
			LicenseContext context, 
			Type type,
			Object instance,
			Boolean allowExceptions, 
			LicenseProvider copiedProvider)
		{
			// vars
			Boolean designtime = true;
			Boolean runtime = false;
			LicenseUsageMode usageMode = LicenseUsageMode.Runtime;
			
			String key = null;
			String hint = null;
			String mode;
			ChartLicense result = null;
			ResourceKind error = 0;

			// get mode from the context
			if (context != null)
				usageMode = context.UsageMode;

			designtime = usageMode == LicenseUsageMode.Designtime;

			if (designtime == false)
			{
				// load the saved license key for this type
				if ((context != null) && (Assembly.GetEntryAssembly () != null))
					key = context.GetSavedLicenseKey (type, null);

				if (key == null)
				{
					runtime = usageMode == LicenseUsageMode.Runtime;
					designtime = true;
				}
			}

			// run time version with a saved key
			if (designtime == false)
				return new ChartLicense (type, key, false, 0);

			IResourceLookup provider = (IResourceLookup) copiedProvider;
			key = provider.GetLicenseKey (type, null, ref error);

			// no license found, try the one of the calling assembly
			if ((key == null) && runtime)
			{
				hint = GetCallerAssemblyKey (type, null);

				if (hint != null) 
					key = provider.GetLicenseKey (type, hint, ref error);
			}

			if (key != null)
			{
				result = new ChartLicense (type, key, designtime, 0);

				if (hint != null)
				{
					// the license must be issued for the caller
					if ((result.GetKey () == null) || (result.GetKey ().IndexOf ("caller=" + hint) == -1))
						return null;

					result.SetStateFlags (result.GetStateFlags () | ResourceKind.Edge);
					result.ResetLicenseKey ();
					return result;
				}

				// a caller license is only valid through its caller
				if ((result.GetKey () != null) && (result.GetKey ().IndexOf ("caller=") != -1))
					return null;

				if ((usageMode == LicenseUsageMode.Runtime) &&
					((result.GetStateFlags () & ResourceKind.Table) != 0) &&
					(GetCallerAssemblyKey (type, "") == null))
				{
					result = null;
					error = ResourceKind.Row;
				}

				if ((context != null) && (usageMode == LicenseUsageMode.Designtime))
				{
					context.SetSavedLicenseKey (type, key);

					if ((result != null) && (context.GetService (typeof (IDesignerHost)) != null))
						result.CheckReminder ();
				}

				if (result != null)
					return result;
			}

			// something wrong happened while licensing the control
			if (allowExceptions == false)
				return null;

			if (usageMode == LicenseUsageMode.Designtime)
				mode = "Design Time";
			else
				mode = "Run Time";

			throw new LicenseException (type, instance, "Couldn't get " + mode + " license for '" + type.FullName + "'");
		}

		public static void SetResourceSet (ResourceSet resources)
		{
			m_resources = resources;
		}

		public static object GetResourceObject (string name)
		{
			if (m_resources == null)
				return null;

			return (object) m_resources.GetObject (name);
		}

		public static string GetResourceString (Type type, string name)
		{
			String fullname;
			if (type == null)
				// work with just the flat name
				fullname = name;
			else 
			{
				// try to obtain the full name
				Object[] attributes = type.GetCustomAttributes (typeof (TypeLabelAttribute), true);
				if ((attributes != null) && (attributes.Length == 1))
				{
					// found!
					TypeLabelAttribute label = (TypeLabelAttribute) attributes[0];
					fullname = type.Namespace + "." + label.GetLabel () + "." + name;
				}
				else
					fullname = type.FullName + "." + name;
			}

			return (String) GetResourceObject (fullname);
		}

		private static bool verifyFile (string publicKey, string message, string signature, ref ResourceKind reason)
		{
			RsaSigner dsa = new RsaSigner (publicKey, 0);
			bool valid = dsa.VerifySignature (message, signature, ref reason);
			dsa.Dispose ();

			return valid;
		}

		internal static bool VerifyLicenseText (string publicKey, string text, out string message, ref ResourceKind reason)
		{
			string hash;

			// get signature and message
			split (text, out message, out hash);

			// verify
			return verifyFile (publicKey, message, hash, ref reason);
		}

		internal static bool ValidateLicense(Type licensedType, string name, out string key, out bool altLicense, ref ResourceKind error)
		{
			bool validLicense;
			string signature;

			altLicense = false;

			// split the license text into message and signature
			split (name, out key, out signature);

			if (signature == null)
			{
				error = ResourceKind.Frame;
				return false;
			}

			// verify with the public key of the licensed type
			validLicense = verifyFile (GetResourceString (licensedType, isJavaLicense ? "LicenseJava.xml" : "License.xml"),
				key, signature, ref error);

			// signature mismatch? try again with the alternate key
			if ((validLicense == false) && (error == ResourceKind.Tab))
			{
				error = 0;
				altLicense = true;

				validLicense = verifyFile (GetResourceString (null, "SysaVo.AlternateLicense.xml"),
					key, signature, ref error);
			}

			return validLicense;
		}

		static void split(string source, out string key, out string message)
		{
			int end = source.IndexOf ("\r\n");

			// the first line is the message, the rest is the signature
			if (end < 0)
				key = source;
			else
				key = source.Substring (0, end);
	        
			if (end < 0) 
				message = null;
			else
				message = source.Substring (end + 2);
		}

		//
		// license flags
		//
		internal static bool isJavaLicense = false;
	}
}
