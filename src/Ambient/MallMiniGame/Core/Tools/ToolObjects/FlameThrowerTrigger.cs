/*
 * Reacts when particles from the ParticleSystem on this object hit another object, telling the hit
 * NPC it was burned. An Ingredient linked to an NPC controller always passes the hit on; a bare
 * NPC controller is skipped while its blackboard flag HitRabbid or Flee is set, and also when no
 * Mall instance exists.
 */
using UnityEngine;

namespace MallMiniGame
{
    [RequireComponent(typeof(ParticleSystem))]
    public class FlameThrowerTrigger : MonoBehaviour
    {
        NPC_Controller npcController;
        RabbidsFlame rabbidsFlame;

        public void OnParticleCollision(GameObject _obj)
        {
            Ingredient ingredient;
            if (StaticMethods.HasComponent<Ingredient>(_obj, out ingredient) && ingredient.npcController != null)
            {
                // The ingredient path returns here, so the NPC check below never runs for it.
                Mall.Instance.PlayRabbidsFlame(ingredient.npcController);
                ingredient.npcController.SendEvent(new HitEvent(HitEvent.HitType.FlameThrower, true));
                return;
            }

            npcController = _obj.GetComponent<NPC_Controller>();
            if (npcController != null && !npcController.m_blackboard.GetValue<bool>("HitRabbid") && !npcController.m_blackboard.GetValue<bool>("Flee"))
            {
                if (Mall.Instance != null)
                {
                    Mall.Instance.PlayRabbidsFlame(npcController);
                    npcController.SendEvent(new HitEvent(HitEvent.HitType.FlameThrower, true));
                }
            }
        }
    }
}
