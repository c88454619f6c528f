/*
 * Finds a name for the running program. It uses the entry assembly's simple name, or, when there
 * is no entry assembly, the given default and then the EntryAssemblyName app setting.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;
	using System.Configuration;
	using System.Reflection;

	/// <summary/>
	public class ReflectionUtil
	{
		#region Methods

		/// <summary/>
		public static string GetCurrentEntryAssemblyName(string defaultAssemblyName = null)
		{
			string assemblyName = null;
			try
			{
				if (Assembly.GetEntryAssembly() != null)
				{
					assemblyName = Assembly.GetEntryAssembly().GetName().Name;
				}
				else
				{
					// Running as Win32 (or unit) application, use hardcoded settings
					assemblyName = defaultAssemblyName ?? ConfigurationManager.AppSettings["EntryAssemblyName"];
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only written to the console, and the method then returns null.
				Console.WriteLine(ex);
			}

			return assemblyName;
		}

		#endregion
	}
}
