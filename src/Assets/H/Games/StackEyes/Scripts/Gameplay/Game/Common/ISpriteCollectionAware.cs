using H.Games.StackEyes.Gameplay.Game.Common;

namespace Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Common
{
    /// <summary>
    /// Something whose look is drawn from a sprite collection handed to it.
    /// </summary>
    public interface ISpriteCollectionAware
    {
        void SetSpriteCollection(SpriteCollection collection);
    }
}
