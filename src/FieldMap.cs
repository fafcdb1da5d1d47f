using System;
using System.ComponentModel;
using System.Drawing.Design;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

using System.ComponentModel.Design.Serialization;

namespace DravoTec.WinForms
{
	#region class FieldMap
	/// <summary>
	/// Describes how a field (column of your data source) should be plotted
	/// </summary>
	[TypeConverter (typeof (DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
	public class FieldMap : IPersistable
	{
		string m_name, m_displayName;
		FieldUsage m_usage;

        /// <summary>
        /// Constructor
        /// </summary>
		public FieldMap ()
		{
		}

		void IPersistable.Serialize (bool saving, IPersistBase pb)
		{
			pb.Serialize ("Name", ref m_name);
			pb.Serialize ("DisplayName", ref m_displayName);
			m_usage = (FieldUsage)pb.Serialize ("Usage", (Enum)m_usage, (Enum)FieldUsage.Default);
		}

		/// <summary>
		/// Returns a new FieldMap
		/// </summary>
		public FieldMap (string fieldName, FieldUsage usage)
		{
			m_name = fieldName;
			m_usage = usage;
		}

		/// <summary>
		/// Name of the data-source column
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


		public string DisplayName
		{
            get
            {
                return m_displayName == null ? m_name : m_displayName;
            }

	        set
	        {
	            m_displayName = value;
	        }
		}

        /// <summary>
        /// Defines how the data-source column should be mapped into Chart's data array
        /// </summary>
		public FieldUsage Usage
		{
			get
			{
				return m_usage;
			}

			set
			{
				m_usage = value;
			}
		}
	}
	#endregion
}
