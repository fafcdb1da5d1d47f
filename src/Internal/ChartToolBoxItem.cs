using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;

using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Summary description for ChartToolBoxItem.
	/// </summary>
	[Serializable]
	public class ChartToolBoxItem : ToolboxItem{
		#region ContructorSerialization
		public ChartToolBoxItem() { 
		}

		/// <summary>
		/// Initializes a new instance of the ChartToolboxItem class, using the specified type.
		/// </summary>
		/// <param name="type"></param>
		public ChartToolBoxItem(System.Type type) : base(type) {
			// this info is presented when the item is lost in the toolbox
			object[] attr = this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
			if (attr != null && attr.Length > 0)
				Description = ((System.Reflection.AssemblyProductAttribute)attr[0]).Product;
		}

		/// <summary>
		/// Initializes a new instance of the ChartToolboxItem class, using the specified data.
		/// </summary>
		private ChartToolBoxItem(SerializationInfo info, StreamingContext context) { 
			this.Deserialize(info, context);
		}
		#endregion

		/// <summary>
		/// Gets the version of the ChartToolboxItem.
		/// </summary>
		public override string Version {
			get {
				return "7.0";
			}
		}

		protected override IComponent[] CreateComponentsCore(IDesignerHost host) {
			ITypeResolutionService typeResolutionService = null;
			IComponent[] baseComps = null;
			DravoTec.WinForms.Chart chart;
			IComponent[] comps;
			if (host == null) return base.CreateComponentsCore(host);
			this.OnComponentsCreating(new ToolboxComponentsCreatingEventArgs(host));
			typeResolutionService = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
			baseComps = null;
			// try to use the external extensions editor
			if (typeResolutionService != null) {
				try {
					AssemblyName asmBase = new AssemblyName("DravoTec.WinForms.Base");
					AssemblyName asmAdorn = new AssemblyName("DravoTec.WinForms.Adornments");
					AssemblyName asmOut = new AssemblyName("DravoTec.WinForms");
					typeResolutionService.ReferenceAssembly(asmBase);
					typeResolutionService.ReferenceAssembly(asmOut);
					typeResolutionService.ReferenceAssembly(asmAdorn);
					Type xmlModifier = DesignerHelper.LoadDesignerType("ExtensionManager");				
					baseComps = (IComponent[])xmlModifier.InvokeMember("Launch", BindingFlags.InvokeMethod, null, null, new object[]{typeResolutionService, host.Container, typeof(DravoTec.WinForms.Chart), true});
				} catch (COMException) {
					return base.CreateComponentsCore(host);
				} catch (Exception ex){
					IUIService ui = (IUIService)host.GetService(typeof(IUIService));
					if (ui != null) {
						ui.ShowError(ex);
					}
				}
			}
			chart = (DravoTec.WinForms.Chart)host.CreateComponent(typeof(DravoTec.WinForms.Chart));
			if (host.Container != null) {
				host.Container.Add(chart);
			}
			if (baseComps == null) {
				comps = new IComponent[1];
			} else {
				comps = new IComponent[baseComps.Length + 1];
				baseComps.CopyTo(comps, 1);
			}
			comps[0] = chart;
			return comps;
		}
	}
}
