/*
 * Reads persisted settings from a registry subtree, where named values are read back as strings
 * and subkeys act as nested objects. ReadObject opens a subkey, makes it the current key and
 * returns the parent key. FinishObject must then receive that parent key so it can close the
 * subkey and put the parent back, so the two calls have to be paired. GetItems lists the subkey
 * names, and FindObject passes a name through unchanged as the item to open.
 */
using DravoTec.WinForms.Internal;
using Microsoft.Win32;
using System.Collections;
namespace DravoTec.WinForms
{
	internal sealed class RegistryPersist : PersistBase2
	{
		private Microsoft.Win32.RegistryKey key;
		public RegistryPersist(Microsoft.Win32.RegistryKey parentKey, string subKeyName)
		{
			// OpenSubKey gives null when the subkey does not exist, and Start then refuses to run.
			this.key = parentKey.OpenSubKey(subKeyName);
		}
		protected override object FindObject(string name)
		{
			return name;
		}
		protected override string FindValue(string name)
		{
			// A value of any registry kind comes back as its ToString text, and a missing value
			// gives null.
			object value = this.key.GetValue(name);
			if (value == null)
			{
				return null;
			}
			return value.ToString();
		}
		protected override object ReadObject(object item)
		{
			// Items here are the name strings from FindObject or GetItems.
			Microsoft.Win32.RegistryKey registryKey = this.key.OpenSubKey((string)item);
			if (registryKey == null)
			{
				return null;
			}
			// The parent key is handed back to the caller and later comes back to FinishObject.
			Microsoft.Win32.RegistryKey result = this.key;
			this.key = registryKey;
			return result;
		}
		protected override void FinishObject(object previous)
		{
			// This closes the subkey that ReadObject opened before the parent becomes current
			// again.
			this.key.Close();
			this.key = (Microsoft.Win32.RegistryKey)previous;
		}
		protected override string GetElementName(object item)
		{
			return (string)item;
		}
		protected override string ReadAttribute(string name)
		{
			return this.FindValue(name);
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected override System.Collections.IEnumerable GetItems()
		{
			return this.key.GetSubKeyNames();
		}
		protected override void ReleaseItem(object item)
		{
			Microsoft.Win32.RegistryKey registryKey = item as Microsoft.Win32.RegistryKey;
			if (registryKey != null)
			{
				registryKey.Close();
			}
		}
		public override void ClearElements()
		{
			base.ClearElements();
			// This closes the key that the constructor opened.
			this.key.Close();
		}
		public override bool Start(object target, string name, DravoTec.WinForms.Internal.PersFlags flags)
		{
			// A missing subkey means there is nothing to read, so the base class is never started.
			if (this.key == null)
			{
				return false;
			}
			return base.Start(target, name, flags);
		}
	}
}
