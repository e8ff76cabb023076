/*
 * Plays an inside or outside surgery sound by posting the matching stored Wwise event ID.
 */
using UnityEngine;
public class SFX_SurgeryProps : MonoBehaviour
{
    [HideInInspector] public uint m_wwiseInsideID;
    [HideInInspector] public uint m_wwiseOutsideID;

    void Start()
    {

    }

    void Update()
    {

    }

    //block: wwise sfx for surgery 

    public void SFX_PlayOutside()
    {
        // Posting on gameObject makes this object the event's sound emitter.
        AkSoundEngine.PostEvent(m_wwiseOutsideID, gameObject);
    }

    public void SFX_PlayInside()
    {
        AkSoundEngine.PostEvent(m_wwiseInsideID, gameObject);
    }
}
