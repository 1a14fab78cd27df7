using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Game;

namespace H.Games.StackEyes.Gameconfig
{
    /// <summary>
    /// The game's part of the remote config: scoring, stack-up modes, coins, sky and scenery bands,
    /// and the spawners' speeds and odds.
    /// </summary>
    [System.Serializable]
    public class StackEyesCustomConfig
    {
        public int MaxPerfectMultiplier;
        public bool DisablePerfectStackUp;
        public bool DisableEasyStackUp;
        public ValueController CurrencyProbability;

        public SkyColorData[] SkyColors;
        public SkyColorData[] SpaceColors;

        public FloatRange NormalCloudsHeight;
        public FloatRange StratoCloudsHeight;
        public FloatRange PlanesHeight;
        public FloatRange PlanetsHeight;
        public FloatRange SatelitesHeight;

        public SpawnerData DefaultStones;
        public GroupSpawnerData Obstacles;
        public GroupSpawnerData SlowStones;
        public GroupSpawnerData SpikyStones;
        public GroupSpawnerData Balls;
    }

    /// <summary>
    /// How a spawner's speed is scaled and clamped, and the stack index where it gets hard.
    /// </summary>
    [System.Serializable]
    public class SpawnerData
    {
        public float SpeedMultiplier;
        public FloatRange SpeedRange;
        public int FirstHardIndex;
    }

    /// <summary>
    /// A spawner of a group of obstacles that comes by chance, at most once in an interval.
    /// </summary>
    [System.Serializable]
    public class GroupSpawnerData : SpawnerData
    {
        public bool Disabled;
        public float ProbabilityMultiplier;
        public float IntervalMultiplier;
    }
}
