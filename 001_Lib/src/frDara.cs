/*
 * An entity type that adds no members of its own.
 */
namespace Lib
{
    public class frDara : Entity
    {
    }
}
