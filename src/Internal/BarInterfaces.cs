/*
 * Contracts for bars docked around a frame and for the frame that owns them. A bar is placed with
 * AddToFrame, reports its dock side, size and z-order, lays itself out in RecalcLayout and paints
 * when asked; mouse input comes through the separate IDockableBarMouse. IFrame holds the bars,
 * sends them events and paints them, while IFrameClient lays out and paints the area between them.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

    public interface IDockableBar : IHitTest
    {
		int BarEvent ( BarEvent eventId, object eventParam);

		DockArea Dock{ set; get; }
		bool Visible{ set; get; }
		int Width{ set; get; }
		int Height{ set; get; }
		DockBorder Border{ set; get; }
		int ExternalGap { get; }
		int ZOrder{ set; get; }
		IFrame Frame{ get; }

		object Control{ get; }
		void RecalcLayout(BarLayoutEventArgs layoutArgs);

		bool PaintTest(PaintBar paintBar);
		/// <summary>
		/// PaintTest takes the same PaintBar but no PaintInfo; Paint receives PaintInfo by ref, so
		/// changes it makes are seen by the caller.
		/// </summary>
		bool Paint ( PaintBar paintBar, ref PaintInfo paintInfo );

		/// <summary>
		/// Frame below is get-only, so this is the one member of this interface through which a bar
		/// receives its frame.
		/// </summary>
		void AddToFrame(IFrame frame);
		void Repaint();
    }

	public interface IDockableBarMouse
	{
		bool OnMouseDown (MouseEventArgs mouseArgs);
		bool OnMouseUp (MouseEventArgs mouseArgs);
		bool OnMouseMove (MouseEventArgs mouseArgs);
		void OnMouseEnter ();
		void OnMouseLeave ();
		void OnMouseHover ();
		void OnCancel ();
	}

	public interface IFrame : IDisposable
	{
		void RecalcLayout(IGraphicsEx gx, LayoutFlag flags);
		PaintBar Paint ( IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase );
		IAdornment GetAdornmentInfo (ref AdornmentInfo info);
		void SendBarEvent(BarEvent barEvent, object objParam);
		void Add(IDockableBar bar, bool designMode);
		void PostAdd(IDockableBar bar);
		void RemoveBar(IDockableBar barImpl);
		void DeleteAll(bool disposing, object controlMain);
		Bitmap PaintToBitmap(Size size, PaintBar paintBar);
		void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar);
		void PaintToMetafile(Metafile mf, Size size);
		/// <summary>
		/// The out values of BeginPaint feed the next two calls: layoutPaint goes to DoPaint and
		/// layoutReset goes to EndPaint.
		/// </summary>
		void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset);
		void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint);
		void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset);

		void AddObjectToShow(object objToShow);

		PaintBar PaintInClient ( IGraphicsEx gx, ref Rectangle r, PaintBar paint );

		IFrameAmbient Ambient{ get; }
		IAdornment Border{ set; get; }
		IAdornment Background{ set; get; }
		bool FullBorder { get; }
		int IgnoreLayout{set; get;}
		bool HasSize{set; get;}
		Point Origin{ get; }
		Rectangle InsideRectangle{ get; }
		Rectangle OutsideRectangle{ set; get; }
		RECT Gaps{ get; }
		System.Collections.IEnumerable Bars  { get; }

	}

	public interface IFrameClient : IFrameAmbient
	{
		void LayoutClient(BarLayoutEventArgs args, LayoutClientState layoutState);
		void GetAdornmentInfo (ref AdornmentInfo info);
		void PaintClient ( PaintBar paint, IGraphicsEx gx, ref Rectangle r );
	}

	public interface IRequiresAmbient
	{
		/// <summary>
		/// IAmbient extends IFrameAmbient, so an IAmbient can also be handed to the SetAmbient of
		/// IRequiresFrameAmbient below.
		/// </summary>
		void SetAmbient(IAmbient ambient);
	}
	public interface IRequiresFrameAmbient
	{
		void SetAmbient(IFrameAmbient ambient);
	}
}
