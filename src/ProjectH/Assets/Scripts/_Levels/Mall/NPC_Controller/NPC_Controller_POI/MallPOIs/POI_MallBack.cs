/*
 * Mall point where an arriving NPC drops its carried ingredient: after the base setup, the
 * ingredient is shot loose, the drop event fires and GameState is told. On release the BackMall
 * flag is cleared. After the game ends, an NPC not flagged GiantPlayer and within one metre is
 * hidden on release, and Update hides any held NPC every frame.
 */
using UnityEngine;

namespace MallMiniGame
{
	public class POI_MallBack : POI_Mall
	{
        #region OPERATIONS

        public override void SetNPCController(NPC_Controller _npcController, float _speed, float _waitTime)
        {
            base.SetNPCController(_npcController, _speed, _waitTime);
            _npcController.m_skipStartRun = true;
            DropIngredient(_npcController);
        }

        public override void ReleaseNPCController()
        {
            if (m_npcController != null)
            {
                m_npcController.m_blackboard.SetValue("BackMall", false);

                // The one-metre check means only an NPC that actually reached this point is
                // deactivated at release.
                if ((Mall.Instance.gameEnd && !m_npcController.m_blackboard.GetValue<bool>("GiantPlayer") && Vector3.Distance(transform.position, m_npcController.transform.position) < 1f))
                {
                    m_npcController.gameObject.SetActive(false);
                }
            }
            
            base.ReleaseNPCController();
        }

        protected override void Update()
        {
            base.Update();

            if (mb_active && Mall.Instance.gameEnd && m_npcController != null)
            {
                m_npcController.gameObject.SetActive(false);
            }
            
        }

        #endregion OPERATIONS
        #region HELPER

        private void DropIngredient(NPC_Controller _npcController)
        {
           _npcController.m_animator.SetBool(_npcController.m_animConfig.PARAM_WalkLaugh, false);

           GameObject _carriedObject = _npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
            if (_carriedObject != null)
            {
                Ingredient _ingredient = _carriedObject.GetComponent<Ingredient>();
                if (_ingredient != null)
                {
                    // Shoot gets a zero vector and zero values, and the dropping NPC is then
                    // recorded on the ingredient through AddHitedRabbid.
                    _ingredient.Shoot(Vector3.zero, 0, 0);
                    _ingredient.AddHitedRabbid(_npcController);
                    BTAction_DropIngredient.OnDropIngredient.Fire(_ingredient.details.ingredientId);
                    if (GameState.Instance != null)
                    {
                        GameState.Instance.RabbidDropsIngredient(_carriedObject);
                    }
                   
                }
                _npcController.RemoveCarriedObject();
                
            }

        }
        #endregion
    }
}
