/*
 * Holds the settings for a drawn line (width, color, dash style and both end caps) and turns them
 * into a System.Drawing Pen on demand. The color is kept as an AmbientColor and resolved against
 * the current ambient, so a line without an explicit color follows its host. Each property setter
 * asks the ambient to repaint. Persistence reads or writes every setting against its default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show these settings as expandable
	/// sub-properties of the owning property.
	/// </summary>
	[TypeConverter( typeof( ExpandableObjectConverter ) )]
	public class Line : MarshalByRefObject, Internal.IPersistable, Internal.IRequiresAmbient {
		private Internal.IAmbient ambient;
		private int width;
		private Internal.AmbientColor color;

		private DashStyle style;
		private LineCap startCap;
		private LineCap endCap;

		public Line() {
			this.width = 1;
		}
		public Line( Internal.ElementColor elementColor )
			: this( null, elementColor ) {
		}
		/// <summary>
		/// The ambient may be null here; until SetAmbient supplies one, Repaint does nothing and
		/// Color resolves with a null ambient.
		/// </summary>
		internal Line( Internal.IAmbient ambient, Internal.ElementColor elementColor ) {
			this.ambient = ambient;
			this.width = 1;
			this.color = new Internal.AmbientColor( elementColor );
		}

		#region IPersistable Members
		void Internal.IPersistable.Serialize( bool fWrite, Internal.IPersistBase pers ) {
			Serialize( pers );
		}
		/// <summary>
		/// Each call reads or writes depending on pers, so fWrite is not passed on. Style's default
		/// comes from the virtual DefaultStyle, so subclasses persist against their own default.
		/// </summary>
		protected void Serialize( Internal.IPersistBase pers ) {
			pers.Serialize( "Width", ref this.width, 1 );
			this.color.Serialize( "Color", pers );
			this.style = (DashStyle)pers.Serialize( "Style", this.style, DefaultStyle );
			this.startCap = (LineCap)pers.Serialize( "StartCap", this.startCap, LineCap.Flat );
			this.endCap = (LineCap)pers.Serialize( "EndCap", this.endCap, LineCap.Flat );
		}

		void Internal.IRequiresAmbient.SetAmbient( Internal.IAmbient ambient ) {
			SetAmbient( ambient );
		}

		protected void SetAmbient( Internal.IAmbient ambient ) {
			this.ambient = ambient;
		}

		#endregion

		protected Internal.IAmbient Ambient {
			get {
				return this.ambient;
			}
		}

		protected void Repaint() {
			// Without an ambient a change is only stored; with one it is cast to IAmbientDisplay
			// to request a redraw.
			if( this.ambient != null )
				((Internal.IAmbientDisplay)this.ambient).Repaint();
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public Pen CreatePen( Color color ) {
			Pen pen;

			// An empty color means the line's own color, resolved through the ambient; any other
			// color overrides it for this pen only.
			if( color.IsEmpty ) {
				color = this.color.Get( this.ambient );
			}
			
			// The caller owns the returned Pen and must dispose it.
			pen = new Pen( color, this.width );

			// Custom is not copied, because no dash pattern is stored, so such a pen keeps Pen's
			// default solid style.
			if( this.style != DashStyle.Custom ) {
				pen.DashStyle = this.style;
			}

			pen.StartCap = this.startCap;
			pen.EndCap = this.endCap;

			return pen;
		}

		protected virtual DashStyle DefaultStyle {
			get {
				return DashStyle.Solid;
			}
		}

		public override string ToString() {
			return "Line attributes";
		}

		#region Properties

		[NotifyParentProperty( true )]
		[Internal.EldevexDescription( "Line.Color" ) ]
		public Color Color {
			get {
				return this.color.Get( this.ambient );
			}
			set {
				this.color.Set( value );
				Repaint();
			}
		}
		[NotifyParentProperty( true )]
		[DefaultValue( 1 )]
		[Internal.EldevexDescription( "Line.Width" ) ]
		public int Width {
			get {
				return this.width;
			}
			set {
				this.width = value;
				Repaint();
			}
		}
		[NotifyParentProperty( true )]
		[Internal.EldevexDescription( "Line.Style" ) ]
		public DashStyle Style {
			get {
				return this.style;
			}
			set {
				this.style = value;
				Repaint();
			}
		}
		[NotifyParentProperty( true )]
		[DefaultValue( LineCap.Flat )]
		[Internal.EldevexDescription( "Line.StartCap" ) ]
		public LineCap StartCap {
			get {
				return this.startCap;
			}
			set {
				this.startCap = value;
				Repaint();
			}
		}
		[NotifyParentProperty( true )]
		[DefaultValue( LineCap.Flat )]
		[Internal.EldevexDescription( "Line.EndCap" ) ]
		public LineCap EndCap {
			get {
				return this.endCap;
			}
			set {
				this.endCap = value;
				Repaint();
			}
		}

		#endregion

		// Serializer
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeColor() {
			// Color is persisted only when it was set explicitly rather than taken from the
			// ambient.
			return !this.color.IsFromAmbient;
		}
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializeStyle() {
			// This compares against the virtual DefaultStyle because a DefaultValue attribute
			// cannot express a default that subclasses override.
			return Style != DefaultStyle;
		}
	}
}
