/*
 * Supplies a read-only PropertyDescriptor base that leaves GetValue and PropertyType to
 * subclasses; values can never be reset, set or serialized, and ComponentType is null.
 */
using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Kind of a "base class" for PropertyDescriptor derivation...
	/// </summary>
	#region BasicDescriptor
	public abstract class BasicDescriptor : PropertyDescriptor
	{
		#region Constructors

		/// <summary>
		/// The given name becomes the descriptor's Name, and no attributes are passed.
		/// </summary>
		protected BasicDescriptor(string sName) : base(sName, null) {}

		#endregion

		#region Methods

		public override bool CanResetValue(Object component) 
			{ return false; }

		public override Type ComponentType 
			{ get { return null; } }

		public override bool IsReadOnly 
			{ get { return true; } }

		public override void ResetValue(Object component) {}

		/// <summary>
		/// Writes are dropped without error, matching IsReadOnly.
		/// </summary>
		public override void SetValue(Object component, Object value) {}

		public override bool ShouldSerializeValue(Object component) 
			{ return false; }

		#endregion
	}
	#endregion
}
