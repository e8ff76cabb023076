/*
 * Point of interest where an NPC carrying an ingredient turns to face the main camera and plays a
 * swallow animation. When the animation's swallow marker arrives, the ingredient id is fired
 * through OnEatIngredient, the ingredient is eaten and removed, and the point releases its NPC.
 * Stop abandons the attempt and clears the shared steal reference in several cases: the NPC is
 * gone, hit or mad, it carries nothing, or the game has ended.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MallMiniGame
{
	public class POI_EatIngredient : POI_Mall
	{
        [SerializeField]
        private GameObject teleportWaypoint;

        public bool IsEqual(GameObject _teleportWaypoint)
        {
            return teleportWaypoint == _teleportWaypoint;
        }

        private bool stop;

        public static System.Action<IngredientsIDs> OnEatIngredient;

        protected override void Update()
        {
            base.Update();

            if (mb_active && m_npcController != null)
            {
                stop = Stop();

                Vector3 forward;
                if (m_npcController != null)
                {
                    // Until IsTurnedTowards reports the agent facing the camera, TurnTowardsPos is
                    // called and the frame returns early, so the swallow only starts once the NPC
                    // faces the camera.
                    if (!AIUtils.IsTurnedTowards(m_npcController.m_navMeshAgent, Camera.main.transform.position, out forward))
                    {
                        if (!(stop = Stop()))
                        {
                            m_npcController.TurnTowardsPos(Camera.main.transform.position);
                            return;
                        }
                    }
                }
                // Stop is checked again because the calls above may already have released the
                // point and cleared the NPC.
                if (!Stop())
                {
                    m_npcController.m_animator.Play(m_npcController.m_animConfig.ANIM_SwallowObj);
                    m_npcController.RegisterListener(typeof(AnimEvent), OnAnimSwallowObjectExit);
                }

            }
            else if (POIController.Instance.GetEatIngredientPOI() != this)
            {
                ReleaseNPCController();
            }
		}

        private void OnAnimSwallowObjectExit(GameplayEvent _event)
        {
            AnimEvent l_event = (AnimEvent)_event;

            // Stop can clear the NPC between the animation starting and this event arriving, so a
            // late event is ignored.
            if (m_npcController == null)
                return;

            // Any other animation event leaves the listener registered and the eat pending.
            if (l_event.m_eventHash == m_npcController.m_animConfig.MRK_Surgery_SwallowObj)
            {
                m_npcController.UnregisterListener(typeof(AnimEvent), OnAnimSwallowObjectExit);

                var _carriedObject = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
                Ingredient _ingredient = _carriedObject == null ? null : _carriedObject.GetComponent<Ingredient>();
                
                // A carried object with no Ingredient component is still removed, but no eat event
                // fires.
                if (_ingredient != null)
                {
                    OnEatIngredient.Fire(_ingredient.details.ingredientId);
                    _ingredient.EatByRabbid();
                }
                m_npcController.RemoveCarriedObject();

                m_npcController.m_blackboard.SetValue("EatIngredient", false);
                // Each exit path, here and in Stop, clears this shared static reference.
                BTAction_Mall.npcControllerStealIngredient = null;
                m_npcController.m_animator.SetBool(m_npcController.m_animConfig.PARAM_WalkLaugh, false);
                ReleaseNPCController();
                m_npcController = null;
            }
        }

        private bool Stop()
        {
            if (m_npcController == null)
            {
                BTAction_Mall.npcControllerStealIngredient = null;
                ReleaseNPCController();
                return true;
            }
            else if (m_npcController.m_blackboard.GetValue<bool>("HitRabbid") || m_npcController.m_blackboard.GetValue<bool>("Mad") || m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject") == null || Mall.Instance.gameEnd)
            {
                m_npcController.m_blackboard.SetValue("EatIngredient", false);
                BTAction_Mall.npcControllerStealIngredient = null;
                ReleaseNPCController();
                m_npcController = null;
                return true;
            }
            return false;
        }
	}
}
