namespace H.Games.StackEyes.Gameplay.Common
{
    /// <summary>
    /// Something that can return to its state at the start of a run.
    /// </summary>
    public interface IResettable
    {
        void Reset();
    }
}
