/*
 * Produces C# source for one read-only static string property per resource key, and supplies the
 * C# file template that the build task fills in.
 */
namespace StringsResourceGeneratorTask
{
    #region Using directives

    using System;
    using System.Security;

    #endregion Using directives

    internal class CSController : CodeTypeController
    {
        #region Private constants

        /// <summary>
        /// Joined in order for key Greeting, these give a newline, "public static string Greeting",
        /// a brace on its own line, the getter calling GetString("Greeting"), and a closing brace
        /// followed by a newline.
        /// </summary>
        private static readonly string PropertyDeclaration = Environment.NewLine + "public static string ";
        private static readonly string OpenProperty = Environment.NewLine + "{" + Environment.NewLine;
        private static readonly string StartBody = "    get { return GetString(\"";
        private static readonly string EndBody = "\"); }";
        private static readonly string CloseProperty = Environment.NewLine + "}" + Environment.NewLine;

        #endregion Private constants

        #region Public members

        #region Public constructors

        public CSController()
        {
        }

        #endregion Public constructors

        #region Public properties

        public override string StringsCodeTemplate
        {
            get
            {
                return Resources.StringsCodeTemplateCS;
            }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// The key goes in unescaped, both as the property name and inside the string literal, so
        /// it must be a valid C# identifier.
        /// </summary>
        public override string GeneratePropertyCode(ResourceProperty resourceProperty)
        {
            string propertyCode = PropertyDeclaration + resourceProperty.Key + OpenProperty +
                StartBody + resourceProperty.Key + EndBody + CloseProperty;

            return propertyCode;
        }

        #endregion Public methods

        #endregion Public members
    }
}
