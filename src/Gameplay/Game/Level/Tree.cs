using H.Games.StackEyes.Extensions;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(Collider2D))]
    public class Tree : MonoBehaviour
    {
        private Rigidbody2D rigidBody;

        private void Awake()
        {
            rigidBody = GetComponent<Rigidbody2D>();
        }

        private void Start()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {

            // Any collider without a UnityEngine.Tree component makes this tree fall by turning
            // its body dynamic; the check is against the engine's Tree type, not this class.
            if (other.GetComponent<UnityEngine.Tree>() == null)
            {
                rigidBody.bodyType = RigidbodyType2D.Dynamic;
            }
            
        }
      
    }
}
