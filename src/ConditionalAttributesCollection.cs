/*
 * Keeps an ordered list of conditional attribute sets and writes them into the chart's per-point
 * attribute table. Recalculate walks every point and series of the chart's scale data. For each
 * cell, UpdatePointAttributes picks the first condition whose MatchesData accepts it and lets the
 * chart's OnConditionalAttributes handler change that choice. It then stores the chosen set, or
 * null, in the table. Add, Insert, AddRange, Remove and RemoveAt rerun this pass, and
 * SuspendUpdate/ResumeUpdate keep a nesting counter that switches it off.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class ConditionalAttributesCollection : PointAttributesAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable {
		private PointAttributesCollection pointAttributes;
		private int suspendCount;
		private bool showInLegend;

		public ConditionalAttributesCollection()
			: this( null, null ) {
		}

		internal ConditionalAttributesCollection( IAmbient ambient, PointAttributesCollection pointAttributes )
			: base( ambient, RepaintFlags.Series | RepaintFlags.ConditionalValues | RepaintFlags.DataLegends ) {
			showInLegend = true;
			this.pointAttributes = pointAttributes;
		}
		void IPersistable.Serialize( bool fWrite, IPersistBase pers ) {
			Serialize(fWrite);
			pers.Serialize( "ShowInLegend", ref this.showInLegend, true );
		}

		#region IRequiresAmbient interface

		void IRequiresAmbient.SetAmbient(  IAmbient ambient ) {
			base.SetAmbient( ambient );
			// BindPoints reads Ambient, so it must run after the base has stored the new ambient;
			// it then points the table at that chart's Points.
			BindPoints();
		}

		#endregion

		protected override object NewItem() {
			return new ConditionalAttributes();
		}

		bool ILegendItemCollection.ShowInLegend {
			get {
				return showInLegend;
			}
		}
		int ILegendItemCollection.CountVisible() {
			// Hidden collections report nothing; otherwise only items with non-empty labels are
			// counted, which can be fewer than Count.
			return ShowInLegend ? ((ILabelCollection)this).CountNotEmpty : 0;
		}
		bool ILegendItemCollection.DrawLine( Internal.PaintMarkBase pmb ) {
			if( ( pmb.m_attributesThis.typeProp & GalleryProp.NeedPen ) != 0 )
				return !pmb.IsFlag( AttributesFlags.Show3D );
			return false;
		}

		bool Active {
			get {
				// False while any SuspendUpdate is unmatched or the list is empty, which turns
				// Recalculate and UpdatePointAttributes into no-ops.
				return suspendCount == 0 && Count > 0;
			}
		}

		void Find( IData data, ConditionalAttributesEventArgs args ) {
			int first = args.Series;
			int last = args.Point;
			int index = 0;

			// The first match wins: if conditions A and B both match, index 0 is reported. If none
			// match, args.Attributes is left as it was.
			foreach( ConditionalAttributes condition in this ) {
				if( condition.MatchesData( data, first, last ) ) {
					args.Attributes = index;
					return;
				}
				index++;
			}
		}

		internal void UpdatePointAttributes( IData data, int first, int last ) {
			if( !Active ) return;

			ConditionalAttributesEventArgs args = new ConditionalAttributesEventArgs( first, last );
			Find( data, args );
			((Chart)Ambient).OnConditionalAttributes( args );

			// The handler may have replaced the index, series or point, so all three are read back
			// from args after it runs.
			int index = args.Attributes;

			first = args.Series;
			last = data.GetPointIndex( args.Point );

			// An index outside 0..Count-1 clears the cell: with three conditions, a handler
			// setting 5 or -1 stores null.
			if( index >= 0 ) {
				if( index < Count ) {
					pointAttributes[ first, last ] = this[ index ];
					return;
				}
			}

			pointAttributes[ first, last ] = null;
		}

		private void RepaintSeriesAndLegends() {
			Repaint( RepaintFlags.Series | RepaintFlags.DataLegends );
		}

		public ConditionalAttributes this[ int index ] {
			get {
				return (ConditionalAttributes)base[ index ];
			}
		}

		public bool ShowInLegend {
			get {
				return showInLegend;
			}
			set {
				showInLegend = value;
				RepaintSeriesAndLegends();
			}
		}

		public void Recalculate() {
			if( !Active ) return;
			if( Ambient == null ) return;
			if( Ambient.ScaleInfo.m_data!=null ) {
				pointAttributes.Clear();
				IData data = Ambient.ScaleInfo.m_data;
				int series = data.Series;
				int points = data.Points;
				for( int j=0; j<points; j++ ) {
					for( int i=0; i<series; i++ ) {
						UpdatePointAttributes( data, i, j );
					}
				}
				if( showInLegend )
					RepaintSeriesAndLegends();
				Repaint( RepaintFlags.DataLegends );
			}
		}

		#region Keeping Internal References

		internal void BindPoints() {
			if( Ambient == null ) return;
			pointAttributes = ((Chart)Ambient).Points;
		}

		#endregion

		#region Suspend/ResumeUpdate

		public void SuspendUpdate() {
			suspendCount++;
		}
		public void ResumeUpdate() {
			// This only decrements and never recalculates, so call Recalculate after the last
			// ResumeUpdate to apply additions made while suspended.
			suspendCount--;
		}

		#endregion

		public override void Clear() {
			base.Clear();
			Repaint( RepaintFlags.Points );
			if( pointAttributes != null )
				pointAttributes.Clear();
		}

		public override void RemoveAt(int index) {
			base.RemoveAt(index);
			Repaint( RepaintFlags.Points );
			// With no items left, Recalculate would return early because Active is false, so the
			// table is cleared here directly.
			if( Count>0 ) {
				Recalculate();
			} else if( pointAttributes != null ) {
				pointAttributes.Clear();
			}
		}

		public void Remove( ConditionalAttributes item ) {
			base.Remove(item);
			Repaint( RepaintFlags.Points );
			if( Count>0 ) {
				Recalculate();
			} else if( pointAttributes != null ) {
				pointAttributes.Clear();
			}
		}

		public void AddRange( ConditionalAttributes[] items ) {
			base.AddRange( items );
			Repaint( RepaintFlags.Points );
			Recalculate();
		}

		public void Add( ConditionalAttributes item ) {
			base.Add( item );
			Repaint( RepaintFlags.Points );
			Recalculate();
		}

		public void Insert( int index, ConditionalAttributes item ) {
			base.Insert( index, item );
			Repaint( RepaintFlags.Points );
			Recalculate();
		}

		public void CopyTo( ConditionalAttributes[] items, int index ) {
			base.CopyTo( items, index );
		}
	}
}
