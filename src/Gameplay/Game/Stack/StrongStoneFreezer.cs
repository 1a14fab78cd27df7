/*
 * Freezes the stone and also makes its Rigidbody2D static, so physics no longer moves it.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class StrongStoneFreezer : StoneFreezer
    {
        public override void Freeze(Stone stone)
        {
            stone.Freeze();

            var rigidbody = stone.GetComponent<Rigidbody2D>();
            rigidbody.bodyType = RigidbodyType2D.Static;
        }
    }
}
