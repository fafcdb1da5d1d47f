using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		//-----------------------------------------------------------------------------
		// Instance state of the painter. The fragments of this class come from several
		// versions and name the same state differently; every name the code uses is
		// declared here once, and the other names are plain aliases of that field.
		//-----------------------------------------------------------------------------
		#region ** O w n e r **
		// the chart being painted (null for the minimal painter used by titles)
		Chart m_ch;
		IAmbient m_ctl;

		Chart m_chart { get { return m_ch; } }
		Chart m_ownerChart { get { return m_ch; } }
		Chart m_pointOwner { get { return m_ch; } }
		Chart m_paintedChart { get { return m_ch; } }
		IAmbient m_ambient { get { return m_ctl; } }
		object m_displayOwner { get { return m_ch; } }
		#endregion

		#region ** A t t r i b u t e s **
		// painter copy of the chart's global attributes (Chart.GlobalAttributes.Clone())
		AttributesBase m_attributes;
		AttributesBase m_baseAttributes { get { return m_attributes; } }
		AttributesBase m_seriesAttributes { get { return m_attributes; } }
		AttributesBase m_globalAttributes { get { return m_attributes; } }
		AttributesBase m_activeAttributes { get { return m_attributesThis; } }

		// attributes of the current series (default for its points)
		AttributesBase m_workAttributes;
		AttributesBase m_defaultAttributes { get { return m_workAttributes; } }
		AttributesBase m_paintAttributes { get { return m_workAttributes; } set { m_workAttributes = value; } }
		AttributesBase m_ptrAttributes { get { return m_workAttributes; } set { m_workAttributes = value; } }

		// multi-mask of the global attributes, restored on every loop
		MultiFlag m_savedMultiMask;
		MultiFlag m_paintMultiMask { get { return m_savedMultiMask; } set { m_savedMultiMask = value; } }

		// attributes that changed since the last loop (series and point)
		MultiFlag m_changedFlags;
		MultiFlag m_pointMultiMask { get { return m_changedFlags; } set { m_changedFlags = value; } }
		MultiFlag m_combinedMultiMask { get { return m_changedFlags; } set { m_changedFlags = value; } }

		// point attributes applied from the X axis labels
		bool m_hasDataLabels;
		bool m_bApplyAxisAttributes { get { return m_hasDataLabels; } }
		bool m_bPointAttributes;

		// X axis without per-point distances
		bool m_isXAxisLinear;
		bool m_bUniformDistance { get { return m_isXAxisLinear; } }
		bool m_uniformDistance { get { return m_isXAxisLinear; } }

		bool m_bFixedDepthValue;
		bool m_connectedMarkers;
		bool m_markersConnected { get { return m_connectedMarkers; } }
		bool m_stacked;
		#endregion

		#region ** P a n e s **
		PaneCollection m_panesCollection;
		PaneCollection m_paneOffsets { get { return m_panesCollection; } }
		PaneCollection m_panes { get { return m_panesCollection; } }
		PaneSlot[] m_paneSlots;
		#endregion

		#region ** H i g h l i g h t **
		SeriesPointInfo m_highlightPointInfo;
		SeriesPointInfo m_checker { get { return m_highlightPointInfo; } }
		SeriesPointInfo m_galleryObject { get { return m_highlightPointInfo; } }
		#endregion

		#region ** G D I   c a c h e **
		Color m_cachedColor;
		Color m_cachedAlternateColor;
		FillMode m_cachedFillMode;
		HatchStyle m_cachedPattern;
		LineInfo m_cachedLine;
		Color m_ptLast { get { return m_cachedColor; } set { m_cachedColor = value; } }
		Color m_ptrLast { get { return m_cachedAlternateColor; } set { m_cachedAlternateColor = value; } }
		HatchStyle m_ptLastHatch { get { return m_cachedPattern; } set { m_cachedPattern = value; } }
		LineInfo m_lineInfo { get { return m_cachedLine; } set { m_cachedLine = value; } }

		IDisposable m_auxResource;
		IDisposable m_auxResourceAlt;
		IEngine3D m_savedEngine3D;
		static Image uz;
		#endregion

		#region ** P o i n t   l a b e l s **
		SolidBrush m_labelBackBrush;
		Pen m_labelBorderPen;
		Brush m_labelBackground { get { return m_labelBackBrush; } }
		Pen m_labelBorder { get { return m_labelBorderPen; } }

		// labels are handed to the organizer, which paints them after the series,
		// so the label brush and pen are then shared with it
		PointLabelOrganizer m_ptrLabelOrganizer;
		PointLabelOrganizer m_labelOrganizer { get { return m_ptrLabelOrganizer; } }
		object m_sharedLabelObjects { get { return m_ptrLabelOrganizer; } }
		#endregion
	}
}
