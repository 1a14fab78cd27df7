/*
 * Runs a moving obstacle's life cycle on top of its Movable and Freeable components.
 * InitMoveConstraints hides the object and sets its path, and StartMoving shows it and starts the
 * motion. The obstacle is freed either when Die's coroutine ends or when Movable reports that it
 * stopped. Subclasses extend Init to cache more components and override ProcessStoppedInternal to
 * change what a stop does. Dead becomes true in Die and stays true until Reset clears it.
 */
using System.Collections;
using H.Games.StackEyes.Gameplay.Common;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    [RequireComponent(typeof(Movable))]
    [RequireComponent(typeof(Freeable))]
    public class Obstacle : MonoBehaviour, IResettable
    {
        public enum TypeEnum
        {
            Stone,
            SpikyStone,
            Ball,
        }

        /// <summary>
        /// Raised with this obstacle after a Movable stop is handled; the base version frees the
        /// obstacle first.
        /// </summary>
        public UnityAction<Obstacle> OnDeactivated;

        public bool Dead
        {
            get { return dead; }
        }

        public float Speed
        {
            set { Movable.Speed = value; }
        }

        public Vector3 Velocity
        {
            get { return Movable.Velocity; }
        }

        public TypeEnum Type
        {
            get { return type; }
        }

        [SerializeField]
        private TypeEnum type;

        protected Movable Movable;
        private Freeable freeable;
        private TrailRenderer trailRenderer;
        private bool dead;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Called from Awake, so the cached components are ready before OnEnable subscribes to
        /// Movable.
        /// </summary>
        protected virtual void Init()
        {
            Movable = GetComponent<Movable>();
            freeable = GetComponent<Freeable>();

            trailRenderer = GetComponent<TrailRenderer>();
        }

        private void Start()
        {
        }

        public virtual void Reset()
        {
            dead = false;
        }

        private void OnEnable()
        {
            // Paired with OnDisable: the deactivation in InitMoveConstraints drops this handler,
            // and the activation in StartMoving adds it back once.
            Movable.OnStopped += ProcessStopped;
        }

        private void OnDisable()
        {
            // Movable can already be destroyed during teardown, hence the Unity null check.
            if (Movable != null)
            {
                Movable.OnStopped -= ProcessStopped;
            }
        }

        public void ResetWithChildren()
        {
            // Passing true includes inactive children. The obstacle's own IResettable components
            // are found as well, so their Reset is called too.
            var resettables = GetComponentsInChildren<IResettable>(true);

            foreach (var resettable in resettables)
            {
                resettable.Reset();
            }
        }

        public void InitMoveConstraints(Vector3 startPosition, Vector3 endPosition)
        {
            // Keeps the object hidden until StartMoving, so it is not seen at its start point
            // before it moves.
            gameObject.SetActive(false);
            Movable.InitMoveConstraints(startPosition, endPosition);
        }

        public void StartMoving()
        {
            if (trailRenderer != null)
            {
                // Cleared before reactivation so the trail does not draw a streak from the
                // obstacle's last position.
                trailRenderer.Clear();
            }

            gameObject.SetActive(true);
            Movable.StartMoving();
        }

        public void Die(float seconds = 0)
        {
            // Set at once so Dead is already true during any delay before the obstacle is freed.
            dead = true;

            StartCoroutine(DeathCoroutine(seconds));
        }

        private IEnumerator DeathCoroutine(float seconds)
        {
            // Wait.

            if (seconds > 0)
            {
                yield return new WaitForSeconds(seconds);
            }

            // Stop moving and free.

            Movable.StopMoving();
            freeable.SetFree();
        }

        private void ProcessStopped()
        {
            ProcessStoppedInternal();
        }

        protected virtual void ProcessStoppedInternal()
        {
            freeable.SetFree();

            if (OnDeactivated != null)
            {
                OnDeactivated(this);
            }
        }
    }
}
