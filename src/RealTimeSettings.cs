/*
 * Feeds real-time data into a DataValues store that can act as a circular buffer of BufferSize
 * points. Each batch is wrapped in BeginAddData and EndAddData. The first sets the b or c state
 * flag, grows Points (capping at the buffer size and then setting d) and suspends updates. The
 * second advances the buffer head, scrolls or invalidates the plot through the ambient, clears the
 * flags and resumes updates. Attach must run first, since most members dereference the data or
 * ambient.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class RealTimeSettings : IPersistable
	{
		private IDataEx _data;

		private IDataAmbient _ambients;

		private Line _loopMarker;

		private int _bufferSize;

		private RealTimeMode _mode;

		private int _bufferHead;

		private int _count;

		private int _dataOffset;

		private int _labelOffset;

		private RealTimeState _flags;

		private int _offset;

		public RealTimeSettings()
		{
		}

		internal RealTimeSettings(DataValues values)
		{
			this.Attach(values);
		}

		internal void Attach(DataValues values)
		{
			this._data = values;
			this._ambients = values.Ambient;
		}

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			// Counters default to zero, Mode to Scroll and the state flags to RealTimeState.a.
			persist.Serialize("BufferSize", ref this._bufferSize, 0);
			persist.Serialize("BufferHead", ref this._bufferHead, 0);
			persist.Serialize("AddedPoints", ref this._count, 0);
			persist.Serialize("DataOffset", ref this._dataOffset, 0);
			persist.Serialize("LabelOffset", ref this._labelOffset, 0);
			this._mode = (RealTimeMode)persist.Serialize("Mode", this._mode, RealTimeMode.Scroll);
			this._flags = (RealTimeState)persist.Serialize("Flags", (Enum)this._flags, (Enum)RealTimeState.a);
			this._loopMarker = (Line)persist.Serialize("LoopMarker", this._loopMarker, "Line", default(ObjFlags));
		}

		internal void ResetBuffer()
		{
			this._bufferHead = 0;
			this._labelOffset = 0;
			this._dataOffset = 0;
			// Data is shifted by the pending count only when c is set and d is not; d is cleared
			// either way.
			if ((this._flags & RealTimeState.c) != 0 && (this._flags & RealTimeState.d) == 0)
			{
				this._data.ShiftData(this._count);
			}
			this._flags &= ~RealTimeState.d;
		}

		internal int ToPhysicalIndex(int index, bool physical)
		{
			if (physical)
			{
				return index;
			}
			// Rotates by the head, e.g. size 10, head 7 and index 5 give slot 2.
			return (index + this._bufferHead) % this._bufferSize;
		}

		internal int ResolveLogicalIndex(int index)
		{
			if (this._bufferSize == 0)
			{
				// With no buffer, the index is offset by the Points count captured in BeginAddData
				// unless c is set, e.g. offset 8 and index 2 give 10.
				return (this._flags & RealTimeState.c) != 0 ? index : index + this._offset;
			}
			bool full = (this._flags & RealTimeState.d) != 0;
			int result = 0;
			index %= this._bufferSize;
			if ((this._flags & RealTimeState.b) != 0)
			{
				if (full)
				{
					result = index;
				}
				else
				{
					// Counts back from the end, e.g. 10 points and index 0 give 9, before the head
					// rotation below.
					result = this._data.Points - index - 1;
				}
			}
			else if ((this._flags & RealTimeState.c) == 0)
			{
				result = index;
			}
			else if (!full)
			{
				result = index;
			}
			else
			{
				// Mirrors the index within the buffer, e.g. size 10 and index 2 give 7.
				result = this._bufferSize - index - 1;
				if (result < 0)
				{
					result += this._bufferSize;
				}
			}
			return this.ToPhysicalIndex(result, false);
		}

		internal bool AddingValues
		{
			get
			{
				return (this._flags & (RealTimeState.b | RealTimeState.c)) != 0;
			}
		}

		internal int BufferHead
		{
			get
			{
				return this._bufferHead;
			}
		}

		internal int DataOffset
		{
			get
			{
				return this._dataOffset;
			}
		}

		internal int LabelOffset
		{
			get
			{
				return this._labelOffset;
			}
		}

		private void RequestRepaint(RepaintFlags flags)
		{
			if (this._ambients != null)
			{
				this._ambients.Repaint(flags);
			}
		}

		public int BufferSize
		{
			get
			{
				return this._bufferSize;
			}
			set
			{
				this._bufferSize = value;
				int series = this._data.Series;
				int points = this._data.Points;
				this._data.SuspendUpdate();
				this._data.Clear();
				this._data.Series = series;
				// Keeps the series count but caps points at the new size, e.g. 50 points and size
				// 20 leave 20. The rebuild runs inside one SuspendUpdate/ResumeUpdate pair.
				this._data.Points = Math.Min(points, this._bufferSize);
				this._data.ResumeUpdate();
				this.RequestRepaint(RepaintFlags.DataUpdated | RepaintFlags.PrepareSurfaces | RepaintFlags.PrepareCalc | RepaintFlags.PrepareFormulas | RepaintFlags.ResetMinMax);
			}
		}

		public RealTimeMode Mode
		{
			get
			{
				return this._mode;
			}
			set
			{
				this._mode = value;
				this.RequestRepaint(RepaintFlags.Redraw);
			}
		}

		public Line LoopMarker
		{
			get
			{
				if (this._loopMarker == null)
				{
					this._loopMarker = new Line(this._ambients, ElementColor.Axes);
				}
				return this._loopMarker;
			}
		}

		public bool IsBufferFull
		{
			get
			{
				return (this._flags & RealTimeState.d) != 0;
			}
		}

		public bool FastScroll
		{
			get
			{
				return (this._flags & RealTimeState.e) != 0;
			}
			set
			{
				if (value)
				{
					this._flags |= RealTimeState.e;
				}
				else
				{
					this._flags &= ~RealTimeState.e;
				}
				this.RequestRepaint(RepaintFlags.ShiftData | RepaintFlags.PrepareSeries);
			}
		}

		public void BeginAddData(int points, RealTimeAction action)
		{
			// Refuses a second call while b or c is still set; EndAddData clears them.
			if ((this._flags & (RealTimeState.b | RealTimeState.c)) != 0)
			{
				throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			}
			// AppendNew sets b; every other action sets c.
			this._flags |= (action == RealTimeAction.AppendNew) ? RealTimeState.b : RealTimeState.c;
			this._offset = this._data.Points;
			this._count = points;
			points += this._offset;
			// Example: 8 existing points plus 5 added gives 13 against size 10, so d is set and
			// Points is capped at 10.
			if (this._bufferSize != 0 && points > this._bufferSize)
			{
				this._flags |= RealTimeState.d;
				points = this._bufferSize;
			}
			this._data.Points = points;
			this._data.SuspendUpdate();
		}

		public void EndAddData(bool scrollLabels, bool scrollToEnd)
		{
			if ((this._flags & (RealTimeState.b | RealTimeState.c)) == 0)
			{
				throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			}
			bool full = (this._flags & RealTimeState.d) != 0;
			bool appending = (this._flags & RealTimeState.b) != 0;
			int head = this._bufferHead;
			if (full)
			{
				if (appending)
				{
					// Appending moves the head forward, e.g. head 8, count 3 and size 10 give 1;
					// otherwise it moves back, giving 5.
					this._bufferHead = (head + this._count) % this._bufferSize;
				}
				else
				{
					this._bufferHead = (head + this._bufferSize - this._count) % this._bufferSize;
				}
			}
			bool invalidateAll = true;
			Axis axisX = this._ambients.GlobalAttributes.axisX;
			// With no scroll size and room left in the buffer, invalidateAll stays true and the
			// whole chart is repainted as data-updated.
			if (axisX.ScrollSize != 0 || full)
			{
				invalidateAll = false;
				if (this._mode == RealTimeMode.Loop)
				{
					// The width is the marker size when the gallery shows markers, plus the loop
					// marker width, or plus 1 when there is no loop marker.
					int width = 0;
					if ((this._ambients.GlobalAttributes.typeProp & GalleryProp.Marker) != 0)
					{
						width = this._ambients.GlobalAttributes.markerSize;
					}
					if (this._loopMarker != null)
					{
						width += this._loopMarker.Width;
					}
					else
					{
						width++;
					}
					// Appending repaints from the old head, otherwise from the new one, one point
					// per added value.
					int point = appending ? head : this._bufferHead;
					for (int i = 0; i < this._count; i++)
					{
						this._ambients.InvalidatePoint(point, this._ambients.GlobalAttributes.typeProp, true, scrollLabels, width);
						point++;
					}
				}
				else if (full)
				{
					// The data offset grows by the count. The plot scrolls forward when appending
					// and backward otherwise. The label offset follows only when labels scroll.
					this._dataOffset += this._count;
					if (appending)
					{
						this._ambients.ScrollPlotArea(this._count, scrollLabels, false);
					}
					else
					{
						this._ambients.ScrollPlotArea(-this._count, scrollLabels, false);
					}
					if (scrollLabels)
					{
						this._labelOffset = this._dataOffset;
					}
					if (scrollToEnd)
					{
						axisX.ScrollPosition = appending ? axisX.ScrollSize : 0;
					}
				}
				else if (scrollToEnd)
				{
					// Not yet full: scrolling to the end sets the position past ScrollSize by the
					// added count and forces a full repaint.
					axisX.ScrollPosition = appending ? axisX.ScrollSize + this._count : 0;
					invalidateAll = true;
				}
			}
			this._flags &= ~(RealTimeState.b | RealTimeState.c);
			this._count = 0;
			this._data.ResumeUpdate();
			if (invalidateAll)
			{
				this.RequestRepaint(RepaintFlags.DataUpdated);
				return;
			}
			// After a targeted scroll or invalidation, a repaint is still requested, with no
			// flags.
			this.RequestRepaint(0);
		}
	}
}
