namespace Lib
{
    public class PosSatisListModel
    {
    }
}
