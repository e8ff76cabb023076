/*
 * Each LateUpdate copies this object's world position and rotation onto the transform passed to
 * Init, which must be called first.
 */
using UnityEngine;

namespace MallMiniGame
{
    public class ChameleonJoint : MonoBehaviour
    {
        [SerializeField] private Rigidbody rigidBody;

        private Transform copyJointTransform;

        public void Init(Transform _copyJointTransform)
        {
            copyJointTransform = _copyJointTransform;
        }

        private void LateUpdate()
        {
            copyJointTransform.position = transform.position;
            copyJointTransform.rotation = transform.rotation;
        }
    }
}
