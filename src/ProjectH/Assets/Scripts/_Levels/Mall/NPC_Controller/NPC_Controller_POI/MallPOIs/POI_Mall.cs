/*
 * Base for mall points of interest that hold an NPC for a set time. SetNPCController stops the
 * NPC, sets its speed, stores this transform as its PointOfInterest, activates the point and tries
 * to reserve it. Update counts waitTime down while active and releases at zero, which clears the
 * NPC's target and hides the point.
 */
using UnityEngine;

namespace MallMiniGame
{
	public class POI_Mall : NPC_PointOfInterest
	{
		public float waitTime { get; protected set; }
		public bool isComplete { get; protected set; }

		#region OPERATIONS
		public virtual void SetNPCController(NPC_Controller _npcController, float _speed, float _waitTime)
		{
			isComplete = mb_complete = false;
			m_moveSpeed = _speed;
			waitTime = _waitTime;

			_npcController.StopMoving();
			_npcController.m_blackboard.SetValue("PointOfInterest", transform);
			_npcController.SetSpeed(_speed);
			gameObject.SetActive(true);
			Enable();

			TryReservation(_npcController);
		}

		public virtual void ReleaseNPCController()
		{
			SetComplete();

			if (m_npcController != null)
			{
				m_npcController.StopMoving();
				m_npcController.m_blackboard.SetValue("PointOfInterest", null);
			}

			m_npcController = null;
			mb_active = false;
			Disable();
            isComplete = true;
            gameObject.SetActive(false);
		}

		protected override void Update()
		{
			base.Update();

			if (mb_active)
			{
				waitTime -= Time.deltaTime;

				if (waitTime <= 0f)
				{
					ReleaseNPCController();
				}
			}
		}
		#endregion OPERATIONS
	}
}
