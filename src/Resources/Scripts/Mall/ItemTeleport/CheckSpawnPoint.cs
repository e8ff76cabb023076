/*
 * Trigger probe that CheckSp moves to a candidate pose and sends back to y = -300 after
 * Yielders.Get(0.1f). Any PlungerBehavior object entering it in the meantime is unparented and
 * moved to y = -500.
 */
namespace MallMiniGame
{
	using UnityEngine;
	using System.Collections;

	public class CheckSpawnPoint : MonoBehaviour
	{
		private void OnTriggerEnter(Collider _other)
		{
			PlungerBehavior plungerBehavior;
			if(StaticMethods.HasComponent<PlungerBehavior>(_other.gameObject, out plungerBehavior))
			{
				_other.gameObject.transform.SetParent(null);
				_other.gameObject.transform.position = new Vector3(0, -500, 0);
			}
		}

		public void CheckSp(Vector3 _pos, Quaternion _rot)
		{
			// Stopping earlier coroutines restarts the wait when CheckSp is called again quickly.
			StopAllCoroutines();
			transform.position = _pos;
			transform.rotation = _rot;
			StartCoroutine(move());
		}

		IEnumerator move()
		{
			yield return Yielders.Get(0.1f);
			transform.position = new Vector3(0, -300, 0);
		}
	}
}
