/*
 * Shows scrolling credits on a TextMesh. Start loads the credits sheet through Workbook.Load and
 * flattens every cell, row by row, into a line array. It then builds a single string that begins
 * with blank padding lines. Update moves the mesh along its local Y axis each frame at a speed set
 * by the current mode. Four buttons act as mutually exclusive checkboxes, and each setMode method
 * checks one button and releases the other three.
 */
using UnityEngine;
using System.Text;

public class Credits : MonoBehaviour 
{
    /// <summary>
    /// Blank lines written before the first credit, which push it that many lines further along the
    /// mesh.
    /// </summary>
    public int m_nbStartDummies = 10;

    public TextMesh m_textMesh;

    private static int maxCreditsLines = 1000;

    /// <summary>
    /// The sheet must yield no more non-null cells than maxCreditsLines, because Start writes into
    /// this array by index.
    /// </summary>
    private string[] m_credits = new string[maxCreditsLines];

    /// <summary>
    /// This is a distance per frame, not per second. At 60 fps, Play moves 0.6 units a second,
    /// while Backward moves -5 × 0.01 = -0.05 per frame and Forward moves +0.05.
    /// </summary>
    public float m_deltaMove = 0.01f;
    public float m_fastBackwardMultiplier = -5f;
    public float m_fastForwardMultiplier = 5f;

    public float m_minTime = 2f;

    public MenuItemCredits_Backward m_buttonBackward;
    public MenuItemCredits_Forward m_buttonForward;
    public MenuItemCredits_Play m_buttonPlay;
    public MenuItemCredits_Pause m_buttonPause;

    enum PlayMode
    {
        mode_Play,
        mode_Pause,
        mode_Backward,
        mode_Forward
    };

    PlayMode  m_playMode;
    int actualCreditsLines;

    float m_startTime;
    Vector3 m_orgPosition;

	// Use this for initialization
	void Start ()
    {
        m_orgPosition = m_textMesh.transform.position;
        m_startTime = Time.time;
        m_textMesh.text = string.Empty;
        Workbook loadedWorkSheet = Workbook.Load();
        actualCreditsLines = 0;
        // A missing Worksheet, Table or Row list throws here before any text is set.
        foreach (Row r in loadedWorkSheet.Worksheet.Table.Row)
        {
            foreach (Cell c in r.Cell)
            {
                // The index advances for every non-null cell. A cell without Data becomes an empty
                // line, and a cell with Data but a null Text keeps its null slot, which
                // AppendFormat prints as empty. For example, cells "A", (no Data), "C" give the
                // lines A, blank, C.
                if (c != null)
                {
					if (c.Data != null)
					{
						if (c.Data.Text != null) 
						{
							m_credits[actualCreditsLines] = c.Data.Text;
						}
					}
					else
					{
						m_credits[actualCreditsLines] = string.Empty;
					} 
						actualCreditsLines++;
                }
            }
        }
        setupFullText();
        // Every button is made a checkbox with only Play checked, matching the mode that
        // setModePlay then sets.
        m_buttonPlay.setIsCheckBox();
        m_buttonPlay.setCheck();
        m_buttonPause.setIsCheckBox();
        m_buttonPause.releaseCheck();
        m_buttonBackward.setIsCheckBox();
        m_buttonBackward.releaseCheck();
        m_buttonForward.setIsCheckBox();
        m_buttonForward.releaseCheck();
        setModePlay();
    }

    void setupFullText()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < m_nbStartDummies; i++) 
        {
            sb.Append ("\n");
        }
        for (int i = 0; i < actualCreditsLines; i++)
        {
            sb.AppendFormat("{0}\n", m_credits[i]);
        }
        m_textMesh.text = sb.ToString();
    }

    void Update ()
    {
	    // Pause has no case, so the text stays where it is. Translate defaults to local space, so
	    // the motion follows the mesh's own up axis.
	    switch (m_playMode)
        {
            case PlayMode.mode_Backward:
                m_textMesh.transform.Translate(new Vector3(0f, m_fastBackwardMultiplier * m_deltaMove, 0f));
                break;
            case PlayMode.mode_Forward:
                m_textMesh.transform.Translate(new Vector3(0f, m_fastForwardMultiplier * m_deltaMove, 0f));
                break;
            case PlayMode.mode_Play:
                m_textMesh.transform.Translate(new Vector3(0f, m_deltaMove, 0f));
                break;
        }
    }

    void setModePause()
    {
        m_buttonPause.setCheck();
        m_buttonPlay.releaseCheck();
        m_buttonForward.releaseCheck();
        m_buttonBackward.releaseCheck();
        m_playMode = PlayMode.mode_Pause;   
    }

    void setModePlay()
    {
        m_buttonPlay.setCheck();
        m_buttonPause.releaseCheck();
        m_buttonForward.releaseCheck();
        m_buttonBackward.releaseCheck();
        m_playMode = PlayMode.mode_Play;
    }

    void setModeBackward()
    {
        m_buttonBackward.setCheck();
        m_buttonPlay.releaseCheck();
        m_buttonPause.releaseCheck();
        m_buttonForward.releaseCheck();
        m_playMode = PlayMode.mode_Backward;
    }

    void setModeForward()
    {
        m_buttonForward.setCheck();
        m_buttonPlay.releaseCheck();
        m_buttonPause.releaseCheck();
        m_buttonBackward.releaseCheck();
        m_playMode = PlayMode.mode_Forward;
    }

    /// <summary>
    /// Pressing Play while it is checked pauses the credits, and pressing Pause while checked
    /// resumes them. Pressing Backward or Forward while checked returns to Play, so one mode is
    /// always selected.
    /// </summary>
    public void buttonPlay()
    {
        if (m_buttonPlay.getCheck())
        {
            setModePause();
        }
        else
        {
            setModePlay();
        }
    }

    public void buttonPause()
    {
        if (m_buttonPause.getCheck())
        {
            setModePlay();
        }
        else
        {
            setModePause();
        }
    }

    public void buttonBackward()
    {
        if (m_buttonBackward.getCheck())
        {
            setModePlay();
        }
        else
        {
            setModeBackward();
        }
    }

    public void buttonForward()
    {
        if (m_buttonForward.getCheck())
        {
            setModePlay();
        }
        else
        {
            setModeForward();
        }
    }
}
