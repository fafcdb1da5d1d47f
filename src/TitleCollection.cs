/*
 * Holds the chart's docked titles as TitleDockable items and runs painting, measuring and hit
 * testing over them in collection order. A frame ambient, kept in amb, goes to every title already
 * present when it is set, and to each title added while amb is not null. Hit testing reuses the
 * draw pass: each title is drawn, then the painter is asked whether that draw hit, so the first
 * title in order wins.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms{
    /// <summary>Collection of dockable chart titles.</summary>
    public sealed class TitleCollection : RequiresAmbientCollection, IRequiresFrameAmbient {
		IFrameAmbient amb;
        public TitleCollection()
            : this( null ) {
        }
        public TitleCollection( IAmbient ambient )
            : base( ambient, true, RepaintFlags.RepaintAreaPlot | RepaintFlags.RepaintAreaMargins | RepaintFlags.RepaintAxes ) {
        }
		// IRequiresFrameAmbient Members
		void IRequiresFrameAmbient.SetAmbient( IFrameAmbient frameAmbient ) {
            // Stored so that titles added afterwards get the same frame ambient in
            // PrepareItemBeforeAdding.
            amb = frameAmbient;
            foreach( var title in this )
                AmbientUtils.SetFrameAmbient( title, frameAmbient );
		}
        public new TitleDockable this[int index] {
            get { return (TitleDockable)base[index]; }
        }
        public void AddRange(TitleDockable[] items) {
            base.AddRange(items);
        }
        public void Add(TitleDockable title) {
            base.Add(title);
        }

        public void Insert(int index, TitleDockable title) {
            base.Insert(index, title);
        }

        public void CopyTo(TitleDockable[] items, int index) {
            base.CopyTo(items, index);
        }
        protected override void SetAmbient(IAmbient ambient) {
			base.SetAmbient (ambient);
            // Keeps amb in step with the base ambient so later additions receive it too.
            this.amb = ambient;
		}
        protected override void PrepareItemBeforeAdding(object item, int index) {
            // With no ambient yet, items are added unchanged, and IRequiresFrameAmbient.SetAmbient
            // fills them in later by walking the collection.
            if (amb != null)
				DravoTec.WinForms.Internal.AmbientUtils.SetFrameAmbient(item, amb);
			base.PrepareItemBeforeAdding (item, index);
		}
        protected override object NewItem() {
            return new TitleDockable();
        }
        internal void PaintTitles(SeriesMarkPainter painter, System.Drawing.Rectangle[] clipRects)
        {
            if (Count == 0)
                return;
            foreach (TitleDockable title in this)
            {
                System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
                // Bounds start empty and highlight is Normal, so titles are painted in their plain
                // state.
                title.DrawElement(painter, clipRects, ref bounds, false, HighlightState.Normal);
            }
        }

        // The chart paints and hit tests its titles in the margins under these names
        internal void PaintInMargins(SeriesMarkPainter painter, System.Drawing.Rectangle[] clipRects)
        {
            PaintTitles(painter, clipRects);
        }

        internal IUIObject HitTestInMargins(SeriesMarkPainter painter, System.Drawing.Rectangle[] clipRects)
        {
            return FindHighlightedTitle(painter, clipRects);
        }

        internal int MeasureTitles(IGraphicsEx graphics, RepaintFlags flags, ref Rectangle bounds)
        {
            int size = 0;
            foreach (TitleDockable title in this)
            {
                // Bounds and size pass by ref through each title in turn, so each title sees
                // bounds as left by the ones before it and adds to the running size; an empty
                // collection returns 0.
                if (title != null)
                    title.LayoutRepaint(graphics, flags, ref bounds, ref size);
            }
            return size;
        }

        internal TitleDockable FindTitleByDock(DockArea dock, TitleFlags flags)
        {
            foreach (TitleDockable title in this)
            {
                // Matches a title docked at dock that carries none of the given flags. For
                // example, flags PlotAreaOnly finds the first title at dock without that flag,
                // while flags 0 accepts any title at dock.
                if (title.Dock == dock && (title.Flags & flags) == 0)
                    return title;
            }
            return null;
        }

        internal IUIObject FindHighlightedTitle(SeriesMarkPainter painter, System.Drawing.Rectangle[] clipRects)
        {
            if (Count == 0)
                return null;
            foreach (TitleDockable title in this)
            {
                System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
                title.DrawElement(painter, clipRects, ref bounds, false, HighlightState.Normal);
                // DetectCheck is read after each draw, so only the title just drawn can be
                // reported; null means no title was hit.
                if (painter.DetectCheck())
                    return title;
            }
            return null;
        }
    }
}
