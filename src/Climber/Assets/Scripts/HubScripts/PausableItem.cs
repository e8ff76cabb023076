using UnityEngine;

public class PausableItem : MonoBehaviour 
{

    void OnEnable()
    {
        PauseMenu.Instance.OnPause += PauseCB;
    }

    void OnDisable()
    {
        PauseMenu.Instance.OnPause -= PauseCB;
    }


    void PauseCB()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
    
}
