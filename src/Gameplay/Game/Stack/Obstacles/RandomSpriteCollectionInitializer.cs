/*
 * On Start, picks a random sprite collection from a provider and hands it to the required
 * ISpriteCollectionAware component cached in Awake. The provider comes from the Inspector or the
 * Provider setter; a provider set before the first frame is the one used.
 */
using H.Games.StackEyes.Gameplay.Game.Common;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    [RequireComponent (typeof (Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Common.ISpriteCollectionAware))]
    public class RandomSpriteCollectionInitializer : MonoBehaviour
    {
        #region Values

        [SerializeField] private SpriteCollectionProvider provider;

        private Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Common.ISpriteCollectionAware client;

        #endregion

        #region API

        public SpriteCollectionProvider Provider
        {
            set
            {
                provider = value;
            }
        }

        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            client = GetComponent<Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Common.ISpriteCollectionAware> ();
        }

        private void Start ()
        {
            InitStone ();
        }

        #endregion

        private void InitStone ()
        {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Length minus one.
            int index = Random.Range (0, provider.Length);
            client.SetSpriteCollection (provider.GetSpriteCollection (index));
        }
    }
}
