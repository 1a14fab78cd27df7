/*
 * Awake records the sprite's alpha from the scene and, if the sprite is hidden, sets it to zero.
 * Show then tweens back to that recorded alpha over showDuration.
 */
using DG.Tweening;
using H.Games.StackEyes.Extensions;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Animations
{
    /// <summary>
    /// A sprite that starts hidden and fades in to its own alpha when shown.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class Showable : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private bool hidden = true;
        [SerializeField] private float showDuration;

        private SpriteRenderer spriteRenderer;
        /// <summary>
        /// With 0.6 set in the editor, Show fades from 0 to 0.6, not to full opacity.
        /// </summary>
        private float alpha;

        public bool Hidden { get { return hidden; } }

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            alpha = spriteRenderer.color.a;

            if (hidden)
            {
                spriteRenderer.color = spriteRenderer.color.SetAlpha(0);
            }
        }

        public void Show()
        {
            hidden = false;
            // Hidden is not checked here, so a second call starts another tween to the same alpha.
            spriteRenderer.DOColor(spriteRenderer.color.SetAlpha(alpha), showDuration);
        }
    }
}
