/*
 * Puts the chameleon gun into a timed stun. Execute drops any held object, plays the stunned
 * animation and sets a countdown, which Update lowers each frame until StopStunned blends back to
 * idle.
 */
using UnityEngine;

namespace MallMiniGame
{
    [RequireComponent(typeof(itemChameleonGun))]
    public class ChameleonStunned : MonoBehaviour
    {
        private itemChameleonGun chameleonGun;
        private float stunnedTime;
        
        public bool isStunned
        {
            get;
            private set;
        }
        
        private void Awake()
        {
            chameleonGun = GetComponent<itemChameleonGun>();
        }

        public void Execute(float _stunnedTime)
        {
            isStunned = true;

            if (chameleonGun.currentMunition != null)
            {
                Rigidbody r = chameleonGun.currentMunition.transform.GetComponent<Rigidbody>();
                if (r != null)
                {
                    r.isKinematic = false;
                }
                // The dropped object gets its physics back and its original layer before the gun
                // lets go of it.
                chameleonGun.currentMunition.SetInitLayer();
                chameleonGun.currentMunition = null;
            }
            
            chameleonGun.anim.Play(chameleonGun.anim.idleAnimation);
            chameleonGun.anim.CrossFade(chameleonGun.anim.stunnedAnimation, 0.3f);
            // A second Execute while stunned replaces the remaining time rather than adding to it.
            // A value of 0 or less never counts down, so isStunned stays true.
            stunnedTime = _stunnedTime;
        }

        private void Update()
        {
            if (stunnedTime > 0)
            {
                stunnedTime -= Time.deltaTime;
                if (stunnedTime <= 0)
                {
                    StopStunned();
                }
            }
        }

        private void StopStunned()
        {
            isStunned = false;
            stunnedTime = 0;
            chameleonGun.anim.CrossFade(chameleonGun.anim.idleAnimation, 0.3f);
        }
    }
}
