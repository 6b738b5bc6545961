/*
 * Exposes string resources from a XAML resource dictionary as static properties. The static
 * constructor loads the dictionary once, and each property passes its own name as the key to
 * GetString, in the same shape that CSController emits.
 */
namespace Pippo
{
    #region Using directives

    using System;
    using System.Diagnostics;
    using System.Windows;

    #endregion Using directives

    internal static class LocalizableStrings
    {
        #region Private fields

        private static ResourceDictionary resources;

        #endregion Private fields

        #region Static constructors

        /// <summary>
        /// Runs once before first use. If loading fails, the message is traced and Resources stays
        /// null, so later lookups end in GetString's catch.
        /// </summary>
        static LocalizableStrings()
        {
            try
            {
                // Builds a component path relative to the application; the text before
                // ";component" names the assembly that holds the dictionary.
                string uriString = string.Format("{0};component/Resources/LocalizableStrings.xaml", "ForDebug");
                Uri uri = new Uri(uriString, UriKind.Relative);
                Resources = Application.LoadComponent(uri) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        #endregion Static constructors

        #region Public static properties


public static string ApplicationTitle
{
    get { return GetString("ApplicationTitle"); }
}



public static string Greeting
{
    get { return GetString("Greeting"); }
}



public static string Farewell
{
    get { return GetString("Farewell"); }
}


        #endregion Public static properties

        #region Private static properties

        private static ResourceDictionary Resources
        {
            get
            {
                return resources;
            }

            set
            {
                resources = value;
            }
        }

        #endregion Private static properties

        #region Private static methods

        /// <summary>
        /// A value that is not a string gives null through the as cast. Only an exception, such as
        /// indexing a null Resources, returns the "#####" marker instead.
        /// </summary>
        private static string GetString(string key)
        {
            try
            {
                string result = Resources[key] as string;
                
                return result;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return "#####";
        }

        #endregion Private static methods
    }
}
