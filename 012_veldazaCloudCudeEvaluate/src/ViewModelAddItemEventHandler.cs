/*
 * A delegate type for handlers that receive an IItem being added.
 */
namespace veldaza.CloudCude.Evaluate
{
    public delegate void ViewModelAddItemEventHandler(IItem item);
}
