/*
 * Declares a contract for an object that exposes designer verbs and action lists for a component,
 * together with that component's designer.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Summary description for IExternalDesigner.
	/// </summary>
	public interface IExternalDesigner	{
		DesignerVerbCollection Verbs {get;}
		IComponent Component {get;set;}
		ComponentDesigner Designer {get;set;}
		/// <summary>
		/// Takes an existing list as input and returns the action lists as a collection.
		/// </summary>
		DesignerActionListCollection GetActionLists(IList baseList);
		void RefreshActionList();
	}
}
