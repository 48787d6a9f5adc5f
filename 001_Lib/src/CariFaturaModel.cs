namespace Lib
{
    public class CariFaturaModel
    {
    }
}
