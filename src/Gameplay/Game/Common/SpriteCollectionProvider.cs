/*
 * Holds an Inspector-assigned array of sprite collections and returns them by index; Length and
 * GetSpriteCollection read the same array, so valid indices run from 0 to Length minus one.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Common
{
    [System.Serializable]
    public class SpriteCollection
    {
        public Sprite[] Sprites;
    }

    public class SpriteCollectionProvider : MonoBehaviour
    {
        #region Values

        [SerializeField] private SpriteCollection[] collection;

        #endregion

        #region Get/Set

        public int Length
        {
            get { return collection.Length; }
        }

        public SpriteCollection GetSpriteCollection (int index)
        {
            return collection[index];
        }

        #endregion

    }
}
