/*
 * End-of-game back point that releases itself on its first active frame. Unlike the base release,
 * it does not touch the NPC's blackboard or hide the NPC. NextPOI exposes a following back point
 * set in the inspector.
 */
using UnityEngine;

namespace MallMiniGame
{
	public class POI_MallGameEnd : POI_MallBack
	{
        #region INSPECTOR
        [SerializeField]
        private POI_MallBack nextPOI;
        #endregion

        #region ACCESSORS
        public POI_MallBack NextPOI
        {
            get { return nextPOI; }
        }
        #endregion

        #region OPERATIONS

        public override void ReleaseNPCController()
        {
            SetComplete();
            m_npcController = null;
            mb_active = false;
            Disable();
            isComplete = true;
            gameObject.SetActive(false);
        }

        protected override void Update()
        {
            if (mb_active)
            {
                ReleaseNPCController();
            }
        }


        #endregion
    }
}
