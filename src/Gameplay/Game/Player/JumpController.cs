/*
 * Runs a state machine over a Rigidbody2D. Presses from the InputController move it out of
 * Standing or into StrongFalling, while FixedUpdate watches vertical velocity, whether the press
 * is held and how long the rise has lasted, to move between rising, soft flying and the falls.
 * Every change sets the body's gravity scale together with the state. OnStateChanged fires only on
 * a real change. Land and Reset return it to Standing, and MakeExtraJumpable arms the next Jump
 * for the higher velocity.
 */
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Input;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Turns presses into jumps: a press on the ground jumps, holding in the air flies and falls
    /// softly, a new press in the air dives. Each state has its own gravity multiplier.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class JumpController : MonoBehaviour, IResettable
    {
        public enum StateEnum
        {
            Standing,
            Jumping,
            SimpleFalling,
            SoftFlying,
            SoftFalling,
            StrongFalling,
            ExtraJumping
        }

        public UnityAction<StateEnum> OnStateChanged;

        [Header("Settings")]
        [SerializeField] private float jumpVelocity;
        [SerializeField] private float extraJumpVelocity;
        [SerializeField] private float strongFallVelocity;
        /// <summary>
        /// Seconds of rise before a held press can turn into soft flying.
        /// </summary>
        [SerializeField] private float softFlyDelay;

        [Header("Gravity multipliers")]
        [SerializeField] private float jumpMultiplier;
        [SerializeField] private float softFlyMultiplier;
        [SerializeField] private float softFallMultiplier;
        [SerializeField] private float strongFallMultiplier;

        [Header("Dependencies")]
        [SerializeField] private InputController input;

        private Rigidbody2D body;
        private StateEnum state;
        /// <summary>
        /// Armed by MakeExtraJumpable and used up by the next Jump.
        /// </summary>
        private bool extraJumpable;
        /// <summary>
        /// Counts only while rising, and restarts at each Jump.
        /// </summary>
        private float jumpTime;

        public StateEnum State
        {
            get { return state; }
            private set
            {
                // Setting the same state again fires nothing.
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

        /// <summary>
        /// The gravity multiplier in force: the body's gravity scale.
        /// </summary>
        public float Multiplier
        {
            get { return body.gravityScale; }
            private set { body.gravityScale = value; }
        }

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
        }

        private void OnEnable()
        {
            input.OnPressedDown += ProcessPressedDown;
        }

        private void OnDisable()
        {
            if (input != null)
            {
                input.OnPressedDown -= ProcessPressedDown;
            }
        }

        public void Reset()
        {
            // Reset drops an armed extra jump. The event fires only if the state was not already
            // Standing.
            extraJumpable = false;
            Multiplier = jumpMultiplier;
            State = StateEnum.Standing;
        }

        /// <summary>
        /// The next jump goes higher, as an extra jump.
        /// </summary>
        public void MakeExtraJumpable()
        {
            extraJumpable = true;
        }

        public void Jump()
        {
            jumpTime = 0;
            Multiplier = jumpMultiplier;

            if (extraJumpable)
            {
                extraJumpable = false;
                // The velocity is replaced, not added to, so horizontal motion is cleared as well.
                body.velocity = Vector2.up * extraJumpVelocity;
                State = StateEnum.ExtraJumping;
            }
            else
            {
                body.velocity = Vector2.up * jumpVelocity;
                State = StateEnum.Jumping;
            }
        }

        public void Land()
        {
            Multiplier = jumpMultiplier;
            State = StateEnum.Standing;
        }

        private void ProcessPressedDown()
        {
            // A press on the ground jumps. In any other state except StrongFalling it dives, and a
            // press while diving does nothing.
            if (state == StateEnum.Standing)
            {
                Jump();
            }
            else if (state != StateEnum.StrongFalling)
            {
                Multiplier = strongFallMultiplier;
                body.velocity = Vector2.down * strongFallVelocity;
                State = StateEnum.StrongFalling;
            }
        }

        private void FixedUpdate()
        {
            // Standing, SimpleFalling and StrongFalling are not watched here. They last until a
            // press, Land or Reset.
            switch (state)
            {
                case StateEnum.Jumping:
                case StateEnum.ExtraJumping:
                    // A press held past the delay turns the rise into soft flying.
                    jumpTime += Time.deltaTime;
                    // The apex check comes first, so a rise that has ended can't become soft
                    // flying.
                    if (body.velocity.y <= 0)
                    {
                        Fall();
                    }
                    else if (input.IsPressed && jumpTime > softFlyDelay)
                    {
                        Multiplier = softFlyMultiplier;
                        State = StateEnum.SoftFlying;
                    }
                    break;

                case StateEnum.SoftFlying:
                    // Soft flying ends at the apex or on release.
                    if (body.velocity.y <= 0 || !input.IsPressed)
                    {
                        Fall();
                    }
                    break;

                case StateEnum.SoftFalling:
                    // Releasing during a soft fall always leads to SimpleFalling, since Fall sees
                    // no press.
                    if (!input.IsPressed)
                    {
                        Fall();
                    }
                    break;
            }
        }

        /// <summary>
        /// Ends a rise or a soft fall: softly while the press is held, simply otherwise.
        /// </summary>
        private void Fall()
        {
            if (input.IsPressed)
            {
                Multiplier = softFallMultiplier;
                State = StateEnum.SoftFalling;
            }
            else
            {
                Multiplier = jumpMultiplier;
                State = StateEnum.SimpleFalling;
            }
        }
    }
}
