/*
 * Base for ways of freezing a stone; each subclass decides what Freeze does.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public abstract class StoneFreezer : MonoBehaviour
    {
        public void Start()
        {

        }

        public abstract void Freeze(Stone stone);
    }
}
