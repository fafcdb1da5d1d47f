/*
 * Tracks which chart item is highlighted and raises highlight events as the mouse moves, hovers,
 * enters and leaves a highlight source. State lives in packed flags, the current resolver, a hover
 * counter and a lock nesting count. The mouse and key handlers decide whether to start or clear a
 * highlight, and the private HighlightItem and Highlight update modes and resolver and then raise
 * Highlighting before Highlighted through GenerateEvent. While Lock holds a nonzero count the
 * Locked bit is cleared and the mouse handlers return early; the public HighlightItem locks once
 * and ClearHighlight releases every lock. ApplyHighlight layers gallery-supplied and user point
 * attributes onto an attributes object.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Provides highlight functionality for the chart control.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class HighlightAttributes : IHighlightManager, IDisposable, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// The mask 7 used below copies bits 0x1, 0x2 and 0x4 into HighlightModes, so Dimmed2 and
		/// UrlEnabled also travel as mode bits in every event raised here.
		/// </summary>
		[Flags]
		private enum HighlightFlags
		{
			Dimmed2 = 0x0002,
			UrlEnabled = 0x0004,

			Locked = 0x0100,
			Ignored = 0x0200,

			Hovered = 0x0400,

			EnabledFlag = 0x0800,

			Transitioning = 0x1000,
			IgnorePointFlag = 0x2000,

			/// <summary>
			/// Serialize hands only these bits to the serializer; Hovered, Ignored, Transitioning
			/// and UrlEnabled are left out of what it is given.
			/// </summary>
			Persistent = Dimmed2 | Locked | EnabledFlag | IgnorePointFlag,
			/// <summary>
			/// Locked starts set alongside EnabledFlag, so mouse handling is active as soon as the
			/// object exists.
			/// </summary>
			Default = Dimmed2 | Locked | EnabledFlag
		}

		HighlightModes m_Modes;
		HighlightSpeed m_Speed;
		HighlightFlags m_Flags;
		IHighlightSource m_IgnoredSource;
		Chart m_Chart;
		/// <summary>
		/// Nesting count kept by Lock; while it is nonzero, Enabled does not touch the Locked bit.
		/// </summary>
		int m_Halted;
		IHighlightResolver m_Resolver;

		/// <summary>
		/// Hover notifications since the last move or leave, compared with (int)m_Speed to delay
		/// highlighting.
		/// </summary>
		int m_Hover;
		/// <summary>
		/// m_GalleryAttributes is cached for m_AppliedGallery and m_AppliedModes and fetched again
		/// in ApplyHighlight when either changes.
		/// </summary>
		PointAttributes m_PointAttributes, m_GalleryAttributes;
		Gallery m_AppliedGallery;
		HighlightModes m_AppliedModes;
		HighlightEventHandler m_Highlighted;
		HighlightingEventHandler m_Highlighting;

		/// <summary>
		/// Initializes a new instance of the HighlightAttributes class.
		/// </summary>
		public HighlightAttributes ()
			: this ((Chart)null)
		{
		}
		
		internal HighlightAttributes (Chart chart)
		{
			m_Speed = HighlightSpeed.Normal;
			m_Flags = HighlightFlags.Default;
			m_Chart = chart;
		}

		private void ResetPointAttributes ()
		{
			m_GalleryAttributes = null;
			// Setting the gallery to -1 makes the next ApplyHighlight fetch again unless
			// attributes.gallery is also -1.
			m_AppliedGallery = (Gallery)(-1);
		}

		void IDisposable.Dispose ()
		{
			if (m_PointAttributes != null)
				((IDisposable)m_PointAttributes).Dispose ();
			ResetPointAttributes ();
		}

		void IPersistable.Serialize (bool store, IPersistBase pb)
		{
			// The value returned by the serializer replaces all of m_Flags, including runtime
			// bits.
			m_Flags = (HighlightFlags)pb.Serialize (
				"Flags",
				m_Flags & HighlightFlags.Persistent,
				HighlightFlags.Default);			
			m_Speed = (HighlightSpeed)pb.Serialize ("Speed", m_Speed, HighlightSpeed.Normal);
			m_PointAttributes = (PointAttributes)pb.Serialize("PointAttributes", m_PointAttributes, (string)null, ObjFlags.None);
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient)
		{
			// An ambient that is not a Chart sets m_Chart to null.
			m_Chart = ambient as Chart;
		}

		void IHighlightManager.HighlightItem (object item, HighlightEventArgs e)
		{
			HighlightItem(item, e, true);
		}

		void IHighlightManager.OnMouseMove (int x, int y, IHighlightSource source)
		{
			// With Locked clear (disabled, or held by Lock), movement is ignored.
			if ((m_Flags & HighlightFlags.Locked) == 0)
				return;

			// Any movement clears Hovered and the hover counter, so hovering must build up again
			// from zero.
			bool resetMouse = false;
			if ((m_Flags & HighlightFlags.Hovered) != 0)
			{
				m_Flags &= ~HighlightFlags.Hovered;
				resetMouse = true;
			}
			m_Hover = 0;

			if (IsHighlighting)
			{
				HighlightEventArgs e = new HighlightEventArgs();
				if (source.IsHighlight(m_Chart, new Point(x,y), e))
				{
					// Acts only when the pointer reaches an item with a different resolver.
					// Immediate mode highlights it at once; otherwise the old highlight is cleared
					// and the new item waits for hover.
					if (!object.Equals(m_Resolver, e.Resolver))
					{
						if ((e.Mode & HighlightModes.Immediate) != 0)
							HighlightItem (source, e, false);
						else
						{
							Highlight (source, false);
							resetMouse = true;
						}
					}
				}
				else 
				{
					Highlight (source, false);
					resetMouse = true;
				}
			}

			if (resetMouse)
				source.ResetMouse();
		}

		void IHighlightManager.OnMouseHover (object sender, IHighlightSource source)
		{
			if ((m_Flags & HighlightFlags.Locked) == 0)
				return;
			if (m_Chart.Capture)
				return;

			// For example, if (int)m_Speed is 3, the first two hovers only reset the mouse and the
			// third goes on to highlight.
			++m_Hover;
			if (m_Hover < (int)m_Speed)
			{
				source.ResetMouse ();
				return;
			}

			// After Ignore, one completed hover is used up here. Hovered is set so the next move
			// calls ResetMouse.
			if ((m_Flags & HighlightFlags.Ignored) != 0)
			{
				m_Flags &= ~HighlightFlags.Ignored;
				m_Flags |= HighlightFlags.Hovered;
				return;
			}

			// The sender must be a Control; the position is read from the current cursor, not from
			// event data.
			Control c = (Control)sender;
			Point p = c.PointToClient (Control.MousePosition);
			HighlightEventArgs e = new HighlightEventArgs ();

			if (source.IsHighlight (m_Chart, p, e))
				HighlightItem (source, e, false);
			else
			{
				Highlight (source, false);
				source.ResetMouse ();
			}
		}

		void IHighlightManager.OnMouseLeave (IHighlightSource source)
		{
			if ((m_Flags & HighlightFlags.Locked) != 0)
			{
				m_Hover = 0;
				Highlight (source, false);
			}
		}

		void IHighlightManager.OnMouseEnter(IHighlightSource source)
		{
			// While Ignored, entering a different source the first time with no recorded source
			// records it, and entering another source clears Ignored. Example: Ignore(null), enter
			// A records A, then enter B clears the ignore.
			if ((m_Flags & HighlightFlags.Ignored) != 0 && m_IgnoredSource != source)
			{
				if (m_IgnoredSource != null)
				{
					m_Flags &= ~HighlightFlags.Ignored;
					m_IgnoredSource = null;
				}
				else
					m_IgnoredSource = source;
			}
		}

		IHighlightResolver IHighlightManager.Resolver
		{
			get
			{
				return m_Resolver;
			}
		}

		HighlightState IHighlightManager.GetState(HighlightType ht, object item)
		{
			return (m_Resolver == null) ? HighlightState.Normal : m_Resolver.GetState(ht, item);
		}

		Highlightable IHighlightManager.CanHighlight(HighlightType ht, object item)
		{
			return (m_Resolver == null) ? Highlightable.No : m_Resolver.CanHighlight(ht, item);
		}

		HighlightModes IHighlightManager.Mode
		{
			get
			{
				return m_Modes;
			}
		}

		void IHighlightManager.ApplyHighlight (AttributesBase attributes)
		{
			// Gallery attributes are fetched again only when the gallery or the modes differ from
			// the cached pair.
			if (m_AppliedGallery != attributes.gallery || m_AppliedModes != m_Modes)
			{
				m_AppliedModes = m_Modes;
				m_AppliedGallery = (Gallery)attributes.gallery;
				ResetPointAttributes ();
				m_GalleryAttributes = (PointAttributes) attributes.galleryType.GetAttr (attributes.galleryIndex, GalleryAttribute.Highlight, this, null);
			}
			// Gallery attributes are applied first and user point attributes after them, so the
			// user values are applied last.
			if (m_GalleryAttributes != null)
				m_GalleryAttributes.Apply (attributes);
			if (m_PointAttributes != null)
				m_PointAttributes.Apply (attributes);
		}

		void IHighlightManager.Ignore (IHighlightSource source)
		{
			m_Flags |= HighlightFlags.Ignored;
			m_IgnoredSource = source;
			if (source != null)
				source.ResetMouse ();
		}

		IUIObject IHighlightManager.GetUIObject (HighlightEventArgs e)
		{
			return null;
		}

		int IHighlightManager.Lock(int offset)
		{
			// Example: from 0, Lock(1) clears Locked and gives 1; Lock(1) gives 2; Lock(-1) gives
			// 1; Lock(-1) gives 0 and Locked follows EnabledFlag again. An offset of 0 changes
			// nothing.
			if (m_Halted == 0 && offset > 0)
				m_Flags &= ~HighlightFlags.Locked;

			m_Halted += offset;

			if (m_Halted == 0 && offset < 0)
			{
				if ((m_Flags & HighlightFlags.EnabledFlag) != 0)
					m_Flags |= HighlightFlags.Locked;
				else
					m_Flags &= ~HighlightFlags.Locked;
			}

			return m_Halted;
		}

		void IHighlightManager.GenerateEvent (HighlightEvent e, IUIObject obj)
		{
			// Only Url events are handled; any other value is ignored.
			switch (e)
			{
				case HighlightEvent.Url:
					m_Chart.OnProcessUrl (obj);
					break;
			}
		}

		event HighlightEventHandler IHighlightManager.Highlighted
		{
			add { m_Highlighted += value; }
			remove { m_Highlighted -= value; }
		}

		void IHighlightManager.ShowHighlightedObject(IHitTestElement e, MouseButtons button)
		{
			IHighlightObject hg = e as IHighlightObject;
			if (hg == null)
				return;
			HighlightEventArgs he = new HighlightEventArgs ();
			he.Resolver = m_Resolver;
			he.MouseButton = button;
			// Goes on only when the hit object reports a highlight and yields a resolver; halt is
			// true, so a resolver equal to the current one is skipped.
			if (hg.IsHighlight(m_Chart, e.ContextData, he) && he.Resolver != null)
				HighlightItem (null, he, true);
		}

		void IHighlightManager.ClearHighlight (object sender)
		{
			Highlight(sender, false);
		}

		/// <summary>
		/// Shares m_Highlighted with the interface event, so subscribers from either are all raised
		/// together.
		/// </summary>
		internal event HighlightEventHandler Highlighted
		{
			[MethodImpl (MethodImplOptions.Synchronized)]
			add {m_Highlighted += value;}
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove {m_Highlighted -= value;}
		}

		internal event HighlightingEventHandler Highlighting
		{
			[MethodImpl (MethodImplOptions.Synchronized)]
			add {m_Highlighting += value;}
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove {m_Highlighting -= value;}
		}

		internal bool IsHighlighting
		{
			get { return (m_Modes & HighlightModes.On) != 0; }
		}

		private IHighlightResolver GenerateEvent (object sender, HighlightEventArgs e, IHighlightResolver resolver)
		{
			// Highlighting handlers may swap he.Resolver, and callers store the returned resolver.
			// Without a resolver, a left-button event at 0,0 with no hit element is built.
			if (m_Highlighting != null)
			{
				HighlightingEventArgs he;
				if (resolver != null)
				{
					he = resolver.GetHighlightingEventArgs ();
					he.Resolver = resolver;
				}
				else
					he = new HighlightingEventArgs (new MouseEventArgs (MouseButtons.Left, 1, 0, 0, 0), (IHitTestElement)null);

				m_Highlighting (sender, he);

				if (he.Resolver != resolver)
					resolver = he.Resolver;
			}

			if (m_Highlighted != null)
				m_Highlighted (sender, e);

			return resolver;
		}

		private void HighlightItem (object sender, HighlightEventArgs e, bool halt)
		{
			// With subscribers and an active highlight, a Transition event goes out first:
			// Highlighting sees the new resolver and Highlighted sees args holding the old one.
			// The early return for an equal resolver applies only inside this block.
			if (m_Highlighted != null && IsHighlighting)
			{
				if (halt && object.Equals(m_Resolver, e.Resolver))
					return;

				// the low flag bits carry the mode bits that are kept between highlights
				m_Modes = (HighlightModes)((int)m_Flags & 7);
				HighlightEventArgs ne = new HighlightEventArgs (HighlightModes.Transition);
				ne.Resolver = m_Resolver;
				m_Resolver = e.Resolver;
				m_Resolver = GenerateEvent (sender, ne, m_Resolver);
			}

			bool transitioning = (m_Flags & HighlightFlags.Transitioning) != 0;
			// Probes the resolver with an empty SeriesPointInfo; when the answer differs from the
			// stored Transitioning bit, the cached gallery attributes are dropped.
			bool supported = e.Resolver.CanHighlight (HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
			if (supported != transitioning)
				ResetPointAttributes ();

			if (supported)
				m_Flags |= HighlightFlags.Transitioning;
			else
				m_Flags &= ~HighlightFlags.Transitioning;

			// The final mode is the caller's mode plus On plus the low flag bits, written back
			// into e so handlers see all of it.
			m_Modes = e.Mode | HighlightModes.On;
			m_Resolver = e.Resolver;
			m_Modes |= (HighlightModes)((int)m_Flags & 7);
			e.Mode = m_Modes;
			m_Resolver = GenerateEvent (sender, e, m_Resolver);
		}

		internal void HandleKey (bool down, System.Windows.Forms.KeyEventArgs e, IHighlightSource source)
		{
			// The resolver reports whether the key changed the highlight; if so it is shown again
			// immediately, with halt false so the same resolver is not skipped.
			if (m_Resolver != null && m_Resolver.OnKey (down, e))
			{
				HighlightEventArgs immediateArgs = new HighlightEventArgs (HighlightModes.Immediate);
				immediateArgs.Resolver = m_Resolver;
				HighlightItem (source, immediateArgs, false);
			}
		}

		internal void RefreshHighlight ()
		{
			// Only the low three mode bits are replaced from the flags and the other mode bits
			// stay. The resolver returned by GenerateEvent is discarded.
			m_Modes &= ~(HighlightModes)7;
			m_Modes |= (HighlightModes)((int)m_Flags & 7);
			GenerateEvent (null, new HighlightEventArgs (m_Modes | HighlightModes.GlobalChange), m_Resolver);
		}

		internal bool Url
		{
			get { return (m_Flags & HighlightFlags.UrlEnabled) != 0; }
			set
			{
				if (value)
					m_Flags |= HighlightFlags.UrlEnabled;
				else
					m_Flags &= ~HighlightFlags.UrlEnabled;
				// Refreshes so that handlers receive the changed UrlEnabled mode bit.
				RefreshHighlight();
			}
		}

		private void Highlight (object sender, bool halt)
		{
			// With halt, Lock(-m_Halted) brings the count to zero and restores Locked from
			// Enabled, so ClearHighlight overrides every outstanding lock.
			if (halt && m_Halted != 0)
				((IHighlightManager)this).Lock (-m_Halted);

			if (IsHighlighting && (m_Flags & HighlightFlags.Locked) != 0)
			{
				// Dropping to the low flag bits removes On, which ends IsHighlighting until the
				// next HighlightItem.
				m_Modes = (HighlightModes)((int)m_Flags & 7);
				if (m_Highlighted != null)
					GenerateEvent (sender, new HighlightEventArgs (HighlightModes.None), null);
				m_Resolver = null;
			}
		}

		/// <summary>
		/// Gets a string which is the type name. For internal use only.
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			return "Highlight Attributes";
		}

		[EldevexDescription("HighlightAttributes.Enabled"), NotifyParentProperty(true), DefaultValue(true)]
		public bool Enabled
		{
			get { return (m_Flags & HighlightFlags.EnabledFlag) != 0; }
			set
			{
				// With locks outstanding only EnabledFlag changes; the final Lock release copies
				// it into Locked.
				if (value)
				{
					m_Flags |= HighlightFlags.EnabledFlag;
					if (m_Halted == 0)
						m_Flags |= HighlightFlags.Locked;
				}
				else
				{
					m_Flags &= ~HighlightFlags.EnabledFlag;
					if (m_Halted == 0)
						m_Flags &= ~HighlightFlags.Locked;
				}
			}
		}

		[EldevexDescription("HighlightAttributes.Dimmed"), NotifyParentProperty(true), DefaultValue(true)]
		public bool Dimmed
		{
			get { return (m_Flags & HighlightFlags.Dimmed2) != 0; }
			set
			{
				if (value)
					m_Flags |= HighlightFlags.Dimmed2;
				else
					m_Flags &= ~HighlightFlags.Dimmed2;
			}
		}

		/// <summary>
		/// Determines whether the highlight attributes are ignored rather than applied to a datapoint.
		/// </summary>
		[EldevexDescription("HighlightAttributes.IgnorePointAttributes"), NotifyParentProperty(true), DefaultValue(false)]
		public bool IgnorePointAttributes
		{
			get { return (m_Flags & HighlightFlags.IgnorePointFlag) != 0; }
			set
			{
				if (value)
					m_Flags |= HighlightFlags.IgnorePointFlag;
				else
					m_Flags &= ~HighlightFlags.IgnorePointFlag;
			}
		}

		[EldevexDescription("HighlightAttributes.Speed"), NotifyParentProperty(true), DefaultValue(HighlightSpeed.Normal)]
		public HighlightSpeed Speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Browsable (false)]
		public PointAttributes PointAttributes 
		{
			get 
			{
				// Created on first access; Dispose disposes it only if it was created.
				if (m_PointAttributes == null) 
					m_PointAttributes = new PointAttributes();
				return m_PointAttributes; 
			}
		}

		/// <summary>
		/// Highlights the specified chart item.
		/// </summary>
		/// <param name="item">The item to highlight.</param>
		public void HighlightItem (object item)
		{
			// Clears first, which also releases any earlier lock. A PointAttributes item is
			// wrapped in a PointTrackObject, and after showing, Lock(1) keeps mouse handlers from
			// clearing it until ClearHighlight. Items that are neither type return before any lock
			// is taken.
			ClearHighlight (null);
			IHitTestElement hte = item as IHitTestElement;
			PointAttributes pa = item as PointAttributes;
			if (pa != null)
				hte = new PointTrackObject (m_Chart, pa.Series, pa.Point, true, false);
			if (hte == null)
				return;
			((IHighlightManager)this).ShowHighlightedObject(hte, MouseButtons.Left);
			((IHighlightManager)this).Lock(1);
		}

		/// <summary>
		/// This function clears any highlight.
		/// </summary>
		public void ClearHighlight (object sender)
		{
			Highlight (sender, true);
		}
	}
}
