/*
 * Central hub of a round. It listens to stacking, crash, collision, currency and jump events from
 * its child controllers, turns them into score, spawning, time-scale and death actions, and
 * re-raises them as its own UnityAction events. A correct stack either scores normally or builds a
 * multiplier on perfect stacks. Once the multiplier tops out, time slows and extra stones spawn,
 * and these are scored as a bonus. A wrong stack, a fragile crash or an obstacle hit kills the
 * player, ramps time back to normal and starts the end-game countdown. ContinueGame revives the
 * player on top of the stack after hiding dead obstacles that reach above it.
 */
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Controllers.Misc;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using H.Games.StackEyes.Gameplay.Tutorial;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class GameplayController : MonoBehaviour
    {
        /// <summary>
        /// Outward events for other components, such as CurrencyCounter. The stacking and hit
        /// events are raised only after this controller has already updated score, spawning and
        /// time.
        /// </summary>
        public UnityAction OnCorrectStackUp;
        public UnityAction OnWrongStackUp;
        public UnityAction OnPerfectStackUp;
        public UnityAction OnExtraStackUp;
        public UnityAction OnObstacleHit;
        public UnityAction OnSpikyStoneHit;
        public UnityAction OnBallHit;
        public UnityAction OnFragileCrash;
        public UnityAction OnCurrencyCollected;

        [Header("Dependencies")]
        [SerializeField]
        private EndGameController endGameController;
        [SerializeField]
        private StackHeightController stackHeightController;
        [SerializeField]
        private StackUpController stackUpController;
        [SerializeField]
        private SpawnController spawnController;
        [SerializeField]
        private ScoreController scoreController;
        [SerializeField]
        private JumpOverController jumpOverController;
        [SerializeField]
        private PlayerController playerController;
        [SerializeField]
        private CurrencySpawner currencySpawner;
        [SerializeField]
        private JumpController jumpController;
        [SerializeField]
        private TimeController timeController;
        [SerializeField]
        private PauseController pauseController;
        [SerializeField]
        private TutorialController tutorialController;

        private bool startGame;

        /// <summary>
        /// The long tick count is narrowed to int, keeping its low 32 bits because C# casts are
        /// unchecked by default, since Random.InitState takes an int.
        /// </summary>
        private void Awake()
        {
            // Seeds from the system clock, so each launch gets a sequence of its own.
            Random.InitState((int)System.DateTime.Now.Ticks);
        }

        private void OnEnable()
        {
            stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
            stackUpController.OnStackedUpWrongly += ProcessStackedUpWrongly;
            stackUpController.OnCrashed += ProcessCrashed;
            playerController.OnCollided += ProcessCollision;
            jumpOverController.OnJumpedOver += ProcessJumpedOver;
            currencySpawner.OnCurrencyCollected += ProcessCurrencyCollected;
            jumpController.OnStateChanged += ProcessJumpStateChanged;
        }

        private void OnDisable()
        {
            // Serialized references may already be destroyed at teardown, and Unity's == treats
            // them as null, so each unsubscription is guarded.
            if (stackUpController != null)
            {
                stackUpController.OnStackedUpCorrectly -= ProcessStackedUpCorrectly;
                stackUpController.OnStackedUpWrongly -= ProcessStackedUpWrongly;
                stackUpController.OnCrashed -= ProcessCrashed;
            }

            if (playerController != null)
            {
                playerController.OnCollided -= ProcessCollision;
            }

            if (jumpOverController != null)
            {
                jumpOverController.OnJumpedOver -= ProcessJumpedOver;
            }

            if (currencySpawner != null)
            {
                currencySpawner.OnCurrencyCollected -= ProcessCurrencyCollected;
            }

            if (jumpController != null)
            {
                jumpController.OnStateChanged -= ProcessJumpStateChanged;
            }
        }

        /// <summary>
        /// There are three mutually exclusive outcomes by stone kind: extra, perfect, or ordinary.
        /// </summary>
        private void ProcessStackedUpCorrectly(Stone stone)
        {
            // One correctly stacked extra stone also stacks every other active extra stone under
            // this object that is not yet stacked.
            if (stone.Extra)
            {
                StackUpExtraStones();
            }

            if (stone.Extra)
            {
                // The bonus is scored at the built-up multiplier, then the streak is cleared and
                // normal obstacle spawning resumes.
                scoreController.IncreaseScoreByBonusMultiplier();
                scoreController.ClearMultiplier();
                spawnController.StartNextObstacle();

                if (OnCorrectStackUp != null)
                {
                    OnCorrectStackUp.Invoke();
                }
            }
            else if (stone.ShouldStackUpPerfectly)
            {
                // The multiplier rises before scoring, so this perfect stack already counts at the
                // raised value.
                scoreController.IncreaseMultiplier();
                scoreController.IncreaseScoreByMultiplier();

                // At the maximum, no next obstacle is started here. Time slows and extra stones
                // spawn instead, and normal spawning resumes from the extra-stone branch above.
                if (scoreController.MaxMultiplierReached)
                {
                    timeController.SlowDown();
                    spawnController.SpawnExtraStones();

                    if (OnExtraStackUp != null)
                    {
                        OnExtraStackUp.Invoke();
                    }
                }
                else
                {
                    spawnController.StartNextObstacle();

                    if (OnPerfectStackUp != null)
                    {
                        OnPerfectStackUp.Invoke();
                    }
                }
            }
            else
            {
                // An ordinary stack breaks any perfect streak.
                scoreController.IncreaseScore();
                scoreController.ClearMultiplier();
                spawnController.StartNextObstacle();

                if (OnCorrectStackUp != null)
                {
                    OnCorrectStackUp.Invoke();
                }
            }
        }

        private void StackUpExtraStones()
        {
            // Active children only; stones already stacked are skipped so StackUp is not
            // repeated.
            Stone[] stones = GetComponentsInChildren<Stone>();
            foreach (Stone item in stones)
            {
                if (item.Extra &&
                    item.StackedUp == false)
                {
                    item.StackUp();
                }
            }
        }

        /// <summary>
        /// Wrong stacks, fragile crashes and obstacle hits share one death sequence: the streak is
        /// cleared, the player dies, time ramps back to normal, undoing any slow-down, and EndGame
        /// runs. The outward event fires last.
        /// </summary>
        private void ProcessStackedUpWrongly(Stone stone)
        {
            scoreController.ClearMultiplier();
            playerController.Die();
            timeController.SpeedUp();
            EndGame();

            if (OnWrongStackUp != null)
            {
                OnWrongStackUp.Invoke();
            }
        }

        private void ProcessCrashed(Stone stone, FragileStone fragileStone)
        {
            scoreController.ClearMultiplier();
            playerController.Die();
            timeController.SpeedUp();
            EndGame();

            if (OnFragileCrash != null)
            {
                OnFragileCrash.Invoke();
            }
        }

        private void ProcessCollision(Obstacle obstacle)
        {
            scoreController.ClearMultiplier();
            // Unlike the stacking deaths, a hit kills the player with a push derived from the
            // obstacle.
            playerController.DieWithForce(obstacle);
            timeController.SpeedUp();
            EndGame();

            // The obstacle type picks which event fires. Other types fall back to OnObstacleHit.
            switch (obstacle.Type)
            {
                case Obstacle.TypeEnum.SpikyStone:
                    if (OnSpikyStoneHit != null)
                    {
                        OnSpikyStoneHit.Invoke();
                    }
                    break;
                case Obstacle.TypeEnum.Ball:
                    if (OnBallHit != null)
                    {
                        OnBallHit.Invoke();
                    }
                    break;
                default:
                    if (OnObstacleHit != null)
                    {
                        OnObstacleHit.Invoke();
                    }
                    break;
            }
        }

        private void ProcessJumpedOver()
        {

        }

        private void ProcessCurrencyCollected(Transform currency)
        {
            OnCurrencyCollected.Invoke();
        }

        private void ProcessJumpStateChanged(JumpController.StateEnum state)
        {
            // Entering the extra-jump state ramps time back to normal speed.
            if (state == JumpController.StateEnum.ExtraJumping)
            {
                timeController.SpeedUp();
            }
        }

        /// <summary>
        /// Called by GameStateController when HCommon reports that gameplay has started.
        /// </summary>
        public void StartGame()
        {
            spawnController.SpawnStartStone();
            playerController.Jump();
        }

        /// <summary>
        /// Reached from GameStateController's continue and restart handlers and from
        /// EndGameController when AlwaysContinue is set. Time is unpaused first so the revived
        /// round runs at the saved scale.
        /// </summary>
        public void ContinueGame()
        {
            UnpauseGame();
            // Runs before the height update, so obstacles are judged against the stack height
            // from before the death.
            DeactivateObstacles(this);
            stackHeightController.UpdateToActualHeight();
            // Only the resettables under the player are reset, not the whole game.
            ResetObjects(playerController);

            // The player's pivot is placed half its collider height above the stack top. For
            // example, stack height 5 and collider height 1 give y = 5.5. x and z become 0.
            float y = stackHeightController.Height + BoxColliderUtils.GetHeight(playerController) * 0.5f;
            playerController.transform.position = Vector3.up * y;
            // Tells the spawner to place a continue stone for the revived player.
            spawnController.ShouldSpawnContinueStone = true;
            tutorialController.SwitchToContinue();
        }

        public void ResetGame()
        {
            // Resets every IResettable in this object's active hierarchy, unlike ContinueGame,
            // which resets only the player's.
            ResetObjects(this);
        }

        public void PauseGame()
        {
            pauseController.Pause();
        }

        public void UnpauseGame()
        {
            pauseController.Unpause();
        }

        private void EndGame()
        {
            // The best score is stored at the moment of death, before the end-game countdown
            // starts.
            scoreController.TrySetBestScore();
            endGameController.StartGameEnding();
        }

        private void ResetObjects(Component component)
        {
            // Without includeInactive, GetComponentsInChildren finds components on active objects
            // only, including the component's own object.
            IResettable[] systems = component.GetComponentsInChildren<IResettable>();
            foreach (IResettable item in systems)
            {
                item.Reset();
            }
        }

        private void DeactivateObstacles(Component component)
        {
            Obstacle[] obstacles = component.GetComponentsInChildren<Obstacle>();
            foreach (Obstacle item in obstacles)
            {
                // Only dead obstacles that reach above the stack are hidden, and live ones stay in
                // play.
                if (item.Dead &&
                    IsAboveStack(item))
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Tests the collider's two top corners, rotated by the obstacle's rotation, against the
        /// stack height plus its margin. Either corner above is enough. Scale and collider offset
        /// are not applied. For example, an unrotated 2x1 box at y 4.8 has corners at 5.3, and with
        /// height 5 and margin 0.2 the limit is 5.2, so it counts as above.
        /// </summary>
        private bool IsAboveStack(Obstacle item)
        {
            BoxCollider2D boxCollider = item.GetComponent<BoxCollider2D>();

            // An obstacle without a box collider is never hidden.
            if (boxCollider == null)
            {
                return false;
            }

            float height = stackHeightController.Height + stackHeightController.HeightMargin;

            Vector2 a = new Vector2(-boxCollider.size.x, boxCollider.size.y) * 0.5f;
            a = item.transform.rotation * a;
            if (item.transform.position.y + a.y > height)
            {
                return true;
            }

            Vector2 b = new Vector2(boxCollider.size.x, boxCollider.size.y) * 0.5f;
            b = item.transform.rotation * b;
            if (item.transform.position.y + b.y > height)
            {
                return true;
            }

            return false;
        }
    }
}
