/*
 * Each time this component is enabled it creates a fresh ragdoll copy, parents it and binds its
 * joints. Disabling destroys that copy, so at most one instance exists per enable.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class InitChameleonRagdoll : MonoBehaviour
    {
        [SerializeField]
        private ChameleonRagdoll chameleonRagdoll = null;
        [SerializeField]
        private Transform chameleonRagdollParent = null;
        [SerializeField]
        private Transform[] copyJointsTransform = null;
        
        private ChameleonRagdoll instantiatedChameleonRagdoll;

        private void OnEnable()
        {
            instantiatedChameleonRagdoll = Instantiate(chameleonRagdoll).Init(chameleonRagdollParent, copyJointsTransform);
        }

        private void OnDisable()
        {
            Destroy(instantiatedChameleonRagdoll.gameObject);
        }
    }
}
