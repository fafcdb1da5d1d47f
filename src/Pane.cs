/*
 * Holds one chart pane: a collection of Y axes, an optional title, a background adornment and a
 * back color, and works out where that pane sits inside the chart rectangle. Layout runs in a
 * fixed order. MeasureHeight stores the title band size in m_sizeTitle. ComputeOffsets then uses
 * that size and Proportion to set the pane's pixel offsets from both edges. GetInnerBounds,
 * PanelTitleRectangle and HitTest read those offsets. Painting draws the title and then delegates
 * axis drawing to the collection, and a hidden pane skips painting and reports empty bounds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Class <see cref="Pane"/> contains axes collection and its own title and background.
	/// Pane objects can be also serialized.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class Pane : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IUIObject, IDisposable
	{
        #region Magic numbers
        /// <summary>
        /// Gap that MeasureHeight adds when there is no title and no explicit separation, in
        /// vertical layout only.
        /// </summary>
        const int SIZE_SEPARATOR = 15;
        /// <summary>
        /// Added to a nonzero measured title height when Separation is automatic.
        /// </summary>
        const int MARGIN_TITLE = 4;
        const int MENU_PANE = 34;
        /// <summary>
        /// Bit tested in painter.m_wPaintBar; the background fill is drawn only when this bit is
        /// set.
        /// </summary>
        const int PAINTBAR_BACKGROUND = 2;
        #endregion

		#region Privates

		/// <summary>
		/// Null for panes built with the public constructors until SetAmbient runs; Repaint checks
		/// for null, but GetCommandMenu, BoundingRectangle and the Color command use it directly.
		/// </summary>
		IAmbient								m_ambient;
		/// <summary>
		/// Back color that can follow the ambient plot-area color or hold its own value; see
		/// ShouldSerializeBackColor.
		/// </summary>
		AmbientColor							m_ambientBackColor;
		/// <summary>
		/// Stays null until the Title getter, Serialize or a setter supplies one; the paint and
		/// hit-test paths check for null.
		/// </summary>
		Title									m_title;
		/// <summary>
		/// Pixel distance from the min and max edges of the chart rectangle, set by ComputeOffsets
		/// and zeroed by ResetOffsets.
		/// </summary>
		int										m_offsetFromMin;
		int										m_offsetFromMax;
		double									m_proportion = 1;
		/// <summary>
		/// Negative means the gap after the title is chosen automatically by MeasureHeight.
		/// </summary>
		int										m_separation = -1;
		/// <summary>
		/// Title band size from the last MeasureHeight call, or -1 before the first one.
		/// </summary>
		int										m_sizeTitle=-1;
		AxisYCollection							m_axes;
		IAdornment								m_background;
		/// <summary>
		/// -1 until the pane is given an index through the constructor, SetIndex or
		/// deserialization.
		/// </summary>
		int										m_index = -1;
	    bool	                                m_visible=true;

		#endregion Privates

		#region NonPublic

		#region Index & Initialization

		public Pane() : this(null)
		{
		}

		public Pane(int index) : this(null)
		{
			m_index = index;
		}

		/// <summary>
		/// Every constructor ends here, so the axes collection always exists and is owned by this
		/// pane.
		/// </summary>
		internal Pane(IAmbient ambient)
		{
			m_ambient=ambient;
			m_index = -1;
			m_separation = -1;
			m_proportion = 1;
			m_sizeTitle=-1;
			m_axes=new AxisYCollection(ambient, this);
			m_ambientBackColor=new AmbientColor(ElementColor.PlotAreaColor);
			m_visible=true;
		}

		internal int Index
		{
			get { return m_index; }
		}

		internal IAmbient Ambient
		{
			get { return m_ambient; }
		}

		#endregion Index & Initialization

		#region Explicit interface implementations

		#region IRequiresAmbient

		/// <summary>
		/// Passes the new ambient down to the axes and the title, and restores the title's default
		/// alignment to Near.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient=ambient;
			AmbientUtils.SetAmbient(m_axes, ambient);
			AmbientUtils.SetAmbient(m_title, ambient);
			if (m_title!=null)
				m_title.AlignmentDefault=StringAlignment.Near;
		}

		#endregion IRequiresAmbient

		#region IRequiresIndex

		void IRequiresIndex.SetIndex(int index)
		{
			m_index = index;
		}

		#endregion IRequiresIndex

		#region IDisposable

		void IDisposable.Dispose()
		{
			((IDisposable)m_axes).Dispose();
			if (m_title!=null)	((IDisposable)m_title).Dispose();
		}

		#endregion IDisposable

		#region IPersistable

		/// <summary>
		/// One method both reads and writes, depending on the archive. Colors and the background
		/// are stored only when the ColorsAndStyles flag is set, and the title only when the Titles
		/// flag is set.
		/// </summary>
		void IPersistable.Serialize(bool bSerializing, IPersistBase archive)
		{
			FileContents fileContents=(FileContents)archive.FileContents;
			archive.Serialize("Index", ref m_index, 0);
			archive.Serialize("Proportion", ref m_proportion, 1d);
			archive.Serialize("Separation", ref m_separation, -1);
			if ((fileContents & FileContents.ColorsAndStyles)!=0)
			{
				m_ambientBackColor.Serialize("BackColor", archive);
				m_background=(IAdornment)archive.Serialize("InsideBackground", m_background, null, ObjFlags.Ambient);
			}
			// Axes are stored as a read-only ambient object, and the field is reassigned from the
			// archive's result.
			m_axes=(AxisYCollection)archive.Serialize("Axes", m_axes, "AxisYCollection", ObjFlags.ReadOnly|ObjFlags.Ambient);
			if ((fileContents & FileContents.Titles)!=0)
				m_title=(Title)archive.Serialize("Title", m_title, "Title", ObjFlags.None);
			archive.Serialize("Visible", ref m_visible, true);
		}

		#endregion IPersistable

		#endregion Explicit interface implementations

		#region IDisposable and IUIObject interface implementations

		#region IUIObject

		/// <summary>
		/// EditTitle is enabled only when the scale info allows title changes and the title is
		/// either absent or not rich text.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			ICommand commandEditTitle=m_ambient.GetCommand(CommandId.EditTitle);
			commandEditTitle.Enabled=
				m_ambient.ScaleInfo.IsChangeAllowed(AllowChanges.Titles) && (m_title==null || m_title.RichText==false);

			return MENU_PANE;
		}

		/// <summary>
		/// EditTitle stops further handling. Color picks one of three targets. Any other command
		/// sets e.bContinue so that other handlers can process it.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool addContinue)
		{
			switch ((CommandId)e.nID)
			{
				case CommandId.EditTitle:
					addContinue = false;
					// Reading Title creates the title if it is missing, so editing always has an
					// object to work on.
					this.Title.BeginEdit();
					break;
				case CommandId.Color:
					Color cBefore=this.BackColor;
					Color cPalette=m_ambient.GetPaletteColor(e.nID2);
					// When the pane is fully transparent, the palette color goes to the chart's
					// BackColor instead of the pane.
					if (cBefore.A==0)
					{
						((Chart)m_ambient).BackColor=cPalette;
					}
					else if (m_ambientBackColor.IsFromAmbient)
					{
						Chart chart=(Chart)m_ambient;
						Color cPlotArea=chart.PlotAreaColor;
						chart.PlotAreaColor=AdornmentPainter.ApplyAlpha(cPlotArea.A, m_ambient.GetPaletteColor(e.nID2));
					}
					else
					{
						// When the pane has its own color, only the RGB comes from the palette and
						// the alpha is taken from the stored color.
						Color cOwn=m_ambientBackColor.Get(null);
						Color cAfter=AdornmentPainter.ApplyAlpha(cOwn.A, cPalette);
						this.BackColor=cAfter;
					}
					break;
				default:
					e.bContinue=true;
					break;
			}
		}

		/// <summary>
		/// Name returns the title text, or an empty string when there is no title. Id returns, for
		/// example, "B,2" for index 2.
		/// </summary>
		string IUIObject.GetString(UIString type)
		{
			switch (type)
			{
				case UIString.Name:
					if (m_title!=null) 
						return m_title.Text;
					break;
				case UIString.Id:
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'B', m_index);
			}
			return string.Empty;
		}

		object IUIObject.GetValue(UIValue type)
		{
			switch (type)
			{
				case UIValue.BackColor:
					return this.BackColor;
				default:
					return null;
			}
		}

		/// <summary>
		/// This pane never claims mouse tracking.
		/// </summary>
		bool IUIObject.MouseTrack(int X, int Y)
		{
			return false;
		}

		#endregion IUIObject

		#region IHitTestElement

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.Pane;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}

		#endregion IHitTestElement

		#endregion IDisposable and IUIObject interface implementations

		#region Root

		/// <summary>
		/// With no flags given, BackgroundInfo is used. Both overloads do nothing while there is no
		/// ambient.
		/// </summary>
		void Repaint()
		{
			if (m_ambient!=null)
				m_ambient.Repaint(RepaintFlags.BackgroundInfo);
		}

		void Repaint(RepaintFlags flags)
		{
			if (m_ambient!=null)
				m_ambient.Repaint(flags);
		}

		#endregion Root

		#region Layout

		#region Internal

		/// <summary>
		/// Example: a title measuring 20 with Separation -1 gives 24, and with Separation 5 gives
		/// 25. With no title, the result is 15 in vertical layout and 0 in horizontal layout.
		/// </summary>
		internal int MeasureHeight(IGraphicsEx gx, bool isHorizontal)
		{
			int nTitleHeight=0;
			if (m_title!=null)
				nTitleHeight = m_title.MeasureHeight(gx);

			if (m_separation>=0)
				nTitleHeight+=m_separation;
			else if (nTitleHeight>0)
				nTitleHeight+=MARGIN_TITLE;
			else
				nTitleHeight+=(isHorizontal ? 0 : SIZE_SEPARATOR);

			// Cached for ComputeOffsets and PanelTitleRectangle, so this must run before them.
			m_sizeTitle=nTitleHeight;
			return m_sizeTitle;
		}

		internal void PaintAxes(ScaleInfoBase scaleInfo, IGraphicsEx gx, RepaintFlags flags, ref Rectangle rc)
		{
			if (!m_visible)		return;
			m_axes.PaintAxes(scaleInfo, gx, flags, ref rc);
		}

		internal void PaintAllAxes(ScaleInfoBase scaleInfo, IGraphicsEx gx, int nOffsetX, int nOffsetY)
		{
			if (!m_visible)		return;
			foreach (Axis axisY in m_axes)
				axisY.LayoutAxis(scaleInfo, gx, nOffsetX, nOffsetY, m_offsetFromMin, m_offsetFromMax);
		}

		/// <summary>
		/// The title is drawn before the axes when the Before flag is set. A hidden pane reports
		/// None so that nothing is drawn for it.
		/// </summary>
		internal AxisPaint ResolveAxisPaint(SeriesMarkPainter painter, Rectangle [] rcAxesY, AxisPaint flagsAxes)
		{
			if (!m_visible)		return AxisPaint.None;
			if ((flagsAxes & AxisPaint.Before) != 0)
				PaintAxisSeparator(painter);
			flagsAxes = m_axes.GetAxisPaint(painter, rcAxesY, flagsAxes);
			return flagsAxes;
		}

		/// <summary>
		/// A 3D view gets the wall and floor cuboids, and a 2D view gets the flat fill and frame.
		/// Axes are initialized only when painting inside the margins.
		/// </summary>
		internal void PaintBackground(SeriesMarkPainter painter, IAdornment background, bool bInsideMargins)
		{
			if (!m_visible)		return;
			PaintMarkBase paintMark=(PaintMarkBase)painter;
			if (paintMark.IsFlag(AttributesFlags.Show3D))
				PaintBorder3D(paintMark);
			else
				PaintBorderDirect(paintMark, background);
			if (bInsideMargins)
				((AxisCollection)m_axes).InitializeAxes(painter);
		}
		#endregion Internal
		#region Private
		/// <summary>
		/// Fills the inner bounds, then draws the frame according to the axes style.
		/// </summary>
		private void PaintBorderDirect(PaintMarkBase painter, IAdornment background)
		{
			Color cr;
			bool hasBackground;
			Rectangle rc;
			bool bAxisYR, bAxisYL, bAxisXB, bAxisXT;
			UsedMargins marginBottom, marginTop, marginLeft, marginRight;
			Color cBack;
			Axis axisY, axisX;

			if (painter.IsStyle(ChartStyles.Monochrome))
				cBack=Color.Transparent;
			else
				cBack=BackColor;

			// The pane's own Background adornment overrides the one passed in.
			if (Background!=null)
				background=m_background;

			hasBackground=(cBack!=Color.Transparent) || background!=null;
			rc=GetInnerBounds(painter.m_scaleInfo);
			if (hasBackground && ((int)painter.m_wPaintBar & PAINTBAR_BACKGROUND)!=0)
			{
				// CurrentObject names this pane as the owner of whatever is drawn, and it is
				// cleared right after the fill.
				painter.m_gx.CurrentObject=this;
				AdornmentPainter.PaintBackground(painter.m_gx, ref rc, background, cBack);
				painter.m_gx.CurrentObject=null;
			}

			// Frame3D in color draws a sunken edge and returns. Monochrome Frame3D falls through
			// to the same line drawing as FlatFrame. Math continues. Any other style stops after
			// the fill.
			switch (painter.m_axesStyle)
			{
				case AxesStyle.Frame3D:
					if (!painter.IsStyle(ChartStyles.Monochrome))
					{
						// The rectangle is widened by one pixel so that the edge covers the right
						// and bottom sides.
						rc.Width+=1;
						rc.Height+=1;
						Color cFrame=BackColor;
						// A transparent pane frames itself with the chart's Background element
						// color.
						if (cFrame.A==0)
							cFrame=((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Background);
						SimpleBorderCore.DrawEdge(painter.m_gx, ref rc, BorderCoreType.Sunken, BorderCoreFlag.Rect, cFrame, false);
						return;
					}
					break;
				case AxesStyle.Math:
				case AxesStyle.FlatFrame:
					break;
				default:
					return;
			}

			// FlatFrame draws all four sides. Math draws only the sides whose margins are used.
			if (painter.m_axesStyle!=AxesStyle.Math)
			{
				bAxisYL=bAxisYR=bAxisXT=bAxisXB=true;
			}
			else
			{
				// In horizontal layout the Y axis runs along the bottom and top margins, so the
				// margin bits are swapped.
				if (painter.m_scaleInfo.m_bHorizontal)
				{
					marginLeft=UsedMargins.Bottom;
					marginRight=UsedMargins.Top;
					marginBottom=UsedMargins.Left;
					marginTop=UsedMargins.Right;
				}
				else
				{
					marginLeft=UsedMargins.Left;
					marginRight=UsedMargins.Right;
					marginBottom=UsedMargins.Bottom;
					marginTop=UsedMargins.Top;
				}
				bAxisYL=(0 != (painter.m_scaleInfo.m_usedMargins&marginLeft));
				bAxisYR=(0 != (painter.m_scaleInfo.m_usedMargins&marginRight));
				bAxisXB=(0 != (painter.m_scaleInfo.m_usedMargins&marginBottom));
				bAxisXT=(0 != (painter.m_scaleInfo.m_usedMargins&marginTop));
			}

			// Monochrome forces black pens. Otherwise Color.Empty is passed to the axis line's
			// CreatePen.
			if (painter.IsStyle(ChartStyles.Monochrome))
				cr=Color.Black;
			else
				cr=Color.Empty;

			axisY=painter.m_axisY;
			using (Pen penAxisY=axisY.Line.CreatePen(cr))
			{
				if (bAxisYL)
				{
					// Inverted only swaps a line's start and end points; the segment stays the
					// same.
					if ((axisY.Style & AxisStyles.Inverted) != 0)
						painter.m_gx.DrawLine(penAxisY, rc.Left, rc.Top, rc.Left, rc.Bottom);
					else
						painter.m_gx.DrawLine(penAxisY, rc.Left, rc.Bottom, rc.Left, rc.Top);
				}
				if (bAxisYR)
				{
					if ((axisY.Style & AxisStyles.Inverted) != 0)
						painter.m_gx.DrawLine(penAxisY, rc.Right, rc.Top, rc.Right, rc.Bottom);
					else
						painter.m_gx.DrawLine(penAxisY, rc.Right, rc.Bottom, rc.Right, rc.Top);
				}
			}

			axisX=painter.m_axisX;
			using (Pen penAxisX=axisX.Line.CreatePen(cr))
			{
				if (bAxisXT)
				{
					if ((axisX.Style & AxisStyles.Inverted) != 0)
						painter.m_gx.DrawLine(penAxisX, rc.Right, rc.Top, rc.Left, rc.Top);
					else
						painter.m_gx.DrawLine(penAxisX, rc.Left, rc.Top, rc.Right, rc.Top);
				}
				if (bAxisXB)
				{
					if ((axisX.Style & AxisStyles.Inverted) != 0)
						painter.m_gx.DrawLine(penAxisX, rc.Right, rc.Bottom, rc.Left, rc.Bottom);
					else
						painter.m_gx.DrawLine(penAxisX, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
				}
			}
		}

		/// <summary>
		/// Frame styles draw a side wall, a back wall and an optional floor as cuboids. Math draws
		/// three axis lines in 3D instead.
		/// </summary>
		private void PaintBorder3D(PaintMarkBase painter)
		{
			ScaleInfoBase scaleInfo=painter.m_scaleInfo;
			bool hasFloor=scaleInfo.HasFloor;

			Color cr;
			if (painter.IsStyle(ChartStyles.Monochrome))
				cr=Color.Transparent;
			else
				cr=BackColor;	
			Color cBack=cr;
			// Wall thickness is converted from logical units to physical pixels.
			int pixelsWall=painter.m_scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			Rectangle rc=GetInnerBounds(scaleInfo);
			painter.m_gx.CurrentObject=null;

			if (painter.m_axesStyle==AxesStyle.Frame3D || painter.m_axesStyle==AxesStyle.FlatFrame)
			{
				if (!painter.IsStyle(ChartStyles.Monochrome) && cBack.A==0)
					cBack=((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Background);
				bool dispose;
				Pen pen=painter.CreateBorderPen(cBack, BorderEffect.Opposite, out dispose);
				SolidBrush wallBrush=new SolidBrush(cBack);
				painter.m_engine3D.SelectColor(painter.m_gx, wallBrush, cBack, BorderEffect.None);
				bool hasScroll=scaleInfo.IsStyle(ChartStyles.ScrollBars) && scaleInfo.IsStyle(ChartStyles.AllowScroll);
				// When scrolling is active and the axis auto-scrolls, the wall is at least 8
				// pixels thick. For example, a wall of 3 becomes 8, and a wall of 12 stays 12.
				int marginHorizontal=(hasScroll && painter.m_axisY.AutoScroll) ? Math.Max(pixelsWall, 8) : pixelsWall;
				int marginVertical=(hasScroll && painter.m_axisX.AutoScroll) ? Math.Max(pixelsWall, 8) : pixelsWall;
				painter.m_gx.CurrentObject=this;
				Point3D p3a=new Point3D(), p3b=new Point3D();
				// The side wall starts at m_xWall and grows by marginHorizontal in the direction
				// given by m_x3DSig.
				p3a.x=scaleInfo.m_xWall;
				p3b.x=scaleInfo.m_xWall+marginHorizontal*scaleInfo.m_x3DSig;
				p3a.y=rc.Y;
				p3b.y=rc.Bottom+(hasFloor ? marginVertical:0);
				// The sign of m_zSig decides which end of the depth range gets the extra wall
				// thickness.
				p3a.z=scaleInfo.m_zSig>0 
					? 0 
					: -pixelsWall;
				p3b.z=scaleInfo.m_zSig>0 
					? scaleInfo.m_zMax+pixelsWall
					: scaleInfo.m_zMax;
				painter.m_engine3D.Cuboid(painter.m_gx,
					p3a, p3b, wallBrush, pen,
					null, Face.All, Flag3D.None);
				// The back wall spans the inner width at m_zWall, and it reuses the y range set
				// for the side wall.
				p3a.x=rc.Left;
				p3b.x=rc.Right;
				p3a.z=scaleInfo.m_zWall;
				p3b.z=scaleInfo.m_zWall+pixelsWall*scaleInfo.m_zSig;
				painter.m_engine3D.Cuboid(painter.m_gx, 
					p3a, p3b, wallBrush, pen,
					null, Face.All, Flag3D.None);
				// The floor lies below rc.Bottom, is marginVertical pixels tall and spans the full
				// depth from 0 to m_zMax.
				if (hasFloor)
				{
					p3a.x=rc.Left;
					p3b.x=rc.Right;
					p3a.y=rc.Bottom;
					p3b.y=rc.Bottom+marginVertical;
					p3a.z=0;
					p3b.z=scaleInfo.m_zMax;
					painter.m_engine3D.Cuboid(painter.m_gx, 
						p3a, p3b, wallBrush, pen,
						null, Face.All, Flag3D.None);
				}
				// The brush is always disposed. The pen is disposed only when CreateBorderPen
				// reports that the caller owns it.
				wallBrush.Dispose();
				if (dispose)
					pen.Dispose();
				painter.m_gx.CurrentObject=null;
			}
			else if (painter.m_axesStyle==AxesStyle.Math)
			{
				// Draws a vertical wall line, a bottom line extended by one pixel, and a depth
				// line at the wall.
				Color pixelColor= painter.IsStyle(ChartStyles.Monochrome)?
					Color.Black : 
					Color.Empty;
				using (Pen pen=painter.m_axisY.Line.CreatePen(pixelColor))
					painter.m_engine3D.DrawLine(painter.m_gx, pen, scaleInfo.m_xWall, rc.Y-1, 0, scaleInfo.m_xWall, rc.Bottom, 0);
				using (Pen pen=painter.m_axisX.Line.CreatePen(pixelColor))
				{
					painter.m_engine3D.DrawLine(painter.m_gx, pen, rc.Left, rc.Bottom, 0, rc.Right+1, rc.Bottom, 0);
					painter.m_engine3D.DrawLine(painter.m_gx, pen, scaleInfo.m_xWall, rc.Bottom, 0, scaleInfo.m_xWall, rc.Bottom, scaleInfo.m_zMax);
				}
			}
		}

		/// <summary>
		/// Draws the title in its band. The highlight state stays Never unless highlight mode is
		/// on.
		/// </summary>
		private void PaintAxisSeparator(SeriesMarkPainter painter)
		{
			Rectangle rc;
			HighlightState hls;

			ScaleInfoBase scaleInfo=painter.m_scaleInfo;
			if (HasPanelTitle(painter))	
			{
				rc=PanelTitleRectangle(scaleInfo);
				hls=HighlightState.Never;
				if (painter.m_modeHighlight!=0)
					hls=painter.m_highlightManager.Resolver.GetState(HighlightType.Pane, this);
				m_title.DrawElement(painter, null, ref rc, true, hls);
			}
		}
        #endregion Private	
		#endregion Layout

		#region HitTest

		/// <summary>
		/// Hit test on pane
		/// </summary>
		internal IUIObject HitTest(SeriesMarkPainter painter, Rectangle[] rectangles, int x, int y, bool alsoBorder)
		{
			// Axes are tested first, then the inner area (only when alsoBorder is false), then the
			// title band. Null means nothing was hit.
			IUIObject hit=m_axes.HitTestAxis(painter, rectangles, x, y, alsoBorder);
			if (hit!=null)
				return hit;
			if (!alsoBorder)
			{
				Rectangle rc=GetInnerBounds(painter.m_scaleInfo);
				if (rc.Contains(x, y))
					return this;
			}
			if (HasPanelTitle(painter) && PanelTitleRectangle(painter.m_scaleInfo).Contains(x, y))
				return m_title;

			return null;
		}
        #endregion HitTest

		#region BoundingRectangle
		/// <summary>
		/// Example, vertical layout: a chart rectangle with Y 10 and height 200, offsetFromMin 50
		/// and offsetFromMax 30 gives Y 40 and height 120. The max offset applies at the top.
		/// </summary>
		internal Rectangle GetInnerBounds(ScaleInfoBase scaleInfo)
		{
			// If has been removed from the Panes collection
			if (!m_visible)
				return Rectangle.Empty;

			Rectangle rcPosition=scaleInfo.m_bHorizontal 
				? new Rectangle(scaleInfo.m_rcChart.X+m_offsetFromMin, scaleInfo.m_rcChart.Y, scaleInfo.m_rcChart.Width-(m_offsetFromMin+m_offsetFromMax), scaleInfo.m_rcChart.Height)
				: new Rectangle(scaleInfo.m_rcChart.X, scaleInfo.m_rcChart.Y+m_offsetFromMax,scaleInfo.m_rcChart.Width, scaleInfo.m_rcChart.Height-(m_offsetFromMin+m_offsetFromMax));
			return rcPosition;
		}
        #endregion BoundingRectangle

		#region PanelTitleRectangle
		/// <summary>
		/// The band is shifted by m_zDesp. Continuing the GetInnerBounds example with sizeTitle 24
		/// and m_zDesp 0, the band gets Y 17 and height 24, so it sits just above the inner top at
		/// 40.
		/// </summary>
		private Rectangle PanelTitleRectangle(ScaleInfoBase scaleInfo)
		{
			Rectangle rect=scaleInfo.m_rcChart;
			rect.Y-=scaleInfo.m_zDesp;
			rect.X+=scaleInfo.m_zDesp;
			int sizeTitle=m_sizeTitle;

			if (scaleInfo.m_bHorizontal)
			{
				// In horizontal layout the band is a column of width sizeTitle, placed at the
				// max-offset edge.
				rect.X=rect.Right-m_offsetFromMax-1;
				rect.Width=sizeTitle;
			}
			else
			{
				rect.Y+=m_offsetFromMax-sizeTitle+1;
				rect.Height=sizeTitle;
			}

			return rect;
		}
        #endregion PanelTitleRectangle

		#region PanelTitlePlacement

		/// <summary>
		/// A title exists but is not drawn or hit-tested in a rotated view.
		/// </summary>
		private bool HasPanelTitle(PaintMarkBase painter)
		{
			return m_title!=null && !painter.m_rotatedView;
		}

		#endregion PanelTitlePlacement	

		#region Position

		/// <summary>
		/// The title docks to the left in horizontal layout and to the top otherwise.
		/// </summary>
		internal void UpdateTitleDock(ScaleInfoBase scaleInfo)
		{
			if (m_title!=null)
				m_title.Dock=scaleInfo.m_bHorizontal?DockArea.Left:DockArea.Top;
		}

		/// <summary>
		/// The running offsets are passed by reference, so the caller sees them shifted by this
		/// pane's title size. Example: size 400, total 1, remaining 2, Proportion 1, incoming
		/// offsets 0 and sizeTitle 24. The ref values become 24 and -24, m_offsetFromMin becomes
		/// -24 and m_offsetFromMax becomes 224. The int casts truncate toward zero.
		/// </summary>
		internal void ComputeOffsets(int size, double total, double remaining, ref int offsetFromMin, ref int offsetFromMax)
		{
			offsetFromMin += m_sizeTitle;
			offsetFromMax -= m_sizeTitle;

			m_offsetFromMin = (int)((total - m_proportion) * size / remaining + offsetFromMax);
			m_offsetFromMax = (int)((remaining - total) * size / remaining + offsetFromMin);
		}

		internal int OffsetFromMin => m_offsetFromMin;

		internal int OffsetFromMax => m_offsetFromMax;
        
		/// <summary>
		/// Zeroes both offsets, which makes GetInnerBounds return the whole chart rectangle for a
		/// visible pane.
		/// </summary>
		internal void ResetOffsets()
		{
			m_offsetFromMin=m_offsetFromMax=0;
		}
        #endregion Position

		#endregion NonPublic
	
		#region Public

		#region Properties

		#region Layout

		/// <summary>
		/// Gets or sets a value that indicates whether a <see cref="Pane"/> is displayed.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true), EldevexDescription("Pane.Visible")]
		public bool Visible
		{ 
			get
			{ 
				return m_visible; 
			}
			// LayoutInfo is used because showing or hiding a pane changes the layout of the other
			// panes.
			set
			{
				m_visible=value;
				this.Repaint(RepaintFlags.LayoutInfo);
			}
		}

		/// <summary>
		/// Represents the <see cref="AxisY"/> collection. This collection, and the title, 
		/// are what defines a <see cref="Pane"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)][Browsable(false)]
		public AxisYCollection Axes { get { return m_axes; } }

		/// <summary>
		/// Gets the first <see cref="AxisY"/> element in the <see cref="AxisY"/> collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("Pane.AxisY")]
		public AxisY AxisY
		{
			// Returns the first entry of the axes collection.
			get { return m_axes[0]; }
		}

		/// <summary>
		/// Gets or sets a value that indicates how much space the parent <see cref="Chart"/> control's area assigns 
		/// to the tools or panes that have previously specified the amount of space needed.
		/// </summary>
		[EldevexDescription("Pane.Proportion"), NotifyParentProperty(true), DefaultValue(1d)]
		public double Proportion
		{
			get
			{
				return m_proportion;
			}
			// Changing the share triggers a panes relayout through PanesInfo.
			set
			{
				m_proportion=value;
				this.Repaint(RepaintFlags.PanesInfo);
			}
		}
		/// <summary>
		/// Gets or sets a value that indicates the separation between the border and the graph. A negative value means it is
		/// calculated automatically.
		/// </summary>
		[DefaultValue(-1)]
		[EldevexDescription("Pane.Separation"), NotifyParentProperty(true)]
		public int Separation
		{
			get
			{
				return m_separation;
			}
			set
			{
				m_separation=value;
				this.Repaint(RepaintFlags.PanesInfo);
			}
		}
		#endregion Layout

		#region Title & Adornment

		/// <summary>
		/// Gets or sets a value that indicates the chart graphic title.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[EldevexDescription("Pane.Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public Title Title
		{
			// Reading this property creates a title, which makes ShouldSerializeTitle true and
			// makes the title band drawable.
			get
			{
				if (m_title==null)
				{
					m_title=new Title();
					m_title.AlignmentDefault =	m_title.Alignment = StringAlignment.Near;
					AmbientUtils.SetAmbient(m_title, m_ambient);
				}
				return m_title;
			}
			set
			{
				m_title=value;
				this.Repaint(RepaintFlags.PanesInfo);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the background adornment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)][Browsable(false)]
		public IAdornment Background
		{
			get { return m_background; }
			// The host is the ambient only when the ambient implements IAdornmentHost; otherwise
			// it is null.
			set
			{
				m_background=value;
				if (m_background!=null)
					m_background.Host=Ambient as IAdornmentHost;
				this.Repaint();
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the background color.
		/// </summary>
		[EldevexDescription("Pane.BackColor")]
		public Color BackColor
		{
			// The ambient is passed in so that an inherited color can be resolved from it.
			get { return m_ambientBackColor.Get(m_ambient); }
			set 
			{ 
				m_ambientBackColor.Set(value);
				this.Repaint();
			}
		}

		/// <summary>
		/// Get the pane area based on the amount of rotation, pane size, chart size, ...
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BoundingRectangle
		{
			// Refreshes the scale info before measuring, so the ambient must already be set.
			get
			{
				m_ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return GetInnerBounds(m_ambient.ScaleInfo);
			}
		}

		#endregion Title & Adornment

		#endregion Properties

		#region Methods

		#region Serialization
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// Only a color of the pane's own is persisted.
			return !m_ambientBackColor.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor()
		{
			// Stores Color.Empty. Unlike the BackColor setter, this does not repaint.
			m_ambientBackColor.Set(Color.Empty);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitle()
		{
			return m_title != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAxisY()
		{
			// AxisY is persisted only for panes after the first one, so index 0 and -1 are
			// skipped.
			return m_index>0;
		}
		#endregion Serialization

		#region Override
		public override string ToString()
		{
			// The display number is one-based, so index 0 gives "Pane #1" and an unindexed pane
			// gives "Pane #0".
			return "Pane #" + (m_index + 1).ToString(CultureInfo.InvariantCulture);
		}
		#endregion Override

		#endregion Methods

		#endregion Public
	}
}
