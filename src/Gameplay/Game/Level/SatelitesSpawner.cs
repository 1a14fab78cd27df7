/*
 * At start, copies the satellite height range from the game's custom config into the vertical
 * bounds of every listed spawner's area.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameconfig;
using UnityEngine;
using H.Common;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
	public class SatelitesSpawner : MonoBehaviour
	{
		[SerializeField]
		private FlyObjectSpawner[] spawners;


		private void Start()
		{
            StackEyesCustomConfig config = HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig;
            // Only yMin and yMax are overwritten, so each spawner keeps its own horizontal spawn
            // bounds.
            foreach (FlyObjectSpawner spawner in spawners)
            {
                spawner.SpawnArea.yMin = config.SatelitesHeight.Min;
                spawner.SpawnArea.yMax = config.SatelitesHeight.Max;
            }
		}
	}
}
