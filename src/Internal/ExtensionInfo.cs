using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Class that contains information about a Chart X extension
	/// </summary>
	public class ExtensionInfo
	{
		short m_version;
		string m_name;
		string m_actionText;
		string m_wizardPages;
		string m_selectChartGallery;

		/// <summary>
		/// Nothing here creates this dictionary, so ActionMap stays null until a caller assigns
		/// one. The setter keeps the caller's own instance, so later edits through either reference
		/// show up in both. StringDictionary lowercases its keys, so lookups ignore case.
		/// </summary>
		StringDictionary m_actionMap;
		/// <summary>
		/// Zero means no flag is set. Values may be combined, so test each bit with &amp; rather
		/// than ==.
		/// </summary>
		Flag m_flags;

		/// <summary>
		/// Flag constants
		/// </summary>
		[Flags]
		public enum Flag
		{
			///<summary>Series are not serialized at design time</summary>
			NoDesignTimeSerializeSeries		= 1,
		}

		public string SelectChartGallery
		{
			get
			{
				return m_selectChartGallery;
			}
			set
			{
				m_selectChartGallery = value;
			}
		}

		/// <summary>
		/// Version of the extended properties object
		/// </summary>
		public short Version
		{
			get
			{
				return m_version;
			}
			set
			{
				m_version = value;
			}
		}
		/// <summary>
		/// Name of the Extension (supplied by the provider)
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>
		/// Context menu item text to handle this extension
		/// </summary>
		public string ActionText
		{
			get
			{
				return m_actionText;
			}
			set
			{
				m_actionText = value;
			}
		}
		/// <summary>
		/// Which wizard pages to include (if any)
		/// </summary>
		public string WizardPages
		{
			get
			{
				return m_wizardPages;
			}
			set
			{
				m_wizardPages = value;
			}

		}

		/// <summary>
		/// Map of Control ID's to default property values
		/// </summary>
		public StringDictionary ActionMap
		{
			get
			{
				return m_actionMap;
			}
			set
			{
				m_actionMap = value;
			}
		}
		/// <summary>
		/// Extension flags
		/// </summary>
		public Flag Flags
		{
			get
			{
				return m_flags;
			}
			set
			{
				m_flags = value;
			}
		}

	}
}
