/*
 * Carries one dictionary entry: the build task fills Key from an element's x:Key attribute and
 * Content from its text.
 */
namespace StringsResourceGeneratorTask
{
    #region Using directives


    #endregion Using directives

    internal class ResourceProperty
    {
        #region Public members

        #region Public constructors

        public ResourceProperty()
        {
        }

        #endregion Public constructors

        #region Public properties

        public string Key { get; set; }

        public string Content { get; set; }

        #endregion Public properties

        #endregion Public members
    }
}
