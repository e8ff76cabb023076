/*
 * Reminder timer. Activate loads the delay from the mall config and enables the component. Update
 * then counts down and plays the teleporter tutorial at zero. A teleport to any waypoint before
 * that disables it.
 */
namespace MallMiniGame
{
	using UnityEngine;

	public class TeleporterToolReminderToUse : Singleton<TeleporterToolReminderToUse>
	{
		private float teleporterNotUseReminderTime;

		public void Activate()
		{
			teleporterNotUseReminderTime = Mall.Instance.mallConfig.TeleporterNotUseReminderTime;
			enabled = true;
		}

		void OnEnable()
		{
			itemTeleportGun.OnTeleportToWaypointEvent += Deactivate;
		}

		void OnDisable()
		{
			itemTeleportGun.OnTeleportToWaypointEvent -= Deactivate;
		}

		void Update()
		{
			teleporterNotUseReminderTime -= Time.deltaTime;
			if(teleporterNotUseReminderTime <= 0)
			{
				TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Mall_GEN_199);
				// Reuses the event handler to disable the component, and OnDisable then drops the
				// teleport subscription.
				Deactivate(null);
			}
		}

		void Deactivate(GameObject _waypoint)
		{
			enabled = false;
		}
	}
}
