/*
 * On Start, reads the game's custom configuration and copies its normal and strato cloud height
 * ranges into the vertical bounds of two fly-object spawners' areas. Those heights decide where
 * the clouds appear and when spawning is triggered. The horizontal bounds keep their Inspector
 * values.
 */
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Scripts.Gameplay.Game;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    public class CloudsSpawner : MonoBehaviour
    {
        #region Values

        [SerializeField] private FlyObjectSpawner normalCloudsSpawner;
        [SerializeField] private FlyObjectSpawner stratoCloudsSpawner;

        #endregion

        #region MonoBehaviour

        private void Start ()
        {
            StackEyesCustomConfig config = H.Common.HCommon.Config.GetGameConfig ().CustomConfig as StackEyesCustomConfig;

            normalCloudsSpawner.SpawnArea.yMin = config.NormalCloudsHeight.Min;
            normalCloudsSpawner.SpawnArea.yMax = config.NormalCloudsHeight.Max;

            stratoCloudsSpawner.SpawnArea.yMin = config.StratoCloudsHeight.Min;
            stratoCloudsSpawner.SpawnArea.yMax = config.StratoCloudsHeight.Max;

        }
        #endregion
    }
}
