using System;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;


/// <summary>Class provides helper methods to translate strings using a resource (RESX) file</summary>
internal class Localizer
{
	/// <value>String that describes the root namespace of the application</value>
	private static string RootNamespace = "Teldevex.Galrivik.ApplicationLayer.StandVis";

	/// <value>Provides access to the application resources</value>
	private static ResourceManager ResMgr;

	/// <value>Contains a list of the supported cultures</value>
	public static String[] SupportedCultures = {
                                "en",
                                "sv"
    };


	/// <summary>
	/// Resources are read from "&lt;root namespace&gt;.MultiLang" in this assembly, or from plain
	/// "MultiLang" when no root namespace is set.
	/// </summary>
	static Localizer()
	{
		if( RootNamespace.Length > 0 )
			ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
		else
			ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
	}

	/// <summary>Called once to specifically define a multi language culture for the application</summary>
	/// <param name="ci">Multi language culture e.g. New CultureInfo("en-AU")</param>
	public static void ml_UseCulture(CultureInfo ci)
	{
		// override thread culture with user selected culture
		Thread.CurrentThread.CurrentUICulture = ci;
	}

	/// <summary>Provides translation for a string/resource in the resource file</summary>
	/// <param name="StringID">Numeric ID of the string</param>
	/// <param name="Text">The default text of the string; not used for the lookup</param>
	/// <returns>Translated string</returns>
	public static string ml_string(int StringID, string Text)
	{
		// Only the ID is used for the lookup; the default text is never returned, even when the ID
		// is missing.
		return ml_resource(StringID);
	}

	/// <summary>Provides translation for a string/resource in the resource file. Note the alternative method ml_string()</summary>
	/// <param name="StringID">Numeric ID of the string</param>
	/// <returns>Translated string</returns>
	public static string ml_resource(int StringID)
	{
        // Keys are the ID with an underscore in front, e.g. 114 is looked up as "_114". Lookup
        // follows the current UI culture.
        return ResMgr.GetString("_" + StringID.ToString());
	}

}
