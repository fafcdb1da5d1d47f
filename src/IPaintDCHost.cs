using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	/// <summary>
	/// Implemented by the control that owns a painting surface: turns the object that was current while an area
	/// was painted (<see cref="IGraphicsEx.CurrentObject"/>) into the user interface object of that area.
	/// </summary>
	public interface IPaintDCHost {
		IUIObject BuildUIObject(object obj);
	}
}
