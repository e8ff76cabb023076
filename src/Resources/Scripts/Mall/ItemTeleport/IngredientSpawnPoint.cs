/*
 * Spawn data for ingredients. Each IngredientSpawnPoint keeps a default pose plus a list of pose
 * overrides keyed by IngredientsIDs, reports poses through callbacks, and tracks the ingredient
 * currently assigned to it. SetPropertiesForIngredient replaces any earlier entry for the same ID,
 * and lookups fall back to the default pose when no entry matches. WaypointSpawnPositions groups
 * spawn points under a waypoint object.
 */
namespace MallMiniGame
{
	using System.Collections.Generic;
	using UnityEngine;

	using Object = UnityEngine.Object;

	[System.Serializable]
	public class IngredientTransform
	{
		[SerializeField]
		public IngredientsIDs ingredientID;
		[SerializeField]
		public Vector3 ingredientPosition;
		[SerializeField]
		public Vector3 ingredientRotation;

		public IngredientTransform()
		{

		}

		public IngredientTransform(IngredientsIDs _id, Vector3 _pos, Vector3 _rot)
		{
			ingredientID = _id;
			ingredientPosition = _pos;
			ingredientRotation = _rot;
		}
	}

	public class IngredientSpawnPoint : MonoBehaviour
	{
		[SerializeField]
		private bool randomizeIngredientPosition;
		[SerializeField]
		public Ingredient ingredientRef;
		[HideInInspector]
		public bool willBeUsedForReposition;
		[SerializeField]
		private List<IngredientTransform> ingredientsTransform;
		[SerializeField]
		private Vector3 defaultPosition;
		[SerializeField]
		private Vector3 defaultRotation;

		[SerializeField]
		private Vector2 offsetX = new Vector2(-0.5f, 0.5f);

		/// <summary>
		/// With randomizing on, only x varies, drawn between offsetX.x and offsetX.y; for the
		/// default (-0.5, 0.5) a draw might be (0.3, 0, 0). With it off, the result is always zero.
		/// </summary>
		public Vector3 RandomPosition
		{
			get
			{
				if(randomizeIngredientPosition)
					return new Vector3(Random.Range(offsetX.x, offsetX.y), 0, 0);
				else
					return Vector3.zero;
			}
		}

		public void ClearIngredientReference(Ingredient _ingredient)
		{
			// Clears only when given the ingredient currently referenced, so a call for a
			// different ingredient leaves the reference in place.
			if(_ingredient == ingredientRef)
			{
				ingredientRef = null;
			}
		}

		public void GetIngredientDetails(IngredientsIDs _id, System.Action<Vector3, Vector3> _result)
	    {
			// Find returns the first entry with the ID, or null, which selects the default pose
			// instead.
			IngredientTransform ingredientTransform = ingredientsTransform.Find((x) => {return x.ingredientID == _id;});
			if(ingredientTransform != null)
				_result.Fire(ingredientTransform.ingredientPosition, ingredientTransform.ingredientRotation);
			else
				_result.Fire(defaultPosition, defaultRotation);
	    }

		public void GetDefaults(System.Action<Vector3, Vector3> _result)
	    {
			_result.Fire(defaultPosition, defaultRotation);
	    }

		public void ClearList()
		{
			ingredientsTransform = new List<IngredientTransform>();
		}

		public void DeleteIngredientProperties(IngredientsIDs _id)
		{
			IngredientTransform findIngredient = ingredientsTransform.Find((x) => {return x.ingredientID == _id;});
			if(findIngredient != null)
			{
				ingredientsTransform.Remove(findIngredient);
			}
		}

		public void SetDefaultProperties(Vector3 _pos, Vector3 _rot)
		{
			defaultPosition = _pos;
			defaultRotation = _rot;
		}

		/// <summary>
		/// Writes world position and Euler angles, so the defaults are treated as world-space
		/// values.
		/// </summary>
		public void ResetToDefault()
		{	
			transform.position = defaultPosition;
			transform.eulerAngles = defaultRotation;
		}

		public void SetPropertiesForIngredient(IngredientsIDs _id, Vector3 _pos, Vector3 _rot)
		{
			// Creates the list lazily so the first call on a fresh component can delete and add.
			if(ingredientsTransform == null)
			{
				ingredientsTransform = new List<IngredientTransform>();
			}
			DeleteIngredientProperties(_id);
			ingredientsTransform.Add(new IngredientTransform(_id, _pos, _rot));
		}
	}

	[System.Serializable]
	public class WaypointSpawnPositions
	{
		[SerializeField]
		public GameObject connectedWaypoint;
		[SerializeField]
		public List<IngredientSpawnPoint> spawnPoints;
	}
}
