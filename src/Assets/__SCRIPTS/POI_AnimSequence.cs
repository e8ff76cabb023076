/*
 * A point of interest that plays animator states picked by index from a stored hash array and can
 * chain to a following point. Start disables the following point; deactivation enables it again
 * and tries to reserve it for the NPC that just left.
 */
using UnityEngine;

public class POI_AnimSequence: NPC_PointOfInterest {
    [HideInInspector, SerializeField]
    protected  int[] m_animsHash;
    public float m_startDelay = 0;

    public NPC_PointOfInterest m_nextPOI;

    protected override bool MatchNPC(NPC_Controller _controller) {
        return base.MatchNPC(_controller);
    }

    protected override void Start() {
        base.Start();

        //We will activate it when this is finished
        if(m_nextPOI != null ) {
            m_nextPOI.mb_enabled = false;
        }
    }

    /// <summary>
    /// A positive fade time cross-fades to the state; otherwise the state starts at once.
    /// </summary>
    public void PlayAnim(int i, float _fadeTime = 0) {
        if (_fadeTime > 0) {
            m_npcController.m_animator.CrossFade(m_animsHash[i], _fadeTime);
        }
        else {
            m_npcController.m_animator.Play(m_animsHash[i]);
        }
    }

    protected override void OnDeactivate() {
        
        // Captured before the base call, which sets m_npcController to null.
        NPC_Controller lastController = m_npcController;

        base.OnDeactivate();

        if (m_nextPOI != null ) {
            m_nextPOI.mb_enabled = true;

            m_nextPOI.TryReservation(lastController);
        }
    }

    protected override bool IsComplete() {
        if (base.IsComplete()) {
            return true;
        }

        Animator animator = m_npcController.m_animator;
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

        if (info.normalizedTime > 1f && !animator.IsInTransition(0)) {
            if (mb_complete) {
                return true;
            }
        }

        return false;
    }
}
