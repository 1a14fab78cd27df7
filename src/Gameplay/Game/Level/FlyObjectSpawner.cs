/*
 * Fills a rectangular area with randomly chosen, scaled and optionally mirrored copies of template
 * objects, each driven by a FlyObject. Nothing spawns until the target first rises above the
 * area's bottom plus spawnOffsetY. A coroutine then walks upward from the bottom in random steps,
 * placing one object per frame until it passes the top. Each instance is parented to this spawner
 * and gets a random x inside the area, a small negative z, and a speed divided by its scale.
 */
using H.Games.StackEyes.Common;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    public class FlyObjectSpawner : MonoBehaviour
    {
        #region Values

        [Header ("Settings")]
        public Rect SpawnArea;

        [SerializeField] private FloatRange spacing;
        [SerializeField] private FloatRange scale;
        [SerializeField] private FloatRange velocity;
        [SerializeField] [Range (0, 1)] private float flipProbability;
        [SerializeField] private float spawnOffsetY;
        [SerializeField] private float activeOffsetY;

        [SerializeField] private GameObject[] templates;

        [Header ("Dependencies")]
        [SerializeField] private Transform target;

        /// <summary>
        /// Set the first time the target crosses the trigger height, so the spawning coroutine is
        /// started only once.
        /// </summary>
        private bool spawnOffsetReached;

        #endregion

        #region MonoBehaviour

        private void Update ()
        {
            if (!spawnOffsetReached)
            {
                if (target.transform.position.y > SpawnArea.yMin + spawnOffsetY)
                {
                    spawnOffsetReached = true;
                    StartCoroutine (SpawnObjects ());
                }
            }
        }

        #endregion

        #region Logic

        private System.Collections.IEnumerator SpawnObjects ()
        {
            // Rect.y is the same as yMin, so the first object sits one random spacing step above
            // the area's bottom.
            float y = SpawnArea.y + spacing.GetRandom ();

            while (y < SpawnArea.y + SpawnArea.height)
            {
                SpawnObject (y);
                y += spacing.GetRandom ();

                yield return null;
            }
        }

        private void SpawnObject (float y)
        {
            GameObject instance = Instantiate (GetTemplate ());

            float instanceScale = scale.GetRandom ();

            InitTransform (instance, instanceScale, y);
            InitFlyObject (instance, instanceScale);
            TryFlipImage (instance);
        }

        private GameObject GetTemplate ()
        {
            return templates[Random.Range (0, templates.Length)];
        }

        private void TryFlipImage (GameObject instance)
        {
            if (Random.value < flipProbability)
            {
                SpriteRenderer renderer = instance.GetComponent<SpriteRenderer> ();
                renderer.flipX = true;
            }
        }

        private void InitTransform (GameObject instance, float instanceScale, float y)
        {
            float x = Random.Range (SpawnArea.x, SpawnArea.x + SpawnArea.width);

            instance.transform.parent = transform;
            instance.transform.position = new Vector3 (x, y, Random.Range (-0.1f, -0.5f));
            instance.transform.localScale = Vector3.one * instanceScale;
        }

        private void InitFlyObject (GameObject instance, float instanceScale)
        {
            float v = velocity.GetRandom ();
            FlyObject flyObject = instance.GetComponent<FlyObject> ();
            // FlyObject measures these bounds from the target's x each frame. Dividing the speed
            // by the scale makes larger objects drift slower: a speed of 2 becomes 4 at scale 0.5
            // and 1 at scale 2.
            flyObject.Init (target, SpawnArea.x, SpawnArea.x + SpawnArea.width, v / instanceScale, activeOffsetY);
        }

        #endregion
    }
}
