/*
 * Declares an empty interface; UIService hides cached views that implement it when a view is
 * created with isClosedAllPanel.
 */
namespace Core.Services
{
    public interface IPanel
    {
    }
}
