/*
 * Picks the language of a XAML file's code-behind by probing for sibling files, and hands back a
 * generator for it. GetCodeTypeFromXamlFile records the probed path in the static CodeFileName, so
 * it must run before CodeFileName is read. The task then writes the generated code to that path.
 */
namespace StringsResourceGeneratorTask
{
    #region Using directives

    using System;
    using System.IO;

    #endregion Using directives

    internal enum CodeType
    {
        None,
        CS,
        VB
    }

    internal abstract class CodeTypeController
    {
        #region Private fields

        /// <summary>
        /// Static, so one value is shared by every caller and holds whatever path the most recent
        /// probe tried.
        /// </summary>
        private static string codeFileName;

        #endregion Private fields

        #region Protected constructors

        protected CodeTypeController()
        {
        }

        #endregion Protected constructors

        #region Public members

        #region Public properties

        public static string CodeFileName
        {
            get
            {
                return codeFileName;
            }

            private set
            {
                codeFileName = value;
            }
        }

        public abstract string StringsCodeTemplate
        {
            get;
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// For "C:\p\Res\Strings.xaml" this tries "C:\p\Res\Strings.xaml.cs" first, then
        /// "Strings.xaml.vb". If neither exists it returns None, and CodeFileName keeps the .vb
        /// path.
        /// </summary>
        public static CodeType GetCodeTypeFromXamlFile(string xamlFileName)
        {
            string codeFileNameBase = Path.GetFileNameWithoutExtension(xamlFileName);
            CodeFileName = Path.Combine(Path.GetDirectoryName(xamlFileName),
                codeFileNameBase + ".xaml.cs");
            if (File.Exists(CodeFileName))
                return CodeType.CS;

            CodeFileName = Path.Combine(Path.GetDirectoryName(xamlFileName),
                codeFileNameBase + ".xaml.vb");
            if (File.Exists(CodeFileName))
                return CodeType.VB;

            return CodeType.None;
        }

        /// <summary>
        /// Only CS yields a controller; VB, None and any other value throw NotSupportedException.
        /// </summary>
        public static CodeTypeController GetController(CodeType codeType)
        {
            switch (codeType)
            {
                case CodeType.CS:
                    return new CSController();
                case CodeType.VB:
                    throw new NotSupportedException();
                default:
                    break;
            }

            throw new NotSupportedException();
        }

        public abstract string GeneratePropertyCode(ResourceProperty resourceProperty);

        #endregion Public methods

        #endregion Public members
    }
}
