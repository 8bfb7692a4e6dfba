using System.Collections.Generic;
using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// Per-frame ticks for code that is not a MonoBehaviour. On first use it creates a hidden
    /// GameObject whose Update ticks the list every frame (again if that object was destroyed).
    /// A callback may remove itself, or others, while ticking; one added while ticking runs from
    /// the next frame. Adding a callback that is already there does nothing.
    /// </summary>
    public class CustomerUpdate
    {
        private static readonly CustomerUpdate instance = new CustomerUpdate();
        private readonly List<CustomerAction> updates = new List<CustomerAction>();
        private CustomerUpdateDriver driver;

        public static CustomerUpdate Instance
        {
            get
            {
                if (instance.driver == null)
                {
                    instance.driver = new GameObject("_CustomerUpdate").AddComponent<CustomerUpdateDriver>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The object that ticks the list, which SceneWraper must not destroy with a level.
        /// </summary>
        internal static GameObject DriverObject
        {
            get { return instance.driver == null ? null : instance.driver.gameObject; }
        }

        public void AddUpdate(CustomerAction update)
        {
            if (!updates.Contains(update))
            {
                updates.Add(update);
            }
        }

        public void RemoveUpdate(CustomerAction update)
        {
            updates.Remove(update);
        }

        internal void Tick()
        {
            if (updates.Count == 0)
            {
                return;
            }
            CustomerAction[] current = updates.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                if (updates.Contains(current[i]))
                {
                    current[i]();
                }
            }
        }
    }

    /// <summary>
    /// Hidden behaviour that ticks CustomerUpdate once a frame.
    /// </summary>
    internal class CustomerUpdateDriver : MonoBehaviour
    {
        void Update()
        {
            CustomerUpdate.Instance.Tick();
        }
    }
}
