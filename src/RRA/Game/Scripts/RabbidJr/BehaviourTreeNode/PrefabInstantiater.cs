/*
 * On Awake, instantiates the assigned prefab and parents it under this object's parent, so it
 * becomes a sibling.
 */
using UnityEngine;

public class PrefabInstantiater : MonoBehaviour
{
    public GameObject ToInstantiater;

    // Use this for initialization
    void Awake ()
    {
        GameObject go = Instantiate(ToInstantiater);
        go.transform.parent = transform.parent;
    }
}
