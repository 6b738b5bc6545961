/*
 * An MSBuild task that regenerates the code-behind of a strings resource dictionary. Execute turns
 * the project-relative resource path into the full path of its .xaml file, and lets
 * CodeTypeController find the code-behind and a matching generator. ReadXamlDocument then parses
 * the dictionary and stores one generated property per system:String entry in StringProperties.
 * UpdateCodeDocument substitutes those properties and the optional naming inputs into the
 * controller's template and overwrites the code-behind file. The earlier steps log a message and
 * return false on failure, which ends Execute before later steps run.
 */
namespace StringsResourceGeneratorTask
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    #endregion Using directives

    public class StringsResourceGeneratorTask : Task
    {
        #region Private fields

        private string stringsResourceFileName;
        private string assemblyName;
        private string nameSpace;
        private string className;
        private string relativeFolder;
        private CodeTypeController codeTypeController;
        private XElement xamlDocument;
        private IEnumerable<string> stringProperties;

        #endregion Private fields

        #region Public members

        #region Public constructors

        public StringsResourceGeneratorTask()
        {
        }

        #endregion Public constructors

        #region Public properties

        /// <summary>
        /// Required makes MSBuild fail the invocation when no value is supplied. The path is taken
        /// relative to the project file's folder.
        /// </summary>
        [Required]
        public string StringsResourceFileName
        {
            get
            {
                return this.stringsResourceFileName;
            }

            set
            {
                this.stringsResourceFileName = value;
            }
        }

        /// <summary>
        /// Optional; when empty, UpdateCodeDocument uses the project file name without its
        /// extension for $(ASSEMBLY).
        /// </summary>
        public string AssemblyName
        {
            get
            {
                return this.assemblyName;
            }

            set
            {
                this.assemblyName = value;
            }
        }

        /// <summary>
        /// Optional; when empty, the namespace derived in Execute from the project name and
        /// resource folder is used.
        /// </summary>
        public string Namespace
        {
            get
            {
                return this.nameSpace;
            }

            set
            {
                this.nameSpace = value;
            }
        }

        /// <summary>
        /// Optional; when empty, the generated class is named "Strings".
        /// </summary>
        public string ClassName
        {
            get
            {
                return this.className;
            }

            set
            {
                this.className = value;
            }
        }

        /// <summary>
        /// Optional; it is substituted with a trailing slash added, or as just "/" when empty.
        /// </summary>
        public string RelativeFolder
        {
            get
            {
                return this.relativeFolder;
            }

            set
            {
                this.relativeFolder = value;
            }
        }

        #endregion Public properties

        #region Public methods

        public override bool Execute()
        {
            // An empty path is logged at normal importance only, and the task fails.
            if (StringsResourceFileName == null || StringsResourceFileName == string.Empty)
            {
                Log.LogMessage(MessageImportance.Normal, Resources.StringsResourceNotFound);
                return false;
            }
            // With project file "C:\p\MyApp.csproj" and StringsResourceFileName
            // "Res\Strings.xaml", the steps below give "C:\p\Res\Strings.xaml". Whatever extension
            // the input had is replaced by ".xaml".
            string resourceRelativeFolderName = Path.GetDirectoryName(StringsResourceFileName);
            string resourceFileNameBase = Path.GetFileNameWithoutExtension(StringsResourceFileName);
            string projectFolder = Path.GetDirectoryName(BuildEngine.ProjectFileOfTaskNode);
            string xamlFileName = Path.Combine(projectFolder, Path.Combine(resourceRelativeFolderName, resourceFileNameBase + ".xaml"));
            // This also sets CodeTypeController.CodeFileName, which UpdateCodeDocument later
            // writes to.
            CodeType codeType = CodeTypeController.GetCodeTypeFromXamlFile(xamlFileName);
            try
            {
                // A missing code-behind (None) or a VB one throws here, so the task stops before
                // any file is read.
                this.CodeTypeController = CodeTypeController.GetController(codeType);
            }
            catch (Exception ex)
            {
                Log.LogMessage(MessageImportance.Normal, Resources.CodeTypeControllerNotFound);
                Log.LogMessage(MessageImportance.High, ex.Message);
                return false;
            }
            // Fills StringProperties, which is passed to UpdateCodeDocument below.
            if (!ReadXamlDocument(xamlFileName))
                return false;
            string projectName = Path.GetFileNameWithoutExtension(BuildEngine.ProjectFileOfTaskNode);
            // The default namespace is the project name plus the relative folder with its
            // separators turned into dots, e.g. "MyApp.Res.Sub"; a file at the root gives "MyApp".
            if (!UpdateCodeDocument(CodeTypeController.CodeFileName, projectName, string.Join(".", (projectName + "/" + resourceRelativeFolderName).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)), StringProperties))
                return false;
            return true;
        }

        #endregion Public methods

        #endregion Public members

        #region Protected members

        #region Protected properties

        protected XElement XamlDocument
        {
            get
            {
                return xamlDocument;
            }

            set
            {
                xamlDocument = value;
            }
        }

        /// <summary>
        /// Holds the generator chosen in Execute. GetPropertyCodes and UpdateCodeDocument both rely
        /// on it being set.
        /// </summary>
        internal CodeTypeController CodeTypeController
        {
            get
            {
                return codeTypeController;
            }

            set
            {
                codeTypeController = value;
            }
        }

        /// <summary>
        /// Generated property source texts, one per string entry, as set by ReadXamlDocument.
        /// </summary>
        protected IEnumerable<string> StringProperties
        {
            get
            {
                return stringProperties;
            }

            set
            {
                stringProperties = value;
            }
        }

        #endregion Protected properties

        #endregion Protected members

        #region Private members

        #region Private methods

        /// <summary>
        /// Parses the file, collects the root's String children in the namespace bound to prefix
        /// "system", and turns them into property code. Each stage has its own catch, so the logged
        /// message shows which stage failed.
        /// </summary>
        private bool ReadXamlDocument(string xamlFileName)
        {
            try
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are parsed, but with no resolver nothing outside the file is fetched.
                readerSettings.DtdProcessing = DtdProcessing.Parse;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(xamlFileName, readerSettings))
                {
                    XamlDocument = XElement.Load(reader);
                }
            }
            catch (Exception ex)
            {
                Log.LogMessage(MessageImportance.High, Resources.StringsFileNameNotFound);
                Log.LogMessage(MessageImportance.High, ex.Message);

                return false;
            }
            IEnumerable<ResourceProperty> resourceProperties = null;
            try
            {
                XNamespace xmlnsMap = XamlDocument.GetNamespaceOfPrefix("system");
                XNamespace xmlns = XamlDocument.GetNamespaceOfPrefix("x");
                // Elements finds only direct children of the root, so strings nested deeper are
                // not picked up.
                IEnumerable<XElement> xamlStrings = XamlDocument.Elements(xmlnsMap + "String");
                // The projection is deferred. A String element lacking x:Key therefore throws only
                // when GetPropertyCodes enumerates it, and the third catch reports it without the
                // XamlReadingError message.
                resourceProperties = GetResourceProperties(xmlns, xamlStrings);
            }
            catch (Exception ex)
            {
                Log.LogMessage(MessageImportance.High, Resources.XamlReadingError);
                Log.LogMessage(MessageImportance.High, ex.Message);

                return false;
            }
            try
            {
                StringProperties = GetPropertyCodes(resourceProperties);
            }
            catch (Exception ex)
            {
                Log.LogMessage(MessageImportance.High, ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the file from the controller's template, replacing every occurrence of each
        /// $(...) placeholder. An empty input falls back to a computed or fixed default. The file
        /// is overwritten whole, and true is returned once it is written.
        /// </summary>
        private bool UpdateCodeDocument(string codeFileName,
            string projectName, string namespaceName, IEnumerable<string> stringProperties)
        {
            string codeDocument = this.CodeTypeController.StringsCodeTemplate;
            string sourceProperties = string.Empty;
            foreach (string stringProperty in stringProperties)
            {
                // Each property is wrapped in newlines before it is appended. With no entries,
                // $(PROPERTIES) is replaced by an empty string.
                sourceProperties = sourceProperties + Environment.NewLine + stringProperty + Environment.NewLine;
            }
            codeDocument = codeDocument.Replace("$(PROPERTIES)", sourceProperties);

            if (ClassName == null || ClassName == string.Empty)
                codeDocument = codeDocument.Replace("$(CLASSNAME)", "Strings");
            else
                codeDocument = codeDocument.Replace("$(CLASSNAME)", ClassName);

            if (RelativeFolder == null || RelativeFolder == string.Empty)
                codeDocument = codeDocument.Replace("$(RELATIVEFOLDER)", "/");
            else
                codeDocument = codeDocument.Replace("$(RELATIVEFOLDER)", RelativeFolder + "/");

            if (Namespace == null || Namespace == string.Empty)
                codeDocument = codeDocument.Replace("$(NAMESPACE)", namespaceName);
            else
                codeDocument = codeDocument.Replace("$(NAMESPACE)", Namespace);

            if (AssemblyName == null || AssemblyName == string.Empty)
                codeDocument = codeDocument.Replace("$(ASSEMBLY)", projectName);
            else
                codeDocument = codeDocument.Replace("$(ASSEMBLY)", AssemblyName);

            File.WriteAllText(codeFileName, codeDocument);

            return true;
        }

        /// <summary>
        /// Reads the key from the Key attribute in the namespace bound to prefix "x", and the
        /// content from the element's text.
        /// </summary>
        private IEnumerable<ResourceProperty> GetResourceProperties(XNamespace xmlns, IEnumerable<XElement> xamlStrings)
        {
            IEnumerable<ResourceProperty> resourceProperties = xamlStrings.Select(xamlString => new ResourceProperty()
            {
                Key = xamlString.Attribute(xmlns + "Key").Value,
                Content = xamlString.Value
            });

            return resourceProperties;
        }

        private IEnumerable<string> GetPropertyCodes(IEnumerable<ResourceProperty> resourceProperties)
        {
            // Copying into a Collection runs the deferred projection once, here, so later
            // enumerations of StringProperties reuse the same strings.
            Collection<string> propertyCodes = new Collection<string>();
            foreach (ResourceProperty resourceProperty in resourceProperties)
            {
                string csCode = this.CodeTypeController.GeneratePropertyCode(resourceProperty);
                propertyCodes.Add(csCode);
            }

            return propertyCodes;
        }

        #endregion Private methods

        #endregion Private members
    }
}
