namespace DravoTec.WinForms
{
	/// <summary>
	/// Kind of 3D edge drawn by <see cref="SimpleBorderCore.DrawEdge"/>.
	/// </summary>
	public enum BorderCoreType
	{
		Raised = 0,
		Sunken = 1
	}
}
