/*
 * Flips its GameObject's active state on every pause-menu pause event, subscribed from Awake until
 * OnDestroy.
 */
using UnityEngine;

public class PausableItem : MonoBehaviour 
{

    void Awake()
    {
        PauseMenu.Instance.OnPause += PauseCB;
    }

    void OnDestroy()
    {
        PauseMenu.Instance.OnPause -= PauseCB;
    }


    void PauseCB()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
    
}
