/*
 * One method, StateUpdate, that a state implements to advance its work.
 */
namespace Scripts.Game
{
    public interface IStateBase
    {
        void StateUpdate();
    }
}
