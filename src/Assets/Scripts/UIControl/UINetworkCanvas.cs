/*
 * Drives a network browser canvas. Once OnlineManager reports that clients are ready, the client
 * slider picks a client and the session slider picks one of that client's sessions, with labels
 * showing their ids, nicknames and comments. The chosen pair is kept in m_Client and m_Session and
 * passed to OnlineManager on connect or replay, after which the canvas hides itself. Connect and
 * replay are enabled only after a session has been selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINetworkCanvas : MonoBehaviour {

    OnlineManager m_onlineManager;

    [SerializeField]
    public Slider m_clientsSlider;

    [SerializeField]
    public Text m_clientName;
    [SerializeField]
    public Text m_clientNickName;

    [SerializeField]
    public Slider m_sesssionsSlider;
    [SerializeField]
    public Text m_sessionName;
    [SerializeField]
    public Text m_sessionNickname;
    [SerializeField]
    public Text m_sessionInfos;

    [SerializeField]
    public Button m_buttonConnect;
    [SerializeField]
    public Button m_buttonReplay;

    /// <summary>
    /// This is the current selection; it is written by the slider callbacks and read by OnConnect
    /// and OnReplay.
    /// </summary>
    protected OnlineManager.NetworkClient m_Client = null;
    protected OnlineManager.NetworkClient.NetworkSession m_Session = null;

    /// <summary>
    /// Callback when value changed on client slider
    /// </summary>
    /// <param name="newValue"></param>
    public void SliderClients_Changed(float newValue)
    {
        OnlineManager.NetworkClient[] clientsConnected = m_onlineManager.getClientsInfo();

        m_Client = null;

        if(clientsConnected == null || clientsConnected.Length == 0)
        {
            m_buttonConnect.interactable = false;
            m_buttonReplay.interactable = false;

            m_clientsSlider.value = 0;
            return;
        }
        
        // The float value is truncated, then clamped to the last client: with 3 clients, a value
        // of 5 selects index 2.
        int sliderIndex = (int)newValue;
        
        if (sliderIndex >= clientsConnected.Length)
        {
            sliderIndex = clientsConnected.Length - 1;
        }

        m_Client = clientsConnected[sliderIndex];
        m_clientName.text = m_Client.ClientId;
        m_clientNickName.text = m_Client.Nickname;

        OnlineManager.NetworkClient.NetworkSession[] sessions = m_Client.getSessionsInfo();
        if (sessions == null || sessions.Length == 0)
        {

            // A maxValue of 0 pins the session slider when the client has no sessions.
            m_sesssionsSlider.value = 0;
            m_sesssionsSlider.maxValue = 0;

            m_sessionName.text = "No sessions yet";
            m_sessionNickname.text = "No sessions yet";
            m_sessionInfos.text = "No sessions yet";

            m_buttonConnect.interactable = false;
            m_buttonReplay.interactable = false;
        }
        else
        {
            m_Session = null;

            //Reset Sessions slider to 0
            m_sesssionsSlider.value = 0;
            // After setting the range, index 0 is selected directly, so the labels and buttons
            // update even when the slider value did not change.
            m_sesssionsSlider.maxValue = sessions.Length - 1;
            SliderSessions_Changed(0);
        }
    }

    /// <summary>
    /// Callback when value changed on session slide
    /// </summary>
    /// <param name="newValue"></param>
    public void SliderSessions_Changed(float newValue)
    {
        // With no client selected, the slider is pinned to 0 and the labels and buttons are left
        // as they were.
        if(m_Client == null)
        {
            m_sesssionsSlider.value = 0;
            return;
        }

        OnlineManager.NetworkClient.NetworkSession[] sessions = m_Client.getSessionsInfo();
        if (sessions == null || sessions.Length == 0)
        {
            m_sesssionsSlider.value = 0;
            return;
        }

        //Clamping slider value to sessions length because of close connexion causing slider value changed too
        int sliderIndex = (int)newValue;

        if (sliderIndex >= sessions.Length)
        {
            sliderIndex = sessions.Length - 1;
        }

        m_Session = sessions[sliderIndex];

        m_sessionName.text = m_Session.SessionId;
        m_sessionNickname.text = m_Session.Nickname;
        m_sessionInfos.text = m_Session.Comments;

        m_buttonConnect.interactable = true;
        m_buttonReplay.interactable = true;
    }


    private void Start()
    {
        m_onlineManager = OnlineManager.Instance;
        m_onlineManager.addNotifyClientReadyCB(NotifyClientReadyCB);//Need to add cbk to notify readyness on suscribe reply

        //Making button interactble false
        m_buttonConnect.interactable = false;
        m_buttonReplay.interactable = false;
    }

    /// <summary>
    /// Re-runs the same path as the readiness callback.
    /// </summary>
    public void refresh() {
        NotifyClientReadyCB();
    }

    //Notify readyness when subscribe reply was received
    private void NotifyClientReadyCB() {
        OnlineManager.NetworkClient[] clients = m_onlineManager.getClientsInfo();

        // A null list leaves the sliders untouched. An empty list sets maxValue to -1, and
        // SliderClients_Changed then disables both buttons.
        if (clients != null) {
            m_clientsSlider.maxValue = clients.Length - 1;
            SliderClients_Changed(0);
        }
    }

    public void OnConnect()
    {
        m_onlineManager.connectToSession(m_Client, m_Session);
        closeCanvas();
    }
    public void OnReplay()
    {
        m_onlineManager.replaySession(m_Client, m_Session);
        closeCanvas();
    }
    public void OnCancel()
    {
        closeCanvas();
    }

    private void closeCanvas()
    {
        // Only the Canvas component is disabled, so the GameObject and this script stay active.
        this.GetComponent<Canvas>().enabled = false;
    }
}
