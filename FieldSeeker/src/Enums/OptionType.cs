namespace FieldSeeker.Enums
{
    /// <summary>
    /// Bottom-menu placement by page: the value is the grid row the menu goes in.
    /// </summary>
    public enum OptionType
    {
        Home = 2
    }
}
