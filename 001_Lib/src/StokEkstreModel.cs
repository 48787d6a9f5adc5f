namespace Lib
{
    public class StokEkstreModel
    {
    }
}
