namespace Lib
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    public class Enums
    {
    }
}
