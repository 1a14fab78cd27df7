/*
 * Labels a star with its multiplier, moves it by a fixed offset from the given point and fires its
 * animation.
 */
using UnityEngine;

namespace Assets.H.Games.StackEyes.Gameplay.Output
{
    [RequireComponent(typeof(Animator))]
    public class PerfectStar : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private Vector3 offset;

        [SerializeField] private TextMesh text;

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Show(Vector3 position, int multiplier)
        {
            // A multiplier of 3 shows as x3.
            text.text = "x"+ multiplier;
            transform.position = position + offset;
            animator.SetTrigger("Show");
        }
    }
}
