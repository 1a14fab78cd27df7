using System.Collections.Generic;
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    /// <summary>
    /// The stones of the tower in order, the lowest first; the last one may still be on its way.
    /// </summary>
    public class StackController : MonoBehaviour, IResettable
    {
        private readonly List<Stone> stones = new List<Stone>();

        /// <summary>
        /// The index of the last stone, -1 while there is none.
        /// </summary>
        public int CurrentIndex { get { return stones.Count - 1; } }

        public void Reset()
        {
            stones.Clear();
        }

        public void AddStone(Stone stone)
        {
            stones.Add(stone);
        }

        public Stone GetStone(int index)
        {
            return (index >= 0 && index < stones.Count) ? stones[index] : null;
        }

        public Stone GetCurrentStone()
        {
            return GetStone(CurrentIndex);
        }

        public Stone GetPreviousStone()
        {
            return GetStone(CurrentIndex - 1);
        }
    }
}
