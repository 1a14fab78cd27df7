/*
 * On Start, copies the planes height range from the game's custom configuration into the vertical
 * bounds of every listed spawner's area, so they all share one band while their x extents keep
 * their Inspector values.
 */
using H.Games.StackEyes.Gameconfig;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    public class PlanesSpawner : MonoBehaviour
    {
        #region Values

        [SerializeField] private FlyObjectSpawner[] spawners;

        #endregion

        #region MonoBehaviour

        private void Start ()
        {
            StackEyesCustomConfig config = H.Common.HCommon.Config.GetGameConfig ().CustomConfig as StackEyesCustomConfig;

            foreach (FlyObjectSpawner s in spawners)
            {
                s.SpawnArea.yMin = config.PlanesHeight.Min;
                s.SpawnArea.yMax = config.PlanesHeight.Max;
            }
        }
        #endregion
    }
}
