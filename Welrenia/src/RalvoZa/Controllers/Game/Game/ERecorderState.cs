/*
 * States a recorder can be set to: Record 0, Cancel 1, Save 2.
 */
namespace RalvoZa.Controllers.Game.Game
{
    public enum ERecorderState
    {
        Record = 0,
        Cancel = 1,
        Save = 2,
    }
}
