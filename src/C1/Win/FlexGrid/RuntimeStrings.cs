/*
 * Holds the message text for a cell range that lies outside the grid.
 */
namespace C1.Win.FlexGrid
{
    internal static class RuntimeStrings
    {
        internal static class Errors
        {
            internal const string InvalidCellRange = "The cell range lies outside the grid.";
        }
    }
}
