using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The splitter between two panes: dragging it moves the space between them
	/// (it changes the <see cref="Pane.Proportion"/> of both).
	/// </summary>
	internal sealed class ChartPane : IUIObject, IUIObjectTrack
	{
		PaneCollection panes;
		int index;
		ScaleInfoBase scaleInfo;
		Point start;

		internal ChartPane(PaneCollection panes, int index, ScaleInfoBase scaleInfo)
		{
			this.panes = panes;
			this.index = index;
			this.scaleInfo = scaleInfo;
		}

		/// <summary>
		/// The pane before the splitter.
		/// </summary>
		internal Pane Pane
		{
			get { return panes[index]; }
		}

		/// <summary>
		/// Moves the splitter by <paramref name="delta"/> pixels (towards the pane after it when positive).
		/// </summary>
		internal void MoveSplitter(ScaleInfoBase scaleInfo, int delta)
		{
			Pane first = panes[index];
			Pane second = panes[index + 1];
			Rectangle rcFirst = first.GetInnerBounds(scaleInfo);
			Rectangle rcSecond = second.GetInnerBounds(scaleInfo);
			int sizeFirst = scaleInfo.m_bHorizontal ? rcFirst.Width : rcFirst.Height;
			int sizeSecond = scaleInfo.m_bHorizontal ? rcSecond.Width : rcSecond.Height;
			int total = sizeFirst + sizeSecond;
			if (total <= 0 || delta == 0)
				return;
			// Growing towards the second pane enlarges the first one; the order on the screen decides the sign.
			bool firstBefore = scaleInfo.m_bHorizontal ? rcFirst.Left <= rcSecond.Left : rcFirst.Top <= rcSecond.Top;
			int newFirst = sizeFirst + (firstBefore ? delta : -delta);
			newFirst = Math.Max(1, Math.Min(total - 1, newFirst));
			double proportion = first.Proportion + second.Proportion;
			first.Proportion = proportion * newFirst / total;
			second.Proportion = proportion - first.Proportion;
		}

		#region IHitTestElement Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.Splitter; }
		}

		object IHitTestElement.ContextData
		{
			get { return Pane; }
		}

		#endregion

		#region IUIObject Members

		int IUIObject.GetCommandMenu()
		{
			// a splitter has no context menu
			return -1;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return true;
		}

		string IUIObject.GetString(UIString kind)
		{
			return string.Empty;
		}

		object IUIObject.GetValue(UIValue type)
		{
			if (type == UIValue.Index)
				return index;
			return null;
		}

		#endregion

		#region IUIObjectTrack Members

		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y)
		{
			start = new Point(x, y);
			return UITrackDirection.Splitter;
		}

		void IUIObjectTrack.MouseTracking(int x, int y)
		{
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y)
		{
			int delta = scaleInfo.m_bHorizontal ? x - start.X : y - start.Y;
			MoveSplitter(scaleInfo, delta);
		}

		#endregion
	}
}
