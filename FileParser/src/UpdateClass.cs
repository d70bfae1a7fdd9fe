namespace FileParser
{
    /// <summary>
    /// Common base of the parsed file parts.
    /// </summary>
    public class UpdateClass
    {
    }
}
