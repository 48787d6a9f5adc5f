/*
 * A language, kept as its culture code.
 */
namespace Lib
{
    public class frDil : Entity
    {
        public string CultureCode { get; set; }
    }
}
