/*
 * Gives a MonoBehaviour subclass one shared instance: Instance returns the cached one or finds one
 * in the scene, Awake claims the slot or removes a duplicate, and OnDestroy frees the slot.
 */
using UnityEngine;

namespace MallMiniGame
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null in Unity, so the scene search runs
                // again.
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }

                return _instance;
            }
        }

        private static T _instance;


        public virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                // Destroys only this component, leaving its GameObject in place.
                Destroy(this);
            }
        }


        public virtual void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
