/*
 * Lays out text labels attached to anchor points so that they overlap less, and caches the
 * arranged layout between paints. A paint pass calls ResetLabels, then AddLabel for each label,
 * then DrawLabels, then ReleaseLabels. The labels of the current pass live in currentCollection,
 * while previousCollection holds the arranged layout that DrawLabels prefers; a setting change or
 * a label that differs from the cached one discards it. When AutoArrange is on and nothing is
 * cached, DoAutoArrange repeatedly moves each colliding label to another of eight slots until
 * nothing changes or MaximumTime runs out, then hides labels that still collide. Each slot comes
 * from a shared rule table that pairs a text alignment with a box position and an offset angle.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
/// <summary>
/// Receives its ambient through IRequiresAmbient, which RepaintAmbient later casts to
/// IAmbientDisplay, and persists its five settings through IPersistable.
/// </summary>
public class PointLabelOrganizer : IRequiresAmbient, IPersistable
{
	#region RequiresAmbient
	void DravoTec.WinForms.Internal.IRequiresAmbient.SetAmbient(IAmbient ambient)
	{
		this.ambient = ambient;
	}
	#endregion

	#region IPersistable
	void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, IPersistBase s)
	{
		// Each setting is passed by reference under a fixed name with the same value the
		// constructor gives it; the saving flag is not consulted, so one call sequence serves both
		// directions.
		s.Serialize("Cache", ref cache, true);
		s.Serialize("Enabled", ref enabled, false);
		s.Serialize("AutoArrange", ref autoArrange, false);
		s.Serialize("MaximumCollisions", ref maximumCollisions, 0.5d);
		s.Serialize("MaximumTime", ref maximumTime, 50);
	}
	#endregion

	#region Accessories
	const double maximumCollisionsDefault = 0.5d;
	const int maximumTimeDefault = 50;
	IAmbient ambient;
	/// <summary>
	/// previousCollection, when not null, is the arranged layout that DrawLabels draws in place of
	/// currentCollection; setting it to null forces a new arrangement.
	/// </summary>
	ArrayList currentCollection, previousCollection;
	/// <summary>
	/// Milliseconds spent by the last DoAutoArrange, measured with Environment.TickCount.
	/// </summary>
	int elapsedTime;
	int maximumTime;
	double maximumCollisions;
	bool enabled;
	bool autoArrange;
	/// <summary>
	/// Holds the AutoArrange value saved by SuspendAutoArrange.
	/// </summary>
	bool autoArrangeTemp;
	bool cache;
	/// <summary>
	/// Counts the labels added since ResetLabels; AddLabel uses it as the index of the matching
	/// cached label.
	/// </summary>
	int collisionCount;

	[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(maximumTimeDefault), EldevexDescription("PointLabelOrganizer.MaximumTime")]
	public int MaximumTime
	{ get { return maximumTime; } set { maximumTime = value; } }
	[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(maximumCollisionsDefault), EldevexDescription("PointLabelOrganizer.MaximumCollisions")]
	public double MaximumCollisions
	{
		get { return maximumCollisions; }
		set
		{
			maximumCollisions = value;
			// Drops the cached layout and asks for a repaint, so the next DrawLabels arranges
			// again under the new limit.
			InvalidateCollection();
			RepaintAmbient();
		}
	}
	[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(false), EldevexDescription("PointLabelOrganizer.Enabled")]
	public bool Enabled
	{
		get { return enabled; }
		set
		{
			enabled = value;
			InvalidateCollection();
			RepaintAmbient();
		}
	}
	[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(false), EldevexDescription("PointLabelOrganizer.AutoArrange")]
	public bool AutoArrange
	{
		get { return autoArrange; }
		set
		{
			autoArrange = value;
			// Turning auto arrange on also turns Enabled on; turning it off leaves Enabled
			// unchanged.
			if(autoArrange)
				enabled = true;
			InvalidateCollection();
			RepaintAmbient();
		}
	}
	[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(true), EldevexDescription("PointLabelOrganizer.Cache")]
	public bool Cache
	{
		get { return cache; }
		set
		{
			cache = value;
			// Turning caching off drops the cached layout at once, but unlike the other setters it
			// asks for no repaint.
			if(!cache)
				InvalidateCollection();
		}
	}
	#endregion

	#region PointLabelOrganizer
	public PointLabelOrganizer()
	{
		// These values match the DefaultValue attributes, so a designer sees a new instance as
		// unchanged.
		maximumTime = maximumTimeDefault;
		maximumCollisions = maximumCollisionsDefault;
		cache = true;
	}

	/// <summary>
	/// Starts a paint pass; AddLabel and DrawLabels need the list created here.
	/// </summary>
	internal void ResetLabels()
	{
		collisionCount = 0;
		currentCollection = new ArrayList();
	}

	internal void ReleaseLabels()
	{
		// The labels of the pass own their brush and pen and are disposed here; calling this
		// without a preceding ResetLabels, or twice, enumerates a null list and throws.
		foreach(PointLabel item in currentCollection)
			item.Dispose();
		currentCollection = null;
		if(!cache)
			InvalidateCollection();
	}

	internal void AddLabel(DrawText drawText, string text, Point anchor, int length, Font font, Brush brush, Pen pen)
	{
		PointLabel item = new PointLabel(drawText, text, anchor, length, font, brush, pen);
		currentCollection.Add(item);
		// The cache survives only while auto arranging and while each new label equals the cached
		// label at the same index; if, for example, the third label has new text, the cache is
		// dropped. On a match, the cached label takes over the new brush and pen, so style changes
		// show without rearranging.
		if(!autoArrange || previousCollection == null || collisionCount >= previousCollection.Count || !item.Equals(previousCollection[collisionCount]))
			InvalidateCollection();
		else
			((PointLabel)previousCollection[collisionCount]).CopyStyleFrom(item);
		collisionCount++;
	}

	internal void DrawLabels(IGraphicsEx g, bool clip)
	{
		// Measuring must come first, because every bounds calculation depends on the measured
		// width and height.
		DoPaint(g);
		// The clip flag selects the along-line prearrangement.
		if(previousCollection == null && autoArrange)
			DoAutoArrange(clip, false, false);
		ArrayList collection = previousCollection;
		if(collection == null)
			collection = currentCollection;

		StringFormat stringFormat = new StringFormat();
		// MeasureText and GetBounds truncate to whole pixels, so NoClip lets text that slightly
		// overflows its box still be drawn in full.
		stringFormat.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
		stringFormat.Trimming = StringTrimming.None;
		foreach(PointLabel item in collection)
		{
			if(item.IsVisible())
				item.Draw(g, stringFormat);
		}
		stringFormat.Dispose();
	}
	void DoPaint(IGraphicsEx g)
	{
		foreach(PointLabel item in currentCollection)
			item.MeasureText(g);
	}

	void DoAutoArrange(bool alongLine, bool weighted, bool tryAllSlots)
	{
		// The copy holds the same label objects as currentCollection, so arranging moves the
		// current labels themselves.
		previousCollection = new ArrayList(currentCollection);
		int tickCount = Environment.TickCount;
		ArrayList labels = previousCollection;

		if(alongLine)
			ArrangeAlongLine(labels);
		else if(tryAllSlots)
			ArrangeUniform(labels, weighted);

		// Counts labels that collide with at least one other label, each label once.
		int collisions = 0;
		foreach(PointLabel label in labels)
		{
			bool hit = false;
			foreach(PointLabel other in labels)
			{
				if(label == other)
					continue;
				if(label.CollidesWith(other))
					hit = true;
			}
			if(hit)
				collisions++;
		}

		bool changed;
		while(true)
		{
			changed = false;
			int lastCollisions = collisions;
			collisions = 0;
			try
			{
				// Every ordered pair is visited, so both labels of a colliding pair can each
				// exclude the other's direction and move.
				foreach(PointLabel label in labels)
				{
					bool hit = false;
					foreach(PointLabel other in labels)
					{
						if(label == other || !label.CollidesWith(other))
							continue;
						hit = true;
						if(label.ChoosePosition(other))
							changed = true;
					}
					if(hit)
						collisions++;
				}
			}
			catch
			{
				// An exception ends the search after this pass by treating the pass as unchanged.
				changed = false;
			}

			// A pass that adds collisions is abandoned before the snapshot, so previousCollection
			// keeps the last layout that was no worse.
			if(collisions > lastCollisions)
				break;

			// Clone keeps the arranged slot in the copy and resets the working label to its
			// initial mask and slot 0.
			previousCollection = new ArrayList();
			foreach(PointLabel label in labels)
				previousCollection.Add(label.Clone());

			elapsedTime = Environment.TickCount - tickCount;
			// Time is checked only after a whole pass, so one pass can overrun MaximumTime.
			if(elapsedTime > maximumTime || !changed)
				break;
		}

		// When the last pass moved nothing, the snapshot is kept as it is and no label is hidden.
		if(!changed)
			return;

		// With 10 labels and a MaximumCollisions of 0.5, more than 5 colliding labels discard the
		// arrangement and fall back to the labels of the pass.
		if(collisions > previousCollection.Count * maximumCollisions)
			previousCollection = currentCollection;

		// A visible label hides every other visible label it collides with, and hidden labels are
		// skipped, so the first label of a colliding group in list order stays shown.
		foreach(PointLabel label in previousCollection)
		{
			if(!label.IsVisible())
				continue;
			foreach(PointLabel other in previousCollection)
			{
				if(!other.IsVisible() || label == other)
					continue;
				if(label.CollidesWith(other))
					other.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// Treats the labels as consecutive points of a line. Each interior point gets one slot chosen
	/// from the direction of the line around it, and all other positions are excluded, so a later
	/// ChoosePosition finds every position excluded and lengthens that label's leader instead of
	/// moving it. The first and last labels are left alone.
	/// </summary>
	static void ArrangeAlongLine(ArrayList labels)
	{
		float lastX = float.NaN, lastY = float.NaN;
		float prevX = float.NaN, prevY = float.NaN;
		PointLabel middle = null;
		int turns = 0;
		foreach(PointLabel label in labels)
		{
			Point anchor = label.GetAnchor();
			float x = anchor.X, y = anchor.Y;
			if(!float.IsNaN(lastX) && !float.IsNaN(prevX))
			{
				// Both quotients are run over rise, dx/dy, so a flat segment gives a large
				// magnitude: dx 10 and dy 2 give 5.
				double slope0 = (lastX - prevX) / (lastY - prevY);
				double slope1 = (x - lastX) / (y - lastY);
				// Opposite signs mean the line reverses at middle; slope0 below zero selects Slot0
				// (Bottom), otherwise Slot1 (Top).
				if(slope0 * slope1 < 0)
				{
					middle.SetCandidateIndex(slope0 < 0 ? PlacementSlot.Slot0 : PlacementSlot.Slot1);
				}
				else
				{
					// turns grows for every interior point, not only at reversals, so the sign
					// flips on every second point.
					if(turns % 2 == 1)
						slope1 *= -1d;
					// For example, -0.1 selects Slot3 (Right), -2 selects Slot4, -5 selects Slot0,
					// 0.1 selects Slot2, 0.5 selects Slot6 and 5 selects Slot1.
					if(slope1 < 0)
					{
						if(slope1 > -1d)
							middle.SetCandidateIndex(slope1 > -0.25d ? PlacementSlot.Slot3 : PlacementSlot.Slot5);
						else
							middle.SetCandidateIndex(slope1 < -4d ? PlacementSlot.Slot0 : PlacementSlot.Slot4);
					}
					else
					{
						if(slope1 < 1d)
							middle.SetCandidateIndex(slope1 < 0.25d ? PlacementSlot.Slot2 : PlacementSlot.Slot6);
						else
							middle.SetCandidateIndex(slope1 > 4d ? PlacementSlot.Slot1 : PlacementSlot.Slot7);
					}
				}
				// SetPosition also stores the mask as the initial mask that ChoosePosition returns
				// to.
				middle.SetPosition(LabelPosition.All & ~middle.GetCandidatePosition());
				turns++;
			}
			prevX = lastX;
			prevY = lastY;
			lastX = x;
			lastY = y;
			middle = label;
		}
	}

	/// <summary>
	/// Moves all labels through the eight slots in lockstep, which lets a single slot variable
	/// track them, and keeps the slot with the lowest total score.
	/// </summary>
	static void ArrangeUniform(ArrayList labels, bool weighted)
	{
		double bestScore = double.PositiveInfinity;
		PlacementSlot bestSlot = PlacementSlot.Slot0;
		PlacementSlot slot = PlacementSlot.Slot0;
		foreach(PointLabel label in labels)
			label.SetCandidateIndex(PlacementSlot.Slot0);

		do
		{
			double score = 0d;
			foreach(PointLabel label in labels)
			{
				// A slot that is excluded for any label makes that whole round unusable.
				if(!label.IsPositionFree())
				{
					score = double.PositiveInfinity;
					break;
				}
				foreach(PointLabel other in labels)
				{
					double cost = label.GetCollisionCost(other);
					// Unweighted scoring counts colliding pairs; weighted scoring adds up the
					// overlap areas.
					score += weighted ? cost : cost > 0d ? 1 : 0;
				}
			}
			if(score < bestScore)
			{
				bestScore = score;
				bestSlot = slot;
			}
			foreach(PointLabel label in labels)
			{
				label.NextCandidate();
				slot = label.GetCandidateIndex();
			}
		}
		while(slot != PlacementSlot.Slot0);

		// If every round was unusable, the labels stay at Slot0, where eight advances have wrapped
		// them.
		if(!double.IsPositiveInfinity(bestScore))
		{
			foreach(PointLabel label in labels)
				label.SetCandidateIndex(bestSlot);
		}
	}

	void InvalidateCollection()
	{
		previousCollection = null;
	}

	void RepaintAmbient()
	{
		// Before SetAmbient nothing is repainted; an ambient that does not implement
		// IAmbientDisplay makes the cast throw.
		if(ambient != null)
			((IAmbientDisplay)ambient).Repaint();
	}

	// the painters call the label pass under these names
	internal void Initialize()
	{
		ResetLabels();
	}

	internal void Clear()
	{
		ReleaseLabels();
	}

	internal void SuspendAutoArrange()
	{
		// Calls must pair with RestoreAutoArrange; two suspends in a row save false and lose the
		// earlier setting.
		autoArrangeTemp = autoArrange;
		autoArrange = false;
	}

	internal void RestoreAutoArrange()
	{
		autoArrange = autoArrangeTemp;
		// Restoring always drops the cached layout, even when auto arranging stays off.
		InvalidateCollection();
		if(autoArrange)
			RepaintAmbient();
	}
	#endregion

	#region PointLabel
	/// <summary>
	/// One label: text, a measured box placed around an anchor by the slot in candidateIndex, and a
	/// leader line. It owns its brush and pen.
	/// </summary>
	class PointLabel : IDisposable
	{
		Point anchor;
		int width;
		int height;
		string text;
		Brush brush;
		Pen pen;
		Color color;
		Font font;
		int length;
		/// <summary>
		/// initialLength, initialIndex and initialExcluded are what ChoosePosition resets to, and
		/// Equals compares against them.
		/// </summary>
		int initialLength;
		int candidateIndex;
		int initialIndex;
		/// <summary>
		/// Bit mask of LabelPosition values this label may not use.
		/// </summary>
		LabelPosition excluded;
		LabelPosition initialExcluded;
		bool visible;

		public PointLabel(DrawText drawText, string text, Point anchor, int length, Font font, Brush brush, Pen pen)
		{
			this.text = text;
			this.anchor = anchor;
			initialLength = this.length = length;
			visible = true;
			this.font = font;
			this.brush = brush;
			this.pen = pen;
			color = drawText.Color;
			// The last rule with the same alignment pair wins; centered text on both axes matches
			// no rule and starts in slot 0.
			for(int index = 0; index < Rules.Length; index++)
			{
				if(Rules[index].Alignment == drawText.Alignment && Rules[index].LineAlignment == drawText.LineAlignment)
					initialIndex = candidateIndex = index;
			}
		}

		public void Dispose()
		{
			if(brush != null)
				brush.Dispose();
			if(pen != null)
				pen.Dispose();
		}

		public void CopyStyleFrom(PointLabel other)
		{
			brush = other.brush;
			pen = other.pen;
		}

		public override bool Equals(object obj)
		{
			PointLabel other = obj as PointLabel;
			if(other == null)
				return false;
			// The font is compared by reference, and the current slot, length and visibility are
			// ignored, so a label that was moved still equals its unmoved counterpart from the
			// next pass.
			return text == other.text
				&& (object)font == (object)other.font
				&& anchor == other.anchor
				&& initialIndex == other.initialIndex
				&& initialLength == other.initialLength;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public Point GetAnchor()
		{
			return anchor;
		}

		public LabelPosition GetPosition()
		{
			return excluded;
		}

		public void SetPosition(LabelPosition value)
		{
			initialExcluded = excluded = value;
		}

		public Rectangle GetBounds()
		{
			RectangleF bounds = GetBoundsF();
			return new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
		}

		public RectangleF GetBoundsF()
		{
			// Example: anchor (100,50), width 40, height 12, length 10, slot 0 (Bottom, 90°):
			// offsetX 0 and offsetY 10 give the box (80,28,40,12), centered and ending 10 pixels
			// above the anchor.
			double angle = Rules[candidateIndex].Angle;
			LabelPosition position = Rules[candidateIndex].Position;
			double radians = angle / 180d * Math.PI;
			int offsetX = (int)(Math.Cos(radians) * length);
			int offsetY = (int)(Math.Sin(radians) * length);
			float x = anchor.X;
			float y = anchor.Y;
			switch(position)
			{
				case LabelPosition.BottomRight:
					x -= width - offsetX;
					y -= height + offsetY;
					break;
				case LabelPosition.Bottom:
					x -= (width + 1) / 2;
					y -= height + offsetY;
					break;
				case LabelPosition.BottomLeft:
					x += offsetX;
					y -= height + offsetY;
					break;
				case LabelPosition.Right:
					x -= width - offsetX;
					y -= (height + 1) / 2;
					break;
				case LabelPosition.Left:
					x += offsetX;
					y -= (height + 1) / 2;
					break;
				case LabelPosition.TopRight:
					x -= width - offsetX;
					y -= offsetY;
					break;
				case LabelPosition.Top:
					x -= (width + 1) / 2;
					y -= offsetY;
					break;
				case LabelPosition.TopLeft:
					x += offsetX;
					y -= offsetY;
					break;
			}
			return new RectangleF(x, y, width, height);
		}

		public Point GetLeaderPoint()
		{
			// Returns the box edge point or corner named by the position; for the box in the
			// GetBoundsF example this is (100,40).
			LabelPosition position = Rules[candidateIndex].Position;
			Rectangle bounds = GetBounds();
			switch(position)
			{
				case LabelPosition.BottomRight:
					return new Point(bounds.Right, bounds.Bottom);
				case LabelPosition.Bottom:
					return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Bottom);
				case LabelPosition.BottomLeft:
					return new Point(bounds.Left, bounds.Bottom);
				case LabelPosition.Right:
					return new Point(bounds.Right, (bounds.Bottom + bounds.Top + 1) / 2);
				case LabelPosition.Left:
					return new Point(bounds.Left, (bounds.Bottom + bounds.Top + 1) / 2);
				case LabelPosition.TopRight:
					return new Point(bounds.Right, bounds.Top);
				case LabelPosition.Top:
					return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Top);
				case LabelPosition.TopLeft:
					return new Point(bounds.Left, bounds.Top);
			}
			return Point.Empty;
		}

		public bool CollidesWith(PointLabel other)
		{
			RectangleF bounds = GetBoundsF();
			RectangleF otherBounds = other.GetBoundsF();
			// Box overlap counts only when both labels are visible, while a box that reaches into
			// the other's 6×6 anchor square counts regardless; touching edges do not intersect.
			if(visible && other.visible && bounds.IntersectsWith(otherBounds))
				return true;
			Point point = GetAnchor();
			RectangleF anchorBox = new RectangleF(point.X - 3, point.Y - 3, 6f, 6f);
			Point otherPoint = other.GetAnchor();
			RectangleF otherAnchorBox = new RectangleF(otherPoint.X - 3, otherPoint.Y - 3, 6f, 6f);
			if(bounds.IntersectsWith(otherAnchorBox))
				return true;
			return otherBounds.IntersectsWith(anchorBox);
		}

		public double GetCollisionCost(PointLabel other)
		{
			RectangleF bounds = GetBoundsF();
			RectangleF otherBounds = other.GetBoundsF();
			Point point = GetAnchor();
			RectangleF anchorBox = new RectangleF(point.X - 3, point.Y - 3, 6f, 6f);
			Point otherPoint = other.GetAnchor();
			RectangleF otherAnchorBox = new RectangleF(otherPoint.X - 3, otherPoint.Y - 3, 6f, 6f);
			// Intersect leaves an empty rectangle when there is no overlap, so a label whose box
			// covers the other's whole anchor square adds 36.
			bounds.Intersect(otherAnchorBox);
			otherBounds.Intersect(anchorBox);
			RectangleF both = bounds;
			both.Intersect(otherBounds);
			return both.Width * both.Height + bounds.Width * bounds.Height + otherBounds.Width * otherBounds.Height;
		}

		public PlacementSlot GetCandidateIndex()
		{
			return (PlacementSlot)candidateIndex;
		}

		public void SetCandidateIndex(PlacementSlot slot)
		{
			// Also makes the slot the initial one that ChoosePosition starts from.
			initialIndex = candidateIndex = (int)slot;
		}

		public bool IsVisible()
		{
			return visible;
		}

		public void SetVisible(bool value)
		{
			visible = value;
		}

		public override string ToString()
		{
			return text;
		}

		public void MeasureText(IGraphicsEx g)
		{
			SizeF size = g.MeasureString(text, font);
			width = (int)size.Width;
			height = (int)size.Height;
		}

		public bool IsPositionFree()
		{
			return (GetCandidatePosition() & excluded) == 0;
		}

		public void NextCandidate()
		{
			// Wraps from the last rule back to 0.
			candidateIndex = (candidateIndex + 1) % Rules.Length;
		}

		public LabelPosition GetCandidatePosition()
		{
			return Rules[candidateIndex].Position;
		}

		public void FitWithin(RectangleF area)
		{
			// Excludes every slot whose whole-pixel bounds leave the area, then restores the slot
			// and sets both masks so later resets keep these exclusions.
			int savedIndex = candidateIndex;
			int count = Rules.Length;
			initialExcluded = 0;
			for(candidateIndex = 0; candidateIndex < count; candidateIndex++)
			{
				if(!area.Contains(GetBounds()))
					initialExcluded |= Rules[candidateIndex].Position;
			}
			candidateIndex = savedIndex;
			excluded = initialExcluded;
		}

		public bool ChoosePosition(PointLabel other)
		{
			Point point = GetAnchor();
			Point otherPoint = other.GetAnchor();
			// The angle in degrees from this anchor to the other, mapped into 0 to 360 and taken
			// in the coordinates as given; an other anchor at dx 10 and dy 10 gives 45 and
			// excludes BottomLeft.
			double angle = Math.Atan2(otherPoint.Y - point.Y, otherPoint.X - point.X) * 180d / Math.PI;
			if(angle < 0d)
				angle += 360d;

			if(angle < 22.5d)
				excluded |= LabelPosition.Left;
			else if(angle < 67.5d)
				excluded |= LabelPosition.BottomLeft;
			else if(angle < 112.5d)
				excluded |= LabelPosition.Bottom;
			else if(angle < 157.5d)
				excluded |= LabelPosition.BottomRight;
			else if(angle < 202.5d)
				excluded |= LabelPosition.Right;
			else if(angle < 247.5d)
				excluded |= LabelPosition.TopRight;
			else if(angle < 292.5d)
				excluded |= LabelPosition.Top;
			else if(angle < 337.5d)
				excluded |= LabelPosition.TopLeft;
			else
				excluded |= LabelPosition.Left;

			// The current slot is excluded too, so the label has to leave it.
			excluded |= GetCandidatePosition();
			// With all eight excluded, the leader grows by one pixel and the label restarts from
			// its initial mask and slot; this counts as a change, so the arrange loop runs again.
			if(excluded == LabelPosition.All)
			{
				length++;
				excluded = initialExcluded;
				candidateIndex = initialIndex;
				return true;
			}

			// The search starts from the initial slot and always ends, because the mask is not All
			// and the eight rules cover all eight bits; it returns false when the initial slot is
			// already free, even if the label was elsewhere before.
			candidateIndex = initialIndex;
			bool changed = false;
			while(!IsPositionFree())
			{
				NextCandidate();
				changed = true;
			}
			return changed;
		}

		public PointLabel Clone()
		{
			// The shallow copy shares brush, pen and font with this label.
			PointLabel clone = (PointLabel)MemberwiseClone();
			excluded = initialExcluded;
			candidateIndex = 0;
			return clone;
		}

		public void Draw(IGraphicsEx g, StringFormat stringFormat)
		{
			Rectangle bounds = GetBounds();
			if(brush != null)
				g.FillRectangle(brush, bounds);
			if(pen != null)
			{
				g.DrawRectangle(pen, bounds);
				Point leader = GetLeaderPoint();
				g.DrawLine(pen, leader.X, leader.Y, anchor.X, anchor.Y);
			}
			// The text is drawn in the color taken from the DrawText, not with the fill brush.
			Brush textBrush = new SolidBrush(color);
			g.DrawString(text, font, textBrush, (RectangleF)bounds, stringFormat);
			textBrush.Dispose();
		}

		/// <summary>
		/// Indexed by PlacementSlot; the angle sets the direction of the leader offset, and each
		/// position is a distinct bit of LabelPosition.
		/// </summary>
		static PlacementRule[] Rules = new PlacementRule[]
		{
			new PlacementRule(StringAlignment.Center, StringAlignment.Far, LabelPosition.Bottom, 90d),
			new PlacementRule(StringAlignment.Center, StringAlignment.Near, LabelPosition.Top, 270d),
			new PlacementRule(StringAlignment.Near, StringAlignment.Center, LabelPosition.Left, 0d),
			new PlacementRule(StringAlignment.Far, StringAlignment.Center, LabelPosition.Right, 180d),
			new PlacementRule(StringAlignment.Far, StringAlignment.Far, LabelPosition.BottomRight, 135d),
			new PlacementRule(StringAlignment.Near, StringAlignment.Far, LabelPosition.BottomLeft, 45d),
			new PlacementRule(StringAlignment.Far, StringAlignment.Near, LabelPosition.TopRight, 225d),
			new PlacementRule(StringAlignment.Near, StringAlignment.Near, LabelPosition.TopLeft, 315d)
		};

		struct PlacementRule
		{
			public StringAlignment Alignment;
			public StringAlignment LineAlignment;
			public LabelPosition Position;
			public double Angle;

			public PlacementRule(StringAlignment alignment, StringAlignment lineAlignment, LabelPosition position, double angle)
			{
				Alignment = alignment;
				LineAlignment = lineAlignment;
				Position = position;
				Angle = angle;
			}
		}
	}

	/// <summary>
	/// Flags; All is the union of the eight positions, 1 through 128.
	/// </summary>
	enum LabelPosition : int
	{
		BottomRight = 1,
		Bottom = 2,
		BottomLeft = 4,
		Right = 8,
		Left = 16,
		TopRight = 32,
		Top = 64,
		TopLeft = 128,
		All = 255,
	}

	/// <summary>
	/// Indexes Rules: Slot0 Bottom, Slot1 Top, Slot2 Left, Slot3 Right, Slot4 BottomRight, Slot5
	/// BottomLeft, Slot6 TopRight, Slot7 TopLeft.
	/// </summary>
	enum PlacementSlot : int
	{
		Slot0 = 0,
		Slot1 = 1,
		Slot2 = 2,
		Slot3 = 3,
		Slot4 = 4,
		Slot5 = 5,
		Slot6 = 6,
		Slot7 = 7,
	}
	#endregion
}
}
