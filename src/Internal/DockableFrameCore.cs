/*
 * Lays out and paints an ordered list of dockable bars around a frame's client area, together with
 * an optional border adornment and background adornment, and also persists them and renders them
 * off screen. A layout pass works out the gaps each side's bars need and lets the border adornment
 * shrink the outer rectangle. It then passes one BarLayoutEventArgs through every visible bar
 * before handing what is left to the frame client. Painting fills the background, draws the border
 * into the rectangle the last layout chose, paints the bars, and then lets the client paint inside
 * rInsideRectangle, so a layout must have run first. The bits of the shared `flags` field carry
 * layout results and pending work from one call to the next. Rendering to a graphics, bitmap or
 * metafile always runs BeginPaint, DoPaint and EndPaint in that order: BeginPaint lays out for the
 * target and EndPaint lays out again with the reset flags.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Derived classes supply OutsideRectangle and PostAdd. The frame client is also cast to
    /// IAdornmentHost, and during a normal layout to IAmbientDisplay.
    /// </summary>
    public abstract class DockableFrameCore : IPersistable, IFrame
    {
        private IFrameClient frameClient;
        /// <summary>
        /// Holds the external gap for each side, rebuilt by RecalcGaps before each layout.
        /// </summary>
        private RECT rGaps;
        private IAdornmentHost adornmentHost;
        private IAdornment m_adFrame;
        private IAdornment m_adBack;
        /// <summary>
        /// The rectangle the border is drawn into. Layout sets it, and Paint copies it into r
        /// before drawing the border.
        /// </summary>
        private Rectangle rectDraw;
        /// <summary>
        /// The background rectangle, as adjusted by the border adornment's layout.
        /// </summary>
        private Rectangle rectBack;
        private Point ptOrigin;
        /// <summary>
        /// Bits of this set are used as frame state: SeekAccess means a size is known, AppendAccess
        /// means a full layout is pending, ReadAccess means the border is a line border, and
        /// WriteAccess means the last layout set the draw rectangle.
        /// </summary>
        private StreamFlags flags;
        private Rectangle rInsideRectangle;
        /// <summary>
        /// While this is nonzero, LayoutContents returns at once.
        /// </summary>
        private int iIgnoreLayout;
        /// <summary>
        /// A title whose Hidden flag is cleared on the next paint; see UpdateTitleFlags.
        /// </summary>
        private DravoTec.WinForms.Title m_objToShow;
        /// <summary>
        /// Bars kept in z-order; null entries are allowed and skipped everywhere.
        /// </summary>
        private ArrayList m_bars;

        public abstract System.Drawing.Rectangle OutsideRectangle { get; set; }
        public abstract void PostAdd(IDockableBar bar);

        protected DockableFrameCore(IFrameClient frameClient)
        {
            this.frameClient = frameClient;
            adornmentHost = frameClient as IAdornmentHost;
            ptOrigin = new Point(0, 0);
            m_bars = new ArrayList();
        }

        public void Dispose()
        {
            // Raises the ignore counter so that later layout calls on the disposed frame return at
            // once.
            IgnoreLayout++;

            if (m_adFrame != null)
            {
                ((IDisposable)m_adFrame).Dispose();
                m_adFrame = null;
            }

            if (m_adBack != null)
            {
                ((IDisposable)m_adBack).Dispose();
                m_adBack = null;
            }
        }
        /// <summary>
        /// The setter hooks the adornment to the host, refreshes the line-border bit, and then asks
        /// the host for a new layout.
        /// </summary>
        public IAdornment Border
        {
            get
            {
                return this.m_adFrame;
            }
            set
            {
                m_adFrame = value;

                if (m_adFrame != null)
                {
                    m_adFrame.Host = adornmentHost;
                }

                GetAdornmentInfo(m_adFrame);
                adornmentHost.RecalcLayout(true);
            }
        }
        /// <summary>
        /// Unlike Border, the setter only lays out the new adornment against the current rectangles
        /// and starts no frame layout.
        /// </summary>
        public IAdornment Background
        {
            get
            {
                return this.m_adBack;
            }
            set
            {
                m_adBack = value;

                if (m_adBack != null)
                {
                    m_adBack.RecalcLayout(AdornmentItem.Background, ref rectDraw, ref rectBack, 0);
                }
            }
        }

        public IFrameAmbient Ambient
        {
            get
            {
                return frameClient;
            }
        }

        /// <summary>
        /// True when the last layout set the draw rectangle, either from a line border or from a
        /// bar.
        /// </summary>
        public bool FullBorder
        {
            get
            {
                return (flags & StreamFlags.WriteAccess) != 0;
            }
        }

        /// <summary>
        /// Until this is true, LayoutContents does no work except noting a requested full layout.
        /// </summary>
        public bool HasSize
        {
            get
            {
                return (flags & StreamFlags.SeekAccess) != 0;
            }
            set
            {
                if (value)
                {
                    flags |= StreamFlags.SeekAccess;
                }
                else
                {
                    flags &= ~StreamFlags.SeekAccess;
                }
            }
        }

        public int IgnoreLayout
        {
            get
            {
                return iIgnoreLayout;
            }
            set
            {
                iIgnoreLayout = value;
            }
        }

        public Point Origin
        {
            get
            {
                return ptOrigin;
            }
        }

        public Rectangle InsideRectangle
        {
            get
            {
                return rInsideRectangle;
            }
        }

        public RECT Gaps
        {
            get
            {
                return rGaps;
            }
        }

        /// <summary>
        /// Fills info from the frame client and returns the current border adornment.
        /// </summary>
        public IAdornment GetAdornmentInfo(ref AdornmentInfo info)
        {
            frameClient.GetAdornmentInfo(ref info);
            return m_adFrame;
        }

        public void RecalcLayout(IGraphicsEx gx, LayoutFlag flags)
        {
            // Rectangle is a struct, so the layout shrinks only this copy and never the
            // OutsideRectangle property.
            Rectangle rOutside = this.OutsideRectangle;
            LayoutContents(gx, flags, ref rOutside);
        }

        /// <summary>
        /// rOutside is shrunk by the border. The shared event args then travel through the visible
        /// bars and on to the client, and the resulting draw, background and inside rectangles are
        /// stored for Paint.
        /// </summary>
        internal void LayoutContents(IGraphicsEx gx, LayoutFlag layout, ref Rectangle rOutside)
        {
            if (IgnoreLayout != 0)
            {
                return;
            }

            IAdornment ad = m_adFrame;

            // With no size yet, a full layout request is kept as the AppendAccess bit and carried
            // out on the first sized pass.
            if ((flags & StreamFlags.SeekAccess) == 0)
            {
                // remember that a full layout is pending until we have a size
                if ((layout & LayoutFlag.FullLayout) != 0)
                {
                    flags |= StreamFlags.AppendAccess;
                }
                return;
            }

            // An empty width or height returns before the pending bit is cleared, so the next real
            // layout still does the full pass.
            if (rOutside.Width == 0 || rOutside.Height == 0)
            {
                return;
            }

            // A fresh default border replaces the frame border for this pass only; m_adFrame is
            // left unchanged. A full layout is forced so the line-border bit matches the
            // substitute.
            if ((layout & LayoutFlag.BuiltinBorder) != 0)
            {
                ad = CreateDefaultBorder();
                layout |= LayoutFlag.FullLayout;
            }

            if ((layout & LayoutFlag.FullLayout) != 0 || (flags & StreamFlags.AppendAccess) != 0)
            {
                flags &= ~StreamFlags.AppendAccess;
                GetAdornmentInfo(ad);
            }

            // The old gaps are saved before RecalcGaps so that PreLayout goes to the client only
            // when some visible bar's gap has changed.
            RECT rBorder = Gaps;
            RecalcGaps();
            // A line border fixes the draw rectangle up front, so no bar can redefine it.
            bool fLineBorder = (flags & StreamFlags.ReadAccess) != 0;
            bool fDrawSet = fLineBorder;
            rectDraw = rOutside;
            rectBack = rOutside;

            // The border adornment shrinks rOutside and adjusts rectBack, but only for Border or
            // Interactive layouts.
            if (ad != null && (layout & (LayoutFlag.Border | LayoutFlag.Interactive)) != 0)
            {
                ad.RecalcLayout(AdornmentItem.Border, ref rOutside, ref rectBack, 0);
            }

            // One args object is shared by all bars and then the client, so each bar works on the
            // state the bars before it left.
            BarLayoutEventArgs e = new BarLayoutEventArgs(ad, adornmentHost, ref rOutside, gx, layout);
            e.m_rectBack = rectBack;

            if (fLineBorder)
            {
                e.m_bFixDraw = false;
            }

            if (!rGaps.Equals(rBorder))
            {
                frameClient.LayoutClient(e, LayoutClientState.PreLayout);
            }

            if ((layout & LayoutFlag.IgnoreBars) == 0)
            {
                foreach (IDockableBar bar in m_bars)
                {
                    if (bar == null)
                    {
                        continue;
                    }

                    if (!bar.Visible)
                    {
                        continue;
                    }

                    // layouts for printing or exporting leave out the bars shown only on the screen
                    if (!bar.PaintTest((layout & (LayoutFlag.Print | LayoutFlag.PrintLike)) != 0 ? PaintBar.PaintLayout : PaintBar.Screen))
                    {
                        continue;
                    }

                    bar.RecalcLayout(e);

                    // the first bar that does not need the draw rectangle calculated defines it
                    if (!fDrawSet && !e.m_bCalcDraw)
                    {
                        fDrawSet = true;
                        rectDraw = e.m_rectDraw;
                    }
                }
            }

            // If no bar set the draw rectangle and the args still ask for it, ApplyLayout supplies
            // it; this is skipped with a line border.
            if (!fLineBorder && e.m_bCalcDraw)
            {
                e.ApplyLayout();
                fDrawSet = true;
                rectDraw = e.m_rectDraw;
            }

            // In a print-like pass where nothing set the draw rectangle, the remaining rectangle
            // becomes the draw rectangle and the border lays out into it in mode 1.
            if ((layout & LayoutFlag.PrintLike) != 0 && !fLineBorder && !fDrawSet)
            {
                Rectangle rDummy = e.m_rect;
                rectDraw = e.m_rect;
                if (ad != null)
                {
                    ad.RecalcLayout(AdornmentItem.Border, ref e.m_rect, ref rDummy, 1);
                }
            }

            // This bit is read by FullBorder, Paint and PaintInClient to decide whether the border
            // is drawn in the frame or in the client.
            if (fDrawSet)
            {
                flags |= StreamFlags.WriteAccess;
            }
            else
            {
                flags &= ~StreamFlags.WriteAccess;
            }

            if (m_adBack != null)
            {
                m_adBack.RecalcLayout(AdornmentItem.Background, ref rectDraw, ref rectBack, 0);
            }

            ptOrigin = e.m_rect.Location;

            // A NoVisible pass, as used by BeginPaint and EndPaint, lays out the client for
            // painting without a repaint and takes the whole inside rectangle, location included.
            if ((layout & LayoutFlag.NoVisible) != 0)
            {
                frameClient.LayoutClient(e, LayoutClientState.LayoutPaint);
                rInsideRectangle = e.m_rect;
                return;
            }

            // Perform control layout
            frameClient.LayoutClient(e, LayoutClientState.Layout);
            ((IAmbientDisplay)frameClient).Repaint();
            rInsideRectangle.Size = e.m_rect.Size;
        }

        /// <summary>
        /// Fills the background, draws the border into rectDraw, and paints the bars. On return r
        /// holds the inside rectangle for the client, and the result is the paint flags passed to
        /// the client.
        /// </summary>
        public PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase)
        {
            PaintInfo info = new PaintInfo();
            info.gx = gx;
            info.rMain = rInsideRectangle;

            bool fLineBorder = (flags & StreamFlags.ReadAccess) != 0;

            IAdornment adFrame = m_adFrame;

            // When printing or exporting off screen with a border that does not cover everything,
            // a default border is used and treated as a line border, matching the BuiltinBorder
            // layout from BeginPaint.
            if ((paintBarBase & PaintBar.Screen) == 0
                && (paintBarBase & (PaintBar.Print | PaintBar.Export)) != 0
                && adFrame != null
                && (adFrame.Flags & AdornmentFlags.CoversAll) == 0)
            {
                adFrame = CreateDefaultBorder();
                fLineBorder = true;
            }

            // When a background is requested, the flags passed to the bars carry
            // BackgroundPainted, while the value returned to the caller has it removed below.
            if ((paintBarBase & PaintBar.Background) != 0)
            {
                paintBarBase |= PaintBar.BackgroundPainted;
            }

            PaintBar paintBar = paintBarBase;
            info.adornment = adFrame;
            frameClient.GetAdornmentInfo(ref info.adornmentInfo);
            Color clrBack = info.adornmentInfo.clrBack;
            IAdornment ad = info.adornmentInfo.adornmentBack;
            info.adornmentBack = ad;

            // The border is drawn unless the request is client-only and off screen; for example,
            // ClientOnly|Print gives false and ClientOnly|Screen gives true.
            bool fBorder = (paintBarBase & PaintBar.ClientOnly) == 0 || (paintBarBase & PaintBar.Screen) != 0;

            if ((paintBarBase & PaintBar.Background) != 0)
            {
                paintBar &= ~PaintBar.BackgroundPainted;
                info.paintBar = paintBarBase | PaintBar.InFrame;

                if (m_objToShow != null)
                {
                    // Clears Hidden and ShowPending and drops the title, so the check after the
                    // border sees null.
                    UpdateTitleFlags(true);
                }

                // With no border adornment, the stored background rectangle is filled directly.
                if (adFrame == null)
                {
                    DravoTec.WinForms.AdornmentPainter.FillRectangle(ref info, ref rectBack, m_adBack, clrBack);
                }
                else if (fLineBorder)
                {
                    // With a line border, the border adornment lays out in r to find the
                    // background rectangle and its offset. Contents and ParentImage are cleared
                    // afterwards so the later bar painting does not inherit them.
                    info.adornmentInfo.rBack = r;
                    Rectangle rBorder = r;
                    if (fBorder)
                    {
                        adFrame.RecalcLayout(AdornmentItem.Border, ref rBorder, ref info.adornmentInfo.rBack, 1);
                    }
                    info.adornmentInfo.ptOffset = info.adornmentInfo.rBack.Location;
                    info.paintBar |= PaintBar.LineBorder | PaintBar.ParentImage;
                    DravoTec.WinForms.AdornmentPainter.FillRectangle(ref info, ref rectBack, m_adBack, clrBack);
                    info.paintBar &= ~(PaintBar.Contents | PaintBar.ParentImage);
                }
            }

            // The border is drawn when layout set the draw rectangle or when the caller asks for
            // Border.
            if ((flags & StreamFlags.WriteAccess) != 0 || (paintBarBase & PaintBar.Border) != 0)
            {
                info.adornmentInfo.clrBack = clrBack;
                info.adornmentInfo.bNoBack = fLineBorder;
                if (fLineBorder)
                {
                    info.adornmentInfo.adornmentBack = ad;
                }
                info.adornmentInfo.dockBorder = DockBorder.None;
                r = rectDraw;

                if (adFrame != null && fBorder)
                {
                    adFrame.Draw(AdornmentItem.Border, info.gx, ref r, ref info.adornmentInfo, ref info);
                }
            }

            // A title is still present here only when no background was painted; then only Hidden
            // is cleared and the title is kept.
            if (m_objToShow != null)
            {
                UpdateTitleFlags(false);
            }

            info.paintBar = paintBarBase | PaintBar.InFrame | PaintBar.Screen;
            if (fLineBorder)
            {
                info.paintBar |= PaintBar.LineBorder;
            }

            info.r = r;
            Paint(paintBarBase, ref info);

            r = rInsideRectangle;

            return paintBar;
        }

        /// <summary>
        /// Bars are filtered with the caller's flags, but each bar paints with the flags built into
        /// info.
        /// </summary>
        void Paint(PaintBar paintBar, ref PaintInfo info)
        {
            if (((paintBar) & PaintBar.SkipBars) != 0)
                return;

            foreach (IDockableBar bar in m_bars)
            {
                if (bar == null)
                {
                    continue;
                }

                if (!bar.Visible)
                {
                    continue;
                }

                if (!bar.PaintTest(paintBar))
                {
                    continue;
                }

                bar.Paint(info.paintBar, ref info);
            }
        }

        /// <summary>
        /// Entries that are not bars, including nulls, are skipped.
        /// </summary>
        public void SendBarEvent(BarEvent barEvent, Object objParam)
        {
            foreach (Object obj in m_bars)
            {
                IDockableBar bar;
                bar = obj as IDockableBar;
                if (bar != null)
                {
                    bar.BarEvent(barEvent, objParam);
                }
            }
        }

        /// <summary>
        /// The ambient is set before insertion. The position comes from the bar's z-order, and
        /// AddToFrame is called only once the bar is in the list.
        /// </summary>
        public virtual void Add(IDockableBar bar, bool designMode)
        {
            AmbientUtils.SetFrameAmbient(bar, frameClient);
            int iPos = GetBarPosition(bar);
            if (iPos != -1)
            {
                m_bars.Insert(iPos, bar);
            }
            else
            {
                m_bars.Add(bar);
            }
            bar.AddToFrame(this);
        }

        public virtual void RemoveBar(IDockableBar barImpl)
        {
            m_bars.Remove(barImpl);

            // Relayout is requested with no graphics object.
            RecalcLayout(null, LayoutFlag.FullLayout);
        }

        public virtual void DeleteAll(Boolean disposing, Object controlMain)
        {
            m_bars.Clear();
            RecalcLayout(null, LayoutFlag.FullLayout);
        }

        /// <summary>
        /// Draws the border into the client only when the last layout did not set the frame's draw
        /// rectangle.
        /// </summary>
        public virtual PaintBar PaintInClient(IGraphicsEx gx, ref Rectangle r, PaintBar paint)
        {
            if ((flags & StreamFlags.WriteAccess) == 0 && m_adFrame != null)
            {
                PaintInfo info = new PaintInfo();
                info.gx = gx;
                info.paintBar = paint | PaintBar.ParentImage;
                GetAdornmentInfo(ref info.adornmentInfo);

                if (m_objToShow != null)
                {
                    UpdateTitleFlags(true);
                }

                m_adFrame.Draw(AdornmentItem.Border, gx, ref r, ref info.adornmentInfo, ref info);
            }

            return paint;
        }

        /// <summary>
        /// The bar list is stored as a _Pos marker of 1 and a _Contents object for each bar, ending
        /// with a _Pos of 0. Reading adds to the existing list through Add, so bars are placed
        /// again by z-order. Both adornments are then written or read by the same calls.
        /// </summary>
        void IPersistable.Serialize(Boolean fSerialize, IPersistBase ipbObjectOwner)
        {
            short iPos = 1;
            if (fSerialize)
            {
                foreach (Object obj in m_bars)
                {
                    IDockableBar bar = obj as IDockableBar;
                    if (bar == null)
                    {
                        continue;
                    }

                    ipbObjectOwner.Serialize("_Pos", ref iPos, 0);

                    ipbObjectOwner.Serialize("_Contents", bar, null, ObjFlags.DeserializeWithInit | ObjFlags.ByReference);
                }

                // a zero position marks the end of the bar list (written in XML too, where a default is left out)
                iPos = 0;
                ipbObjectOwner.Serialize("_Pos", ref iPos, -1);
            }
            else
            {
                for (;;)
                {
                    ipbObjectOwner.Serialize("_Pos", ref iPos, 0);
                    if (iPos == 0)
                    {
                        break;
                    }

                    // Each bar read is inserted through Add, which also sets its ambient and calls
                    // AddToFrame.
                    IDockableBar bar = (IDockableBar)ipbObjectOwner.Serialize("_Contents", null, null, ObjFlags.DeserializeWithInit | ObjFlags.ByReference);
                    Add(bar, false);
                }
            }

            // The same call writes the current value or returns the value read.
            m_adFrame = (IAdornment)ipbObjectOwner.Serialize("_Adornment", m_adFrame, null, ObjFlags.DeserializeWithInit);
            m_adBack = (IAdornment)ipbObjectOwner.Serialize("_AdornmentBack", m_adBack, null, ObjFlags.DeserializeWithInit);

            // After reading, the border is hooked to the host and the line-border bit is
            // refreshed, as the Border setter does, but without a relayout.
            if (!fSerialize)
            {
                if (m_adFrame != null)
                {
                    m_adFrame.Host = adornmentHost;
                }

                GetAdornmentInfo(m_adFrame);
            }
        }

        /// <summary>
        /// Builds the layout flags for painting to this target and the flags EndPaint uses to lay
        /// out again afterwards.
        /// </summary>
        public void BeginPaint(IGraphicsEx gx, ref Rectangle r,
                               PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset)
        {
            // NoVisible makes both the paint layout and the reset layout skip the client repaint.
            layoutPaint = LayoutFlag.NoVisible | LayoutFlag.ClientImage | LayoutFlag.PrintLike;
            layoutReset = LayoutFlag.NoVisible;

            if ((paintBar & PaintBar.ClientOnly) == 0 || (paintBar & PaintBar.Screen) != 0)
            {
                layoutPaint |= LayoutFlag.Border;
            }

            if ((paintBar & PaintBar.Print) != 0)
            {
                layoutPaint |= LayoutFlag.Print;
            }

            // Off-screen print or export with a border that does not cover everything lays out
            // with a substitute border, so the reset must be a full layout to restore the
            // line-border bit for the real border.
            if ((paintBar & PaintBar.Screen) == 0 && (paintBar & (PaintBar.Print | PaintBar.Export)) != 0)
            {
                if (m_adFrame != null &&
                    (m_adFrame.Flags & AdornmentFlags.CoversAll) == 0)
                {
                    layoutPaint |= LayoutFlag.BuiltinBorder;
                }
                layoutReset |= LayoutFlag.FullLayout;
            }

            // Layout works on a copy so the caller's r is left unchanged.
            Rectangle copyR = r;
            LayoutContents(gx, layoutPaint, ref copyR);

            BarLayoutEventArgs e = new BarLayoutEventArgs(m_adFrame, adornmentHost, ref rInsideRectangle, gx, layoutPaint);
            frameClient.LayoutClient(e, LayoutClientState.PreLayoutPaint);
        }

        public void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint)
        {
            // Contents and Border are always added, and the client paints with the flags Paint
            // returns.
            PaintBar paintParent = Paint(gx, ref r, paintBar | PaintBar.Contents | PaintBar.Border);

            frameClient.PaintClient(paintParent, gx, ref rInsideRectangle);
        }

        public void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset)
        {
            // Lays out again with the reset flags to undo the paint-specific layout.
            RecalcLayout(gx, layoutReset);
        }

        public void AddObjectToShow(Object objToShow)
        {
            // An object that is not a Title clears any pending title.
            m_objToShow = objToShow as DravoTec.WinForms.Title;
        }

        public IEnumerable Bars
        {
            get
            {
                return m_bars;
            }
        }

        /// <summary>
        /// Each call returns a new border bound to the host.
        /// </summary>
        internal IAdornment CreateDefaultBorder()
        {
            IAdornment ad = new Adornments.SimpleBorder();
            ad.Host = adornmentHost;
            return ad;
        }

        /// <summary>
        /// The caller must ensure m_objToShow is not null. With true, Hidden and ShowPending are
        /// cleared and the title is dropped; with false, only Hidden is cleared.
        /// </summary>
        internal void UpdateTitleFlags(Boolean fReally)
        {
            if (fReally)
            {
                m_objToShow.Flags &= ~(DravoTec.WinForms.TitleFlags.Hidden | DravoTec.WinForms.TitleFlags.ShowPending);
                m_objToShow = null;
            }
            else
            {
                m_objToShow.Flags &= ~DravoTec.WinForms.TitleFlags.Hidden;
            }
        }

        /// <summary>
        /// Only visible bars count, and the last one on each side wins. For example, left bars with
        /// gaps 4 and then 2 give left = 2, and other dock values add nothing.
        /// </summary>
        protected void RecalcGaps()
        {
            rGaps.left = rGaps.top = rGaps.right = rGaps.bottom = 0;
            foreach (Object obj in m_bars)
            {
                IDockableBar bar = obj as IDockableBar;
                if (bar == null)
                {
                    continue;
                }

                if (!bar.Visible)
                {
                    continue;
                }
                DockArea dock = bar.Dock;
                int gap = bar.ExternalGap;
                switch (dock)
                {
                    case DockArea.Left:
                        rGaps.left = gap;
                        break;
                    case DockArea.Top:
                        rGaps.top = gap;
                        break;
                    case DockArea.Right:
                        rGaps.right = gap;
                        break;
                    case DockArea.Bottom:
                        rGaps.bottom = gap;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the line-border bit only for a non-null adornment flagged IsLineBorder; null clears
        /// it.
        /// </summary>
        protected void GetAdornmentInfo(IAdornment adornment)
        {
            if (adornment != null && (adornment.Flags & AdornmentFlags.IsLineBorder) != 0)
            {
                flags |= StreamFlags.ReadAccess;
            }
            else
            {
                flags &= ~StreamFlags.ReadAccess;
            }
        }

        /// <summary>
        /// A z-order of 0 returns -1, which means append. Otherwise the result is the index of the
        /// first bar with a higher z-order. For example, with z-orders 1, 3, 5 a new bar with 3
        /// gets index 2, after the equal one; a null entry ends the scan at its index.
        /// </summary>
        protected int GetBarPosition(IDockableBar barNew)
        {
            int zNew = barNew.ZOrder;
            if (zNew == 0)
            {
                return -1;
            }
            int i = 0;
            foreach (Object obj in m_bars)
            {
                IDockableBar bar = (IDockableBar)obj;
                if (bar == null)
                {
                    break;
                }

                if (bar.ZOrder > zNew)
                {
                    return i;
                }
                i++;
            }
            return i; // this means after any existing
        }


        // Use this to render to a graphics ...
        public void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar)
        {
            // Marks the frame as sized so the layouts below are not skipped; the flag stays set
            // afterwards.
            HasSize = true;

            LayoutFlag layoutPaint, layoutReset;
            BeginPaint(gx, ref r, paintBar, out layoutPaint, out layoutReset);
            DoPaint(gx, ref r, paintBar, layoutPaint);
            EndPaint(gx, layoutReset);
        }

        public Bitmap PaintToBitmap(Size size, PaintBar paintBar)
        {
            // The drawing goes to an off-screen buffer, and PaintBuffer(true) yields the bitmap
            // that is returned once the graphics wrapper and buffer are disposed.
            GraphicsBuffer grbuff = new DravoTec.WinForms.BitmapBuffer();

            Rectangle r = new Rectangle(0, 0, size.Width, size.Height);

            Graphics g = grbuff.RequestBuffer(null, size.Width, size.Height);
            GraphicsEx gx = new GraphicsEx(g);
            PaintToGraphics(gx, ref r, paintBar);

            Bitmap bitmap = grbuff.PaintBuffer(true);
            gx.Dispose();
            grbuff.Dispose();

            return bitmap;
        }

        /// <summary>
        /// The metafile is cleared to transparent one pixel beyond the size and painted with fixed
        /// screen, background and export flags. The caller keeps ownership of mf.
        /// </summary>
        public void PaintToMetafile(Metafile mf, Size size)
        {
            Graphics g = Graphics.FromImage(mf);
            GraphicsEx gx = new GraphicsEx(g);
            Rectangle r = new Rectangle(0, 0, size.Width, size.Height);

            gx.FillRectangle(Brushes.Transparent, 0, 0, size.Width + 1, size.Height + 1);
            PaintToGraphics(gx, ref r, PaintBar.Background | PaintBar.Screen | PaintBar.HighResOutline | PaintBar.Export);

            gx.Dispose();
        }
    }
}
