/*
 * Loads the chosen build scene additively and asynchronously as soon as this component wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AddScene : MonoBehaviour
{
    public BuildScene m_sceneToAdd;

    private void Awake()
    {
        SceneManager.LoadSceneAsync((int)m_sceneToAdd, LoadSceneMode.Additive);
    }
}
