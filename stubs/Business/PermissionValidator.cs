// Stand-in for the shared framework's permission validator; nothing calls a member of it.
namespace GALREVAN.Framework.Business
{
    public interface IPermissionValidator
    {
    }

    public class PermissionValidator : IPermissionValidator
    {
    }
}
