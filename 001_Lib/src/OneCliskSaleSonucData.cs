/*
 * Declares no members; an instance carries no data of its own.
 */
namespace Lib
{
    public class OneCliskSaleSonucData
    {
    }
}
