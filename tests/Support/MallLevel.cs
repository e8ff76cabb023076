/*
 * Builds the Mall scene in code for tests and loads it. Load registers a builder that runs Build
 * and then the optional edit, loads the scene, unlocks the PEZ vaults and lets half a second pass.
 * Build fills the public statics, and with them the pool that Place later draws ingredients from.
 * Each pooled prefab is registered both as a Resources path and as a pool entry under that same
 * path. The nested Is condition, Seq and Brain assemble the behaviour tree each Mall rabbid runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MallMiniGame;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using R = Rabbids;
using M = MallMiniGame;

// The Mall scene as its file and prefabs hold it: the level base, two waypoints with a shelf, the chameleon in the hand
// with the Mall's pool (prefabs as Resources), FX prototypes, managers, POIs, two Mall rabbids, the end. Ingredients: the
// 4 with a projectile, and Plain + 0..5 (the checklist takes five). The Mall tutorials post Wwise id 5000 + their id.
public static class MallLevel
{
	/// <summary>
	/// Plain is enum value 10, so Plain + 5 is 15, the last ingredient id Build registers.
	/// </summary>
	public const IngredientsIDs Plain = (IngredientsIDs)10;
	public static TeleportWaypoint[] Waypoints;
	/// <summary>
	/// Points[w] holds the seven spawn points of the shelf in front of Waypoints[w].
	/// </summary>
	public static List<IngredientSpawnPoint>[] Points;
	public static itemChameleonGun Gun;
	public static NPC_Controller[] Rabbids;
	public static NPC_Controller CodeRabbid;
	public static itemTeleportGun Teleporter;
	public static GameObject Code, Confetti;
	public static GameObject[] Medals;
	public static UI_ScorePoints Score;
	/// <summary>
	/// Keyed by each of the ten ingredient ids Build registers; Place indexes it, so any other id
	/// throws.
	/// </summary>
	public static Dictionary<IngredientsIDs, ShelfIngredientScriptableObject> Shelf;

	// Loads the Mall, PEZ vaults unlocked, until the ingredients lie on the shelves; _edit changes the scene as built.
	public static GVRHalfHand Load(Action _edit = null)
	{
		// The builder calls Build and then _edit if it is given, so an edit sees the complete
		// scene.
		Engine.RegisterScene("Mall", () => { Build(); _edit?.Invoke(); });
		UnityEngine.SceneManagement.SceneManager.LoadScene("Mall");
		Engine.Step();
		// The PEZ vaults are unlocked after the first Step, once the loaded scene exists.
		SaveData.SetPezUnlocked();
		Engine.RunSeconds(0.5f);
		return GVRHalfHand.Instance;
	}

	public static Stanag Vault()
	{
		// The armchair's second stanag.
		return GVRHalfHand.Instance.getArmchair().m_stanag[1];
	}

	public static bool Said(string _tuto)
	{
		// _tuto is added after Tuto_Mall_ and parsed as a tutorialID, so a name that doesn't exist
		// makes Enum.Parse throw. The id it looks for is 5000 plus the enum value, the same sum
		// Build gives the Mall tutorials.
		return AkSoundEngine.PostedEvents.Exists(_e => _e.EventId == 5000u + (uint)(int)Enum.Parse(typeof(tutorialID), "Tuto_Mall_" + _tuto));
	}

	// An ingredient of the pool put, as the spawn controller does, on a spawn point of its own (a counter).
	public static Ingredient Place(IngredientsIDs _id, Vector3 _position)
	{
		// Each call makes a new spawn point, empties its list and sets its position with a zero
		// rotation before the pooled ingredient is initialised on it.
		IngredientSpawnPoint point = new GameObject("Counter").AddComponent<IngredientSpawnPoint>();
		point.ClearList();
		point.SetDefaultProperties(_position, Vector3.zero);
		// The pool is asked for an Ingredient by its id's enum name, and Init gets that id's shelf
		// data and false for both flags.
		return ((Ingredient)itemChameleonGun.poolManager.GetObjectOfType(typeof(Ingredient), _id.ToString())).Init(point, Shelf[_id], false, false);
	}

	/// <summary>
	/// Each (field name, value) pair is written through Scenes.Set, in the order given.
	/// </summary>
	static void Set(object _target, params (string, object)[] _fields)
	{
		foreach (var field in _fields)
			Scenes.Set(_target, field.Item1, field.Item2);
	}

	static void Build()
	{
		// Layer 19 gets a name here, and the shelf boards are put on it further down.
		Engine.SetLayerName(19, "ChameleonPhysics");
		R.BuildLevelBase();
		GVRHalfHand hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>();
		// Unlike Lab.Level, a new armchair is made on every build, with two PEZ positions.
		hand.m_armchairRef = Tools.Armchair();
		hand.m_armchairRef.GetComponent<Armchair>().m_PEZPosition = new[] { new Vector3(-0.5f, 0.8f, 0.3f), new Vector3(0.5f, 0.8f, 0.3f) };
		List<TutorialAsset> lines = new List<TutorialAsset>();
		// Only the tutorials whose names start with Tuto_Mall_ get assets, each with Wwise id 5000
		// plus its value.
		foreach (tutorialID id in Enum.GetValues(typeof(tutorialID)))
			if (id.ToString().StartsWith("Tuto_Mall_"))
			{
				lines.Add(ScriptableObject.CreateInstance<TutorialAsset>());
				lines[lines.Count - 1].m_tutoID = id;
				lines[lines.Count - 1].m_wwiseGUID = 5000u + (uint)id;
			}
		UnityEngine.Object.FindObjectOfType<TutorialManager>().tutorials = lines.ToArray();
		// The two waypoints lie 8 m apart on x, and each lists the other as its only link.
		Waypoints = new[] { Tools.Waypoint("Waypoint0", Vector3.zero), Tools.Waypoint("Waypoint1", new Vector3(8f, 0f, 0f)) };
		Waypoints[0].m_linkedWaypoints = new[] { Waypoints[1].gameObject };
		Waypoints[1].m_linkedWaypoints = new[] { Waypoints[0].gameObject };

		// the chameleon in the hand: its sounds, colours, animations, and the Mall's pool
		Gun = Tools.ChameleonGun(new Vector3(0.2f, 1f, 0.4f));
		hand.m_startingItem = Gun.gameObject;
		Set(Gun, ("maxTongueDistance", 6f));
		ChameleonMaterialController skin = Gun.GetComponent<ChameleonMaterialController>();
		Set(skin, ("sodaCanTexture", new Texture2D(4, 4) { name = "SodaCan" }), ("pickPowerupDuration", 0.2f), ("revertToNormalDuration", 0.2f));
		Set(Gun.GetComponent<ChameleonShoot>(), ("shootIngredientForce", 800f));
		ChameleonThrowTongue tongue = Gun.GetComponent<ChameleonThrowTongue>();
		Set(tongue, ("defaultStopTime", 0.2f));
		ChameleonSFX sfx = Gun.GetComponent<ChameleonSFX>();
		sfx.wwiseGrabObjectID = 202;
		sfx.wwiseSwallowObjectID = 204;
		sfx.wwiseObjectImpactID = 205;
		// Both clip states are looked up by name on the gun's Animation and set to loop.
		Gun.GetComponent<Animation>()["idleAnimation"].wrapMode = Gun.GetComponent<Animation>()["swallowAnimationIdle"].wrapMode = WrapMode.Loop;
		M.PoolManager pool = Gun.gameObject.AddComponent<M.PoolManager>();
		pool.prefabs = new List<PrefabDetails>();
		Shelf = new Dictionary<IngredientsIDs, ShelfIngredientScriptableObject>();
		AvailableIngredientsScriptableObject all = ScriptableObject.CreateInstance<AvailableIngredientsScriptableObject>();
		all.availableIngredients = new List<ShelfIngredientScriptableObject>();
		ProjectileType[] types = { ProjectileType.TommyGun, ProjectileType.FlameThrower, ProjectileType.Missile, ProjectileType.Grenade };
		// Ids 0 to 3 take the projectile at the same index (0 TommyGun, 1 FlameThrower, 2 Missile,
		// 3 Grenade), and ids 10 to 15 get none. Each id goes into Shelf, into the available list,
		// and into the pool under type Ingredient with its enum name.
		foreach (int i in new[] { 0, 1, 2, 3, 10, 11, 12, 13, 14, 15 })
		{
			IngredientsIDs id = (IngredientsIDs)i;
			all.availableIngredients.Add(Shelf[id] = ShelfIngredient(id, i < 4 ? types[i] : (ProjectileType?)null));
			Register(pool, "Ingredient", id.ToString(), Ingredient(id));
		}
		// Only the TommyGun, the Grenade and the explosion area go into the pool. The Missile and
		// FlameThrower prototypes are handed to the particle creator instead.
		GameObject tommy = Projectile<TommyGun>();
		tommy.GetComponent<TommyGun>().wwiseProjectileObjectImpactID = 401;
		tommy.GetComponent<TommyGun>().wwiseProjectileRabbidHitGenID = 402;
		Register(pool, "TommyGun", "CornCub", tommy);
		Register(pool, "Grenade", "Watermelon", Projectile<Grenade>());
		GameObject blast = Engine.CreatePrefab("ExplosionArea");
		blast.AddComponent<SphereCollider>().radius = 1f;
		blast.AddComponent<Rigidbody>().isKinematic = true;
		blast.AddComponent<ExplosionArea>().wwiseWatermelonExplodeID = 301;
		Register(pool, "ExplosionArea", "", blast);
		CreateParticlesPrefabs particles = new GameObject("ParticlesPrefabs").AddComponent<CreateParticlesPrefabs>();
		GameObject soda = Projectile<Missile>();
		soda.GetComponent<Missile>().trailParticleSystemParent = Scenes.Child("Trail", soda).transform;
		// Each pair is a field of CreateParticlesPrefabs and the depth Fx builds for it.
		foreach (var fx in new[] { ("flameThrowerFXPrefab", 2), ("sodaFXPrefab", 1), ("watermelonFXPrefab", 2), ("smokeFXPrefab", 1), ("watermelonExplosionFXPrefab", 1),
			("sodaExplosionFXPrefab", 1), ("flameFXPrefab", 2), ("cornFXPrefab", 0), ("rabbitHitFXPrefab", 0), ("groudHitFxPrefab", 0) })
			Set(particles, (fx.Item1, Fx(fx.Item1, fx.Item2)));
		// The flamethrower mask covers layer 8 only.
		Set(particles, ("flameThrowerProjectile", Projectile<FlameThrower>()), ("sodaProjectile", soda), ("flamethrowerLayerMask", (LayerMask)(1 << 8)));

		// the shelves: a board (ChameleonPhysics layer) 2.5 m ahead of each waypoint
		Points = new List<IngredientSpawnPoint>[2];
		List<WaypointSpawnPositions> spawns = new List<WaypointSpawnPositions>();
		for (int w = 0; w < 2; w++)
		{
			Points[w] = new List<IngredientSpawnPoint>();
			GameObject board = new GameObject("Shelf" + w) { layer = 19 };
			// Each board sits at its waypoint plus (0, 0.95, 2.5) and is 3 m wide along x.
			board.transform.position = Waypoints[w].transform.position + new Vector3(0f, 0.95f, 2.5f);
			board.AddComponent<BoxCollider>().size = new Vector3(3f, 0.1f, 0.5f);
			// The points sit 0.4 m apart from x -1.2 to 1.2, and 0.05 m above the board's centre;
			// p = 3 lands on the centre.
			for (int p = 0; p < 7; p++)
			{
				IngredientSpawnPoint point = new GameObject("SpawnPoint" + w + p).AddComponent<IngredientSpawnPoint>();
				Vector3 at = point.transform.position = board.transform.position + new Vector3(-1.2f + 0.4f * p, 0.05f, 0f);
				point.ClearList();
				point.SetDefaultProperties(at, Vector3.zero);
				Points[w].Add(point);
			}
			spawns.Add(new WaypointSpawnPositions { connectedWaypoint = Waypoints[w].gameObject, spawnPoints = Points[w] });
		}

		// the Mall's managers
		GameObject mall = new GameObject("Mall");
		MallConfig config = ScriptableObject.CreateInstance<MallConfig>();
		// Every Vector2 has two equal components, so any pick between them is that one value, for
		// example 3 s for the POI stay.
		Set(config, ("randomStayPOI", new Vector2(3f, 3f)), ("randomStayBackInTheScene", new Vector2(1f, 1f)), ("randomTimeStealIngredient", new Vector2(5f, 5f)),
			("randomSpeed", new Vector2(3f, 3f)), ("tauntingThePlayer", 4f), ("speedGoBack", 4f), ("speedGoBackEndGame", 4f), ("speedEatingIngredient", 3f),
			("teleporterNotUseReminderTime", 5f), ("minDistancePlayIndicationTutorial", 3f));
		NPC_AnimConfig.OverrideControllers controllers = R.AnimConfig.m_overrideControllers;
		// The SwallowObj and Mad states of all three override controllers each get a marker at
		// frame 15.
		foreach (RuntimeAnimatorController controller in new[] { controllers.Default, controllers.Carrying, controllers.Code })
		{
			controller.GetState("SwallowObj").AddBehaviour(R.Frames(R.Frame(15, "MRK_Surgery_SwallowObj")));
			controller.GetState("Mad").AddBehaviour(R.Frames(R.Frame(15, "MRK_Mad_Stop")));
		}
		// Two rabbids at x ±3, z 5; MallRabbid leaves both inactive.
		Rabbids = new[] { MallRabbid(new Vector3(-3f, 0f, 5f)), MallRabbid(new Vector3(3f, 0f, 5f)) };
		mall.AddComponent<M.Mall>().mallConfig = config;
		Set(mall.GetComponent<M.Mall>(), ("npcControllers", Rabbids));
		GameState state = mall.AddComponent<GameState>();
		state.activateRabbidsAfter = 1;
		Confetti = Scenes.Child("Confetti", mall);
		Confetti.SetActive(false);
		// On the first visit rabbid 0 is listed with 1 collected ingredient and rabbid 1 with 3;
		// the second visit holds one default entry.
		Set(state, ("confettiRef", Confetti), ("confettis", new List<ParticleSystem> { Scenes.Child("Confetti0", Confetti).AddComponent<ParticleSystem>() }), ("confettiActiveTime", 2f),
			("activateRabbidsFirstVisit", new List<ActivateRabbid> { new ActivateRabbid { rabbidIndex = 0, ingredientsCollected = 1 }, new ActivateRabbid { rabbidIndex = 1, ingredientsCollected = 3 } }),
			("activateRabbidsSecondVisit", new List<ActivateRabbid> { new ActivateRabbid() }));
		IngredientsManager ingredients = mall.AddComponent<IngredientsManager>();
		// Five ingredients are needed, out of six kinds of shelf ingredient.
		Set(ingredients, ("allIngredients", all), ("numberOfNeededIngredients", 5), ("numberOfDifferentShelfIngredients", 6));
		ingredients.repoolTimeForNormalIngredients = new Vector2(2f, 2f);
		ingredients.reposionTimeForChecklistIngredients = 3;
		ingredients.forceDirectionMultiplier = 2f;
		// The spawner is placed at (20, 0, -20), spawns over 3 frames, and uses the shelves'
		// waypoint and point pairs.
		MallIngredientsSpawnController spawner = new GameObject("IngredientsSpawnController").AddComponent<MallIngredientsSpawnController>();
		spawner.transform.position = new Vector3(20f, 0f, -20f);
		spawner.waypointSpawnPositions = spawns;
		spawner.framesSpawnCount = 3;
		GameObject check = new GameObject("CheckSpawnPoint");
		check.AddComponent<BoxCollider>().isTrigger = true;
		check.AddComponent<Rigidbody>().isKinematic = true;
		Set(spawner, ("checkSp", check.AddComponent<CheckSpawnPoint>()));
		// The checklist hangs under the camera found at Player/Main Camera below the hand's root,
		// so that path has to exist in the rig.
		ChecklistManager checklist = Checklist(mall, hand.transform.root.Find("Player/Main Camera").gameObject);
		POIs();

		// the end: the teleporter on a counter, the code rabbid, the code up near the code's waypoint
		GameObject end = new GameObject("MallEndGame");
		MallEndGame ending = end.AddComponent<MallEndGame>();
		ending.m_blackBox = Scenes.Child("BlackBox", end);
		ending.m_codeWaypoint = Tools.Waypoint("CodeWaypoint", new Vector3(0f, 0f, 6f));
		Teleporter = ending.m_itemTeleporter = Tools.TeleportGun(new Vector3(4f, 1f, 2f));
		// The teleporter is marked as not held by the player, and its line renderer is switched
		// off.
		Teleporter.m_userIsPlayer = Teleporter.m_lineRenderer.enabled = false;
		ending.m_codeRabbid = CodeRabbid = R.Spawn(new Vector3(0f, 0f, 8f));
		CodeRabbid.gameObject.SetActive(false);
		ending.m_codeDespawner = new GameObject("CodeDespawner").AddComponent<POI_Despawn>();
		ending.m_codeDespawner.mb_enabled = false;
		ending.m_demoTeleporters = new POI_Demo_Teleporter[0];
		Code = Tools.Prop("Code", new Vector3(0.6f, 1.6f, 5.2f));
		Code.tag = "Code";
		// Scene initialisation is created last and gets the hand, the spawner, the checklist and
		// both waypoints.
		Set(new GameObject("SceneInitialization").AddComponent<SceneInitialization>(), ("gvrHalfHand", hand), ("ingredientsSpawnController", spawner),
			("checklistManager", checklist), ("teleportWaypoints", new List<TeleportWaypoint>(Waypoints)));
		new GameObject("TeleporterReminder").AddComponent<TeleporterToolReminderToUse>().enabled = false;
	}

	static void Register(M.PoolManager _pool, string _type, string _id, GameObject _prefab)
	{
		// The key joins the prefix, the type and the id, so the TommyGun becomes
		// Mall/TommyGunCornCub, and the explosion area, whose id is empty, becomes
		// Mall/ExplosionArea.
		Engine.RegisterResource("Mall/" + _type + _id, _prefab);
		_pool.prefabs.Add(new PrefabDetails("Mall/" + _type + _id, "MallMiniGame", _type, _id));
	}

	static ShelfIngredientScriptableObject ShelfIngredient(IngredientsIDs _id, ProjectileType? _projectile)
	{
		ShelfIngredientScriptableObject shelf = ScriptableObject.CreateInstance<ShelfIngredientScriptableObject>();
		shelf.ingredientId = _id;
		// Every shelf ingredient gets a chameleon offset of -1 and a UI asset with the same id;
		// the projectile data is added only when a projectile type is given.
		shelf.chameleonOffset = -1f;
		shelf.uiIngredientRef = ScriptableObject.CreateInstance<UIIngredientScriptableObject>();
		shelf.uiIngredientRef.ingredientId = _id;
		if (_projectile != null)
		{
			ProjectileScriptableObject projectile = shelf.projectileRef = ScriptableObject.CreateInstance<ProjectileScriptableObject>();
			projectile.projectileId = _id;
			projectile.projectileType = _projectile.Value;
			projectile.shootDuration = 0.5f;
			// The shoot force and the grenade throw force are both 8, applied as a velocity
			// change.
			projectile.shootForce = projectile.throwGrenadeForce = 8f;
			projectile.forceMode = ForceMode.VelocityChange;
			projectile.explosionRadius = 2f;
			projectile.moveSpeed = 6f;
			projectile.throwAngle = 30f;
			projectile.clipSize = 5f;
		}
		return shelf;
	}

	// An ingredient: its box on the Interactive layer, its hull out of the remote's ray.
	static GameObject Ingredient(IngredientsIDs _id)
	{
		GameObject go = Engine.CreatePrefab("Ingredient" + _id);
		go.layer = (int)Constant.Layer.Interactive;
		// The 0.15 × 0.2 × 0.15 box is centred 0.1 m up, so its bottom sits at the pivot.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(0.15f, 0.2f, 0.15f);
		box.center = new Vector3(0f, 0.1f, 0f);
		Ingredient ingredient = go.AddComponent<Ingredient>();
		ingredient.raycastCollider = box;
		ingredient.heightOffset = Scenes.Child("HeightOffset", go, new Vector3(0f, 0.2f, 0f)).transform;
		GameObject colliders = Scenes.Child("Colliders", go);
		colliders.layer = (int)Constant.Layer.IgnoreRemoteRaycast;
		// The hull is a sphere of 0.08 m radius at the same centre as the box, and it is the only
		// entry in the ingredient's collider list.
		SphereCollider hull = colliders.AddComponent<SphereCollider>();
		hull.radius = 0.08f;
		hull.center = new Vector3(0f, 0.1f, 0f);
		Set(ingredient, ("collidersContainer", colliders), ("ingredientColliders", new List<Collider> { hull }),
			("disapperSmokePosition", Scenes.Child("SmokePosition", go, new Vector3(0f, 0.1f, 0f)).transform));
		return go;
	}

	static GameObject Projectile<T>() where T : BaseProjectile
	{
		// The prefab is named after the projectile type and holds a kinematic sphere of 0.1 m
		// radius, with SFX id 400.
		GameObject go = Engine.CreatePrefab(typeof(T).Name);
		go.layer = (int)Constant.Layer.MallMiniGameProjectile;
		go.AddComponent<SphereCollider>().radius = 0.1f;
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<T>().wwiseSFXID = 400;
		return go;
	}

	// A one-shot particle effect: _depth levels of child systems (0: the root holds one, and one child).
	static GameObject Fx(string _name, int _depth)
	{
		// For depth 2 the root holds no system, while child _name0 and its own child _name1 each
		// hold one. Depth 0 still runs the loop once, giving the root system plus one child, and
		// every child system lives 0.3 s.
		GameObject go = Engine.CreatePrefab(_name), parent = go;
		if (_depth == 0)
			go.AddComponent<ParticleSystem>().loop = false;
		for (int i = 0; i < Math.Max(_depth, 1); i++)
		{
			parent = Scenes.Child(_name + i, parent);
			ParticleSystem system = parent.AddComponent<ParticleSystem>();
			system.startLifetime = 0.3f;
			system.loop = false;
		}
		return go;
	}

	static ChecklistManager Checklist(GameObject _mall, GameObject _camera)
	{
		// The board hangs 0.8 m ahead of and 0.3 m below the camera, while the score UI is a
		// separate root holding three medals.
		GameObject board = Scenes.Child("Checklist", _camera, new Vector3(0f, -0.3f, 0.8f));
		GameObject ui = new GameObject("ScorePoints");
		Score = ui.AddComponent<UI_ScorePoints>();
		Score.m_pointTemplate = Scenes.Child("Point", ui).AddComponent<UnityEngine.UI.Image>();
		Score.m_UI_Medal = Scenes.Child("Medal", ui).AddComponent<UI_Medal>();
		Score.m_UI_Medal.m_medals = Medals = new[] { Scenes.Child("Bronze", ui), Scenes.Child("Silver", ui), Scenes.Child("Gold", ui) };
		ChecklistManager checklist = _mall.AddComponent<ChecklistManager>();
		List<IdObject> shown = new List<IdObject>();
		// Six display slots, Show0 to Show5, for the ids Plain to Plain + 5.
		for (int i = 0; i < 6; i++)
			shown.Add(new IdObject { ingredientId = Plain + i, objectReference = Scenes.Child("Show" + i, board) });
		List<IngredientsListPosition> places = new List<IngredientsListPosition>();
		// The list sits at x -0.2 for waypoint 0 and at x 0.2 for waypoint 1.
		for (int w = 0; w < 2; w++)
			places.Add(new IngredientsListPosition { teleportWaypoint = Waypoints[w].gameObject, checklistPosition = new Vector3(w * 0.4f - 0.2f, -0.3f, 0.8f) });
		Set(checklist, ("checklistReference", board), ("displayObjects", shown), ("scores", Score), ("ingredientsListPosition", places), ("mainCamera", _camera), ("secondRunTeleportWaitTime", 5f));
		return checklist;
	}

	static void POIs()
	{
		GameObject root = new GameObject("POIController");
		POIController controller = root.AddComponent<POIController>();
		RandomPOI roaming = root.AddComponent<RandomPOI>();
		// The roaming POIs stand at x -3, 3 and -3.5; only x below -3 gives z 2.5, so -3.5 is at
		// 2.5 and the other two are at 4.
		Set(roaming, ("pointsOfInterest", Array.ConvertAll(new[] { -3f, 3f, -3.5f }, _x => (POI_Mall)POI<POI_MallRoamingFirstVisit>("Roam", _x, _x < -3f ? 2.5f : 4f))));
		TeleportPOIBackMall[] backs = new TeleportPOIBackMall[2];
		POI_EatIngredient[] eats = new POI_EatIngredient[2];
		for (int w = 0; w < 2; w++)
		{
			float x = Waypoints[w].transform.position.x;
			backs[w] = Scenes.Child("Back" + w, root).AddComponent<TeleportPOIBackMall>();
			// The back POIs stand 6 m on either side of their waypoint at z 9, so waypoint 1 at x
			// 8 gets x 2 and 14; the eat POI is 2 m to the left at z 4.
			Set(backs[w], ("teleportWaypoint", Waypoints[w].gameObject), ("pointsOfInterest", new[] { POI<POI_MallBack>("Back" + w + "0", x - 6f, 9f), POI<POI_MallBack>("Back" + w + "1", x + 6f, 9f) }));
			Set(eats[w] = POI<POI_EatIngredient>("Eat" + w, x - 2f, 4f), ("teleportWaypoint", Waypoints[w].gameObject));
		}
		GameEndFirstVisit end = root.AddComponent<GameEndFirstVisit>();
		// The door POI at z 9 leads on to the exit at z 12. The four corners trace a rectangle
		// from x -5 to 5 and z 1 to 8.
		POI_MallGameEnd exit = POI<POI_MallGameEnd>("EndExit", 0f, 12f), door = POI<POI_MallGameEnd>("EndDoor", 0f, 9f);
		Set(door, ("nextPOI", exit));
		List<Transform> corners = new List<Transform>();
		foreach (Vector3 corner in new[] { new Vector3(-5f, 0f, 1f), new Vector3(5f, 0f, 1f), new Vector3(5f, 0f, 8f), new Vector3(-5f, 0f, 8f) })
			corners.Add(Scenes.Child("Corner", root, corner).transform);
		Set(end, ("pointsOfInterest", new[] { door, exit }), ("polyPoints", corners));
		// The same roaming set serves both the first visit and later ones.
		Set(controller, ("randomRoamingPOIFirstVisit", roaming), ("randomRoamingPOI", roaming), ("teleportsPOIBackMall", backs), ("poisEatIngredient", eats), ("gameEndFirstVisit", end));
	}

	static T POI<T>(string _name, float _x, float _z) where T : POI_Mall
	{
		// POIs are built inactive, with a keep distance of 0.3.
		GameObject go = new GameObject(_name);
		go.transform.position = new Vector3(_x, 0f, _z);
		go.SetActive(false);
		T poi = go.AddComponent<T>();
		poi.m_keepDistance = 0.3f;
		return poi;
	}

	// NodeCanvas's CheckBoolean / "is set" condition of the rabbids' graphs.
	public class Is : ConditionTask
	{
		public string m_key;
		protected override bool OnCheck()
		{
			// A bool is returned as it is; any other value counts as true only when it is a
			// UnityEngine.Object that compares unequal to null, so an int or a destroyed object
			// gives false.
			object value = blackboard.GetValue<object>(m_key);
			return value is bool ? (bool)value : value as UnityEngine.Object != null;
		}
	}

	public static BTNode Seq(params Task[] _tasks)
	{
		// Action tasks become action nodes and every other task is cast to ConditionTask, so a
		// task of any other kind throws.
		return new Sequencer(Array.ConvertAll(_tasks, _t => _t is ActionTask ? new ActionNode((ActionTask)_t) : (BTNode)new ConditionNode((ConditionTask)_t)));
	}

	// The Mall rabbid's graph: hit, mad, steal from the vault or the chameleon (go, take), its POI, else the Mall brain.
	static BehaviourTree Brain()
	{
		// A steal branch checks its condition, runs the chosen steal action, walks to TargetObject
		// at 0.4 m and grabs it. The selector tries the branches in the order listed.
		Func<ConditionTask, ActionTask, BTNode> steal = (_if, _which) => Seq(_if, _which,
			new BTAction_MoveToPos { m_targetPos = new BBParameter<Transform> { name = "TargetObject" }, m_keepDistance = 0.4f },
			new BTAction_GrabObject { m_targetObject = new BBParameter<Transform> { name = "TargetObject" } });
		return new BehaviourTree { root = new Selector(
			Seq(new Is { m_key = "HitRabbid" }, new BTAction_HitRabbid { animHitNames = new[] { "HitExplode", "HitEject", "HitFire", "HitBurst", "HitPlunger" } }),
			Seq(new Is { m_key = "Mad" }, new BTAction_Mad { animMadName = "Mad" }),
			steal(new BTCondition_StealIngredient(), new BTAction_StealIngredient()),
			steal(new BTCondition_StealIngredientChameleon(), new BTAction_StealIngredientChameleon()),
			Seq(new Is { m_key = "PointOfInterest" }, new BTAction_ActivatePOI()),
			Seq(new BTAction_Mall())) };
	}

	// A Mall rabbid: it carries at shoulder height, its head is tagged as the rabbid.
	static NPC_Controller MallRabbid(Vector3 _position)
	{
		NPC_Controller rabbid = R.Spawn(_position);
		rabbid.GetComponent<BehaviourTreeOwner>().graph = Brain();
		// The snap bone sits at (0.5, 1, 0) on the rabbid.
		rabbid.m_animRefs.m_snapBone.localPosition = new Vector3(0.5f, 1f, 0f);
		rabbid.m_rabbidHead.tag = Constant.rabbidTag;
		// These keys start as false, so Is reads a bool for them; the rabbid is then left
		// inactive.
		foreach (string key in new[] { "StealIngredient", "StealIngredientChameleon", "EatIngredient", "BackMall", "Mad" })
			rabbid.m_blackboard.SetValue(key, false);
		rabbid.gameObject.SetActive(false);
		return rabbid;
	}
}
