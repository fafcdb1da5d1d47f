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
		// the two panes as the drag started
		int sizeFirst;
		int total;
		bool firstBefore;
		double proportion;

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
		/// Takes the sizes and proportions of the two panes as the layout left them.
		/// </summary>
		void Capture()
		{
			Pane first = panes[index];
			Pane second = panes[index + 1];
			Rectangle rcFirst = first.GetInnerBounds(scaleInfo);
			Rectangle rcSecond = second.GetInnerBounds(scaleInfo);
			sizeFirst = scaleInfo.m_bHorizontal ? rcFirst.Width : rcFirst.Height;
			total = sizeFirst + (scaleInfo.m_bHorizontal ? rcSecond.Width : rcSecond.Height);
			// the order on the screen decides which pane grows
			firstBefore = scaleInfo.m_bHorizontal ? rcFirst.Left <= rcSecond.Left : rcFirst.Top <= rcSecond.Top;
			proportion = first.Proportion + second.Proportion;
		}

		/// <summary>
		/// Moves the splitter <paramref name="delta"/> pixels (towards the pane after it when positive)
		/// from where the layout placed it: the two panes share their proportion by their new sizes.
		/// </summary>
		internal void MoveSplitter(int delta)
		{
			if (total <= 0)
				return;
			int newFirst = sizeFirst + (firstBefore ? delta : -delta);
			newFirst = Math.Max(1, Math.Min(total - 1, newFirst));
			Pane first = panes[index];
			first.Proportion = proportion * newFirst / total;
			panes[index + 1].Proportion = proportion - first.Proportion;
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
			Capture();
			return UITrackDirection.Splitter;
		}

		void IUIObjectTrack.MouseTracking(int x, int y)
		{
			Track(x, y);
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y)
		{
			Track(x, y);
		}

		/// <summary>
		/// Moves the splitter with the mouse (the panes are resized while the mouse moves).
		/// </summary>
		void Track(int x, int y)
		{
			MoveSplitter(scaleInfo.m_bHorizontal ? x - start.X : y - start.Y);
		}

		#endregion
	}
}
