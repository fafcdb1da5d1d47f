using System;
using System.ComponentModel;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
    /// <summary>
    ///  Represents a title that can be docked to a side of the chart.
    /// </summary>
    [DefaultProperty("Text")]
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class TitleDockable : Title {

        /// <summary>
        ///  Initializes a new instance of the TitleDockable class.
        /// </summary>
        public TitleDockable()
            : base() {
        }
        /// <summary>
        ///  Initializes a new instance of the TitleDockable class.
        /// </summary>
        public TitleDockable(string text)
            : this() {
            Text = text;
        }

        /// <summary>
        /// Must stay equal to the DefaultValue on Dock, or the designer will serialize or reset
        /// Dock wrongly.
        /// </summary>
        protected override DockArea DefaultDock { get { return DockArea.Top; } }

        /// <summary>
        ///  Sets the dock area for this title.
        /// </summary>
        [EldevexDescription("TitleDockable.DockArea")]
        [NotifyParentProperty(true)]
        [DefaultValue( DockArea.Top )]
        public new DockArea Dock    {   get { return base.Dock; }   set { base.Dock = value; UpdateMargin(); }  }
        /// <summary>
        ///  Controls if the title when docked relates only to the plot area (true), 
        ///  or if it does also include the axes scales (false).
        /// </summary>
        [EldevexDescription("TitleDockable.PlotAreaOnly")]
        [NotifyParentProperty(true)]
        [DefaultValue( true )]
        public bool PlotAreaOnly { 
            get { return( ( Flags & TitleFlags.PlotAreaOnly ) != 0 );   }
            set {
                // The setting is one bit in the shared Flags field, so only that bit is set or
                // cleared and the other title flags are left unchanged.
                if ( value )
                    Flags |= TitleFlags.PlotAreaOnly;
                else
                    Flags &= ~TitleFlags.PlotAreaOnly;
                // The flag change alone does not update the display, so the title is repainted
                // here.
                Repaint();
            }
        }
    }
}
