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
		internal static void NotifyComponentsChanged(IComponent[] components, object chart)
		{
			IComponent[] array = components;
			for (int i = 0; i < array.Length; i++)
			{
				IComponent iComponent = array[i];
				IComponent iComponent2 = iComponent;
				IComponentChangeService iComponentChangeService = null;
				if (iComponent2.Site != null)
				{
					iComponentChangeService = (IComponentChangeService)iComponent2.Site.GetService(typeof(IComponentChangeService));
				}
				if (iComponentChangeService != null)
				{
					iComponentChangeService.OnComponentChanging(iComponent2, null);
				}
				try
				{
					iComponent2.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, iComponent2, new object[]
					{
						chart
					});
				}
				catch (MissingMethodException)
				{
				}
				if (iComponentChangeService != null)
				{
					iComponentChangeService.OnComponentChanged(iComponent2, null, null, null);
				}
				TypeDescriptor.Refresh(iComponent2);
			}
		}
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
