namespace ExDEGA.Properties
{
    /// <summary>
    /// Strings of the add-in's older root namespace (ExDEGA) that the Venn window still reads.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The sheet the task panes work on: the report sheet (SheetID "Report").
        /// </summary>
        internal static string STR_DEFAULTSHEETNAME
        {
            get { return "Report"; }
        }
    }
}
