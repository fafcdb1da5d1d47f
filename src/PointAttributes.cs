using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A set of visual attributes (color, marker, border, text...) for a series, a point or a condition.
	/// Only the attributes set on the object are stored; the others come from the fall-back
	/// attributes, the global attributes of the chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PointAttributes : IPersistable, IDisposable
	{
		private IAmbient ambient;
		private Hashtable values;
		private AttributesBase defaults;
		private int series;
		private int point;

		/// <summary>
		/// Initializes a new instance of the <see cref="PointAttributes"/> class.
		/// </summary>
		public PointAttributes() : this(null)
		{
		}

		internal PointAttributes(IAmbient ambient)
		{
			this.ambient = ambient;
			this.values = new Hashtable();
			this.series = -1;
			this.point = -1;
		}

		#region Ambient

		internal IAmbient Ambient
		{
			get
			{
				return this.ambient;
			}
		}

		protected internal void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// The attributes used for every attribute this object does not set:
		/// the global attributes of the chart, or the defaults when there is no chart.
		/// </summary>
		internal AttributesBase FallBackAttributes
		{
			get
			{
				AttributesBase attributes = this.ambient != null ? this.ambient.GlobalAttributes : null;
				if (attributes != null)
					return attributes;
				if (this.defaults == null)
					this.defaults = new AttributesBase();
				return this.defaults;
			}
		}

		#endregion

		#region Attribute storage

		/// <summary>
		/// Returns an attribute set on this object; with <paramref name="fallback"/>, the value of
		/// the fall-back attributes when this object does not set it.
		/// </summary>
		protected internal object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			object value = this.values[attributeCode];
			if (value == null && fallback)
				value = FallBackAttributes.GetAttribute(attributeCode);
			return value;
		}

		/// <summary>
		/// Sets an attribute on this object (null removes it).
		/// </summary>
		/// <returns>true when the attribute was set.</returns>
		protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			if (attributeValue == null)
				return RemoveAttribute(attributeCode);
			this.values[attributeCode] = attributeValue;
			// tells the painter that some series or point overrides this attribute
			AttributesBase global = this.ambient != null ? this.ambient.GlobalAttributes : null;
			if (global != null && global.source != this)
				global.multiMask |= AttributesBase.AttributeCodeToMultiFlag(attributeCode);
			return true;
		}

		/// <summary>
		/// Removes an attribute from this object: it then comes from the fall-back attributes.
		/// </summary>
		/// <returns>true when the attribute was set on this object.</returns>
		protected internal virtual bool RemoveAttribute(AttributeCode attributeCode)
		{
			if (!this.values.ContainsKey(attributeCode))
				return false;
			this.values.Remove(attributeCode);
			return true;
		}

		/// <summary>
		/// Copies the attributes set on this object into <paramref name="attributes"/>.
		/// </summary>
		/// <returns>true when at least one attribute was copied.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool Apply(AttributesBase attributes)
		{
			if (this.values.Count == 0)
				return false;
			foreach (DictionaryEntry entry in this.values)
			{
				AttributeCode code = (AttributeCode)entry.Key;
				attributes.SetAttribute(code, entry.Value);
				attributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(code);
			}
			return true;
		}

		/// <summary>
		/// Reads or writes the attributes set on this object: their number ("AttributeCount"), then for
		/// each one its code ("Code0", "Code1"...) and its value, named after the attribute.
		/// </summary>
		protected internal void SerializeAttributes(bool writing, IPersistBase persist)
		{
			// the persisters call IPersistable.Serialize(true, ...) to write and (false, ...) to read
			bool reading = !writing;
			ArrayList codes = new ArrayList();
			if (!reading)
			{
				foreach (AttributeCode code in this.values.Keys)
				{
					if (code != AttributeCode.DelayedMultiMask)
						codes.Add(code);
				}
				codes.Sort();
			}
			int count = codes.Count;
			persist.Serialize("AttributeCount", ref count, 0);
			for (int i = 0; i < count; i++)
			{
				int code = reading ? -1 : (int)codes[i];
				persist.Serialize("Code" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), ref code, -1);
				if (code < 0)
					continue;
				AttributeCode attributeCode = (AttributeCode)code;
				object value = SerializeValue(persist, attributeCode, reading ? null : this.values[attributeCode]);
				if (reading && value != null)
					this.values[attributeCode] = value;
			}
		}

		/// <summary>
		/// Reads or writes one attribute value with the persister method for its type.
		/// </summary>
		private static object SerializeValue(IPersistBase persist, AttributeCode code, object value)
		{
			string name = code.ToString();
			switch (code)
			{
				case AttributeCode.Picture:
				{
					Image image = (Image)value;
					persist.Serialize(name, ref image);
					return image;
				}
				case AttributeCode.MarkerFont:
				case AttributeCode.PointLabels_Font:
				{
					Font font = (Font)value;
					persist.Serialize(name, ref font);
					return font;
				}
				case AttributeCode.Text:
				case AttributeCode.PointLabels_Format:
				{
					string text = (string)value;
					persist.Serialize(name, ref text);
					return text;
				}
				case AttributeCode.AxisX:
				case AttributeCode.AxisY:
				{
					// axes are saved by position: (pane, index) for an AxisY, (0, index) for an AxisX
					Point position;
					AxisY axisY = value as AxisY;
					Axis axis = value as Axis;
					if (axisY != null)
						position = new Point(axisY.Pane != null ? axisY.Pane.Index : 0, axisY.Index);
					else if (axis != null)
						position = new Point(0, axis.Index);
					else
						position = value is Point ? (Point)value : System.Drawing.Point.Empty;
					persist.Serialize(name, ref position);
					return position;
				}
				case AttributeCode.Link:
				case AttributeCode.Tag:
					return persist.Serialize(name, value, null, ObjFlags.None);
			}

			object defaultValue = new AttributesBase().GetAttribute(code);
			if (defaultValue is Enum)
				return persist.Serialize(name, (Enum)(value ?? defaultValue), (Enum)defaultValue);
			if (defaultValue is Color)
			{
				Color color = value != null ? (Color)value : Color.Empty;
				persist.Serialize(name, ref color);
				return color.IsEmpty ? null : (object)color;
			}
			if (defaultValue is short)
			{
				short number = value != null ? (short)value : (short)defaultValue;
				persist.Serialize(name, ref number, (short)defaultValue);
				return number;
			}
			if (defaultValue is bool)
			{
				bool boolValue = value != null ? (bool)value : (bool)defaultValue;
				persist.Serialize(name, ref boolValue, (bool)defaultValue);
				return boolValue;
			}
			if (defaultValue is Point)
			{
				Point point = value != null ? (Point)value : (Point)defaultValue;
				persist.Serialize(name, ref point);
				return point;
			}
			return value;
		}

		void IPersistable.Serialize(bool writing, IPersistBase persist)
		{
			SerializeAttributes(writing, persist);
		}

		#endregion

		#region Notifications

		/// <summary>
		/// Asks the chart to repaint what <paramref name="flags"/> names.
		/// </summary>
		internal void Repaint(RepaintFlags flags)
		{
			if (this.ambient != null)
				this.ambient.Repaint(flags);
		}

		/// <summary>
		/// Marks the data of the chart as changed (a condition of the attributes changed).
		/// </summary>
		internal void Dirty(RepaintFlags flags)
		{
			Repaint(flags);
		}

		/// <summary>
		/// Tells the owner chart that an attribute that affects the series layout changed.
		/// </summary>
		protected internal void Reparent(RepaintFlags flags)
		{
			Repaint(flags);
		}

		/// <summary>
		/// Tells the chart that the attributes changed through their owner (a legend item).
		/// </summary>
		internal void InternalModified(RepaintFlags flags)
		{
			Repaint(flags);
		}

		/// <summary>
		/// Releases the attributes.
		/// </summary>
		protected virtual void Dispose()
		{
			this.values.Clear();
			this.ambient = null;
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		#endregion

		#region Position

		/// <summary>
		/// The series the attributes apply to (-1: every series).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series
		{
			get
			{
				return this.series;
			}
			set
			{
				this.series = value;
			}
		}

		/// <summary>
		/// The point the attributes apply to (-1: not a point).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Point
		{
			get
			{
				return this.point;
			}
		}

		internal void SetPosition(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		#endregion

		#region Properties

		/// <summary>Gets or sets the color of the elements.</summary>
		[NotifyParentProperty(true)]
		public virtual Color Color
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.Color, true);
			}
			set
			{
				SetAttribute(AttributeCode.Color, value.IsEmpty ? null : (object)value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the second color of gradients and patterns.</summary>
		[NotifyParentProperty(true)]
		public Color AlternateColor
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.AlternateColor, true);
			}
			set
			{
				SetAttribute(AttributeCode.AlternateColor, value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets how the elements are filled.</summary>
		[NotifyParentProperty(true)]
		public FillMode FillMode
		{
			get
			{
				return (FillMode)GetAttribute(AttributeCode.FillMode, true);
			}
			set
			{
				SetAttribute(AttributeCode.FillMode, value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the hatch pattern of the elements.</summary>
		[NotifyParentProperty(true)]
		public HatchStyle Pattern
		{
			get
			{
				return (HatchStyle)GetAttribute(AttributeCode.Pattern, true);
			}
			set
			{
				SetAttribute(AttributeCode.Pattern, value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the shape of the markers.</summary>
		[NotifyParentProperty(true)]
		public MarkerShape MarkerShape
		{
			get
			{
				return (MarkerShape)GetAttribute(AttributeCode.MarkerShape, true);
			}
			set
			{
				SetAttribute(AttributeCode.MarkerShape, value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the size of the markers.</summary>
		[NotifyParentProperty(true)]
		public int MarkerSize
		{
			get
			{
				return Convert.ToInt32(GetAttribute(AttributeCode.MarkerSize, true));
			}
			set
			{
				SetAttribute(AttributeCode.MarkerSize, (short)value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the image drawn as marker (<see cref="MarkerShape.Picture"/>).</summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		public Image Picture
		{
			get
			{
				return (Image)GetAttribute(AttributeCode.Picture, true);
			}
			set
			{
				SetAttribute(AttributeCode.Picture, value);
				Repaint(RepaintFlags.Paint);
			}
		}

		/// <summary>Gets or sets the text of the elements (shown in the legend).</summary>
		[NotifyParentProperty(true)]
		public string Text
		{
			get
			{
				return (string)GetAttribute(AttributeCode.Text, true);
			}
			set
			{
				SetAttribute(AttributeCode.Text, value);
				Repaint(RepaintFlags.Legend);
			}
		}

		/// <summary>Gets the border of the markers.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public BorderAttributes Border
		{
			get
			{
				return new BorderAttributes(this);
			}
		}

		/// <summary>Gets the line between markers.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public LineAttributes Line
		{
			get
			{
				return new LineAttributes(this);
			}
		}

		/// <summary>Gets the link (URL) of the elements.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public Link Link
		{
			get
			{
				Link link = (Link)this.values[AttributeCode.Link];
				if (link == null)
				{
					link = new Link((IUIObject)null, this.ambient, false);
					this.values[AttributeCode.Link] = link;
				}
				return link;
			}
		}

		#endregion
	}
}
