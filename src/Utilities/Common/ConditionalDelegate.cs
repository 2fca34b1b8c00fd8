/*
 * A parameterless predicate type: a method taking nothing and returning a bool.
 */
namespace Utilities.Common
{
    public delegate bool ConditionalDelegate();
}
