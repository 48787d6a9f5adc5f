namespace Lib
{
    public class StokHareketModel
    {
    }
}
