/*
 * Picks one sprite at random from an Inspector list on Start and assigns it to the required
 * SpriteRenderer, which Awake caches first.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game
{
    [RequireComponent (typeof (SpriteRenderer))]
    public class RandomSpriteInitializer : MonoBehaviour
    {
        #region Values

        [SerializeField] private Sprite[] sprites;

        private SpriteRenderer spriteRenderer;

        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            spriteRenderer = GetComponent<SpriteRenderer> ();
        }

        private void Start ()
        {
            InitSprite ();
        }

        #endregion

        #region Logic

        private void InitSprite ()
        {
            // Scaling by Length minus 0.01 keeps a Random.value of 1 below Length. With 3 sprites,
            // 1 times 2.99 floors to 2.
            int index = Mathf.FloorToInt (Random.value * (sprites.Length - 0.01f));
            spriteRenderer.sprite = sprites[index];
        }
        #endregion
    }
}
