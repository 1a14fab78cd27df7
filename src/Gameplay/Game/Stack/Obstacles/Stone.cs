/*
 * Stone is the obstacle the player stacks. It can first be flagged to stack perfectly or made
 * extra-jumpable. StackUp then settles its state, shows a sprite chosen by its kind and damage
 * level, and can start the StoneShine effect. Sprites come from the SpriteCollection given to
 * SetSpriteCollection, which has to be set before any look update. Unlike the base obstacle, a
 * Movable stop only raises OnDeactivated and does not free the stone. Damage raises a level that
 * selects later sprites, and CanDamage reports true only after stacking.
 */
using Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Common;
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Game.Common;
using H.Games.StackEyes.Gameplay.Game.Level;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(StoneShine))]
    public class Stone : Obstacle, ISpriteCollectionAware
    {
        /// <summary>
        /// Raised at the end of every StackUp call that is not a repeat, in all three branches.
        /// </summary>
        public UnityAction OnStackedUp;

        /// <summary>
        /// The three max levels give the number of sprites in each group of the collection: the
        /// plain group first, then the perfect group, then the extra group.
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        private int maxDamageLevel;
        [SerializeField]
        private int maxPerfectDamageLevel;
        [SerializeField]
        private int maxExtraDamageLevel;

        public bool StackedUp
        {
            get { return stackedUp; }
        }

        public bool ShouldStackUpPerfectly
        {
            get { return shouldStackUpPerfectly; }
        }

        public bool Extra
        {
            get { return extra; }
        }

        private int DamageLevel
        {
            get { return damageLevel; }
            // Refreshes the sprite only when the level actually changes. The SpriteCollection has
            // to be set by then, because UpdateLook reads it.
            set
            {
                var oldValue = damageLevel;
                damageLevel = value;

                if (oldValue != value)
                {
                    UpdateLook();
                }
            }
        }

        private Rigidbody2D rigidBody;
        private SpriteRenderer spriteRenderer;
        private SpriteCollection spriteCollection;
        private StoneShine stoneShine;

        private bool stackedUp;
        private bool shouldStackUpPerfectly;
        private int damageLevel;

        /// <summary>
        /// Set only by StackUp after StackUpPerfectly; it selects the perfect sprite group.
        /// </summary>
        private bool perfect;
        private bool extra;

        public SpriteCollection GetSpriteCollection()
        {
            return spriteCollection;
        }

        public void SetSpriteCollection(SpriteCollection collection)
        {
            spriteCollection = collection;

            UpdateLook();
        }

        protected override void Init()
        {
            base.Init();

            rigidBody = GetComponent<Rigidbody2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            stoneShine = GetComponent<StoneShine>();
        }

        public override void Reset()
        {
            // Fields are written directly and the look is reloaded once, for a pooled stone that
            // already has its sprites. extra is left as it is.
            stackedUp = false;
            shouldStackUpPerfectly = false;
            damageLevel = 0;
            perfect = false;

            if (spriteCollection != null)
            {
                UpdateLook();
            }

            base.Reset();
        }

        public void StackUpPerfectly()
        {
            shouldStackUpPerfectly = true;
        }

        public void StackUp()
        {
            // A second call does nothing, so OnStackedUp fires once per stacking until Reset.
            if (stackedUp)
            {
                return;
            }

            stackedUp = true;

            // Extra and perfect stones keep moving here; only the plain branch stops the stone.
            if (extra)
            {
                UpdateLook();
                Shine();
            }

            else if (shouldStackUpPerfectly)
            {
                perfect = true;
                UpdateLook();
                Shine();
            }
            else
            {
                StopMoving();
            }

            if (OnStackedUp != null)
            {
                OnStackedUp();
            }
        }

        public void StopMoving()
        {
            Movable.StopMovingImmediately();
            // Clearing FreezePositionY lets gravity pull the stopped stone down; the bitwise AND
            // keeps all other constraints.
            rigidBody.constraints &= ~RigidbodyConstraints2D.FreezePositionY;
        }

        public void Freeze()
        {
            // A static body no longer responds to forces or collisions by moving.
            rigidBody.bodyType = RigidbodyType2D.Static;
        }

        public bool CanDamage()
        {
            return StackedUp;
        }

        public void Damage()
        {
            // Goes through the property so the sprite updates. The level keeps growing past the
            // maximums, and GetSpriteIndex clamps it.
            DamageLevel++;
        }

        protected override void ProcessStoppedInternal()
        {
            // Unlike the base version, this frees nothing, so a stopped stone stays in the scene.
            if (OnDeactivated != null)
            {
                OnDeactivated(this);
            }
        }

        public void MakeExtraJumpable()
        {
            extra = true;
        }

        private void UpdateLook()
        {
            spriteRenderer.sprite = GetSprite();
        }

        private Sprite GetSprite()
        {
            var index = GetSpriteIndex();

            return spriteCollection.Sprites[index];
        }

        /// <summary>
        /// Sprites are laid out as the plain group, then the perfect group, then the extra group.
        /// Example with max levels 3, 2 and 2: a plain stone at damage 5 gives Min(2,5)=2, a
        /// perfect stone at damage 1 gives 3+Min(1,1)=4, and an extra stone at damage 0 gives
        /// 2+3+0=5. Extra takes priority over perfect, and a group whose max is 0 falls through to
        /// the next check.
        /// </summary>
        private int GetSpriteIndex()
        {
            if (extra && maxExtraDamageLevel > 0)
            {
                return maxPerfectDamageLevel + maxDamageLevel +
                          Mathf.Min(maxExtraDamageLevel - 1, damageLevel);
            }

            if (perfect && maxPerfectDamageLevel > 0)
            {
                return maxDamageLevel + Mathf.Min(maxPerfectDamageLevel - 1, damageLevel);
            }

            return Mathf.Min(maxDamageLevel - 1, damageLevel);
        }

        private void Shine()
        {
            // Enabling the component starts its shine loop, because StoneShine starts that loop
            // from Start.
            stoneShine.enabled = true;
        }
    }
}
