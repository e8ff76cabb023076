/*
 * Sets up the main menu from save progress. With no level unlocked, it hides Continue and moves
 * New Game and Credits to alternate spots; with only the BatCave unlocked, it swaps Continue for a
 * continue-to-cave button. It then fires the full or light intro trigger on two animators and
 * starts the menu video.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public GameObject m_newGame;
    public GameObject m_continue;
    public GameObject m_continueToCave;

    //Optional new game positioning
    public GameObject m_credit;
    public GameObject m_startAnimationRoot;
    public GameObject m_buttonAnimationRoot;
    public Transform m_noSaveNewGame;
    public Transform m_noSaveCredits;

    //Loading video
    public GameObject m_videoPlayer;
    public Renderer m_videoScreen;
    public string mainmenu_videoUrl;

    void OnDestroy()
    {
        AIUtils.ResetVideoPlayed();
    }

    void Start ()
    {
        if (!SaveData.IsLevelUnlocked(Levels.Lab) && !SaveData.IsLevelUnlocked(Levels.BatCave))
        {
            m_continue.SetActive(false);
            m_newGame.transform.position = m_noSaveNewGame.position;
            m_newGame.transform.rotation = m_noSaveNewGame.rotation;

            m_credit.transform.position = m_noSaveCredits.position;
            m_credit.transform.rotation = m_noSaveCredits.rotation;
        }

        if(!SaveData.IsLevelUnlocked(Levels.Lab) && SaveData.IsLevelUnlocked(Levels.BatCave))
        {
            m_continue.SetActive(false);
            m_continueToCave.SetActive(true);
        }

        Animator startAnim = m_startAnimationRoot.GetComponent<Animator>();
        Animator buttonAnim = m_buttonAnimationRoot.GetComponent<Animator>();

        int trigger = Animator.StringToHash("LightAnimation");
        // The loading manager's full-animation request is consumed here and reset to false, so
        // later menu visits use the light animation unless the flag is set again.
        if(loadingManager.Instance.m_fullMainMenuAnim == true)
        {
            trigger = Animator.StringToHash("FullAnimation");
        }

        loadingManager.Instance.m_fullMainMenuAnim = false;

        startAnim.SetTrigger(trigger);
        buttonAnim.SetTrigger(trigger);

        AIUtils.directPlayVideo(m_videoPlayer, mainmenu_videoUrl);
	}
}
