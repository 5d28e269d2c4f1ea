/*
 * Declares an empty interface in the core services namespace; it has no members.
 */
namespace Core.Services
{
    public interface IViewArgs
    {
    }
}
