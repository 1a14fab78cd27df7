/*
 * Keeps a fixed pool of star instances and reuses them in turn, placing each one at a random
 * offset around a target. Each star is shown only when the target and the chosen height are above
 * set limits. Instances are created one per frame, and then a single endless coroutine tries one
 * spawn every spawnInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Extensions;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
	public class StarSpawner : MonoBehaviour
	{
		[SerializeField]
		private int numOfStars;
		[SerializeField]
		private float spawnInterval;
		[SerializeField]
		private FloatRange scale;
		[SerializeField]
		private FloatRange showDuration;
		[SerializeField]
		private Rect spawnArea;
		[SerializeField]
		private float minSpawnHeight;
		[SerializeField]
		private float spawnOffset;
		[SerializeField]
		private Object template;
		[SerializeField]
		private Transform target;

		private Star[] starsToSpawn;
		private int index;


		private void Start()
		{
			StartCoroutine(InitStars());
		}
		private IEnumerator InitStars()
		{
			starsToSpawn = new Star[numOfStars];

			// Waits a frame before creating any instances.
			yield return null;

			for (int i = 0; i < numOfStars; ++i)
			{
				// The template must be a GameObject prefab that carries a Star component.
				GameObject instance = Instantiate(template) as GameObject;
				Star star = instance.GetComponent<Star>();
				star.transform.parent = transform;
				starsToSpawn[i] = star;

				// One instance is created per frame, which spreads the creation cost over several
				// frames.
				yield return null;
			}

			yield return SpawnStars();
		}
		private IEnumerator SpawnStars()
		{
			while (true)
			{
				// The pool is used round-robin. If the star at the current index is still showing,
				// this tick is skipped rather than trying another star.
				Star star = starsToSpawn[index];

				if (CanSpawnStar(star))
				{
					float starPosY = target.transform.position.y + Random.Range(spawnArea.yMin, spawnArea.yMax);
					// A height below minSpawnHeight skips the spawn and leaves index unchanged.
					if (starPosY > minSpawnHeight)
					{
						SpawnStar(star, starPosY);
					}
				}

				yield return new WaitForSeconds(spawnInterval);
			}
		}
		private bool CanSpawnStar(Star star)
		{
			// Stars spawn only once the target has climbed past minSpawnHeight plus spawnOffset,
			// and only into a star that has finished its previous fade.
			return target.transform.position.y > (minSpawnHeight + spawnOffset) && star.State == Star.StateEnum.Hidden;
		}
		private void SpawnStar(Star star, float starPositionY)
		{
			float starPosX = target.transform.position.x + Random.Range(spawnArea.xMin, spawnArea.xMax);
			star.transform.position = star.transform.position.SetXY(starPosX, starPositionY);

			float randomScale = Random.Range(scale.Min, scale.Max);
			star.transform.localScale = star.transform.localScale.SetXY(randomScale, randomScale);

			star.Show(Random.Range(showDuration.Min, showDuration.Max));

			++index;
			// With 5 stars, index 4 advances to 5 and wraps to 0.
			index %= starsToSpawn.Length;
		}
	}
}
