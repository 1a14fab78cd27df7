/*
 * Freezes only through the stone itself, leaving its Rigidbody2D body type unchanged.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class WeakStoneFreezer : StoneFreezer
    {
        public override void Freeze(Stone stone)
        {
            stone.Freeze();
        }
    }
}
