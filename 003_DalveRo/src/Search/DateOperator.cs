namespace DalveRo.Search
{
    /// <summary>
    /// Comparison of a date criterion with the day given; None leaves the criterion out. The names
    /// are part of the saved-search file.
    /// </summary>
    public enum DateOperator
    {
        None,
        Before,
        After,
        On
    }
}
