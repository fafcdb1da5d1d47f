/*
 * Holds the on/off state of highlighting for one target and connects it to the highlight manager
 * obtained from the ambient. The control's mouse events come in through the Handle methods, which
 * forward to the manager only while the Active flag is set. When click support and cursor change
 * are both on, they also hit-test for items that carry a link URL. AttachEventHandler recomputes
 * the subscription to the manager's Highlighted event whenever visibility, the control, the
 * ambient or Enabled changes. SetAmbient must come before any Handle or highlight call, since
 * those use the manager without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
namespace DravoTec.WinForms
{
    public class HighlightLegendAttributes : IPersistable, IRequiresAmbient
    {
        /// <summary>
        /// Bits 1, 2 and 4 have no names here; SetMode fills them from the manager's mode.
        /// DefaultFlags and AllFlags both equal Active | EventsEnabled | CursorChange (256 + 512 +
        /// 1024 = 1792); ClickSupport is not part of either.
        /// </summary>
        [Flags]
        internal enum LegendFlags
        {
            ClickSupport = 32,
            Active = 256,
            EventsEnabled = 512,
            CursorChange = 1024,
            DefaultFlags = 1792,
            AllFlags = 1792
        }
        private HighlightLegendAttributes.LegendFlags m_Flags;
        private HighlightTarget m_Target;
        private IAmbient m_Ambient;
        private IHighlightManager m_HighlightMgr;
        private HighlightEventHandler m_HighlightEventHandler;
        private bool m_Visible;
        private Control m_Control;
        /// <summary>
        /// Does not call Reset, so m_Flags starts at zero and Enabled is false until it is set or
        /// loaded.
        /// </summary>
        public HighlightLegendAttributes()
        {
        }
        internal HighlightLegendAttributes(HighlightTarget target)
        {
            this.Reset();
            this.m_Target = target;
        }
        void IPersistable.Serialize(bool saving, IPersistBase writer)
        {
            this.SerializeState(writer);
        }
        internal HighlightTarget Target
        {
            get
            {
                return this.m_Target;
            }
            set
            {
                this.m_Target = value;
            }
        }
        /// <summary>
        /// Order matters: the manager must be stored before SetMode reads its mode and before
        /// AttachEventHandler can subscribe. The ambient must not be null, since it is dereferenced
        /// at once.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.m_Ambient = ambient;
            this.m_HighlightMgr = this.m_Ambient.HighlightManager;
            this.SetMode(this.m_HighlightMgr.Mode);
            this.AttachEventHandler();
        }
        internal IAmbient Ambient
        {
            get
            {
                return this.m_Ambient;
            }
        }
        internal void SerializeState(IPersistBase writer)
        {
            // Only the bits in DefaultFlags are written, so the mode bits and ClickSupport are
            // left out; the returned value replaces the whole of m_Flags.
            this.m_Flags = (HighlightLegendAttributes.LegendFlags)writer.Serialize("Flags", (Enum)(this.m_Flags & HighlightLegendAttributes.LegendFlags.DefaultFlags), (Enum)HighlightLegendAttributes.LegendFlags.DefaultFlags);
        }
        private void Reset()
        {
            this.m_Flags = HighlightLegendAttributes.LegendFlags.DefaultFlags;
        }
        public bool Enabled
        {
            get
            {
                return (this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0;
            }
            // Active and EventsEnabled are switched together, then the event subscription is added
            // or removed to match.
            set
            {
                if (value)
                {
                    this.m_Flags |= (HighlightLegendAttributes.LegendFlags.Active | HighlightLegendAttributes.LegendFlags.EventsEnabled);
                }
                else
                {
                    this.m_Flags &= ~(HighlightLegendAttributes.LegendFlags.Active | HighlightLegendAttributes.LegendFlags.EventsEnabled);
                }
                this.AttachEventHandler();
            }
        }
        internal Control Control
        {
            get
            {
                return this.m_Control;
            }
            set
            {
                // Assigning null leaves the stored visibility and any existing subscription as
                // they were.
                this.m_Control = value;
                if (this.m_Control != null)
                {
                    this.m_Visible = this.m_Control.Visible;
                    this.AttachEventHandler();
                }
            }
        }
        internal IHighlightManager HighlightManager
        {
            get
            {
                return this.m_HighlightMgr;
            }
        }
        internal void HandleMouseMove(MouseEventArgs e, IHighlightSource source)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.OnMouseMove(e.X, e.Y, source);
            }
            // Both bits must be set; with the defaults ClickSupport is missing, so the cursor is
            // left alone. When the test passes, m_Control must not be null.
            if ((this.m_Flags & (HighlightLegendAttributes.LegendFlags.ClickSupport | HighlightLegendAttributes.LegendFlags.CursorChange)) == (HighlightLegendAttributes.LegendFlags.ClickSupport | HighlightLegendAttributes.LegendFlags.CursorChange))
            {
                this.m_Control.Cursor = ((this.HitTest(e.X, e.Y, source) != null) ? Cursors.Hand : Cursors.Arrow);
            }
        }
        internal void HandleMouseLeave(IHighlightSource source)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.OnMouseLeave(source);
            }
        }
        internal void HandleMouseEnter(IHighlightSource source)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.OnMouseEnter(source);
            }
        }
        internal void HandleMouseHover(IHighlightSource source)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.OnMouseHover(this.m_Control, source);
            }
        }
        internal void HandleMouseClick(MouseEventArgs e, IHighlightSource source)
        {
            // Click handling uses the same two-bit gate as the cursor change rather than the
            // Active flag, and raises an Url event only for a hit that carries a link URL.
            IUIObject target = null;
            if ((this.m_Flags & (HighlightLegendAttributes.LegendFlags.ClickSupport | HighlightLegendAttributes.LegendFlags.CursorChange)) == (HighlightLegendAttributes.LegendFlags.ClickSupport | HighlightLegendAttributes.LegendFlags.CursorChange))
            {
                target = this.HitTest(e.X, e.Y, source);
            }
            if (target != null)
            {
                this.m_HighlightMgr.GenerateEvent(HighlightEvent.Url, target);
            }
        }
        internal void SetControlVisible(bool visible)
        {
            this.m_Visible = visible;
            this.AttachEventHandler();
        }
        /// <summary>
        /// Replaces only the low three bits with those of mode and keeps the rest. Example: m_Flags
        /// of 1797 (1792 | 5) and a mode whose value is 2 give 1792 | 2 = 1794.
        /// </summary>
        internal void SetMode(HighlightModes mode)
        {
            this.m_Flags &= (HighlightLegendAttributes.LegendFlags)(~7);
            this.m_Flags |= (HighlightLegendAttributes.LegendFlags)((int)mode & 7);
        }
        /// <summary>
        /// Queries the source at the point in Immediate mode, then asks the manager for the
        /// matching UI object. Returns null on a miss, or when the object has no ILink under ULink
        /// or its FinalUrl is null, so only link-bearing items count as hits.
        /// </summary>
        private IUIObject HitTest(int x, int y, IHighlightSource source)
        {
            HighlightEventArgs highlightEventArgs = new HighlightEventArgs();
            IUIObject uiObject;
            highlightEventArgs.Mode = HighlightModes.Immediate;
            if (!source.IsHighlight(null, new Point(x, y), highlightEventArgs))
            {
                return null;
            }
            uiObject = this.m_HighlightMgr.GetUIObject(highlightEventArgs);
            if (uiObject != null)
            {
                ILink inner = uiObject.GetValue(UIValue.ULink) as Internal.ILink;
                if (inner == null || inner.FinalUrl == null)
                {
                    uiObject = null;
                }
            }
            return uiObject;
        }
        /// <summary>
        /// Subscribes once when the control is visible, EventsEnabled is set and a manager is
        /// known, then resyncs the mode bits. When visible and enabled but the manager is missing
        /// or a handler already exists, nothing changes. In every other case any handler is removed
        /// and cleared, so repeated calls do not stack subscriptions.
        /// </summary>
        private void AttachEventHandler()
        {
            if (this.m_Visible)
            {
                if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.EventsEnabled) != (HighlightLegendAttributes.LegendFlags)0)
                {
                    if (this.m_HighlightEventHandler == null && this.m_HighlightMgr != null)
                    {
                        // m_Target must be set here, because the delegate binds to its
                        // OnHighlight.
                        this.m_HighlightEventHandler = new HighlightEventHandler(this.m_Target.OnHighlight);
                        this.m_HighlightMgr.Highlighted += this.m_HighlightEventHandler;
                        this.SetMode(this.m_HighlightMgr.Mode);
                        return;
                    }
                    return;
                }
            }
            if (this.m_HighlightEventHandler != null)
            {
                if (this.m_HighlightMgr != null)
                {
                    this.m_HighlightMgr.Highlighted -= this.m_HighlightEventHandler;
                }
                this.m_HighlightEventHandler = null;
            }
        }
        /// <summary>
        /// Highlights the given series point on this target through a SeriesPointResolver, and only
        /// while Active is set.
        /// </summary>
        internal void HighlightPoint(Chart chart, int series, int point)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                HighlightEventArgs highlightEventArgs = new HighlightEventArgs(HighlightModes.On)
                {
                    Resolver = new SeriesPointResolver(chart, series, point),
                    Mode = HighlightModes.Immediate
                };
                this.m_HighlightMgr.HighlightItem(this.m_Target, highlightEventArgs);
            }
        }
        internal void ClearHighlight()
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.ClearHighlight(this.m_Target);
            }
        }
        /// <summary>
        /// Passes the id straight to the manager's Lock while Active is set; otherwise the call has
        /// no effect.
        /// </summary>
        internal void LockHighlight(int id)
        {
            if ((this.m_Flags & HighlightLegendAttributes.LegendFlags.Active) != (HighlightLegendAttributes.LegendFlags)0)
            {
                this.m_HighlightMgr.Lock(id);
            }
        }
    }
}
