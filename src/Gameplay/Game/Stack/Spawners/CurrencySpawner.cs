/*
 * Places collectible currency on newly created stones and reports collected items. When
 * SpawnController creates a stone, a random draw is compared with a configured probability for the
 * current stack index. On success, the next pooled item is attached to that stone at an offset.
 * Reset hides every pooled item and restarts the counter, and the player's death drops every
 * active item. OnEnable and OnDisable add and remove these handlers, including one on every pooled
 * item that forwards its collection through OnCurrencyCollected.
 */
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Containers;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.Events;
using H.Games.StackEyes.Gameconfig;
using H.Common;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    public class CurrencySpawner : MonoBehaviour, IResettable
    {
        public UnityAction<Transform> OnCurrencyCollected;

        [Header("Settings")]
        [SerializeField]
        private float offsetHeight;
        [SerializeField]
        private RangeController positionRatioController;

        [Header("Dependencies")]
        [SerializeField]
        private ObjectContainer container;
        [SerializeField]
        private StackController stackController;
        [SerializeField]
        private SpawnController spawnController;
        [SerializeField]
        private PlayerController playerController;

        private int current;
        private float playerWidth;
        /// <summary>
        /// Built in Start from the config's CurrencyProbability rather than set in the inspector.
        /// </summary>
        private ValueController spawnProbability;

        private void Start()
        {
            var customConfig = HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig;

            spawnProbability = new ValueController();
            spawnProbability.Init(customConfig.CurrencyProbability);
            positionRatioController.Init();

            playerWidth = playerController.GetWidth();
        }

        public void Reset()
        {
            // Set to -1 so the first Spawn uses pool index 0.
            current = -1;
            ResetCurrencies();
        }

        private void ResetCurrencies()
        {
            for (var i = 0; i < container.GetSize(); i++)
            {
                // Every pool index is fetched through Create and then hidden.
                var item = container.Create(i);
                item.SetActive(false);
            }
        }

        private void OnEnable()
        {
            spawnController.OnStoneCreated += ProcessStoneCreated;

            playerController.OnStateChanged += ProcessPlayerStateChanged;

            // Adds the handler to every item the container holds when the component is enabled.
            for (var i = 0; i < container.GetSize(); i++)
            {
                var item = container.Get(i);
                var currencyController = item.GetComponent<CurrencyController>();
                currencyController.OnCollected += ProcessCurrencyCollected;
            }
        }

        private void OnDisable()
        {
            if (spawnController != null)
            {
                spawnController.OnStoneCreated -= ProcessStoneCreated;
            }

            if (playerController != null)
            {
                playerController.OnStateChanged -= ProcessPlayerStateChanged;
            }

            if (container != null)
            {
                for (var i = 0; i < container.GetSize(); i++)
                {
                    var item = container.Get(i);
                    var currencyController = item.GetComponent<CurrencyController>();
                    currencyController.OnCollected -= ProcessCurrencyCollected;
                }
            }
        }

        private void ProcessStoneCreated(Stone stone)
        {
            var chance = Random.value;
            // Extra stones never get currency. Example: a probability of 0.3 at this index spawns
            // currency on about three stones in ten.
            if (!stone.Extra && chance < spawnProbability.GetValue(stackController.CurrentIndex))
            {
                Spawn(stone);
            }
        }

        private void Spawn(Stone stone)
        {
            // Each spawn takes the next pool index; the counter restarts only in Reset.
            current++;

            var spawned = container.Create(current);
            var currencyController = spawned.GetComponent<CurrencyController>();

            var stoneSize = stone.GetSize();
            // The narrower of the stone and the player limits the horizontal offset. Example:
            // stone width 2, player width 1.5 and ratio 0.4 give 1.5 * 0.5 * 0.4 = 0.3. Stone
            // height 1 and offsetHeight 0.2 give an offsetY of 0.7, which is above the top edge.
            var offsetX = Mathf.Min(stoneSize.x, playerWidth) * 0.5f * positionRatioController.GetValue(stackController.CurrentIndex);
            var offsetY = stoneSize.y * 0.5f + offsetHeight;

            if (stone.Velocity.x > 0)
            {
                // A stone moving right gets the item on its left side, the side it is moving away
                // from.
                offsetX *= -1;
            }

            var offset = new Vector2(offsetX, offsetY);

            // Init receives the stone and offset before the item is activated and then started.
            currencyController.Init(stone, offset);
            spawned.SetActive(true);

            currencyController.Activate();
        }

        private void ProcessPlayerStateChanged(PlayerController.StateEnum state)
        {
            if (state == PlayerController.StateEnum.Dead)
            {
                for (var i = 0; i < container.GetSize(); i++)
                {
                    var itemGo = container.Get(i);

                    // Only items in use are dropped; hidden pool items are skipped.
                    if (itemGo.activeSelf)
                    {
                        var item = itemGo.GetComponent<CurrencyController>();
                        item.Drop();
                    }
                }
            }
        }

        private void ProcessCurrencyCollected(Transform currency)
        {
            OnCurrencyCollected(currency);
        }
    }
}
