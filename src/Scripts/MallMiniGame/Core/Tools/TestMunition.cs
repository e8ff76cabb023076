/*
 * A test helper that polls each frame until a chameleon gun exists. After that, two inspector
 * context-menu commands either give the gun the assigned munition or make it grab munition, each
 * only when the gun's HasMunition state allows it.
 */
using UnityEngine;
using System.Collections;

public class TestMunition : MonoBehaviour {

    [SerializeField]
    GameObject munition;

    itemChameleonGun chameleonGun;

    IEnumerator Start()
    {
        do
        {
            yield return null;
            chameleonGun = FindObjectOfType<itemChameleonGun>();
        } while (!chameleonGun);
    }

    [ContextMenu("GiveMunitionTest")]
    public void GiveMunitionTest()
    {
        if (munition != null && chameleonGun != null && !chameleonGun.HasMunition)
        {
            chameleonGun.GiveMunition(munition, false);
        }
    }

    [ContextMenu("GrabMunitionTest")]
    public void GrabMunitionTest()
    {
        if (munition != null && chameleonGun != null && chameleonGun.HasMunition)
        {
            chameleonGun.GrabMunition();
        }
    }
}
