/*
 * Attaches the ragdoll under a parent at zero local position with a serialized rotation, then
 * binds each joint to the transform at the same index. Init returns this object, so creation and
 * setup fit in one expression.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class ChameleonRagdoll : MonoBehaviour
    {
        [SerializeField]
        private Vector3 initLocalEulerAngles = Vector3.zero;
        [SerializeField]
        private ChameleonJoint[] joints = null;
        
        public ChameleonRagdoll Init(Transform _parent, Transform[] _copyJointsTransform)
        {
            transform.SetParent(_parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = initLocalEulerAngles;
            for (var i = 0; i < _copyJointsTransform.Length; i++)
            {
                joints[i].Init(_copyJointsTransform[i]);
            }

            return this;
        }
    }
}
