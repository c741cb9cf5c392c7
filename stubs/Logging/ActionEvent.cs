// Stand-in for the shared framework's tracked actions.
namespace GALREVAN.Framework.Logging.Models.Enums
{
    public enum ActionEvent
    {
        CREATE,
        UPDATE,
        DELETE
    }
}
