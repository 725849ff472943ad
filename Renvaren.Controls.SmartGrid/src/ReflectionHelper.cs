using System;
using System.Reflection;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Calls into the designer types, which are loaded only inside a designer.
	/// </summary>
	internal static class ReflectionHelper
	{
		/// <summary>
		/// Invokes the static method of the type named relative to Renvaren.Controls.SmartGrid in
		/// any loaded assembly. Returns null when the type or method is absent or the call fails.
		/// </summary>
		public static object InvokeStaticMethod(string typeName, string methodName, object[] args)
		{
			try
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType("Renvaren.Controls.SmartGrid." + typeName);
					if (type == null)
						continue;
					MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
					return method == null ? null : method.Invoke(null, args);
				}
			}
			catch
			{
			}
			return null;
		}
	}
}
