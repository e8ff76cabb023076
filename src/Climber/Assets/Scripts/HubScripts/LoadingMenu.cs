using UnityEngine;


/// <summary>
/// Steps through loading pages, each shown for at least m_minTime and at most m_maxTime seconds,
/// then runs a two-phase exit: camera fade, then main menu.
/// </summary>
public class LoadingMenu : MonoBehaviour 
{
    [System.Serializable]
    public class LoadingPage
    {
        [SerializeField]
        public GameObject[] m_pageItems;

        [SerializeField]
        public bool m_hasSkipOption = false;
        [SerializeField]
        public float m_minTime = 1.5f;
        [SerializeField]
        public float m_maxTime = 5.0f;
    }

    [SerializeField]
    public LoadingPage[] m_pages;

    int m_curPage = 0;

    public GameObject m_clickToSkip;
    public GameObject m_artRoot;

    public BootManager bootMgr;

    public Animator m_cameraAnim;
    bool m_proceedSend = false;
    int m_cameraTrigger;
    int m_cameraTriggerEnd;

    float m_initTime = 0.0f;
    float m_curTime = 0.0f;

    bool m_bypassPageRequest = false;
    bool m_clickActiveDisplayed = false;

    void Start () 
    {
        m_cameraTrigger = Animator.StringToHash("FadeOut");
        m_cameraTriggerEnd = Animator.StringToHash("Done");

        bool firstPage = true;
        // Only the first page's items start active; every later page stays hidden until reached.
        // m_pages needs at least one entry, since Update falls back to the last one.
        foreach (LoadingPage currentPage in m_pages)
        {
            foreach(GameObject pageItem in currentPage.m_pageItems)
            {
                pageItem.SetActive(firstPage);
            }
            
            firstPage = false;
        }

        m_clickToSkip.SetActive(false);
        m_clickActiveDisplayed = false;
        m_initTime = Time.fixedTime;
	}

	void Update ()
    {
        // Elapsed time uses Time.fixedTime and restarts whenever a page changes.
        m_curTime = Time.fixedTime - m_initTime;

        LoadingPage currentPage;
        if (m_curPage < m_pages.Length)
        {
             currentPage = m_pages[m_curPage];
        }
        else
        {
            //If we're waiting for the camera to get far enough away to continue, just keep waiting
            currentPage = m_pages[(m_pages.Length - 1)];
        }
        
        // With the defaults (min 1.5, max 5.0), a page advances on its own at 5 seconds, or on a
        // click once past 1.5 seconds.
        if (m_curTime > currentPage.m_minTime)
        {
            //If the minimum amount of time has elapsed proceed when forced (countdown) with clickAdvance
            if(m_bypassPageRequest || m_curTime > currentPage.m_maxTime)
            {
                m_bypassPageRequest = false;

                m_curPage++;

                //NOTE: this is a two phase completion of the loading screen. 
                //A: shifting the camera and the art so that the art dissappears in the distance and then
                //B: actually transitioning to the main menu
                if (m_curPage >= m_pages.Length)
                {
                    // m_proceedSend makes the fade trigger fire only once; later frames poll the
                    // animator state instead.
                    if (!m_proceedSend)
                    {
                        m_proceedSend = true;

                        m_artRoot.SetActive(false); //This stays off after the first proceed

                        //This sets the animation that changes the camera and hides the loading art, dissappering in the distance
                        m_cameraAnim.SetTrigger(m_cameraTrigger);
                    }
                    else
                    {
                        //Wait for some time after the animation has completed to proceed with phase B
                        AnimatorStateInfo stateInfo = m_cameraAnim.GetCurrentAnimatorStateInfo(0);

                        if(stateInfo.shortNameHash == m_cameraTriggerEnd)
                        {
                            bootMgr.canProceedToMainMenu();

                            //Change the opportunity to shift further in the even the camera sequence isn't done fast enough            
                            m_cameraTriggerEnd = 1638;   
                        }

                        
                    }

                    m_clickToSkip.SetActive(false);
                    m_clickActiveDisplayed = false;
                    return; //bail out
                }

                m_clickToSkip.SetActive(false);
                m_clickActiveDisplayed = false;

                //Hide the current page art objects
                foreach (GameObject currentPageItem in currentPage.m_pageItems )
                {
                    currentPageItem.SetActive(false);
                }

                //Show the next page art objects
                currentPage = m_pages[m_curPage];
                foreach (GameObject nextPageItem in currentPage.m_pageItems)
                {
                    nextPageItem.SetActive(true);
                }

                //Reset the timer
                m_initTime = Time.fixedTime;
                m_curTime = 0.0f;
            }           
        }

        //If it's a pageSkip-able page display the activation of click to skip after the mimium time and then check for activation input
        if ((currentPage.m_hasSkipOption) && m_curTime > currentPage.m_minTime && m_proceedSend == false)
        {
            if(!m_clickActiveDisplayed)
            {
                m_clickActiveDisplayed = true;
                m_clickToSkip.SetActive(true);
            }

            if (GVRProxy.ClickButton)
            {
                // The click only sets a flag; the page change happens on the next Update that
                // passes the minimum-time check.
                m_bypassPageRequest = true;
            }
        }
	}
}
