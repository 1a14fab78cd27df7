using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Sorts the player's contacts into stack-ups, landings and hits, and keeps it alive or dead.
    /// Landing events fire while the jump state still holds the state from before the landing.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(JumpController))]
    [RequireComponent(typeof(CollisionChecker))]
    public class PlayerController : MonoBehaviour, IResettable
    {
        public enum StateEnum
        {
            Alive,
            Dead
        }

        public UnityAction<StateEnum> OnStateChanged;
        public UnityAction<Obstacle> OnCollided;
        public UnityAction<Stone> OnStackedUp;
        public UnityAction<Component> OnLanded;

        [Header("Settings")]
        [SerializeField] private float deathForce;
        [SerializeField] private float obstacleDeathDelay;

        private Rigidbody2D body;
        private JumpController jumpController;
        private CollisionChecker collisionChecker;
        private RigidbodyConstraints2D constraints;
        private StateEnum state;

        public bool Dead { get { return state == StateEnum.Dead; } }

        public bool StrongFalling
        {
            get { return jumpController.State == JumpController.StateEnum.StrongFalling; }
        }

        private StateEnum State
        {
            set
            {
                if (state != value)
                {
                    state = value;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(state);
                    }
                }
            }
        }

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            jumpController = GetComponent<JumpController>();
            collisionChecker = GetComponent<CollisionChecker>();
            constraints = body.constraints;
        }

        private void OnEnable()
        {
            collisionChecker.OnCollided += ProcessCollided;
        }

        private void OnDisable()
        {
            if (collisionChecker != null)
            {
                collisionChecker.OnCollided -= ProcessCollided;
            }
        }

        /// <summary>
        /// Alive, standing still and upright, ready to be put on the stack.
        /// </summary>
        public void Reset()
        {
            body.constraints = constraints;
            body.velocity = Vector2.zero;
            transform.rotation = Quaternion.identity;
            jumpController.enabled = true;
            State = StateEnum.Alive;
        }

        public void Jump()
        {
            jumpController.Jump();
        }

        /// <summary>
        /// A dead player's jump controller is off, so presses are ignored.
        /// </summary>
        public void Die()
        {
            jumpController.enabled = false;
            State = StateEnum.Dead;
        }

        /// <summary>
        /// Knocks the player away from the obstacle, which stops and falls a moment later.
        /// </summary>
        public void DieWithForce(Obstacle obstacle)
        {
            Die();

            body.constraints = RigidbodyConstraints2D.None;
            body.velocity = (body.position - (Vector2)obstacle.transform.position).normalized * deathForce;

            obstacle.Die(obstacleDeathDelay);
        }

        /// <summary>
        /// Coming down with the centre above the other's top is a landing; spiky stones and balls
        /// hurt from any side.
        /// </summary>
        private void ProcessCollided(Collider2D other)
        {
            if (Dead)
            {
                return;
            }

            var obstacle = other.GetComponent<Obstacle>();
            var stone = other.GetComponent<Stone>();
            var landing = body.position.y > other.bounds.max.y;

            if (landing && (obstacle == null || stone != null))
            {
                if (stone != null && !stone.StackedUp)
                {
                    if (OnStackedUp != null)
                    {
                        OnStackedUp(stone);
                    }
                }
                else if (OnLanded != null)
                {
                    OnLanded(other);
                }

                jumpController.Land();
            }
            else if (obstacle != null)
            {
                if (OnCollided != null)
                {
                    OnCollided(obstacle);
                }
            }
        }
    }
}
