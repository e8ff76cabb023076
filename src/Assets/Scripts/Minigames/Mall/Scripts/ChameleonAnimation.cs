/*
 * Wraps the chameleon's legacy Animation component. Play and CrossFade start the clip named by a
 * ChameleonAnimationData and record whether that data is marked for ragdoll. In Awake, three
 * serialized ChameleonAnimationEvent entries are turned into AnimationEvents and added to the
 * throw-tongue, swallow-start and throw-object clips. The public ...Event methods invoke each
 * entry's public action field.
 */
using UnityEngine;
using System;

namespace MallMiniGame
{
    [RequireComponent(typeof(Animation))]
    public class ChameleonAnimation : MonoBehaviour
    {
        [SerializeField] private Animation m_Animation;

        #region animations
        [Header("Animations")]
        public ChameleonAnimationData idleAnimation;
        public ChameleonAnimationData throwTongueAnimation;
        public ChameleonAnimationData grabAnimation;
        public ChameleonAnimationData swallowAnimationStart;
        public ChameleonAnimationData swallowAnimationIdle;
        public ChameleonAnimationData stunnedAnimation;

        [Header("Shoot Animations")]
        public ChameleonAnimationData throwObjectAnimation;
        public ChameleonAnimationData cornShootAnimation;
        public ChameleonAnimationData bigShootAnimation;
        #endregion

        #region events
        [Header("Events")]
        public ChameleonAnimationEvent throwTongueEvent;
        public ChameleonAnimationEvent swallowEvent;
        public ChameleonAnimationEvent throwObjectEvent;
        #endregion

        /// <summary>
        /// Set from the clip data's flag by every Play or CrossFade, so it describes the last
        /// animation started here.
        /// </summary>
        public bool currentAnimUseRagdoll { get; private set; }

        private void Awake()
        {
            // Clips are edited in place, so each event is added through the duplicate check in
            // ChameleonAnimationData.AddEvent.
            throwTongueAnimation.AddEvent(throwTongueEvent.GetAnimationEvent());
            swallowAnimationStart.AddEvent(swallowEvent.GetAnimationEvent());
            throwObjectAnimation.AddEvent(throwObjectEvent.GetAnimationEvent());
        }

        public void CrossFade(ChameleonAnimationData _animationData, float _fadeLength = 0.3f)
        {
            // The fade length defaults to 0.3 s, and the clip is addressed by its name.
            m_Animation.CrossFade(_animationData.animationName, _fadeLength);
            currentAnimUseRagdoll = _animationData.UseRagdool;
        }

        public void Play(ChameleonAnimationData _animationData)
        {
            m_Animation.Play(_animationData.animationName);
            currentAnimUseRagdoll = _animationData.UseRagdool;
        }

        public void ThrowTongueEvent()
        {
            throwTongueEvent.Fire();
        }

        public void SwallowEvent()
        {
            swallowEvent.Fire();
        }

        public void ThrowObjectEvent()
        {
            throwObjectEvent.Fire();
        }

        #region serializable class
        [Serializable]
        public class ChameleonAnimationData
        {
            [SerializeField] private AnimationClip animationClip;
            [SerializeField] private bool useRagdoll;

            public string animationName { get { return animationClip.name; } }
            public bool UseRagdool { get { return useRagdoll; } }

            public void AddEvent(AnimationEvent _animationEvent)
            {
                // An event counts as already present when a stored one has the same function name
                // and the exact same time. A repeated call, such as a later Awake, therefore adds
                // no second copy.
                for (int i = 0; i < animationClip.events.Length; i++)
                {
                    if (animationClip.events[i].functionName == _animationEvent.functionName &&
                        animationClip.events[i].time == _animationEvent.time)
                        return;
                }

                animationClip.AddEvent(_animationEvent);
            }
        }

        [Serializable]
        public class ChameleonAnimationEvent
        {
            [SerializeField] private string functionName;
            [SerializeField] private float time;

            public System.Action action;

            public AnimationEvent GetAnimationEvent()
            {
                // Builds a new AnimationEvent on each call, carrying only the function name and
                // time.
                return new AnimationEvent { functionName = functionName, time = time };
            }

            public void Fire()
            {
                action.Fire();
            }
        }
        #endregion
    }
}
