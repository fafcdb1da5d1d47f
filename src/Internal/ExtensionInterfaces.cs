/*
 * Contracts for extensions. IExtensionX attaches to an IContainerX and sets up commands, while
 * IPaintX, IKeyboardX and IMouseX are hooks for painting, keys and the mouse, each paired with an
 * enum that names its methods.
 */
namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	
	public interface IExtensionX
	{
		bool Attach(IContainerX container);
		ExtensionInfo ExtensionInfo { get;}
		bool InitializeCommands( CommandCollection commands );
		IUIObject GetUIObjectFromString(string[] argList);
	}

	public interface ILinkedExtension
	{
		Chart Chart { get; set; }
	}

	public interface IPainter
	{
		void Paint(IGraphicsEx gx, Rectangle r);
	}

	public interface IPaintX
	{
		bool PaintBackground ( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintBefore ( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintAfter ( IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY );
		bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing);
	};

	/// <summary>
	/// Members follow the IPaintX methods in declaration order, so PaintBackground is 0 and
	/// PaintRecalc is 3; IKeyboardXMethod and IMouseXMethod follow the same scheme.
	/// </summary>
	public enum IPaintXMethod
	{
		PaintBackground,
		PaintBefore,
		PaintAfter,
		PaintRecalc
	}
	
	public interface IKeyboardX
	{
		bool KeyDown( System.Windows.Forms.KeyEventArgs e );
		bool KeyUp ( System.Windows.Forms.KeyEventArgs e );
		bool SetFocus ( bool focus );
	}

	public enum IKeyboardXMethod
	{
		KeyDown,
		KeyUp,
		SetFocus
	}

	public interface IMouseX
	{
		bool MouseDown( System.Windows.Forms.MouseEventArgs e );
		bool MouseUp( System.Windows.Forms.MouseEventArgs e );
		bool MouseMove( System.Windows.Forms.MouseEventArgs e );
	}

	public enum IMouseXMethod
	{
		MouseDown,
		MouseUp,
		MouseMove
	}
}
