/*
 * Holds the drawing attributes of one set of axis gridlines, plus whether they are shown and where
 * their tick marks sit. The Major flag sets the defaults: a major line defaults to visible and
 * dotted, a minor one to hidden and solid. Saving and loading go through IPersistable, which
 * handles colors and styles and general settings separately, as chosen by the persist object's
 * FileContents flags. The public setters request a repaint.
 */
namespace DravoTec.WinForms
{
    using System.ComponentModel;
    using DravoTec.WinForms.Internal;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents attributes of a gridline inside a grid structure.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class GridLine : Line, IPersistable
    {
        /// <summary>
        /// The visible field starts false, so a new minor line stays hidden until the Visible
        /// setter is called.
        /// </summary>
        bool major, visible;
        TickMark tickMark;
        /// <summary>
        /// Constructs a GridLine object.
        /// </summary>
        public GridLine() : this(null)
        {
        }
        internal GridLine(IAmbient ambient) : base(ambient, (ElementColor) 4)
        {
            this.tickMark = TickMark.Outside;
        }
        void IPersistable.Serialize(bool save, IPersistBase persist)
        {
            FileContents contents;
            contents = (FileContents) persist.FileContents;
            // The two flags are tested separately, so a persist object with both flags set handles
            // both sections.
            if ((contents & FileContents.ColorsAndStyles) != FileContents.None)
            {
                this.Serialize(persist);
            }
            if ((contents & FileContents.General) != FileContents.None)
            {
                // The default passed here depends on Major at call time, so a major line and a
                // minor line are compared against different defaults.
                persist.Serialize("Visible", ref this.visible, DefaultVisible);
                this.tickMark = (TickMark) persist.Serialize("TickMark", this.tickMark, TickMark.Outside);
            }
        }
        bool DefaultVisible
        {
            get
            { 
            	return this.major; 
            }
        }
        /// <summary>
        /// Setting Major neither repaints nor changes the visible field; it only shifts the
        /// defaults.
        /// </summary>
        internal bool Major
        {
            get
            {
                return this.major;
            }
            set
            {
                this.major = value;
            }
        }
        protected override DashStyle DefaultStyle
        {
            get
            {
                if (this.major)
                {
                    return DashStyle.Dot;
                }
                return DashStyle.Solid;
            }
        }
        public override string ToString()
        {
            return "Gridlines and Tickmarks attributes";
        }
        /// <summary>
        /// Gets or sets a value indicating whether this gridline is visible.
        /// </summary>
        [NotifyParentProperty(true)]
        [EldevexDescription("GridLine.Visible")]
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
                this.Repaint();
            }
        }
        /// <summary>
        /// Gets or sets the position of the tickmark.
        /// </summary>
        [DefaultValue(TickMark.Outside)]
        [EldevexDescription("GridLine.TickMark")]
        [NotifyParentProperty(true)]
        public TickMark TickMark
        {
            get
            {
                return this.tickMark;
            }
            set
            {
                this.tickMark = value;
                this.Repaint();
            }
        }
		/// <summary>
		/// Returns whether Visible differs from its default. Used within the serialization process by a designer.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisible()
        {
            // A visible major line returns false, while a visible minor line returns true.
            return (this.visible != DefaultVisible);
        }
    }
}
