#region Using directives

using System.Drawing;
using System.Drawing.Design;

#endregion

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Holds an ambient color at design-time
	/// </summary>
    public struct AmbientColor
	{
        #region Private Fields

        private Color color;
        private ElementColor element;

        #endregion

		#region Constructors
		public AmbientColor(ElementColor element)
		{
			this.element = element;
			this.color = Color.Empty;
		}
		#endregion	// Constructors

		#region Public properties

		public ElementColor Element
		{
			get
			{
				return this.element;
			}
			set
			{
				this.element = value;
			}
		}
		public bool IsFromAmbient
		{
			get
			{
				return this.color.IsEmpty;
			}
		}

		#endregion	// Public properties

		#region Public methods

		// get color using this object's color, or the ambient if not set
		public Color Get(IAmbientDisplay ambient)
		{
			if ( this.color.IsEmpty )
			{
				if ( null == ambient )
				{
					return Color.Empty;
				}
				else
				{
					return ambient.GetElementColor(this.element);
				}
			}
			else
			{
				return this.color;
			}
		}

		// set new color
		public void Set(Color color)
		{
			this.color = color;
		}

		public void Serialize(string tagName, IPersistBase pers)
		{
			pers.Serialize(tagName, ref this.color);
		}
		#endregion	// Public methods

	}
}
