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

            // Any collider that is not another of these trees makes this tree fall by turning its
            // body dynamic.
            if (other.GetComponent<Tree>() == null)
            {
                rigidBody.bodyType = RigidbodyType2D.Dynamic;
            }
            
        }
      
    }
}
