/*
 * Runs the mall level's ending around the code pickup and the teleporter gun. Start registers for
 * grab events and plays an intro tutorial that depends on whether the code is already saved as
 * picked. It then either limits the start waypoint's links to the code waypoint or hides the black
 * box. Grabs by the player's hand save the code or the gift, or hand the teleporter over to the
 * player. Picking the code queues a tutorial, and the end of that tutorial returns to the hub. A
 * victory status plays a tutorial and may show m_codeRabbid ten seconds later.
 */
using UnityEngine;
using System.Collections;

namespace MallMiniGame
{
    public class MallEndGame : MonoBehaviour
    {
        public GameObject m_blackBox;
        public TeleportWaypoint m_codeWaypoint;
        public NPC_Controller m_codeRabbid;
        public POI_Demo_Teleporter[] m_demoTeleporters;
        public POI_Despawn m_codeDespawner;
        public itemTeleportGun m_itemTeleporter;


		private void Start()
		{
            EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);

            if (!SaveData.IsCodePicked(Levels.Mall))
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_67, 1f);
            }
            else
            {
                TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_203, 1f);
            }

            // Until the code is picked, the start waypoint keeps the code waypoint as its only
            // linked waypoint.
            if (!SaveData.IsCodePicked(Levels.Mall))
            {
                //Prevent teleportation and force grab code if not picked
                GVRHalfHand.Instance.m_initTeleportWaypoint.m_linkedWaypoints = new GameObject[] { m_codeWaypoint.gameObject };
            }
            else
            {
                m_blackBox.SetActive(false);

            }

            // With the teleporter tool unlocked, the code waypoint copies the start waypoint's
            // facing, the same alignment applied when the player first grabs the teleporter gun.
            if (SaveData.IsToolUnlocked(InventoryTools.ToolTeleporter))
            {
                m_codeWaypoint.transform.rotation = GVRHalfHand.Instance.m_initTeleportWaypoint.transform.rotation;
            }
		}

		private void OnEnable()
		{
			// Both subscriptions are removed again in OnDisable, so they act only while this
			// component is enabled.
			GameState.OnChangeGameStatus += OnGameStatusChange;
            TutorialManager.Instance.OnTutoStop += onTutorialStop;
		}

		private void OnDisable()
		{
            if (EventManager.Instance != null)
                EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEvent);

            GameState.OnChangeGameStatus -= OnGameStatusChange;
            TutorialManager.Instance.OnTutoStop -= onTutorialStop;
		}


		private void OnGameStatusChange (GameStatus _status)
		{
            if (_status == GameStatus.victory)
				OnVictory();
		}


        /// <summary>
        /// The ContextMenu attribute lets OnVictory be run by hand from the component's menu in the
        /// Unity editor, without any game status change.
        /// </summary>
        [ContextMenu("Fake Victory")]
		private void OnVictory()
		{
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_55);

            // m_codeRabbid is shown only when neither the code is picked nor the teleporter tool
            // is unlocked.
            if (!SaveData.IsCodePicked(Levels.Mall) && !SaveData.IsToolUnlocked(InventoryTools.ToolTeleporter))
            {
                StartCoroutine(WaitCodeRabbidAlone());
            }
		}


        private IEnumerator WaitCodeRabbidAlone()
        {
            yield return Yielders.Get(10f);
            m_codeRabbid.gameObject.SetActive(true);
        }


        private void OnGrabEvent (GameplayEvent _event)
		{
            GrabEvent grabEvent = (GrabEvent) _event;

            // Every branch requires the grab to come from the player's hand object. The code
            // branch also requires the code not yet saved, so it saves once and queues the
            // get-code tutorial once.
            if (!SaveData.IsCodePicked(Levels.Mall) && grabEvent.m_grabbedObj.CompareTag("Code") && grabEvent.m_sender == GVRHalfHand.Instance.gameObject)
            {
                SaveData.SetCodePicked(Levels.Mall);
                StartCoroutine(playGetCodeTutorial());
            }
            else if (grabEvent.m_grabbedObj.CompareTag("Gift") && grabEvent.m_sender == GVRHalfHand.Instance.gameObject)
            {
                SaveData.SetGiftPicked(Levels.Mall);
            }
            else if (grabEvent.m_grabbedObj == m_itemTeleporter.gameObject && grabEvent.m_sender == GVRHalfHand.Instance.gameObject && !m_itemTeleporter.m_userIsPlayer)
            {
                StartCoroutine(playGetTeleportTutorial());
                // Setting m_userIsPlayer makes this branch's guard fail on later grabs, so the
                // teleporter handover runs only once.
                m_itemTeleporter.m_userIsPlayer = true;
                // Calls the gun's OnGrab two frames after this grab, by which time m_userIsPlayer
                // is already true.
                StartCoroutine(ForceRegrab());

                // Every demo teleporter point of interest is marked complete once the player holds
                // the gun.
                for (int i = 0; i < m_demoTeleporters.Length; i++)
                {
                    m_demoTeleporters[i].SetComplete();
                }

                m_codeRabbid.m_category = NPC_Category.Category3;
                m_codeDespawner.mb_enabled = true;

                m_codeWaypoint.transform.rotation = GVRHalfHand.Instance.m_initTeleportWaypoint.transform.rotation;
            }
		}

        private IEnumerator ForceRegrab()
        {
            yield return null;
            yield return null;
            m_itemTeleporter.OnGrab();
        }


        private void onTutorialStop (tutorialID _tutorial)
		{
            // Only the end of the get-code tutorial, queued 2.5 seconds after the code grab, sends
            // the player back to the hub one second later.
            if (_tutorial == tutorialID.Tuto_Mall_GEN_38)
            {
                StartCoroutine(BackToHub(1f));
            }
		}


        private IEnumerator playGetTeleportTutorial()
        {
            yield return Yielders.Get(1f);
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_SYN_93);
        }

        private IEnumerator playGetCodeTutorial()
        {
            yield return Yielders.Get(2.5f);
            TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_38);
        }


        private IEnumerator BackToHub (float duration)
		{
			yield return Yielders.Get(duration);
			loadingManager.Instance.BackToHub();
		}
    }
}
