using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Containers
{
    /// <summary>
    /// A fixed pool of copies of one template, made hidden at start and handed out in turn.
    /// </summary>
    public class ObjectContainer : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private GameObject template;
        [SerializeField] private int size;

        private GameObject[] items;

        private void Awake()
        {
            items = new GameObject[size];

            for (int i = 0; i < size; i++)
            {
                items[i] = Instantiate(template);
                items[i].transform.parent = transform;
                items[i].SetActive(false);
            }
        }

        public int GetSize()
        {
            return items.Length;
        }

        public GameObject Get(int index)
        {
            return items[index];
        }

        /// <summary>
        /// Shows the copy for a running index; the index wraps around the pool, so the oldest copy
        /// is the one reused.
        /// </summary>
        public GameObject Create(int index)
        {
            var item = items[index % items.Length];
            item.SetActive(true);

            return item;
        }
    }
}
