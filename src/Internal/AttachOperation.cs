/*
 * Direction of attach mapping: physical to logical, or the reverse.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public enum AttachOperation
	{
		PhysicalToLogical,
		LogicalToPhysical
	}
}
