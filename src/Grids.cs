namespace DravoTec.WinForms
{
    using System.ComponentModel;
    using DravoTec.WinForms.Internal;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents a gridlines structure for an axis.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class Grids : IRequiresAmbient, IPersistable
    {
        IAmbient ambient;
        GridLine major;
        GridLine minor;
        AmbientColor interlacedColor;
        bool interlaced;
        /// <summary>
        /// Constructs a Grids object.
        /// </summary>
        public Grids()
        {
            // Major is flagged before Visible and Style are assigned, so the values set here equal
            // its defaults. Minor is not created here; the Minor getter creates it on first use.
            this.major = new GridLine();
            this.major.Major = true;
            this.major.Visible = true;
            this.major.Style = DashStyle.Dot;
            this.interlacedColor = new AmbientColor((ElementColor) 5);
        }
        internal Grids(IAmbient ambient) : this()
        {
            this.ambient = ambient;
            // Only major exists at this point. A later-created minor receives the ambient from the
            // Minor getter.
            AmbientUtils.SetAmbient(this.major, ambient);
        }
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
            AmbientUtils.SetAmbient(this.major, ambient);
            // minor may still be null here if it was never accessed or loaded.
            AmbientUtils.SetAmbient(this.minor, ambient);
        }
        void IPersistable.Serialize(bool save, IPersistBase persist)
        {
            FileContents contents;
            contents = (FileContents) persist.FileContents;
            // persist.Serialize may return a different GridLine instance, which replaces the
            // current one.
            this.major = (GridLine) persist.Serialize("Major", this.major, "GridLine", ObjFlags.None);
            this.minor = (GridLine) persist.Serialize("Minor", this.minor, "GridLine", ObjFlags.None);
            // GridLine does not persist its Major flag, so after loading it is set again. This
            // keeps the visible and dotted defaults applying to the major line.
            if (!save)
            {
                this.major.Major = true;
            }
            if ((contents & FileContents.General) != FileContents.None)
            {
                persist.Serialize("Interlaced", ref this.interlaced, false);
            }
            if ((contents & FileContents.ColorsAndStyles) != FileContents.None)
            {
                this.interlacedColor.Serialize("InterlacedColor", persist);
            }
        }
        void Repaint(RepaintFlags flags)
        {
            // Objects made with the public constructor have no ambient until SetAmbient is called,
            // and until then changes do not trigger a repaint.
            if (ambient != null)
            {
                ambient.Repaint(flags);
            }
        }
        public override string ToString()
        {
            return "Gridlines and Tickmarks";
        }
        /// <summary>
        /// Returns an instance of GridLine representing the major gridlines.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [EldevexDescription("Grids.Major")]
        public GridLine Major
        {
            get
            {
                return this.major;
            }
        }
        /// <summary>
        /// Returns an instance of GridLine representing the minor gridlines.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [EldevexDescription("Grids.Minor")]
        public GridLine Minor
        {
            get
            {
                // Lazy creation keeps ShouldSerializeMinor false until Minor is first touched, so
                // designers emit nothing for untouched minor gridlines.
                if (this.minor == null)
                {
                    this.minor = new GridLine(this.ambient);
                }
                return this.minor;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to enable interlacing.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        [EldevexDescription("Axis.Interlaced")]
        public bool Interlaced
        {
            get
            {
                return this.interlaced;
            }
            set
            {
                this.interlaced = value;
                this.Repaint((RepaintFlags) 524320);
            }
        }
        /// <summary>
        /// Gets or sets the interlace color.
        /// </summary>
        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.InterlacedColor")]
        public Color InterlacedColor
        {
            get
            {
                // Unless a color was set explicitly, the value comes from the ambient.
                // ShouldSerializeInterlacedColor keeps the designer from writing ambient-derived
                // colors.
                return this.interlacedColor.Get(this.ambient);
            }
            set
            {
                this.interlacedColor.Set(value);
                this.Repaint((RepaintFlags) 32);
            }
        }
		/// <summary>
		/// Returns whether the minor gridlines have been created. Used within the serialization process by a designer.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMinor()
        {
            return (this.minor != null);
        }
        /// <summary>
        /// Returns whether the interlace color was set explicitly. Used within the serialization process by a designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeInterlacedColor()
        {
            return (!this.interlacedColor.IsFromAmbient);
        }
    }
}
