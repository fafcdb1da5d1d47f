/*
 * Base for collections of attribute sets that appear as legend entries, one entry per item. The
 * legend painter drives it through BeforeLoop and then repeated NextItem calls. The cursor lives
 * in the PaintMarkBase fields, not in the collection. Each step clones the global attributes,
 * applies the item's own attributes and any highlight, and creates drawing objects for that entry.
 */
using System.Drawing;
namespace DravoTec.WinForms
{
	public abstract class PointAttributesAwareCollection : LabelAwareCollection, Internal.ILegendItemCollection, Internal.IRequiresAmbient {
		protected PointAttributesAwareCollection( Internal.IAmbient ambient, Internal.RepaintFlags repaintFlags )
			: base( ambient, true, repaintFlags ) {
		}
		void Internal.IRequiresAmbient.SetAmbient( Internal.IAmbient ambient ) {
			base.SetAmbient( ambient );
		}

		/// <summary>
		/// ConditionalAttributesCollection reimplements this so that its own ShowInLegend flag
		/// decides instead.
		/// </summary>
		bool Internal.ILegendItemCollection.ShowInLegend { get { return Count > 0; } }
		int Internal.ILegendItemCollection.CountVisible() {
			return Count;
		}
		void Internal.ILegendItemCollection.BeforeLoop( Internal.PaintMarkBase pmb, bool asReverse, bool highlightOnly, ref bool highlightOff)
		{
			// With Count 3 going forward: first 0, last 2, sign 1, and current starts at -1.
			// Reversed: first 2, last 0, sign -1, and current starts at 3. An empty list leaves
			// current equal to last, so NextItem stops at once.
			pmb.m_firstSeries = 0;
			pmb.m_lastSeries = Count - 1;
			if( asReverse ) LayoutHelper.Swap( ref pmb.m_firstSeries, ref pmb.m_lastSeries );
			pmb.m_seriesSign = asReverse? -1: 1;
			pmb.m_currentSeries = pmb.m_firstSeries - pmb.m_seriesSign;
		}
		void Internal.ILegendItemCollection.AfterLoop( Internal.PaintMarkBase pmb ) {
		}
		bool Internal.ILegendItemCollection.NextItem( Internal.PaintMarkBase pmb, bool highlightFirst, out string tag, out string text, out ILegendBoxItem item, out int series ) {
			// Outputs get neutral values because they must be set even when iteration has already
			// ended.
			tag = null;
			text = null;
			item = null;
			series = -1;
			if( pmb.m_currentSeries==pmb.m_lastSeries ) {
				return false;
			}
			pmb.m_currentSeries += pmb.m_seriesSign;
			series = pmb.m_currentSeries;
			pmb.m_attributesThis = pmb.AttributesGlobal.Clone();
			Internal.ILegendItem legendItem = (Internal.ILegendItem)this[pmb.m_currentSeries];
			legendItem.Attributes.Apply( pmb.m_attributesThis );
			text = pmb.m_attributesThis.text;
			item = legendItem;

			// Highlight state is looked up for the item's attribute set only when a highlight mode
			// is active.
			if( pmb.m_modeHighlight != Internal.Highlight.HighlightModes.None ) {
				HighlightState state = pmb.m_highlightManager.GetState( Internal.Highlight.HighlightType.Attributes, legendItem.Attributes );
				pmb.ApplyHighlight( state );
			}
			Link link = (Link)legendItem.Attributes.GetAttribute( Internal.AttributeCode.Link, false );
			if( link != null ) {
				pmb.m_gx.CurrentObject = legendItem.Attributes;
			}
			pmb.CreateGDIObjects( false );
			return true;
		}
		Size Internal.ILegendItemCollection.GetTextExtent( Internal.IGraphicsEx gx, Font font, out bool fromCache, out Size customSize ) {
			customSize = Size.Empty;
			return ((Internal.ILabelCollection)this).GetTextExtent( gx, font, false, out fromCache );
		}
		bool Internal.ILegendItemCollection.GetHighlightArgs( Chart chart, int series, Internal.Highlight.HighlightEventArgs eventArgs ) {
			eventArgs.Resolver = new Internal.Highlight.PointAttributesResolver( chart, ((Internal.ILegendItem)this[series]).Attributes );
			return true;
		}
		bool Internal.ILegendItemCollection.HasKeyLegends { get { return false;  } }
		bool Internal.ILegendItemCollection.DrawLine( Internal.PaintMarkBase pmb ) {
			return false;
		}
		Internal.ILabelCollection Internal.ILegendItemCollection.Labels { get { return this; } }
	}
}
