/*
 * Abstract base for a bar docked along one edge of a frame's layout area, shown through a
 * DockBarHost control. The frame drives it through IDockableBar: RecalcLayout calls
 * RecalcDimensions, which takes the bar's extent off the remaining rectangle in BarLayoutEventArgs
 * and then positions the host control. Paint applies adornment borders, plot-area margins, title
 * margins and gaps before handing the leftover rectangle to the subclass's PaintClient. Bits in
 * mm_State mark which cached measurements are stale (dock change, adornment extents, title sizes,
 * auto-size pass); setters raise them and call RecalcFrameLayout, and layout or paint clears them
 * as it recomputes. The IgnoreLayout counter holds back frame relayout while nested updates run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
  /// <summary>
  /// Also acts as the ambient of its own TitleCollection: the IAmbientDisplay and IFrameAmbient
  /// members mostly forward to the bar's own ambient.
  /// </summary>
  abstract public class DockableBar : IDockableBar, IContentProvider, IRequiresFrameAmbient, IFrameAmbient, IDisposable
  {
    /// <summary>
    /// Host control that displays the bar; created in the constructor and disposed in Dispose.
    /// </summary>
    private DockBarHost mm_barControl;
    /// <summary>
    /// Ambient supplied by SetAmbient; null until then, in which case RecalcFrameLayout does not
    /// forward layout requests.
    /// </summary>
    private IFrameAmbient m_Ambient;
    /// <summary>
    /// Frame supplied by AddToFrame; supplies adornment info for local painting, and its
    /// IgnoreLayout count is checked by IgnoreResize.
    /// </summary>
    private IFrame m_frame;
    /// <summary>
    /// Colour resolved against m_Ambient on every read of BackColor.
    /// </summary>
    private AmbientColor m_BackColor;
    private DockArea mm_eDock;
    private DockBorder mm_dockBorder;
    /// <summary>
    /// Mirrored to the host control by the Visible setter.
    /// </summary>
    private bool mm_bVisible;
    private bool mm_bAutoSize;
    /// <summary>
    /// Requested outer width including borders; -1 is the serialized default meaning none, and
    /// RecalcDimensions treats 0 as a request to auto-size.
    /// </summary>
    private int mm_nWidth;
    /// <summary>
    /// Requested outer height, with the same -1 and 0 conventions as mm_nWidth.
    /// </summary>
    private int mm_nHeight;
    /// <summary>
    /// Created lazily by Titles, or by loading when the SupportTitles flag is set; null means no
    /// title margins.
    /// </summary>
    private TitleCollection titleCollection;
    /// <summary>
    /// Non-zero suppresses RecalcFrameLayout; every increment in this class is paired with a
    /// decrement.
    /// </summary>
    private int m_nIgnoreLayout;
    /// <summary>
    /// Per-side thickness of the border adornment, filled by PrepareAdornments.
    /// </summary>
    private RECT min_rWithBorders;
    /// <summary>
    /// Per-side space reserved for titles, filled by CalculateBorders.
    /// </summary>
    private RECT max_rWithBorders;
    /// <summary>
    /// Width the titles need; a lower bound for the best-size width and for the compact width.
    /// </summary>
    private int m_nTitleMinSize;
    /// <summary>
    /// Outer bounds, written by RecalcDimensions and SetSizeInternal, and read by Paint to advance
    /// past this bar.
    /// </summary>
    private Rectangle mm_rWithBorders;
    private Rectangle mm_ClientRectangle;
    /// <summary>
    /// Content rectangle of the last Paint, used for hit testing and exposed as PaintRectangle.
    /// </summary>
    private Rectangle mm_CompactRectangle;
    private BarFlags mm_Flags;
    private SerialFlags mm_State;
    /// <summary>
    /// Logical units; converted with LogicalToPhysical before use.
    /// </summary>
    private int m_nExternalGap;
    private Size m_nInternalGap;
    /// <summary>
    /// Negated after-extent reported by the adornment; used when shrinking the background rectangle
    /// behind the bar.
    /// </summary>
    private int m_nDockingOffset;
    private int mm_ZOrder;
    /// <summary>
    /// Location of the last client rectangle, passed to adornments as their drawing offset.
    /// </summary>
    private Point mm_PointOffset;

    /// <summary>
    /// Receives the final content rectangle in paintInfo.rClient after borders, titles and gaps
    /// have been removed.
    /// </summary>
    protected abstract bool PaintClient(PaintBar paint, ref PaintInfo paintInfo);
    /// <summary>
    /// For ChangeDock, a non-zero result is taken by RecalcDimensions as a fixed extent for the
    /// bar.
    /// </summary>
    protected abstract int OnBarEvent(BarEvent barEvent, object param);
    protected abstract DockBorder DefaultDockBorder { get; }
    protected abstract DockArea DefaultDock { get; }

    /// <summary>
    /// IgnoreLayout is held at 1 while defaults are set and the host is created, so a
    /// RecalcFrameLayout call made in that time is not forwarded.
    /// </summary>
    protected DockableBar(ElementColor backColor)
    {
      IgnoreLayout = 1;
      Constructor(backColor);
      mm_barControl = new DockBarHost(this);
      IgnoreLayout = 0;
    }

    /// <summary>
    /// If the ambient is not an IChartComponent, the `as` cast passes null.
    /// </summary>
    private void UpdateAmbient()
    {
      mm_barControl.SetInteractionHandler(Ambient as IChartComponent);
    }

    /// <summary>
    /// After a load, the stored sizes are applied again through SetSizeInternal, but only for
    /// duplicate storage and only for non-negative values; the IgnoreLayout bracket keeps the frame
    /// from relaying out mid-restore.
    /// </summary>
    protected void Serialize(bool saving, IPersistBase persistence)
    {
      SerializeInternal(saving, persistence);

      if (saving)
        return;

      ++IgnoreLayout;
      if ((persistence.Flags & SerializeFlags.DupStorage) != 0)
      {
        // Restore window size
        if (mm_nWidth >= 0)
          SetSizeInternal(mm_nWidth, true);
        if (mm_nHeight >= 0)
          SetSizeInternal(mm_nHeight, false);
      }
      --IgnoreLayout;
    }

    #region IDockableBar Members
    protected IGraphicsEx CreateGraphics()
    {
      return new GraphicsEx(mm_barControl.CreateGraphics());
    }

    protected internal Control Control
    {
      get { return mm_barControl; }
    }

    protected void Repaint(Rectangle r)
    {
      mm_barControl.Invalidate(r);
    }

    protected void ResetMouseEventArgs()
    {
      mm_barControl.ResetMouseTracking();
    }

    /// <summary>
    /// Turns AutoSize off so the size sticks, then adds the border and title thickness to the given
    /// content size. Example: content width 100 with BarDimensions width 14 sets both
    /// mm_rWithBorders.Width and mm_nWidth to 114.
    /// </summary>
    private void SetSizeInternal(int nSize, bool bWidth)
    {
      AutoSize = false;
      Size sizeBorders = BarDimensions();
      if (bWidth)
      {
        mm_rWithBorders.Width = nSize + sizeBorders.Width;
        mm_nWidth = mm_rWithBorders.Width;
      }
      else
      {
        mm_rWithBorders.Height = nSize + sizeBorders.Height;
        mm_nHeight = mm_rWithBorders.Height;
      }
    }

    /// <summary>
    /// Kept in the Create bit of mm_State rather than a separate field.
    /// </summary>
    protected bool Capture
    {
      get { return (mm_State & SerialFlags.Create) != 0; }
      set
      {
        if (value)
          mm_State |= SerialFlags.Create;
        else
          mm_State &= ~SerialFlags.Create;
      }
    }

    /// <summary>
    /// Builds PaintInfo for painting straight into the host control: all three rectangles start as
    /// the host's client area. Without a frame the adornment fields keep their defaults.
    /// </summary>
    private PaintInfo PaintLocalSetup(IGraphicsEx gx)
    {
      PaintInfo paintInfo = new PaintInfo();
      paintInfo.gx = gx;
      paintInfo.r = mm_barControl.ClientRectangle;
      paintInfo.rAll = paintInfo.r;
      paintInfo.rClient = paintInfo.r;
      if (m_frame != null)
        paintInfo.adornment = m_frame.GetAdornmentInfo(ref paintInfo.adornmentInfo);
      // Copied after the frame has filled adornmentInfo, so the external colour matches the
      // frame's background colour.
      paintInfo.adornmentInfo.clrExternal = paintInfo.adornmentInfo.clrBack;
      paintInfo.adornmentInfo.ptOffset = mm_PointOffset;
      paintInfo.adornmentInfo.dockBorder = mm_dockBorder;
      return paintInfo;
    }

    /// <summary>
    /// With a non-Internal border the frame's host paints the background behind the bar; with an
    /// Internal border the bar fills the rectangle with its own BackColor.
    /// </summary>
    internal void PaintBackgroundArea(IGraphicsEx gx, Rectangle rcClient)
    {
      PaintInfo paintInfo = PaintLocalSetup(gx);
      paintInfo.r = rcClient; // Override client rectangle
      if (mm_dockBorder != DockBorder.Internal)
        paintInfo.adornmentInfo.host.PaintBackground(ref paintInfo, ref paintInfo.r, mm_dockBorder);
      else
        AdornmentPainter.FillRectangle(ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);
    }

    internal void PaintBar(IGraphicsEx gx, PaintBar paintBar)
    {
      PaintInfo paintInfo = PaintLocalSetup(gx);
      Paint( paintBar, ref paintInfo );
    }

    internal Rectangle DisplayRectangle
    {
      get { return mm_barControl.DisplayRectangle; }
    }

    /// <summary>
    /// Gets or sets the bounds of the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see> inclusive of borders.
    /// </summary>
    internal Rectangle DisplayRectangleWithBorders
    {
      get { return mm_rWithBorders; }
      set { mm_rWithBorders = value; }
    }

    /// <summary>
    /// True when layout is suppressed here or in the frame, when there is no frame, or when no
    /// auto-size pass is pending (Delete bit clear); only in the remaining case should a resize of
    /// the host react.
    /// </summary>
    internal bool IgnoreResize
    {
      get
      {
        if (IgnoreLayout != 0)
          return true;
        if ((mm_State & SerialFlags.Delete) == 0)
          return true;
        if (m_frame == null)
          return true;
        return m_frame.IgnoreLayout != 0;
      }
    }
    #endregion

    #region IDockableBar implementation
    protected string GetId()
    {
      return null;
    }

    /// <summary>
    /// Sizes the bar from its last outer size, then moves the host control. When the size came from
    /// auto-sizing, IgnoreLayout is raised around SetBounds so IgnoreResize reports true for the
    /// resize this causes.
    /// </summary>
    void IDockableBar.RecalcLayout(BarLayoutEventArgs e)
    {
      bool bFitClientArea = RecalcDimensions(e, mm_rWithBorders.Size);

      if ((e.m_flags & LayoutFlag.NoVisible) == 0)
      {
        if (bFitClientArea)
          IgnoreLayout++;
        mm_barControl.SetBounds(e.m_rectLastBarClient.X, e.m_rectLastBarClient.Y, e.m_rectLastBarClient.Width, e.m_rectLastBarClient.Height);
        if (bFitClientArea)
          IgnoreLayout--;
        Repaint();
      }
    }

    bool IDockableBar.Paint(PaintBar paintBar, ref PaintInfo paintInfo)
    {
      return Paint(paintBar, ref paintInfo);
    }

    /// <summary>
    /// Bars flagged InteractiveOnly decline the layout-calculation and layout-painting passes and
    /// take part only in the others.
    /// </summary>
    bool IDockableBar.PaintTest(PaintBar paintBar)
    {
      if ((paintBar & (Internal.PaintBar.CalculateLayout | Internal.PaintBar.PaintLayout)) != 0 && (mm_Flags & BarFlags.InteractiveOnly) != 0)
        return false;

      return true;
    }

    /// <summary>
    /// Repaint, double buffering and parent visibility are handled here and return 0; every other
    /// event goes to the subclass and its result is returned.
    /// </summary>
    int IDockableBar.BarEvent(BarEvent barEvent, object param)
    {
      switch (barEvent)
      {
        case BarEvent.Repaint:
          Repaint();
          return 0;

        case BarEvent.SetDoubleBuffer:
          mm_barControl.SetDoubleBuffered((bool)param);
          return 0;

        // The Append bit of mm_State records whether the parent is visible.
        case BarEvent.ParentVisible:
          if ((bool)param)
            mm_State |= SerialFlags.Append;
          else
            mm_State &= ~SerialFlags.Append;
          return 0;
      }
      return OnBarEvent( barEvent, param );
    }
    #endregion

    #region IHitTest Members

    /// <summary>
    /// Uses the content rectangle saved by the last Paint, so it is stale until the bar has
    /// painted.
    /// </summary>
    internal bool HitTestRectangle(int x, int y)
    {
      return mm_CompactRectangle.Contains(x, y);
    }

    object IDockableBar.Control
    {
      get { return mm_barControl; }
    }

    IHitTestElement IHitTest.HitTest(int x, int y)
    {
      return null;
    }

    bool IContentProvider.HasContent()
    {
      return false;
    }

    string IContentProvider.GetContent(Point pt)
    {
      return null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the visibility of the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see>.
    /// </summary>
    [EldevexDescription("DockableBar.Visible")]
    [NotifyParentProperty(true)]
    public virtual bool Visible
    {
      get { return mm_bVisible; }
      // Pushes the value to the host and raises VisibleChanged even when it is unchanged;
      // SetAmbient relies on this to re-apply visibility.
      set
      {
        mm_bVisible = value;
        mm_barControl.Visible = mm_bVisible;
        OnVisibleChanged(EventArgs.Empty);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AutoSize
    {
      get { return mm_bAutoSize; }
      // Turning auto-size on schedules a best-size pass and relayout; turning it off drops any
      // pending best-size pass by clearing the Delete bit.
      set
      {
        mm_bAutoSize = value;
        if (value)
          RecalcFrameLayout(true);
        else
          mm_State &= ~SerialFlags.Delete;
      }
    }

    /// <summary>
    /// Sets preferred width of the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see>. Length is measured in pixels. Actual dimensions may differ from the requested dimensions due to a lack of space in the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see>'s parent window. 
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Width
    {
      // Returns the host's actual width, which can differ from the value last set.
      get { return mm_barControl.Width; }
      // Fixes the outer width (auto-size goes off) and asks for relayout without a best-size pass.
      set
      {
        SetSizeInternal(value, true);
        RecalcFrameLayout(false);
      }
    }

    /// <summary>
    /// Sets preferred height of the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see>. Length is measured in pixels. Actual size may differ from the requested size due to a lack of space in the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see>'s parent window. 
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Height
    {
      get { return mm_barControl.Height; }
      // Same as Width, for the height.
      set
      {
        SetSizeInternal(value, false);
        RecalcFrameLayout(false);
      }
    }

    /// <summary>Gets or sets the <see cref="DravoTec.WinForms.DockableBar">DockableBar</see> position.</summary>
    /// <value>
    /// <para>Use DockArea enumeration to assign one of the following values:</para>
    /// <list type="table">
    ///			<item>
    ///				<term>Bottom</term>
    ///				<description>Dock the bar at the bottom.</description>
    ///			</item>
    ///			<item>
    ///				<term>Left</term>
    ///				<description>Dock the bar at the left.</description>
    ///			</item>
    ///			<item>
    ///				<term>Right</term>
    ///				<description>Dock the bar at the right.</description>
    ///			</item>
    ///     <item>
    ///				<term>Top</term>
    ///				<description>Dock the bar at the top.</description>
    ///			</item>
    ///		</list>
    /// </value>
    [EldevexDescription("DockableBar.DockArea")]
    [NotifyParentProperty(true)]
    public DockArea Dock
    {
      get { return mm_eDock; }
      // Marks the dock change (Read), titles (Write) and adornment extents (Seek) as stale, since
      // each depends on which edge the bar sits on.
      set
      {
        mm_eDock = value;
        mm_State |= SerialFlags.Read | SerialFlags.Write | SerialFlags.Seek;
        RecalcFrameLayout(true);
      }
    }

    protected internal void Repaint()
    {
      mm_barControl.Invalidate();
    }

    void IDockableBar.Repaint()
    {
      Repaint();
    }

    [EldevexDescription("DockableBar.BackColor")]
    [NotifyParentProperty(true)]
    public Color BackColor
    {
      get { return m_BackColor.Get(m_Ambient); }
      set
      {
        m_BackColor.Set(value);
        Repaint();
      }
    }

    [EldevexDescription("DockableBar.Border")]
    [NotifyParentProperty(true)]
    public DockBorder Border
    {
      get { return mm_dockBorder; }
      // Border type changes both compact painting and the adornment extents, so paint flags are
      // refreshed before relayout.
      set
      {
        mm_dockBorder = value;
        UpdatePaintFlags();
        RecalcFrameLayout(true);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ZOrder
    {
      get { return mm_ZOrder; }
      set
      {
        mm_ZOrder = value;
        RecalcFrameLayout(true);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeBackColor()
    {
      // An explicitly set colour is saved; one taken from the ambient is not.
      return !m_BackColor.IsFromAmbient;
    }

    /// <summary>
    /// Color.Empty hands the colour back to the ambient.
    /// </summary>
    public void ResetBackColor()
    {
      BackColor = Color.Empty;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVisible()
    {
      return mm_bVisible != DefaultVisible;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeBorder()
    {
      return Border != DefaultDockBorder;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDock()
    {
      return Dock != DefaultDock;
    }

    [Browsable(false)]
    public event EventHandler VisibleChanged;

    protected virtual void OnVisibleChanged(EventArgs e)
    {
      if (VisibleChanged != null)
        VisibleChanged(this, e);
    }

    #endregion

    void IDisposable.Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Disposes the titles first, then the host control.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (titleCollection != null)
        ((IDisposable)titleCollection).Dispose();
      mm_barControl.Dispose();
    }

    /// <summary>
    /// Starting state Read|Seek makes the first layout send ChangeDock and measure adornment
    /// extents.
    /// </summary>
    private void Constructor(ElementColor backColor)
    {
      mm_bVisible = false;
      mm_Flags = BarFlags.New;
      mm_eDock = DockArea.Top;
      mm_State = SerialFlags.Read | SerialFlags.Seek;
      mm_rWithBorders = new Rectangle();
      m_BackColor = new AmbientColor(backColor);
    }

    #region Serialize
    /// <summary>
    /// One routine for both directions: each persistence call either writes the field or reads it
    /// back into the ref. NoBorderSpace is transient and cleared before anything is stored.
    /// </summary>
    private void SerializeInternal(bool saving, IPersistBase persistence)
    {
      mm_Flags &= ~BarFlags.NoBorderSpace; // Transient state
      persistence.Serialize("Visible", ref mm_bVisible, DefaultVisible);
      // The current value serves as the default, so an absent ZOrder leaves the field unchanged.
      persistence.Serialize("ZOrder", ref mm_ZOrder, mm_ZOrder);
      m_BackColor.Serialize("BackColor", persistence);
      mm_eDock = (DockArea)persistence.Serialize("Dock", mm_eDock, DefaultDock);
      mm_dockBorder = (DockBorder)persistence.Serialize("DockBorder", mm_dockBorder, DefaultDockBorder);

      // Titles are stored only for bars flagged SupportTitles.
      if ((mm_Flags & BarFlags.SupportTitles) != 0)
        titleCollection = (TitleCollection)persistence.Serialize("Titles", titleCollection, "TitleCollection", ObjFlags.MemberData);

      persistence.Serialize("AutoSize", ref mm_bAutoSize, true);
      bool bDupStorage = (persistence.Flags & SerializeFlags.DupStorage) != 0;
      // When loading from duplicate storage an auto-sized bar starts with both sizes at -1, so
      // only explicitly stored sizes count.
      if (bDupStorage && !saving && mm_bAutoSize)
      {
        mm_nHeight = mm_nWidth = -1;
      }
      // Sizes are skipped only when saving an auto-sized bar to duplicate storage.
      if (!bDupStorage || !saving || !mm_bAutoSize)
      {
        persistence.Serialize("Width", ref mm_nWidth, -1);
        persistence.Serialize("Height", ref mm_nHeight, -1);
      }

      if (saving)
        return;

      // A size found in duplicate storage means the bar was sized by hand, so auto-size goes off.
      if (bDupStorage && (mm_nWidth != -1 || mm_nHeight != -1))
        mm_bAutoSize = false;
      if (!mm_bAutoSize)
        mm_State &= ~SerialFlags.Delete;
      // Refreshes CompactPaint for the loaded border and flags, and schedules adornment and
      // best-size recalculation.
      UpdatePaintFlags();
      AmbientUtils.SetFrameAmbient(titleCollection, this);
    }

    #endregion Serialize
    /// <summary>
    /// Without drawBehind the adornment is drawn over a transparent background; with it the bar's
    /// BackColor is used. The border is skipped unless the pass includes Border, and the drawing
    /// offset is non-zero only for background-only passes. The back adornment captured on entry is
    /// put back after drawing.
    /// </summary>
    private void DrawAdornment(PaintBar paintBar, AdornmentItem adornmentItem, ref Rectangle r, ref PaintInfo paintInfo, bool drawBehind)
    {
      IAdornment adornment = paintInfo.adornment;
      IAdornment adornmentBack = paintInfo.adornmentInfo.adornmentBack;
      if (!drawBehind)
      {
        paintInfo.adornmentInfo.clrBack = Color.Transparent;
        paintInfo.adornmentInfo.bNoBack = true;
      }
      else
      {
        paintInfo.adornmentInfo.clrBack = BackColor;
      }
      paintInfo.adornmentInfo.bNoAdornment = (paintBar & Internal.PaintBar.Border) == 0;
      paintInfo.adornmentInfo.dockBorder = mm_dockBorder;
      if ((paintInfo.paintBar & Internal.PaintBar.Client) == 0 && (paintInfo.paintBar & Internal.PaintBar.Background) != 0)
        paintInfo.adornmentInfo.ptOffset = mm_PointOffset;
      else
        paintInfo.adornmentInfo.ptOffset = new Point(0, 0);
      // Passes the docking edge (Bottom, Left, Right, Top) to the adornment as its parameter.
      paintInfo.adornmentInfo.nParam = (int)mm_eDock; // Pass docking position (Bottom, Left, Right, Top)

      if (adornment != null)
        adornment.Draw(adornmentItem, paintInfo.gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
      paintInfo.adornmentInfo.adornmentBack = adornmentBack; // Restore
    }

    /// <summary>
    /// Total thickness added by borders and titles on both sides of each axis. Example: adornment 2
    /// left and 2 right plus titles 10 on the right give width 14.
    /// </summary>
    private Size BarDimensions()
    {
      return new Size(min_rWithBorders.left + min_rWithBorders.right + max_rWithBorders.left + max_rWithBorders.right, min_rWithBorders.top + min_rWithBorders.bottom + max_rWithBorders.top + max_rWithBorders.bottom);
    }

    /// <summary>
    /// Clears the Write bit and remeasures titles, creating and then disposing a temporary graphics
    /// if none is given. The measured rectangle's four fields are used as per-side thicknesses, not
    /// as a position and size.
    /// </summary>
    private void CalculateBorders(IGraphicsEx gx)
    {
      mm_State &= ~SerialFlags.Write;
      if (titleCollection != null)
      {
        Rectangle r = new Rectangle(0, 0, 0, 0);
        bool bDispose = false;
        if (gx == null)
        {
          gx = CreateGraphics();
          bDispose = true;
        }
        m_nTitleMinSize = titleCollection.MeasureTitles(gx, RepaintFlags.BarAll, ref r);
        if (bDispose)
          ((IDisposable)gx).Dispose();
        // Externally drawn area
        max_rWithBorders.left = r.X;
        max_rWithBorders.top = r.Y;
        max_rWithBorders.right = r.Width;
        max_rWithBorders.bottom = r.Height;
      }
      else
      {
        // No titles means no title margins.
        max_rWithBorders = new RECT(0, 0, 0, 0);
      }
    }

    /// <summary>
    /// Clears the Seek bit and asks the adornment for its extents into an empty rectangle. The
    /// result has X/Y as the near thickness and a negative Width/Height as the total shrink.
    /// Example: (3, 2, -8, -6) gives left 3, top 2, right 5, bottom 4.
    /// </summary>
    private void PrepareAdornments(IAdornment adornment)
    {
      mm_State &= ~SerialFlags.Seek;
      if (adornment != null)
      {
        Rectangle rect = new Rectangle(0, 0, 0, 0);
        Rectangle rectAfter = rect;
        // With no border the extents stay zero, but the InternalLine flag and docking offset are
        // still taken from the adornment.
        if (mm_dockBorder != DockBorder.None)
        {
          if ((mm_Flags & BarFlags.CompactPaint) != 0)
            adornment.RecalcLayout(AdornmentItem.CompactExtents, ref rect, ref rectAfter, (int)mm_eDock);
          else
            adornment.RecalcLayout(AdornmentItem.Extents, ref rect, ref rectAfter, (int)mm_eDock);
        }

        if ((adornment.Flags & AdornmentFlags.InternalLine) != 0)
          mm_Flags |= BarFlags.InternalLine;
        else
          mm_Flags &= ~BarFlags.InternalLine;

        min_rWithBorders.left = rect.X; // Includes border width
        min_rWithBorders.top = rect.Y; // Includes border height
        min_rWithBorders.right = -(rect.Width) - rect.X;
        min_rWithBorders.bottom = -(rect.Height) - rect.Y;

        if (IsVertical)
          m_nDockingOffset = -rectAfter.Width;
        else if (IsHorizontal)
          m_nDockingOffset = -rectAfter.Height;
      }
      else
      { // Reset all values
        min_rWithBorders = new RECT(0, 0, 0, 0);
        mm_Flags &= ~BarFlags.InternalLine;
      }
    }

    internal void DeflateClient(ref Rectangle r, bool includeAdornment)
    {
      // Removes the adornment thickness only on request; the title margins are always removed.
      if (includeAdornment)
        min_rWithBorders.DeflateRectangle(ref r);
      max_rWithBorders.DeflateRectangle(ref r);
    }

    /// <summary>
    /// CompactPaint applies only when the border is not Internal and the bar is Compact or
    /// PlotAreaOnly. The method always marks adornment extents stale and, for an auto-sized bar,
    /// schedules a best-size pass.
    /// </summary>
    private void UpdatePaintFlags()
    {
      if (mm_dockBorder != DockBorder.Internal && (mm_Flags & (BarFlags.Compact | BarFlags.PlotAreaOnly)) != 0)
        mm_Flags |= BarFlags.CompactPaint;
      else
        mm_Flags &= ~BarFlags.CompactPaint;
      mm_State |= SerialFlags.Seek;
      if (mm_bAutoSize)
        mm_State |= SerialFlags.Delete;
    }

    internal Rectangle ClientRectangle
    {
      get
      {
        return mm_ClientRectangle;
      }
    }

    /// <summary>
    /// Works out the bar's outer size, takes it off the remaining rectangle e.m_rect (and the
    /// background rectangle e.m_rectBack when drawing), and records bar and client rectangles.
    /// Returns true when the size came from auto-sizing.
    /// </summary>
    private bool RecalcDimensions(BarLayoutEventArgs e, Size sizeAvailable)
    {
      int nBarResult = 0;
      bool bFitClientArea = false;
      bool bHorizontal = IsHorizontal;
      bool bVertical = IsVertical;
      bool bAutoSize = mm_bAutoSize;

      // Pending dock change: the subclass may return a fixed extent. Otherwise, if the size is
      // fixed, the stored size across the docking edge is used, and a stored 0 switches this pass
      // to auto-size.
      if ((mm_State & SerialFlags.Read) != 0)
      {
        mm_State &= ~SerialFlags.Read;
        nBarResult = OnBarEvent(BarEvent.ChangeDock, null); // Update docking state
        if (!mm_bAutoSize && nBarResult == 0)
        {
          if (bHorizontal)
          {
            if (mm_nHeight != 0)
              sizeAvailable.Height = mm_nHeight;
            else
              bAutoSize = true;
          }
          else if (bVertical)
          {
            if (mm_nWidth != 0)
              sizeAvailable.Width = mm_nWidth;
            else
              bAutoSize = true;
          }
        }
      }

      if (e.m_bCalcDraw && mm_dockBorder != DockBorder.Internal)
        e.ApplyLayout();

      // Uses the cached thickness before any remeasure: stored and previous sizes include borders,
      // so they are taken off here and added back later.
      Size sizeNeeded = BarDimensions();
      if (bHorizontal)
      {
        // Along its docking edge the bar always spans the whole remaining rectangle.
        sizeAvailable.Width = e.m_rect.Width;
        if (nBarResult != 0)
          sizeAvailable.Height = nBarResult;
        else if (!bAutoSize)
          sizeAvailable.Height -= sizeNeeded.Height;
      }
      else if (bVertical)
      {
        sizeAvailable.Height = e.m_rect.Height;
        if (nBarResult != 0)
          sizeAvailable.Width = nBarResult;
        else if (!bAutoSize)
          sizeAvailable.Width -= sizeNeeded.Width;
      }

      IAdornment adornment = e.m_adornment;
      // A full layout forces the adornment extents to be remeasured.
      if ((e.m_flags & LayoutFlag.FullLayout) != 0)
        mm_State |= SerialFlags.Seek;
      if (bAutoSize)
        mm_State |= SerialFlags.Delete;
      if ((mm_State & SerialFlags.Seek) != 0)
        PrepareAdornments(adornment); // Adornment must be created to estimate borders
      if ((mm_State & SerialFlags.Write) != 0)
        CalculateBorders(e.m_gx); // Calculate size of titles

      // Recomputed because the adornment or titles may just have been remeasured.
      sizeNeeded = BarDimensions();
      // Best-size pass. Example: horizontal bar, 400 wide, plot margins 30 and 20, borders 14 by
      // 10 and height h give a request of (336, h-10). The subclass may change it; the width is
      // raised to the title minimum, and the height plus 10 plus the physical gap becomes the
      // extent.
      if ((mm_State & SerialFlags.Delete) != 0)
      {
        mm_State &= ~SerialFlags.Delete;
        BarBestSize bestSize = new BarBestSize();
        bestSize.rTotal = e.m_rect;
        Size marginNear = new Size(0, 0), marginFar = new Size(0, 0);
        if ((mm_Flags & BarFlags.PlotAreaOnly) != 0 && m_Ambient != null)
          m_Ambient.GetMargins(ref marginNear, ref marginFar);

        bestSize.nDockPos = bestSize.nCurrDockPos = mm_eDock;
        if (bHorizontal)
          bestSize.size = new Size(sizeAvailable.Width - marginNear.Width - marginFar.Width, sizeAvailable.Height);
        else if (bVertical)
          bestSize.size = new Size(sizeAvailable.Width, sizeAvailable.Height - marginNear.Height - marginFar.Height);

        bestSize.size.Width -= sizeNeeded.Width;
        bestSize.size.Height -= sizeNeeded.Height;
        bestSize.sizeAvail = bestSize.size;
        bestSize.gx = e.m_gx;
        bestSize.printing = ((e.m_flags & LayoutFlag.Print) != 0);
        OnBarEvent(BarEvent.BestSize, bestSize);      // Request best size of this bar
        bestSize.size.Width = Math.Max(bestSize.size.Width, m_nTitleMinSize);

        int nExternalGap = ((IAmbientDisplay)m_Ambient).LogicalToPhysical(m_nExternalGap);
        if (bHorizontal)
          sizeAvailable.Height = bestSize.size.Height + sizeNeeded.Height + nExternalGap;
        else if (bVertical)
          sizeAvailable.Width = bestSize.size.Width + sizeNeeded.Width + nExternalGap;
        bFitClientArea = true;
      }
      else if (bAutoSize)
        bFitClientArea = true;
      else if (bHorizontal)
        sizeAvailable.Height += sizeNeeded.Height;
      else if (bVertical)
        sizeAvailable.Width += sizeNeeded.Width;

      // The bar can never be larger than the remaining rectangle.
      sizeAvailable.Width = Math.Min(sizeAvailable.Width, e.m_rect.Width);
      sizeAvailable.Height = Math.Min(sizeAvailable.Height, e.m_rect.Height);
      e.m_rectLastBarClient.Size = sizeAvailable;
      int barX = e.m_rect.X, barY = e.m_rect.Y;

      if (bHorizontal)
      {
        int nExtent = sizeAvailable.Height;
        int nBack;
        // A bottom bar sits at the far side and leaves the remaining rectangle's top alone; nBack
        // keeps how far that top lies below the background's top.
        if (mm_eDock == DockArea.Bottom) // Reverse positions on the bottom side
        {
          barY = e.m_rect.Bottom - nExtent;
          nBack = e.m_rect.Y - e.m_rectBack.Y;
        }
        else
        {
          nBack = e.m_rectBack.Bottom;
          e.m_rect.Y += nExtent;
          // With an internal line the background starts exactly below the bar; otherwise it starts
          // nExtent minus the docking offset lower, e.g. 40 - 5 moves it 35.
          if (e.m_bCalcDraw)
          {
            if ((mm_Flags & BarFlags.InternalLine) != 0)
              e.m_rectBack.Y = e.m_rect.Y;
            else
              e.m_rectBack.Y += nExtent - m_nDockingOffset;
          }
        }
        e.m_rect.Height -= nExtent;
        if (e.m_bCalcDraw)
        {
          if ((mm_Flags & BarFlags.InternalLine) != 0)
          {
            // With an internal line the background's far edge stays where it was (Top) or ends
            // where the bottom bar begins (Bottom).
            if (mm_eDock == DockArea.Top)
              e.m_rectBack.Height = nBack - e.m_rectBack.Y;
            else
              e.m_rectBack.Height = e.m_rect.Height + nBack;
          }
          else
            e.m_rectBack.Height -= nExtent - m_nDockingOffset;
        }
      }
      else if (bVertical)
      {
        int nExtent = sizeAvailable.Width;
        int nBack;
        // Mirror of the horizontal case: a right bar sits at the far side, a left bar pushes the
        // remaining rectangle right.
        if (mm_eDock == DockArea.Right) // Reverse positions on the right side
        {
          barX = e.m_rect.Right - nExtent;
          nBack = e.m_rect.X - e.m_rectBack.X;
        }
        else
        {
          nBack = e.m_rectBack.Right;
          e.m_rect.X += nExtent;
          if (e.m_bCalcDraw)
          {
            if ((mm_Flags & BarFlags.InternalLine) != 0)
              e.m_rectBack.X = e.m_rect.X;
            else
              e.m_rectBack.X += nExtent - m_nDockingOffset;
          }
        }
        e.m_rect.Width -= nExtent;
        if (e.m_bCalcDraw)
        {
          if ((mm_Flags & BarFlags.InternalLine) != 0)
          {
            if (mm_eDock == DockArea.Left)
              e.m_rectBack.Width = nBack - e.m_rectBack.X;
            else
              e.m_rectBack.Width = e.m_rect.Width + nBack;
          }
          else
            e.m_rectBack.Width -= nExtent - m_nDockingOffset;
        }
      }

      int clientX = barX, clientY = barY;
      // With an Internal border the content sits inside the adornment thickness on every side.
      if (mm_dockBorder == DockBorder.Internal)
      {
        e.m_rectLastBarClient.Height -= min_rWithBorders.top + min_rWithBorders.bottom;
        e.m_rectLastBarClient.Width -= min_rWithBorders.left + min_rWithBorders.right;
        clientY += min_rWithBorders.top;
        clientX += min_rWithBorders.left;
      }

      e.m_rectLastBar.Location = new Point(barX, barY);
      e.m_rectLastBar.Size = sizeAvailable;
      e.m_rectLastBarClient.Location = new Point(clientX, clientY);
      mm_rWithBorders.Location = e.m_rectLastBar.Location;
      mm_rWithBorders.Size = sizeAvailable;
      mm_ClientRectangle = e.m_rectLastBarClient;
      // Adornments drawn later are offset by this client location.
      mm_PointOffset = e.m_rectLastBarClient.Location;
      return bFitClientArea;
    }
    /// <summary>
    /// When auto-sizing is wanted and enabled, adornment extents and the best-size pass are
    /// scheduled. Relayout is forwarded only with an ambient and no IgnoreLayout hold.
    /// </summary>
    protected internal void RecalcFrameLayout(bool bNeedAutoSize)
    {
      if (bNeedAutoSize && mm_bAutoSize)
        mm_State |= SerialFlags.Seek | SerialFlags.Delete;
      if (m_Ambient != null && IgnoreLayout == 0)
        ((IAmbientDisplay)m_Ambient).RecalcLayout();
    }

    protected internal BarFlags Flags
    {
      get { return mm_Flags; }
      set { mm_Flags = value; }
    }

    internal SerialFlags State
    {
      get { return mm_State; }
      set { mm_State = value; }
    }

    /// <summary>
    /// Reports the gap only for compact-painted bars, but Paint and RecalcDimensions read the
    /// stored field directly whatever the flag.
    /// </summary>
    protected int ExternalGap
    {
      get
      {
        if ((Flags & BarFlags.CompactPaint) != 0)
          return m_nExternalGap;
        return 0;
      }
      set
      {
        m_nExternalGap = value;
      }
    }

    protected Size InternalGap
    {
      get { return m_nInternalGap; }
      set { m_nInternalGap = value; }
    }

    /// <summary>
    /// Controls <see cref="DravoTec.WinForms.DockableBar">DockableBar</see> dimensions
    /// </summary>
    protected bool Compact
    {
      // The setter refreshes paint flags and repaints; unlike PlotAreaOnly it does not ask the
      // frame for a relayout.
      get { return (Flags & BarFlags.Compact) != 0; }
      set
      {
        if (value)
          mm_Flags |= BarFlags.Compact;
        else
          mm_Flags &= ~(BarFlags.Compact);
        UpdatePaintFlags();
        Repaint();
      }
    }

    protected TitleCollection Titles
    {
      // Created on first access and handed this bar as its ambient, so it can reach UpdateMargin
      // and the font.
      get
      {
        if (titleCollection == null)
        {
          titleCollection = new TitleCollection();
          AmbientUtils.SetFrameAmbient(titleCollection, this);
        }
        return titleCollection;
      }
    }

    protected internal IAmbientDisplay Ambient
    {
      get { return m_Ambient; }
    }

    protected bool PlotAreaOnly
    {
      get { return (mm_Flags & BarFlags.PlotAreaOnly) != 0; }
      set
      {
        if ( value )
          mm_Flags |= BarFlags.PlotAreaOnly;
        else
          mm_Flags &= ~(BarFlags.PlotAreaOnly);
        UpdatePaintFlags();
        RecalcFrameLayout(true);
      }
    }

    /// <summary>
    /// Paints one pass selected by paintBar. It applies backgrounds and borders, narrows
    /// paintInfo.r by plot margins, title margins, compact layout and external gaps, draws titles,
    /// and calls PaintClient with the rest. Finally it moves paintInfo.r past this bar for the next
    /// one. Nothing is painted while the ambient is serializing.
    /// </summary>
    protected bool Paint(PaintBar paintBar, ref PaintInfo paintInfo)
    {
      if (m_Ambient.IsSerializing)
        return false;

      Rectangle rSaved = paintInfo.r;
      Region regionOld = null;
      Region regionClip = null;
      // Print passes paint at the stored outer bounds; paintInfo.r is restored before it is
      // advanced.
      if ((paintBar & Internal.PaintBar.PrintBar) != 0)
        paintInfo.r = mm_rWithBorders;

      // True unless this is a background-only pass without the client bit.
      bool bPaintAdornment = (paintBar & Internal.PaintBar.Background) == 0 || (paintBar & Internal.PaintBar.Client) != 0;
      bool bBackground = (paintBar & Internal.PaintBar.PaintBack) != 0;
      bool bExternal = mm_dockBorder == DockBorder.External;
      bool bHostBackground = false;
      // The host paints behind a non-Internal border, and behind an Internal one only when
      // BackColor is not fully opaque and would otherwise not cover it.
      if (bBackground && (paintBar & Internal.PaintBar.Client) == 0)
      {
        if (mm_dockBorder != DockBorder.Internal)
          bHostBackground = true;
        else
          bHostBackground = BackColor.A != 255;
      }

      if (bPaintAdornment)
      {
        if (mm_dockBorder == DockBorder.Internal && (paintBar & Internal.PaintBar.Border) != 0)
        {
          Rectangle rOuter = paintInfo.r;
          DrawAdornment(paintBar, AdornmentItem.Extents, ref rOuter, ref paintInfo, bBackground);
        }
        // A border-only pass ends here without advancing paintInfo.r.
        if ((paintBar & Internal.PaintBar.Client) == 0)
          return true;
      }
      else if (bHostBackground)
      {
        paintInfo.adornmentInfo.host.PaintBackground(ref paintInfo, ref paintInfo.r, mm_dockBorder);
      }

      paintInfo.adornmentBack = null;
      // An External border paints its own background through DrawAdornment below, so no fill here.
      if (bBackground && !bExternal)
        AdornmentPainter.FillRectangle(ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);

      bool bHorizontal = IsHorizontal;
      bool bVertical = IsVertical;
      IAdornment adornment = paintInfo.adornment;
      // Paint can run before layout has measured, so stale extents and title sizes are refreshed
      // here too.
      if ((mm_State & SerialFlags.Seek) != 0)
        PrepareAdornments(adornment);
      if ((mm_State & SerialFlags.Write) != 0)
        CalculateBorders(paintInfo.gx);

      Size marginNear = new Size(0, 0), marginFar = new Size(0, 0);
      Rectangle rWithOffsets = paintInfo.r;
      if ((paintBar & Internal.PaintBar.Client) != 0 && mm_dockBorder == DockBorder.Internal)
        min_rWithBorders.DeflateRectangle(ref rWithOffsets);

      if ((mm_Flags & BarFlags.PlotAreaOnly) != 0 && m_Ambient != null)
      {
        m_Ambient.GetMargins(ref marginNear, ref marginFar);
        if (bHorizontal)
        {
          rWithOffsets.X += marginNear.Width;
          rWithOffsets.Width -= marginNear.Width + marginFar.Width;
        }
        else if (bVertical)
        {
          rWithOffsets.Y += marginNear.Height;
          rWithOffsets.Height -= marginNear.Height + marginFar.Height;
        }
      }

      // Space reserved for titles
      marginNear.Width = max_rWithBorders.left;
      marginNear.Height = max_rWithBorders.top;
      marginFar.Width = max_rWithBorders.right;
      marginFar.Height = max_rWithBorders.bottom;
      if (bExternal)
      {
        marginNear.Width += min_rWithBorders.left;
        marginNear.Height += min_rWithBorders.top;
        marginFar.Width += min_rWithBorders.right;
        marginFar.Height += min_rWithBorders.bottom;
      }

      if (bHorizontal)
      {
        rWithOffsets.X += marginNear.Width;
        rWithOffsets.Width -= marginNear.Width + marginFar.Width;
      }
      else if (bVertical)
      {
        rWithOffsets.Y += marginNear.Height;
        rWithOffsets.Height -= marginNear.Height + marginFar.Height;
      }

      // Compact bars shrink to their content size along the docking edge, placed by the subclass's
      // layout.
      if ((mm_Flags & BarFlags.Compact) != 0)
        PaintCompact(paintInfo.gx, mm_eDock, ref rWithOffsets);

      if (m_nExternalGap != 0)
      {
        // Calculate External gaps to the connected bars and apply
        int nExternalGap = ((IAmbientDisplay)m_Ambient).LogicalToPhysical(m_nExternalGap);
        // Example with a physical gap of 6: without an External border 6 is removed and the
        // content moves in 3, splitting the gap; with one, the whole 6 goes on the frame-edge side
        // (top for Top, none moved for Bottom).
        int nExternalOffset = bExternal ? nExternalGap : nExternalGap / 2;
        if (bHorizontal)
        {
          rWithOffsets.Height -= nExternalGap;
          if (!bExternal || mm_eDock == DockArea.Top)
            rWithOffsets.Y += nExternalOffset;
        }
        else if (bVertical)
        {
          rWithOffsets.Width -= nExternalGap;
          if (!bExternal || mm_eDock == DockArea.Left)
            rWithOffsets.X += nExternalOffset;
        }
      }

      // Hit testing uses the content area only, without title margins.
      mm_CompactRectangle = rWithOffsets;

      // Margins are added back so titles and the External border span the full width again.
      if (bHorizontal)
      {
        rWithOffsets.X -= marginNear.Width;
        rWithOffsets.Width += marginNear.Width + marginFar.Width;
      }
      else if (bVertical)
      {
        rWithOffsets.Y -= marginNear.Height;
        rWithOffsets.Height += marginNear.Height + marginFar.Height;
      }

      if (bExternal)
        DrawAdornment(paintBar, AdornmentItem.CompactExtents, ref rWithOffsets, ref paintInfo, bBackground);

      OnBarEvent(BarEvent.PrepareGraphics, paintInfo.gx);

      // Client passes are clipped to the bar's rectangle; the old clip is restored and both
      // regions are disposed after PaintClient.
      if ((paintBar & Internal.PaintBar.Client) != 0 && paintInfo.gx.Graphics != null)
      {
        regionOld = paintInfo.gx.Clip;
        regionClip = new Region(paintInfo.r);
        paintInfo.gx.Clip = regionClip;
      }

      // Paint titles, the area inside them is left to the client
      if (titleCollection != null)
      {
        // Titles take their margins from the rectangle, and what is inside becomes the client
        // area.
        Rectangle rClientItem = rWithOffsets;
        max_rWithBorders.DeflateRectangle(ref rClientItem);
        Rectangle[] titleRects = AdornmentPainter.LayoutTitles(ref rWithOffsets, ref rClientItem, 0);
        titleCollection.PaintTitles(new SeriesMarkPainter(paintInfo.gx), titleRects);
        rWithOffsets = rClientItem; // Update to new values
      }

      paintInfo.rClient = rWithOffsets;
      bool bResult = PaintClient(paintBar, ref paintInfo);

      if (regionClip != null)
      {
        paintInfo.gx.Clip = regionOld;
        if (regionOld != null)
          regionOld.Dispose();
        regionClip.Dispose();
      }

      if ((paintBar & Internal.PaintBar.PrintBar) != 0)
        paintInfo.r = rSaved;

      // Leave the remaining area for the next bar
      if (bHorizontal)
      {
        int nHeight = mm_rWithBorders.Height;
        if (mm_eDock == DockArea.Top)
          paintInfo.r.Y += nHeight;
        paintInfo.r.Height -= nHeight;
      }
      else if (bVertical)
      {
        int nWidth = mm_rWithBorders.Width;
        if (mm_eDock == DockArea.Left)
          paintInfo.r.X += nWidth;
        paintInfo.r.Width -= nWidth;
      }

      return bResult;
    }

    /// <summary>
    /// Narrows r along the docking edge to the subclass's content size, placed Near, Center or Far.
    /// Example: r.X 10, r.Right 110, size 40; Center moves X to 40, Far to 70, Near keeps 10. If
    /// the content does not fit, r is left as it was.
    /// </summary>
    private void PaintCompact(IGraphicsEx gx, DockArea dock, ref Rectangle r)
    {
      ContentLayout layout;
      Size size = GetCompactDisplaySizeAndLayout(gx, r, out layout);
      bool bHorizontal = AdornmentPainter.IsHorizontalDock(dock);
      int gap;
      int end;
      if (bHorizontal)
      {
        // In horizontal docks the width is at least the title minimum.
        gap = Math.Max(size.Width, m_nTitleMinSize);
        if (gap > r.Width)
          return;
        end = r.Right;
        r.Width = gap;
      }
      else
      {
        gap = size.Height;
        if (gap > r.Height)
          return;
        end = r.Bottom;
        r.Height = gap;
      }

      switch (layout)
      {
        case ContentLayout.Center:
          if (bHorizontal)
            r.X += (end - r.X - gap + 1) / 2;
          else
            r.Y += (end - r.Y - gap + 1) / 2;
          break;
        case ContentLayout.Far:
          if (bHorizontal)
            r.X = end - gap;
          else
            r.Y = end - gap;
          break;
      }
    }

    protected int IgnoreLayout { get => this.m_nIgnoreLayout; set => this.m_nIgnoreLayout = value; }
    protected Rectangle PaintRectangle { get => this.mm_CompactRectangle; }

    /// <summary>
    /// Sends Init with layout held back, so work done by the subclass does not start a frame
    /// relayout.
    /// </summary>
    void IDockableBar.AddToFrame(IFrame frame)
    {
      IgnoreLayout++;
      m_frame = frame;
      OnBarEvent(BarEvent.Init, null);
      IgnoreLayout--;
    }

    int IDockableBar.ExternalGap { get { return ExternalGap; } }
    IFrame IDockableBar.Frame { get { return m_frame; } }

    /// <summary>
    /// Exactly one of IsVertical and IsHorizontal holds for the four edges; for any other value
    /// both are false and the axis-specific steps are skipped.
    /// </summary>
    internal bool IsVertical { get { return mm_eDock == DockArea.Left || mm_eDock == DockArea.Right; } }
    internal bool IsHorizontal { get { return mm_eDock == DockArea.Top || mm_eDock == DockArea.Bottom; } }
    #region IRequiresFrameAmbient Members

    /// <summary>
    /// Assigning Visible to itself pushes the stored value to the host control and raises
    /// VisibleChanged now that an ambient exists.
    /// </summary>
    void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
    {
      m_Ambient = ambient;
      Visible = mm_bVisible;
      UpdateAmbient();
    }
    #endregion

    #region IAmbientDisplay Members

    Font IAmbientDisplay.AmbientFont
    {
      get
      {
        // Without an ambient the titles get a null font.
        if (m_Ambient != null)
          return m_Ambient.AmbientFont;
        return null;
      }
    }

    void IAmbientDisplay.Repaint()
    {
      Repaint();
    }

    Color IAmbientDisplay.GetElementColor ( ElementColor index ) { return m_Ambient.GetElementColor ( index ); }
    int IAmbientDisplay.LogicalToPhysical(int value) { return m_Ambient.LogicalToPhysical(value); }

    /// <summary>
    /// The bar shows no context menu for its children.
    /// </summary>
    void IAmbientDisplay.ShowContextMenu(Point pt, IUIObject obj, bool mouse) { }
    #endregion

    /// <summary>
    /// A change reported for the bar's titles remeasures them, schedules a best-size pass for
    /// auto-sized bars, asks for relayout and tells the subclass with ChangeClient. Every call ends
    /// in a repaint.
    /// </summary>
    void IFrameAmbient.UpdateMargin(RepaintFlags flags)
    {
      if ((flags & RepaintFlags.BarAll) != 0)
      {
        mm_State |= SerialFlags.Write;
        if (mm_bAutoSize)
          mm_State |= SerialFlags.Delete;
        RecalcFrameLayout(true);
        OnBarEvent(BarEvent.ChangeClient, true); // Inform bar
      }
      Repaint();
    }

    /// <summary>
    /// Children of the bar get zero margins.
    /// </summary>
    void IFrameAmbient.GetMargins(ref Size size, ref Size sizeBrowser)
    {
      sizeBrowser = size = new Size(0, 0);
    }

    bool IFrameAmbient.IsSerializing { get { return m_Ambient.IsSerializing; } }

    void IAmbientDisplay.RecalcLayout()
    {
      if (m_Ambient != null)
        ((IAmbientDisplay)m_Ambient).RecalcLayout();
    }

    /// <summary>
    /// Also the serialization default for Visible and the baseline for ShouldSerializeVisible.
    /// </summary>
    virtual protected bool DefaultVisible { get { return false; } }

    /// <summary>
    /// Default reports no content size and Near layout, so PaintCompact narrows a horizontal bar to
    /// the title minimum and a vertical bar to zero height.
    /// </summary>
    virtual protected Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
    {
      layout = ContentLayout.Near;
      return Size.Empty;
    }
  }
}
