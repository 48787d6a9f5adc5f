namespace Lib
{
    public class MutfakTakipModel
    {
    }
}
