/*
 * Keeps the first instance alive across scene loads and destroys the GameObject of any later copy.
 */
using UnityEngine;

public class StaticPrefabSingleton : MonoBehaviour 
{
    public static StaticPrefabSingleton s_instance = null;

	void Awake ()
    {
        if (s_instance == null)
        {
            DontDestroyOnLoad(this);
            s_instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
	}
}
