/*
 * Requires implementers to expose a read-only ObjectValues property.
 */
namespace MinoLia.CustomControl.Binding
{
    public interface IInfomationBase
    {
        ObjectValues ObjectValues { get; }
    }
}
