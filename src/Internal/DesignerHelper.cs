/*
 * Design-time helpers for substring extraction, for pushing a chart reference into components with
 * change notifications, and for loading designer types from an assembly cached in a static field.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;
using System.ComponentModel.Design;
namespace DravoTec.WinForms.Internal
{
	internal struct DesignerHelper
	{
		internal const double MaxValue = 1.7976931348623157E+308;
		private static Assembly designerAssembly;
		/// <summary>
		/// Returns the text after prefix up to terminator, or to the end if there is no terminator;
		/// for "a=1;b=2" with prefix "b=" and ';' it gives "2", and a prefix that is absent gives
		/// an empty string.
		/// </summary>
		internal static string ExtractSegment(string text, string prefix, char terminator)
		{
			int startIndex;
			int endIndex;
			if (prefix == null)
			{
				startIndex = 0;
			}
			else
			{
				startIndex = text.IndexOf(prefix);
				if (startIndex == -1)
				{
					return string.Empty;
				}
				startIndex += prefix.Length;
			}
			endIndex = text.IndexOf(terminator, startIndex);
			if (endIndex != -1)
			{
				return text.Substring(startIndex, endIndex - startIndex);
			}
			return text.Substring(startIndex);
		}
		/// <summary>
		/// For each component it raises changing, sets a Chart property by reflection, raises
		/// changed and refreshes the descriptor; a MissingMethodException from the set is swallowed
		/// so the notifications still fire.
		/// </summary>
		internal static void NotifyComponentsChanged(IComponent[] components, object chart)
		{
			IComponent[] list = components;
			for (int i = 0; i < list.Length; i++)
			{
				IComponent component = list[i];
				IComponentChangeService changeService = null;
				if (component.Site != null)
				{
					changeService = (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
				}
				if (changeService != null)
				{
					changeService.OnComponentChanging(component, null);
				}
				try
				{
					component.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, component, new object[]
					{
						chart
					});
				}
				catch (MissingMethodException)
				{
				}
				if (changeService != null)
				{
					changeService.OnComponentChanged(component, null, null, null);
				}
				TypeDescriptor.Refresh(component);
			}
		}
		/// <summary>
		/// Any exception yields null, and a failed assembly load leaves the cache null, so the next
		/// call retries the load.
		/// </summary>
		public static Type LoadDesignerType(string typeName)
		{
			Type type;
			try
			{
				if (DesignerHelper.designerAssembly == null)
				{
					DesignerHelper.designerAssembly = Assembly.Load("DravoTec.Designer, Version=7.0.5764.29669");
				}
				type = DesignerHelper.designerAssembly.GetType("DravoTec.Designer." + typeName);
			}
			catch
			{
				type = null;
			}
			return type;
		}
	}
}
