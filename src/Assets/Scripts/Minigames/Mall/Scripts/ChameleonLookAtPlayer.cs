/*
 * Turns the chameleon's eyes toward the main camera when the gun is used by the player. The gun's
 * local height, compared with lookAt, selects a state. Raised, the eyes track the camera every
 * frame. Lowered, they stay still for a random delay, track for a random duration, then wait
 * again. Each eye smooths its turn through two helper transforms created in Start, and it is
 * resynced to its present pose whenever it is not tracking.
 */
using UnityEngine;

namespace MallMiniGame
{
    [RequireComponent(typeof(itemChameleonGun))]
    public class ChameleonLookAtPlayer : MonoBehaviour
    {
        [SerializeField] private ChameleonEye[] chameleonEyes;

        /// <summary>
        /// Min (x) and max (y) of the random delay, in seconds, before a lowered chameleon starts
        /// looking.
        /// </summary>
        [SerializeField] private Vector2 randomLookAtPlayerAfter;
        /// <summary>
        /// Min (x) and max (y) of how long each lowered look lasts.
        /// </summary>
        [SerializeField] private Vector2 randomLookAtPlayer;

        [SerializeField] private float lerpSpeed;
        /// <summary>
        /// Local y threshold: above it the chameleon counts as raised, and at or below it as
        /// lowered.
        /// </summary>
        [SerializeField] private float lookAt;

        private itemChameleonGun chameleonGun;

        private ChameleonState state;
        /// <summary>
        /// Seconds left before the next lowered look; OnRaiseDown draws it.
        /// </summary>
        private float lookAtPlayerAfter;
        /// <summary>
        /// Seconds left in the current lowered look; zero when not looking.
        /// </summary>
        private float lookAtPlayer;

        private void Awake()
        {
            chameleonGun = GetComponent<itemChameleonGun>();
            // Starts in the lowered state with a delay already drawn.
            OnRaiseDown();
        }

        private void Start()
        {
            // Runs in Start, after Awake has fetched the gun.
            for (int i = 0; i < chameleonEyes.Length; i++)
            {
                chameleonEyes[i].Init(chameleonGun.chameleonCont);
            }
        }

        private void LateUpdate()
        {
            if (!chameleonGun.m_userIsPlayer)
                return;

            // With lookAt at 0.5, a y of 0.6 switches to raised; a y of 0.5 or less switches back
            // and draws a new delay.
            if (state == ChameleonState.RAISE_DOWN &&
                transform.localPosition.y > lookAt)
            {
                OnRaiseUp();
            }
            else if(state != ChameleonState.RAISE_DOWN &&
                    transform.localPosition.y <= lookAt)
            {
                OnRaiseDown();
            }

            // A lowered look in progress counts down, and at zero OnRaiseDown draws a fresh delay.
            if (state == ChameleonState.RAISE_DOWN && lookAtPlayer > 0)
            {
                lookAtPlayer -= Time.deltaTime;
                LookAtPlayer();

                if (lookAtPlayer <= 0)
                {
                    OnRaiseDown();
                }
            }
            else
            {
                switch (state)
                {
                    case ChameleonState.RAISE_DOWN:
                    {
                        DontLookAtPlayer();

                        // When the delay runs out, a look duration is drawn and the first branch
                        // takes over on the next frame. Example: a delay range of (2, 4) that
                        // draws 3 gives about 3 s of still eyes before the look.
                        lookAtPlayerAfter -= Time.deltaTime;

                        if (lookAtPlayerAfter <= 0)
                        {
                            lookAtPlayer = UnityEngine.Random.Range(randomLookAtPlayer.x, randomLookAtPlayer.y);
                        }
                        break;
                    }
                    case ChameleonState.RAISE_UP:
                    {
                        LookAtPlayer();
                        break;
                    }
                }
            }
        }

        private void OnRaiseUp()
        {
            state = ChameleonState.RAISE_UP;
            // Raised tracking needs no timers, so both are zeroed.
            lookAtPlayer = 0;
            lookAtPlayerAfter = 0;
        }

        private void OnRaiseDown()
        {
            state = ChameleonState.RAISE_DOWN;
            lookAtPlayer = 0;
            lookAtPlayerAfter = UnityEngine.Random.Range(randomLookAtPlayerAfter.x, randomLookAtPlayerAfter.y);
        }

        private void DontLookAtPlayer()
        {
            for (int i = 0; i < chameleonEyes.Length; i++)
            {
                chameleonEyes[i].ForceUpdate();
            }
        }

        private void LookAtPlayer()
        {
            for (int i = 0; i < chameleonEyes.Length; i++)
            {
                chameleonEyes[i].Update(lerpSpeed);
            }
        }

        [System.Serializable]
        private class ChameleonEye
        {
            [SerializeField] private Transform transform;
            [SerializeField] private float offsetEulerAngle;

            private Transform followTransform;
            private Transform followLerpTransform;

            public void Init(Transform _chameleonCont)
            {
                // Creates two empty helpers per eye, parented to chameleonCont and named after the
                // eye.
                this.followTransform = InstantiateFollowTransform("FollowEye_" + transform.name, _chameleonCont);
                this.followLerpTransform = InstantiateFollowTransform("FollowEyeLerp_" + transform.name, _chameleonCont);
            }

            public void Update(float _lerpSpeed)
            {
                // Does nothing until Init has created the helpers.
                if (followTransform == null || followLerpTransform == null)
                    return;

                followTransform.position = this.transform.position;
                followLerpTransform.position = this.transform.position;

                // followTransform snaps to the exact direction. followLerpTransform moves
                // Time.deltaTime * _lerpSpeed of the way each frame (a speed of 5 at 60 fps is
                // about 0.083), and the eye copies that smoothed rotation.
                followTransform.LookAt(Camera.main.transform);

                followLerpTransform.rotation = Quaternion.Lerp(followLerpTransform.rotation, followTransform.rotation, Time.deltaTime * _lerpSpeed);
                this.transform.rotation = followLerpTransform.rotation;

                // With an offset, the eye's local yaw is shifted by it and its local pitch is
                // negated after the copy.
                if(offsetEulerAngle != 0.0f)
                {
                    this.transform.localEulerAngles += new Vector3(0, offsetEulerAngle, 0);
                    this.transform.localEulerAngles = new Vector3(-this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
                }
            }

            public void ForceUpdate()
            {
                // Syncs both helpers to the eye's present pose so a later look lerps from there.
                // When an offset is set, the lerp helper also gets the yaw shift and pitch flip.
                if (followTransform == null || followLerpTransform == null)
                    return;

                followTransform.position = this.transform.position;
                followTransform.rotation = this.transform.rotation;
                followLerpTransform.position = this.transform.position;
                followLerpTransform.rotation = this.transform.rotation;

                if (offsetEulerAngle != 0.0f)
                {
                    followLerpTransform.localEulerAngles += new Vector3(0, offsetEulerAngle, 0);
                    followLerpTransform.localEulerAngles = new Vector3(-followLerpTransform.localEulerAngles.x, followLerpTransform.localEulerAngles.y, followLerpTransform.localEulerAngles.z);
                }
            }

            private Transform InstantiateFollowTransform(string _name, Transform _chameleonCont)
            {
                Transform _followTransform = new GameObject(_name).transform;
                _followTransform.SetParent(_chameleonCont);

                return _followTransform;
            }
        }

        private enum ChameleonState
        {
            RAISE_UP,
            RAISE_DOWN
        }
    }
}
