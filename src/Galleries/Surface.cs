/*
 * Draws a chart surface from a grid of values, with series on one axis and points on the other.
 * The cell between two neighbouring points of two neighbouring series is cut into horizontal value
 * bands, and each band is filled with its own color. The interface Paint handles one point of one
 * series per call. It keeps the last screen position of every series and passes four corners to
 * the private Paint, which loops over the bands. ScaleLineDifference sets the band height for both
 * painting and the legend, where each item labels one band as "low - high".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Text;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Surface: IGalleryType,IRequiresAmbient,IPersistable,ILegendItemCollection
	{
		#region local data
		private IAmbient ambient;
		/// <summary>
		/// Last screen X and Y for each series index, with seriesCount+1 slots; a Y of -1 marks a
		/// point that was not painted.
		/// </summary>
		private Point[] m_screenOld;
		/// <summary>
		/// Y that the previous call read from its own series slot before overwriting it, passed on
		/// as behindLastY.
		/// </summary>
		private int m_previousY;
		private ColorBlender m_colorBlender;
		/// <summary>
		/// Number of value bands, set on the first paint call as ceil((maxY-minY)/band height); a
		/// range of 0..95 with band height 10 gives 10.
		/// </summary>
		private int m_heightpix;
		/// <summary>
		/// Clone of the border pen, used for grid or contour lines; null when neither is shown, and
		/// disposed by Reset.
		/// </summary>
		private Pen m_penPresent;
		private string m_galleryString;
		/// <summary>
		/// Band height: a positive value is a user Step, while zero or a negative value means
		/// automatic, and ScaleLineDifference stores the automatic value negated.
		/// </summary>
		private double m_stepWidth;
		private Color[] m_colors;
		private bool m_showContourLines;
		private bool m_showGridLines;

		#endregion
		#region constructor
		public Surface()
		{
		}
		#endregion
		#region IRequiresAmbient Members
		void IRequiresAmbient.SetAmbient(IAmbient ambientObject)
		{
			ambient = ambientObject;
		}
		#endregion
		#region IPersitable
		/// <summary>
		/// Persists the two line flags and Colors; Step is not written here.
		/// </summary>
		void IPersistable.Serialize(bool saving,IPersistBase persist)
		{
			persist.Serialize("ShowContourLines",ref m_showContourLines,false);
			persist.Serialize("ShowGridLines",ref m_showGridLines,false);
			m_colors = (Color[])persist.Serialize("Colors",m_colors,null,ObjFlags.BrushArray|ObjFlags.PenArray);
		}
		#endregion
		#region IGalleryType Members
		void IGalleryType.Reset()
		{
			if(m_penPresent != null) {
				m_penPresent.Dispose();
				m_penPresent = null;
			}
			
		}

		int IGalleryType.GetNumSeries(int galleryIndex)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int galleryIndex)
		{
			// Index 10 is the only index that allows 3D; every other index also gets No3D.
			return galleryIndex == 10?
				GalleryProp.MustCluster|GalleryProp.NoDetect|
				GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|
				GalleryProp.NoMulti|
				GalleryProp.NoClip|GalleryProp.ConnectedZAxis|GalleryProp.CustomLegend:
				GalleryProp.MustCluster|GalleryProp.NoDetect|
				GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|
				GalleryProp.No3D|GalleryProp.NoMulti|GalleryProp.NoClip|GalleryProp.ConnectedZAxis|GalleryProp.CustomLegend;
			
		}

		object IGalleryType.GetAttr(int galleryIndex,GalleryAttribute attribute,object value,PaintMarkBase paintInfo)
		{
			switch(attribute) {
				case GalleryAttribute.DesignObject:
					return new SurfaceDesign();
				case GalleryAttribute.DesignString:
					// Kept as the display name that ToString returns.
					m_galleryString = value as String;
					break;
			}
			return null;
		}

		void IGalleryType.Paint(int galleryIndex,PaintMarkBase paintInfo,out int stepCount,out int flags)
		{
			// The slot array is rebuilt only when the series count changes, and the band count is
			// fixed here for the whole pass.
			if(paintInfo.m_bFirst) {
				if(m_screenOld == null) {
					m_screenOld = new Point[paintInfo.m_scaleInfo.m_seriesCount+1];
				}
				else  if(m_screenOld.Length != paintInfo.m_scaleInfo.m_seriesCount+1) {
					m_screenOld = new Point[paintInfo.m_scaleInfo.m_seriesCount+1];
				}
				double lineDiff = ScaleLineDifference(paintInfo.m_axisY,paintInfo.m_minY,paintInfo.m_maxY);
				m_heightpix = (int)Math.Abs(Math.Ceiling((paintInfo.m_maxY-paintInfo.m_minY)/lineDiff));
			}
			// At the start of a pass, band colors and the line pen are prepared once, before any
			// cell is drawn.
			if(paintInfo.m_currentSeries == 0 && paintInfo.m_currentPoint == paintInfo.m_firstPoint) {
				InitColors(paintInfo.m_attributesThis.color,paintInfo.m_attributesThis.alternateColor,m_heightpix);
				if(m_showGridLines || m_showContourLines) {
					m_penPresent = (Pen)paintInfo.m_penBorder.Clone();
				}
				else {
					m_penPresent = null;
				}
			}
			int markerX,valueY;
			markerX = paintInfo.m_p3DMarker.x;
			// A -1 Y makes the private Paint skip every cell that touches this point.
			valueY = paintInfo.m_bPaint ? paintInfo.m_xyValue : -1;
			// A cell needs an earlier point and an adjacent series, so the first series and the
			// first point only record their positions.
			if(paintInfo.m_bPaint && paintInfo.m_currentSeries != paintInfo.m_firstSeries && paintInfo.m_currentPoint != paintInfo.m_firstPoint) {
				int seriesDir = (paintInfo.m_lastSeries < paintInfo.m_firstSeries) ? -1 : 1;
				// The adjacent series is one step back in drawing order; when series run from 3
				// down to 0, seriesDir is -1, so series 2 pairs with slot 3.
				Paint(paintInfo,markerX,m_screenOld[paintInfo.m_currentSeries].X,valueY,m_screenOld[paintInfo.m_currentSeries].Y,m_previousY,m_screenOld[paintInfo.m_currentSeries-seriesDir].Y);
			}
			// The old Y must be saved before the slot is overwritten, because the next call uses
			// it as its behind-last corner.
			m_previousY = m_screenOld[paintInfo.m_currentSeries].Y;
			m_screenOld[paintInfo.m_currentSeries].X = markerX;
			m_screenOld[paintInfo.m_currentSeries].Y = valueY;
			stepCount = 1;
			flags = 0;
			// After the last point of the last series, the cloned pen is released.
			if(paintInfo.m_currentSeries == paintInfo.m_lastSeries && paintInfo.m_currentPoint == paintInfo.m_lastPoint) {
				((IGalleryType)this).Reset();
			}
		}
		#region Paint(PaintMarkBase,int,int,int,int,int,int) 
		/// <summary>
		/// Builds the quadrilateral from the previous and current X, with the front edge at this
		/// series' depth and the rear edge at the adjacent one. It clips the quad to each value
		/// band in turn and fills each band. Nothing is drawn if any corner is unpainted (-1).
		/// </summary>
		private void Paint(PaintMarkBase info, int X, int lastX, int Y, int lastY, int behindLastY, int behindY) {
			int iDir,iDim;
			IEngine3D owner;
			Point3D[] lowerCube,upperCube;
			int frontUpper,frontLower,rearLower;
			bool bSquaredMesh;
			Axis axisY;

			double minDim, maxDim, lineValue;
			double lineDiff;
			int lineDiffPix;

			Pen penPart;
			Pen penArea;
			if (Y == -1 || lastY == -1 || behindLastY == -1 || behindY == -1)
				return;
			owner = info.m_engine3D;
			lowerCube = new Point3D[4];
			upperCube = new Point3D[8];
			iDir = 1;
			if (info.m_lastSeries < info.m_firstSeries)	iDir = -1;
			// Front depth moves by a share of zDist for each series index, e.g. zDist 60, 4
			// series, series 2 gives marker z + 30.
			iDim = info.m_p3DMarker.z + ChartHelpers.MulDiv(info.m_zDist, info.m_currentSeries, info.m_scaleInfo.m_seriesCount);
			// The rear edge sits one series step plus one pixel behind the front, in the direction
			// the series run.
			rearLower = iDim - iDir * (info.m_zDist + info.m_zDist / info.m_scaleInfo.m_seriesCount + 1);
			lowerCube[0].x = lastX;
			lowerCube[0].y = lastY;
			lowerCube[0].z = iDim;
			lowerCube[1].x = lastX;
			lowerCube[1].y = behindLastY;
			lowerCube[1].z = rearLower;
			lowerCube[2].x = X;
			lowerCube[2].y = behindY;
			lowerCube[2].z = rearLower;
			lowerCube[3].x = X;
			lowerCube[3].y = Y;
			lowerCube[3].z = iDim;

			// A saddle cell has its two diagonal corners both above or both below the other two.
			// Such a cell is split into triangles 0-1-2 and 0-3-2, so that no single flat quad
			// spans the saddle.
			bSquaredMesh = ((lowerCube[0].y > lowerCube[1].y) && (lowerCube[0].y > lowerCube[3].y) &&
				(lowerCube[2].y > lowerCube[1].y) && (lowerCube[2].y > lowerCube[3].y)) ||
				((lowerCube[0].y < lowerCube[1].y) && (lowerCube[0].y < lowerCube[3].y) &&
				(lowerCube[2].y < lowerCube[1].y) && (lowerCube[2].y < lowerCube[3].y));
			axisY = info.m_axisY;
			minDim = info.m_minY;
			maxDim = info.m_maxY;

			lineDiff  = ScaleLineDifference(axisY, minDim, maxDim);
			lineDiffPix = info.m_minYPix;
			lineValue = minDim;
			// Restarts the blender sequence so that band i gets the same color in every cell.
			PrepColors();
			Color innerCl;
			for (int count = 0; count < m_heightpix; count++)
			{
				innerCl = ValueToColor(count); 
				Brush colorInter = new SolidBrush(innerCl);
				// With grid lines every band is outlined by the shared pen; otherwise each band
				// gets a fill-colored pen, so its outline matches its fill.
				penArea = m_showGridLines ? m_penPresent : new Pen(colorInter);
				penPart = (m_showContourLines && !m_showGridLines) ? m_penPresent : null;
				lineValue = lineValue + lineDiff;
				// The top band is clamped so that it never extends past the maximum value.
				if (lineValue > maxDim)
					lineValue = maxDim;
				int lineCur = lineDiffPix;
				lineDiffPix = axisY.ValueToPixel(info.m_scaleInfo, lineValue);
				// The band starts one pixel past the previous boundary, so neighbouring bands do
				// not share a pixel row.
				lineCur = lineCur+1;
				if (bSquaredMesh)
				{
					// Corner 1 is restored because the second triangle of the previous band
					// replaced it with the front corner.
					lowerCube[1].x = lastX;
					lowerCube[1].y = behindLastY;
					lowerCube[1].z = rearLower;
					frontUpper = DravoTec.WinForms.Renderer3D.ClipPolygonToBand(lowerCube, upperCube, lineDiffPix, lineCur, 3);
					if (frontUpper != 0)
					{
						owner.Polygon3D(info.m_gx, upperCube, frontUpper, colorInter, penArea);
						DrawLine(info.m_gx, owner, upperCube, frontUpper, lineCur, penPart);
					}
					lowerCube[1].x = X;
					lowerCube[1].y = Y;
					lowerCube[1].z = iDim;
					frontUpper = DravoTec.WinForms.Renderer3D.ClipPolygonToBand(lowerCube, upperCube, lineDiffPix, lineCur, 3);
					if (frontUpper != 0)
					{
						owner.Polygon3D(info.m_gx, upperCube, frontUpper, colorInter, penArea);
						DrawLine(info.m_gx, owner, upperCube, frontUpper, lineCur, penPart);
					}
				}
				else
				{
					frontLower = DravoTec.WinForms.Renderer3D.ClipPolygonToBand(lowerCube, upperCube, lineDiffPix, lineCur, 4);
					if (frontLower != 0)
					{
						owner.Polygon3D(info.m_gx, upperCube, frontLower, colorInter, penArea);
						DrawLine(info.m_gx, owner, upperCube, frontLower, lineCur, penPart);
					}
				}
				colorInter.Dispose();
				// Only the per-band pen is disposed; the shared pen lives until Reset.
				if (!m_showGridLines)
					penArea.Dispose();
			}
		}
		#endregion
		#region DrawLine(IGraphicsEx,IEngine3D,Point3D[],int,int,Pen)
		/// <summary>
		/// Draws only the clipped polygon edges that lie flat on the band's lower pixel row, which
		/// trace contour lines between bands.
		/// </summary>
		private void DrawLine(IGraphicsEx graphicsEx, IEngine3D owner, Point3D[] upperCube, int frontUpper, int lineCur, Pen penPart) {
			if (!m_showContourLines || m_showGridLines)
				return;
			for (int i=0;i<frontUpper;i++) {
				// The modulo wraps the last vertex back to the first, so the closing edge is also
				// checked.
				int next = (i+1)%frontUpper;
				if (upperCube[next].y != upperCube[i].y) continue;
				if (upperCube[i].y != lineCur) continue;
				owner.DrawLine(graphicsEx,penPart, upperCube[next].x,upperCube[next].y,upperCube[next].z,upperCube[i].x,upperCube[i].y,upperCube[i].z);
			}
		}
		#endregion
		#region UseColorBlender
		private bool UseColorBlender {
			get {
				return m_colors == null || m_colors.Length == 0;
			}
		}
		#endregion
		#region InitColors(Color,Color,int)
		private void InitColors(Color color1,Color color2,int ncount) {
			if (!UseColorBlender)
				return;
			// An empty alternate color is derived from the main color, so the blender always has
			// two ends.
			if (color2.IsEmpty) color2 = ChartHelpers.GetOscillatePointColor(color1,0f);
			m_colorBlender = new ColorBlender(color1,color2,ncount);
		}
		#endregion
		#region PrepColors()
		private void PrepColors()
		{
			if(UseColorBlender)
				m_colorBlender.StartBlending();
		}
		#endregion
		#region ValueToColor(int)
		private Color ValueToColor(int seriesInd)
		{
			if(UseColorBlender)
				return m_colorBlender.NextColor();
			// Band indexes wrap around the array; with 3 colors, band 4 uses entry 1.
			Color color = m_colors[seriesInd % m_colors.Length];
			if(color.IsEmpty)
				color = ambient.GetDefaultSeriesColor(seriesInd % m_colors.Length);
			return color;
		}
		#endregion
		#region ScaleLineDifference
		/// <summary>
		/// Returns the band height. A user Step above zero is used as is; otherwise the negated
		/// axis step is stored on every call. Axis step 5 stores -5 and returns 5. If the axis step
		/// is 0 and the range is 0..200, the result falls back to a tenth of the range, 20.
		/// </summary>
		private double ScaleLineDifference(Axis Y, double minDim, double maxDim)
		{
			if (m_stepWidth <= 0)
			{
				m_stepWidth = -Y.CurrentStep;
				if (m_stepWidth >= 0)
					m_stepWidth = -Math.Abs((maxDim - minDim) / 10);
			}
			return Math.Abs(m_stepWidth);
		}
		#endregion
		#endregion
		#region ILegendItemCollection
		bool ILegendItemCollection.ShowInLegend {
			get {
				// Only the gallery type that the ambient reports as global lists its bands in the
				// legend.
				return ambient != null && (ambient.GlobalAttributes.galleryType == this);
			}
		}

		int ILegendItemCollection.CountVisible() {
			Axis axis = ambient.GlobalAttributes.axisY;
			double minDim, maxDim;
			axis.GetOrderedRange(out minDim, out maxDim, true);
			double lineDiff = ScaleLineDifference(axis, minDim, maxDim);
			// The item count uses the axis Max and Min, while the ordered range only feeds the
			// fallback band height.
			return (int) Math.Ceiling((axis.Max-axis.Min)/lineDiff);
		}

		bool ILegendItemCollection.HasKeyLegends {
			get {return false;}
		}
		bool ILegendItemCollection.DrawLine(PaintMarkBase paintInfo) {
			return false;
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase paintInfo,bool bClusterList,bool bAdvanced,ref bool bCalcWidth) {
			int numSeries = ((ILegendItemCollection)this).CountVisible();
			bCalcWidth = true;
			// Legend items run from the top band down to 0 unless this is a cluster list, in which
			// case the ends are swapped.
			paintInfo.m_firstSeries = numSeries-1;
			paintInfo.m_lastSeries = 0;
			if(bClusterList)
				ChartHelpers.Swap(ref paintInfo.m_firstSeries,ref paintInfo.m_lastSeries);
			int seriesSign = bClusterList?1:-1;
			paintInfo.m_seriesSign = seriesSign;
			// Starts one step before the first band, because NextItem steps before it reads.
			paintInfo.m_currentSeries = paintInfo.m_firstSeries-paintInfo.m_seriesSign;
			paintInfo.SelectSeries(0);
			// The end colors are swapped when items run from the top band down.
			if(bClusterList)
				InitColors(paintInfo.m_attributesThis.color,paintInfo.m_attributesThis.alternateColor,numSeries);
			else
				InitColors(paintInfo.m_attributesThis.alternateColor,paintInfo.m_attributesThis.color,numSeries);
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase paintInfo) {
			;
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase paintInfo,bool bAdvanced,out string textX,out string textY,out ILegendBoxItem key,out int index) {
			textX = textY = null;
			key   = null;
			index = -1;
			// return false -> stop GDI loop
			if(paintInfo.m_currentSeries == paintInfo.m_lastSeries)
				return false;

			// The counter advances before the label is built, so the item at the last band is
			// produced before the check above stops the loop.
			int nCurrentSeries = paintInfo.m_currentSeries += paintInfo.m_seriesSign;
			index = paintInfo.m_currentSeries;

			Axis axisY = paintInfo.m_axisY;
			// amend label of legend
			double lineDiff  = ScaleLineDifference(axisY, paintInfo.m_minY, paintInfo.m_maxY);
			ValueFormat vf = axisY.GetValueFormat();
			StringBuilder text = new StringBuilder();
			// Both bounds are padded to the width of the longer formatted axis end, so the labels
			// line up in a column.
			int yLen = Math.Max(vf.FormatNumber(axisY.Max).Length,vf.FormatNumber(axisY.Min).Length);
			// The band bounds are Min + lineDiff*i and Min + lineDiff*(i+1); with Min 0, height 10
			// and i 2 the label reads "20 - 30".
			double lineValue = axisY.Min+lineDiff*nCurrentSeries;
			string sText = vf.FormatNumber(lineValue);
			sText = sText.PadLeft(yLen,' ');
			text.Append(sText);
			text.Append(" - ");
			lineValue = axisY.Min+lineDiff*(nCurrentSeries+1);
			sText = vf.FormatNumber(lineValue);
			sText = sText.PadLeft(yLen,' ');
			text.Append(sText);;
			textY = text.ToString();

			paintInfo.m_attributesThis.markerShape = MarkerShape.None;
			paintInfo.m_attributesThis.color = ValueToColor(paintInfo.m_currentSeries);

			paintInfo.CreateGDIObjects(true);
			return true;
		}
		System.Drawing.Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx,Font font,out bool bAxis,out Size extentOther) {
			extentOther = Size.Empty;
			Axis axisY = ambient.GlobalAttributes.axisY;
			ValueFormat vf = axisY.GetValueFormat();
			int yLen = Math.Max(vf.FormatNumber(axisY.Max).Length,vf.FormatNumber(axisY.Min).Length);
			// Measures a string of 9s twice the label width plus the separator, as the widest
			// possible item.
			string sMaxValue = String.Empty.PadLeft(yLen*2,'9');
			sMaxValue += " - ";
			bAxis = true;
			return gx.MeasureString(sMaxValue,font).ToSize();
		}
		bool ILegendItemCollection.GetHighlightArgs(Chart chart,int seriesValue,DravoTec.WinForms.Internal.Highlight.HighlightEventArgs hleParams) {
			return false;
		}
		ILabelCollection ILegendItemCollection.Labels {
			get {return null;}
		}
		#endregion
		#region private helper		
		private void UpdateDesignerView() {
			UpdateDesignerView(RepaintFlags.GalleryType);
		}
		
		private void UpdateDesignerView(RepaintFlags rf) {
			if(ambient != null) {			
				ambient.Repaint(rf|RepaintFlags.Live);
			}
		}
		#endregion
		
		#region ToString()
		public override string ToString() {
			return m_galleryString != null?m_galleryString:"Surface";
		}
		#endregion
		#region properties
		[
		EldevexDescription("Surface.ShowContourLines"),
		NotifyParentProperty(true),
		DefaultValue(false)]
		public bool ShowContourLines {
			get { return m_showContourLines;}
			set {
				m_showContourLines = value;
				UpdateDesignerView();
			}
		}
		[
		EldevexDescription("Surface.ShowGridLines"),
		NotifyParentProperty(true),
		DefaultValue(false)]
		public bool ShowGridLines {
			get { return m_showGridLines;}
			set {
				m_showGridLines = value;
				UpdateDesignerView();
			}
		}
		[Browsable(false)]
		[DefaultValue(null)]
		public Color[] Colors {
			get { return m_colors;}
			// The array is copied, so later changes to the caller's array have no effect.
			set {
				if(value != null) {
					m_colors = new Color[value.Length];
					value.CopyTo(m_colors,0);
				}
				else
					m_colors = null;
				UpdateDesignerView(RepaintFlags.Axis|RepaintFlags.ValueScale|RepaintFlags.GalleryType);
			}
		}
		[
		EldevexDescription("Surface.Step"),
		NotifyParentProperty(true)]
		public double Step {
			// An automatic (negative) band height is reported as 0.
			get { return m_stepWidth<0?0:m_stepWidth;}
			set {
				m_stepWidth = value;
				UpdateDesignerView(RepaintFlags.Axis|RepaintFlags.ValueScale|RepaintFlags.GalleryType);
			}
		}
		[
		EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStep() {
			// Only a user-set Step is serialized.
			return m_stepWidth > 0;
		}
		#endregion
	}
}
