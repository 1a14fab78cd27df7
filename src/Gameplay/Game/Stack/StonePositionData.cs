/*
 * Holds a stone together with the height it should reach and whether it has reached it.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class StonePositionData
    {
        public Stone Stone;
        public float TargetHeight;
        public bool TargetHeightAchieved;
    }
}
