using UnityEngine;

namespace TALSAREL
{
    /// <summary>
    /// The settings of one kind of AI; Init puts its AIInstance on the mob.
    /// </summary>
    public abstract class AIData : ScriptableObject
    {
        public abstract void Init(AI parent);

        protected void Set<T>(AI parent) where T : AIInstance
        {
            // An existing T on the mob is reused and Init runs on it again, so calling Init twice
            // adds no second instance.
            var instance = parent.GetComponent<T>();
            if (instance == null)
            {
                instance = parent.gameObject.AddComponent<T>();
            }

            instance.Init(parent);
        }
    }
}
