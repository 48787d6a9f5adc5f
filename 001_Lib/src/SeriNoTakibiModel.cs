namespace Lib
{
    public class SeriNoTakibiModel
    {
    }
}
