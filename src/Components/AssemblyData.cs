using System.Reflection;

namespace PrireLor.Components
{
	/// <summary>
	/// Reads the title and version of the running assembly.
	/// </summary>
	public class AssemblyData
	{
		/// <summary>
		/// The assembly's title, e.g. for file names and window captions.
		/// </summary>
		public static string Title
		{
			get
			{
				AssemblyTitleAttribute title = (AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
				return title.Title;
			}
		}

		/// <summary>
		/// The assembly's version, e.g. "2.0.0.0".
		/// </summary>
		public static string AssemblyVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}
	}
}
