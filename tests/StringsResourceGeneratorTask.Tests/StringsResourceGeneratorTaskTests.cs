/*
 * xUnit tests that run the strings generator task against a fresh temporary project folder, as
 * MSBuild would for "MyApp". Each test writes a XAML string dictionary and a code-behind file,
 * runs the task through a fake build engine, and then checks either the regenerated code-behind
 * text or the messages the task logged. xUnit builds a new instance for each test method, so the
 * constructor and Dispose give every test its own empty folder.
 */
namespace StringsResourceGeneratorTask.Tests
{
    #region Using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Build.Framework;
    using Xunit;

    #endregion Using directives

    /// <summary>
    /// Runs the task as MSBuild does, for a project "MyApp" in a temporary folder.
    /// </summary>
    public class StringsResourceGeneratorTaskTests : IDisposable
    {
        #region Private fields

        /// <summary>
        /// A random name under the temp path keeps each test instance from seeing another's files.
        /// </summary>
        private readonly string projectFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        #endregion Private fields

        #region Public members

        #region Public constructors

        public StringsResourceGeneratorTaskTests()
        {
            Directory.CreateDirectory(this.projectFolder);
        }

        #endregion Public constructors

        #region Public methods

        /// <summary>
        /// The true argument deletes the folder with everything the test and the task wrote into
        /// it.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(this.projectFolder, true);
        }

        [Fact]
        public void DefaultsGiveTheProjectNamespaceAndTheRootFolder()
        {
            // Two keys, "Title" and "Ok", are each expected to become a property that calls
            // GetString with that key.
            this.WriteFile("Strings.xaml", Dictionary(
                "<system:String x:Key=\"Title\">My app</system:String><system:String x:Key=\"Ok\">OK</system:String>"));
            // The code-behind must already exist; the failure test shows that without it the task
            // logs CodeTypeControllerNotFound.
            this.WriteFile("Strings.xaml.cs", string.Empty);

            // Only the resource file name is set, so namespace, class and assembly all come from
            // defaults: "MyApp" from the engine's project file and "Strings" from the file names.
            this.Execute(new StringsResourceGeneratorTask() { StringsResourceFileName = "Strings.resx" }, true);

            string code = File.ReadAllText(Path.Combine(this.projectFolder, "Strings.xaml.cs"));
            Assert.StartsWith("namespace MyApp" + Environment.NewLine, code);
            Assert.Contains("internal static class Strings" + Environment.NewLine, code);
            Assert.Contains("get { return GetString(\"Title\"); }", code);
            Assert.Contains("get { return GetString(\"Ok\"); }", code);
            Assert.Contains("string.Format(\"{0};component/Strings.xaml\", \"MyApp\")", code);
        }

        /// <summary>
        /// RelativeFolder "/Res/Sub" is expected to become ".Res.Sub" after the project namespace,
        /// while AssemblyName "Other" changes only the component path's assembly and not the
        /// namespace.
        /// </summary>
        [Fact]
        public void EveryOptionIsWrittenAndTheFolderDotsTheNamespace()
        {
            // Path.Combine with separate parts creates both nested folders, and the forward-slash
            // names written below resolve inside them.
            Directory.CreateDirectory(Path.Combine(this.projectFolder, "Res", "Sub"));
            this.WriteFile("Res/Sub/Labels.xaml", Dictionary("<system:String x:Key=\"Title\">My app</system:String>"));
            this.WriteFile("Res/Sub/Labels.xaml.cs", string.Empty);

            this.Execute(new StringsResourceGeneratorTask()
            {
                StringsResourceFileName = "Res/Sub/Labels.resx",
                ClassName = "Labels",
                AssemblyName = "Other",
                RelativeFolder = "/Res/Sub"
            }, true);

            string code = File.ReadAllText(Path.Combine(this.projectFolder, "Res/Sub/Labels.xaml.cs"));
            Assert.StartsWith("namespace MyApp.Res.Sub" + Environment.NewLine, code);
            Assert.Contains("static Labels()", code);
            Assert.Contains("string.Format(\"{0};component/Res/Sub/Labels.xaml\", \"Other\")", code);
            Assert.Contains("get { return GetString(\"Title\"); }", code);
        }

        [Fact]
        public void FailuresLogTheirMessageAndLeaveTheCodeBehind()
        {
            string title = Dictionary("<system:String x:Key=\"Title\">My app</system:String>");
            string noSystemPrefix = "<ResourceDictionary xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
                "xmlns:s=\"clr-namespace:System;assembly=mscorlib\"><s:String x:Key=\"Title\">My app</s:String></ResourceDictionary>";

            // An empty resource file name is expected to fail before any file is touched.
            this.AssertFails(string.Empty, title, "Strings.xaml.cs", Resources.StringsResourceNotFound);
            this.AssertFails("Strings.resx", title, null, Resources.CodeTypeControllerNotFound);
            // A ".vb" code-behind counts as missing, giving the same message as having none.
            this.AssertFails("Strings.resx", title, "Strings.xaml.vb", Resources.CodeTypeControllerNotFound);
            this.AssertFails("Strings.resx", null, "Strings.xaml.cs", Resources.StringsFileNameNotFound);
            // The same strings fail when System is mapped to prefix "s", so the reading depends on
            // the prefix "system" and not only on its namespace.
            this.AssertFails("Strings.resx", noSystemPrefix, "Strings.xaml.cs", Resources.XamlReadingError);
            // A string without x:Key is expected to log the runtime's default
            // NullReferenceException message, so the exception text reaches the log unchanged.
            this.AssertFails("Strings.resx", Dictionary("<system:String>No key</system:String>"), "Strings.xaml.cs",
                new NullReferenceException().Message);
        }

        #endregion Public methods

        #endregion Public members

        #region Private members

        #region Private methods

        /// <summary>
        /// Wraps the given string elements in a root that declares the presentation default
        /// namespace, x, and the prefix system mapped to System in mscorlib.
        /// </summary>
        private static string Dictionary(string strings)
        {
            return "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
                "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
                "xmlns:system=\"clr-namespace:System;assembly=mscorlib\">" + strings + "</ResourceDictionary>";
        }

        private void WriteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(this.projectFolder, name), text);
        }

        private BuildEngine Execute(StringsResourceGeneratorTask task, bool expected)
        {
            // The engine reports "MyApp.csproj" inside the test folder, which is where the default
            // "MyApp" namespace and assembly come from.
            BuildEngine buildEngine = new BuildEngine(Path.Combine(this.projectFolder, "MyApp.csproj"));
            task.BuildEngine = buildEngine;
            // Asserts on the task's return value; the engine is returned so callers can inspect
            // the logged messages.
            Assert.Equal(expected, task.Execute());

            return buildEngine;
        }

        /// <summary>
        /// Runs one failing case in an emptied project folder; xaml or codeBehindName null leaves
        /// that file out.
        /// </summary>
        private void AssertFails(string resourceFileName, string xaml, string codeBehindName, string message)
        {
            // Several cases share one instance and folder, so it is emptied first; otherwise a
            // file from an earlier case, such as a ".vb" code-behind, would leak into later ones.
            Directory.Delete(this.projectFolder, true);
            Directory.CreateDirectory(this.projectFolder);
            if (xaml != null)
                this.WriteFile("Strings.xaml", xaml);
            if (codeBehindName != null)
                this.WriteFile(codeBehindName, "// As it was");

            BuildEngine buildEngine = this.Execute(new StringsResourceGeneratorTask() { StringsResourceFileName = resourceFileName }, false);

            // List.Contains needs one logged message equal to the whole expected text, not a
            // substring.
            Assert.Contains(message, buildEngine.Messages);
            if (codeBehindName != null)
                Assert.Equal("// As it was", File.ReadAllText(Path.Combine(this.projectFolder, codeBehindName)));
        }

        #endregion Private methods

        #endregion Private members

        #region Nested types

        /// <summary>
        /// The build engine of a project file; it keeps the messages the task logs.
        /// </summary>
        private class BuildEngine : IBuildEngine
        {
            private readonly string projectFileOfTaskNode;
            /// <summary>
            /// Every kind of log event lands in this one list, so assertions cannot tell errors
            /// from warnings.
            /// </summary>
            private readonly List<string> messages = new List<string>();

            public BuildEngine(string projectFileOfTaskNode)
            {
                this.projectFileOfTaskNode = projectFileOfTaskNode;
            }

            public List<string> Messages
            {
                get
                {
                    return this.messages;
                }
            }

            public string ProjectFileOfTaskNode
            {
                get
                {
                    return this.projectFileOfTaskNode;
                }
            }

            public bool ContinueOnError
            {
                get
                {
                    // False tells the task that errors are not to be turned into warnings.
                    return false;
                }
            }

            public int LineNumberOfTaskNode
            {
                get
                {
                    return 0;
                }
            }

            public int ColumnNumberOfTaskNode
            {
                get
                {
                    return 0;
                }
            }

            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
            {
                // The task under test is not meant to build other projects; any such call would
                // throw and fail the test.
                throw new NotSupportedException();
            }

            public void LogCustomEvent(CustomBuildEventArgs e)
            {
                this.messages.Add(e.Message);
            }

            public void LogErrorEvent(BuildErrorEventArgs e)
            {
                this.messages.Add(e.Message);
            }

            public void LogMessageEvent(BuildMessageEventArgs e)
            {
                this.messages.Add(e.Message);
            }

            public void LogWarningEvent(BuildWarningEventArgs e)
            {
                this.messages.Add(e.Message);
            }
        }

        #endregion Nested types
    }
}
