using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MallMiniGame;
using UnityEngine;
using Xunit;
using L = MallLevel;
using Object = UnityEngine.Object;

public class MallTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so the reset runs before every one and no state
	/// carries over between tests.
	/// </summary>
	public MallTests()
	{
		TestGame.Reset();
	}

	static bool Until(Func<bool> _condition, float _seconds)
	{
		return Engine.RunUntil(_condition, _seconds);
	}

	static void Done()
	{
		// Fails with every exception the engine caught, one per line.
		Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions));
	}

	/// <summary>
	/// The check is on distance: within _tolerance metres, 0.01 by default.
	/// </summary>
	static void Near(Vector3 _expected, Vector3 _actual, float _tolerance = 0.01f)
	{
		Assert.True((_expected - _actual).magnitude <= _tolerance, "expected " + _expected + ", got " + _actual);
	}

	static bool Posted(object _event)
	{
		// A uint is matched on EventId; anything else is cast to string and matched on EventName,
		// so any other type throws.
		return AkSoundEngine.PostedEvents.Exists(_e => _event is uint ? _e.EventId == (uint)_event : _e.EventName == (string)_event);
	}

	static bool Flag(NPC_Controller _rabbid, string _key)
	{
		return _rabbid.m_blackboard.GetValue<bool>(_key);
	}

	static void Aim(Quaternion _orientation)
	{
		GvrController.SetOrientation(_orientation);
		// A few frames run so the new orientation is in effect before the caller clicks.
		Engine.RunFrames(3);
	}

	// The chameleon's tongue, aimed at _target, goes and comes back.
	static void Tongue(GameObject _target)
	{
		Assert.True(Tools.PointAt(_target));
		PlayerInput.Click();
		Engine.RunSeconds(1f);
	}

	// The chameleon throws what it holds up to the left, out of the shop.
	static void Throw()
	{
		Aim(Quaternion.Euler(-30f, -90f, 0f));
		PlayerInput.Click();
	}

	// The tongue catches _ingredient, the hand puts it into the vault.
	static void Collect(Ingredient _ingredient)
	{
		Tongue(_ingredient.gameObject);
		// Aimed from the hand's pivot at the vault, so the click puts the held ingredient into it.
		Aim(Quaternion.LookRotation(L.Vault().transform.position - GVRHalfHand.Instance.HalfHandPivot.transform.position));
		PlayerInput.Click();
		// The ingredient must be in the vault and owned by it, with the gun empty again.
		Assert.True(L.Vault().IsIn(_ingredient.gameObject) && _ingredient.stanag == L.Vault() && !L.Gun.HasMunition);
		Aim(Quaternion.identity);
	}

	static List<Ingredient> Listed()
	{
		// Only the first shelf is read. Every point there must hold an ingredient, or the filter
		// throws on a null ingredientRef.
		return L.Points[0].Select(_p => _p.ingredientRef).Where(_i => _i.IsOnChecklist).ToList();
	}

	static ChecklistItem Item(Ingredient _ingredient)
	{
		// checklistIngredients is private and read by reflection. If it is renamed, GetField
		// yields null and this throws.
		object items = typeof(ChecklistManager).GetField("checklistIngredients", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ChecklistManager.Instance);
		return ((List<ChecklistItem>)items).Single(_i => _i.ingredientId == _ingredient.details.ingredientId);
	}

	static Color Dot(Ingredient _ingredient)
	{
		// dotIndex counts over every Image under the score object, in hierarchy order, including
		// any Image on the score object itself.
		return L.Score.GetComponentsInChildren<UnityEngine.UI.Image>()[Item(_ingredient).dotIndex].color;
	}

	static bool InPool(Component _object, string _id = "")
	{
		List<object> pooled;
		// The key is built the way the pool manager builds it: the type's full name, the
		// separator, then the id. Pools not kept per ingredient use the empty id. The result is
		// true only when the object is back in that list.
		return itemChameleonGun.poolManager.objectsPool.TryGetValue(_object.GetType() + "@#$%$#@" + _id, out pooled) && pooled.Contains(_object);
	}

	[Fact]
	public void TheMallStartsIsWonAndEndsWithTheCodeAndTheWayBackToTheHub()
	{
		GVRHalfHand hand = L.Load();
		Engine.RunSeconds(0.6f);
		// first visit: the welcome; the only way on is the code's waypoint, behind the black box
		Assert.True(L.Said("SYN_67") && GameObject.Find("BlackBox").activeSelf);
		// Single requires the start waypoint to have exactly one linked waypoint.
		Assert.Equal("CodeWaypoint", hand.m_initTeleportWaypoint.m_linkedWaypoints.Single().name);
		Listed().ForEach(Collect);
		// won: gold medal, confetti, jingle; the rabbids leave, then the code rabbid comes
		Assert.Equal(GameStatus.victory, GameState.Instance.status);
		Assert.True(MallMiniGame.Mall.Instance.gameEnd && L.Confetti.activeSelf && Posted("Play_Jingle_Mall_Win"));
		// Only the third medal, gold, shows.
		Assert.Equal(new[] { false, false, true }, L.Medals.Select(_m => _m.activeSelf));
		Assert.Equal(UI_ScorePoints.eScoreMedals.ScoreMedalsGold, L.Score.GetMedal());
		Assert.True(Until(() => L.Said("SYN_55"), 1f));
		Assert.True(Until(() => L.Rabbids.All(_r => !_r.gameObject.activeSelf), 20f));
		Assert.True(Until(() => L.CodeRabbid.gameObject.activeSelf, 2f) && !L.Confetti.GetComponentInChildren<ParticleSystem>().isPlaying);
		// the tongue brings the code: picked; Brendana says so, then back to the hub
		Tongue(L.Code);
		Assert.True(SaveData.IsCodePicked(Levels.Mall));
		Assert.True(Until(() => L.Said("GEN_38"), 3f));
		Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Labo", 4f));
		Done();
	}

	[Fact]
	public void ASecondVisitStartsAtARandomShelfAndTheTeleporterTakesThePlayerToTheOther()
	{
		SaveData.SetCodePicked(Levels.Mall);
		GVRHalfHand hand = L.Load();
		// here is 1 unless the start waypoint is Waypoints[0]; there is the other of 0 and 1.
		int here = hand.m_initTeleportWaypoint == L.Waypoints[0] ? 0 : 1, there = 1 - here;
		IngredientSpawnPoint[] points = L.Points[0].Concat(L.Points[1]).ToArray();
		Transform board = Camera.main.transform.Find("Checklist");
		// every shelf filled, the player's shown, the checklist beside; the first rabbid in at once
		Assert.All(points, _p => Assert.Equal(L.Points[here].Contains(_p), _p.gameObject.activeSelf && _p.ingredientRef != null));
		Assert.Equal(5, points.Count(_p => _p.ingredientRef.IsOnChecklist));
		// The board's x follows the shelf: -0.2 at shelf 0 and 0.2 at shelf 1.
		Near(new Vector3(here * 0.4f - 0.2f, -0.3f, 0.8f), board.localPosition);
		Assert.True(L.Rabbids[0].gameObject.activeSelf && Until(() => L.Said("GEN_203"), 1f) && !GameObject.Find("BlackBox"));
		// the teleporter, brought by the tongue: explained, then reminded until used
		Tongue(L.Teleporter.gameObject);
		Assert.Same(L.Teleporter.gameObject, hand.m_grabbedObject);
		Assert.True(Until(() => L.Said("SYN_93"), 1.2f) && !L.Said("GEN_199"));
		Assert.True(Until(() => L.Said("GEN_199"), 4.5f));
		Assert.True(Tools.PointAt(L.Waypoints[there].gameObject));
		GvrController.Press(GvrController.Button.Click);
		Engine.RunSeconds(0.2f);
		// Press and release are separate steps, with time run after each, rather than a single
		// PlayerInput.Click.
		GvrController.Release(GvrController.Button.Click);
		Engine.RunSeconds(0.3f);
		// at the other shelf: its ingredients, the checklist, the rabbids' back door and eating place
		Near(L.Waypoints[there].transform.position, Camera.main.transform.parent.position);
		Assert.All(points, _p => Assert.Equal(L.Points[there].Contains(_p), _p.gameObject.activeSelf));
		Near(new Vector3(there * 0.4f - 0.2f, -0.3f, 0.8f), board.localPosition);
		// For there = 1 this reads "Eat1Back11"; for there = 0 it reads "Eat0Back01".
		Assert.Equal("Eat" + there + "Back" + there + "1", POIController.Instance.GetEatIngredientPOI().name + POIController.Instance.GetPOIBackMallScene(1).name);
		Done();
	}

	[Fact]
	public void ShelfIngredientsFillTheWaypointsSpawnPointsAndComeBackWhenLost()
	{
		L.Load();
		// nothing in reach: the tongue comes back empty, Brendana says how to aim
		Aim(Quaternion.Euler(-80f, 0f, 0f));
		PlayerInput.Click();
		Engine.RunSeconds(1.5f);
		Assert.True(L.Said("GEN_96") && Posted(201u) && !L.Gun.HasMunition);
		// the first visit fills the first shelf, five ingredients listed
		List<IngredientSpawnPoint> points = L.Points[0];
		Assert.All(L.Points[1], _p => Assert.Null(_p.ingredientRef));
		Assert.Equal(5, points.Count(_p => _p.ingredientRef.IsOnChecklist));
		Assert.All(points, _p => Assert.True(_p.transform == _p.ingredientRef.transform.parent && _p.transform.position == _p.ingredientRef.transform.position));
		// a listed one caught (held in the mouth), thrown away: back later in place of a shelf one (smoke on the board)
		IngredientSpawnPoint from = points.First(_p => _p.ingredientRef.IsOnChecklist);
		Ingredient listed = from.ingredientRef;
		Tongue(listed.gameObject);
		Assert.True(L.Gun.CurrentMunition == listed.gameObject && L.Said("SYN_94") && Posted(202u));
		Assert.Equal((int)Constant.Layer.CatchBychameleon, listed.gameObject.layer);
		Near(L.Gun.transform.Find("Canon/CatchPosition").position - 0.1f * listed.transform.up, listed.transform.position);
		Throw();
		Engine.RunSeconds(3.1f);
		Assert.True(Posted(205u));
		// Single requires that exactly one point is marked for reposition.
		IngredientSpawnPoint taken = points.Single(_p => _p.willBeUsedForReposition);
		Assert.True(taken.ingredientRef == null && from.ingredientRef == null);
		GenericFXController[] smokes = Object.FindObjectsOfType<GenericFXController>();
		// The smoke sits 0.15 below the point it marks.
		Assert.Contains(smokes, _fx => (_fx.transform.position + 0.15f * Vector3.up - taken.transform.position).magnitude < 0.01f);
		// no smoke at the spawn controller's object
		Assert.DoesNotContain(smokes, _fx => (_fx.transform.position - new Vector3(20f, -0.15f, -20f)).magnitude < 1f);
		Engine.RunSeconds(1f);
		Assert.Same(listed, taken.ingredientRef);
		Near(taken.transform.position, listed.transform.position);
		// the other shelf one lost: pooled; a new one fills the free place (plungers go)
		GameObject plunger = Object.Instantiate(Tools.Plunger(), from.transform.position, Quaternion.identity);
		// Kinematic, the plunger stays at the freed point instead of falling.
		plunger.GetComponent<Rigidbody>().isKinematic = true;
		Ingredient shelf = points.Single(_p => _p.ingredientRef != null && !_p.ingredientRef.IsOnChecklist).ingredientRef;
		Tongue(shelf.gameObject);
		// It is thrown only if the catch left it in the mouth.
		if (L.Gun.CurrentMunition == shelf.gameObject)
			Throw();
		Assert.True(Until(() => !shelf.gameObject.activeSelf, 3f));
		Engine.RunSeconds(1.1f);
		Assert.False(from.ingredientRef.IsOnChecklist);
		Assert.Equal(-500f, plunger.transform.position.y);
		// still listed: lost again, back again
		Tongue(listed.gameObject);
		Throw();
		Engine.RunSeconds(4.2f);
		Assert.True(listed.IsOnChecklist && listed.gameObject.activeSelf && listed.spawnPoint.ingredientRef == listed);
		// repositioned with no spawn point: it stays where it lies, still listed
		listed.RepositionIngredient(null, listed.details, true);
		Assert.True(listed.IsOnChecklist && listed.spawnPoint.ingredientRef == listed && listed.transform.parent == listed.spawnPoint.transform);
		Done();
	}

	[Fact]
	public void WithFewerPlainIngredientsThanTheChecklistNeedsAllAreListedAndTheShelfFills()
	{
		// Set through the load callback before the level starts: 7 are needed, but only 6 get
		// listed.
		L.Load(() => Scenes.Set(Object.FindObjectOfType<IngredientsManager>(), "numberOfNeededIngredients", 7));
		Assert.All(L.Points[0], _p => Assert.NotNull(_p.ingredientRef));
		Assert.Equal(6, Listed().Count);
		Done();
	}

	[Fact]
	public void AShelfIngredientBlownByABlastHitsARabbidOnceReused()
	{
		L.Load();
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(-0.8f, 0f, 1.8f));
		// A shelf ingredient at or above L.Plain that is not on the checklist.
		IngredientsIDs id = L.Shelf.Keys.First(_id => _id >= L.Plain && !Listed().Any(_i => _i.details.ingredientId == _id));
		// thrown, caught by a blast's area on its way: pooled
		Ingredient ingredient = L.Place(id, new Vector3(1f, 1.2f, 1f));
		Tongue(ingredient.gameObject);
		Throw();
		// Only once it is no longer kinematic is the thrown ingredient in flight for the blast to
		// catch.
		Assert.True(Until(() => !ingredient.GetComponent<Rigidbody>().isKinematic, 1f));
		((ExplosionArea)itemChameleonGun.poolManager.GetObjectOfType(typeof(ExplosionArea))).Init(ingredient.transform.position, 1f, 1f, 0.2f);
		Assert.True(Until(() => InPool(ingredient, id.ToString()), 3f));
		// reused from the pool, shot at the rabbid: it hits
		Assert.Same(ingredient, L.Place(id, new Vector3(1f, 1.2f, 1f)));
		Tongue(ingredient.gameObject);
		// The camera is turned straight at the rabbid so PointAt can reach its head.
		Camera.main.transform.rotation = Quaternion.LookRotation(rabbid.transform.position - Camera.main.transform.position);
		Assert.True(Tools.PointAt(rabbid.m_rabbidHead.gameObject));
		PlayerInput.Click();
		Assert.True(Until(() => Hit(rabbid) == HitEvent.HitType.DefaultProjectile, 2f));
		Done();
	}

	[Fact]
	public void RabbidsStealFromTheVaultTauntEatAndGetHitBackToTheShop()
	{
		L.Load();
		NPC_Controller rabbid = L.Rabbids[0];
		// With no PointOfInterest on the blackboard, the lifted comparison against null is false,
		// so the rabbid never counts as arrived.
		Func<bool> atPOI = () => (rabbid.m_blackboard.GetValue<Transform>("PointOfInterest")?.position - rabbid.transform.position)?.magnitude < 0.5f;
		List<Ingredient> listed = Listed();
		// the first ingredient in the vault (point won): intro, the first rabbid comes in at the back
		Collect(listed[0]);
		Assert.Equal(L.Score.m_successColor, Dot(listed[0]));
		Assert.True(GameState.Instance.status == GameStatus.intro && rabbid.gameObject.activeSelf && L.Said("GEN_202"));
		Near(new Vector3(-6f, 0f, 9f), rabbid.transform.position);
		// it roams, steals from the vault (Brendana warns): the point blinks
		Assert.True(Until(() => listed[0].npcController == rabbid, 12f));
		Assert.True(L.Said("GEN_162") && !L.Vault().IsIn(listed[0].gameObject));
		Assert.Equal(ChecklistIngredientStatus.catchedByRabbid, Item(listed[0]).status);
		Assert.True(Until(() => Dot(listed[0]) == L.Score.m_warningColor, 0.6f));
		// it taunts, then eats it at its eating place: the point is lost
		Assert.True(Until(() => !listed[0].gameObject.activeSelf, 10f));
		Near(new Vector3(-2f, 0f, 4f), rabbid.transform.position, 0.5f);
		Assert.Equal(L.Score.m_mallErrorColor, Dot(listed[0]));
		// the second one stolen, given back to the chameleon (debug munition): mad, it takes it again
		Collect(listed[1]);
		Assert.True(Until(() => listed[1].npcController == rabbid, 15f) && Until(atPOI, 5f));
		TestMunition debug = new GameObject("TestMunition").AddComponent<TestMunition>();
		Scenes.Set(debug, "munition", listed[1].gameObject);
		Engine.RunFrames(2);
		debug.GiveMunitionTest();
		Assert.True(Flag(rabbid, "Mad") && Item(listed[1]).status == ChecklistIngredientStatus.uncollected);
		Assert.True(Until(() => rabbid.m_animator.GetCurrentAnimatorStateInfo(0).IsName("Mad"), 5f));
		Assert.True(Until(() => listed[1].npcController == rabbid, 8f) && !L.Gun.HasMunition);
		Assert.Equal(ChecklistIngredientStatus.catchedByRabbid, Item(listed[1]).status);
		// hit by a thrown ingredient (a hit effect): it drops its loot and goes back
		Assert.True(Until(atPOI, 5f));
		Tongue(L.Place(L.Shelf.Keys.First(_id => _id >= L.Plain && !listed.Any(_i => _i.details.ingredientId == _id)), new Vector3(1f, 1.2f, 1f)).gameObject);
		Camera.main.transform.rotation = Quaternion.LookRotation(rabbid.transform.position - Camera.main.transform.position);
		Assert.True(Tools.PointAt(rabbid.m_rabbidHead.gameObject));
		PlayerInput.Click();
		Aim(Quaternion.Euler(-80f, 0f, 0f));
		Assert.True(Until(() => Flag(rabbid, "HitRabbid"), 2f));
		Assert.Contains(Object.FindObjectsOfType<CornHit>(), _c => _c.id == "RabbidHit" && (_c.transform.position - rabbid.transform.position).magnitude < 1.5f);
		Assert.True(Until(() => listed[1].npcController == null, 3f));
		Assert.True(Item(listed[1]).status == ChecklistIngredientStatus.uncollected && Dot(listed[1]) == L.Score.m_defaultColor);
		Assert.True(Until(() => (rabbid.transform.position - new Vector3(-6f, 0f, 9f)).magnitude < 0.5f, 5f) && Flag(rabbid, "BackMall"));
		Assert.True(Until(() => !Flag(rabbid, "BackMall"), 3f));
		Done();
	}

	// The chameleon swallows an ingredient of _id from a counter and shoots its projectile at the rabbid.
	static BaseProjectile Shoot(IngredientsIDs _id, NPC_Controller _rabbid, Action _swallowed = null)
	{
		Ingredient ingredient = L.Place(_id, new Vector3(1f, 1.2f, 1f));
		Tongue(ingredient.gameObject);
		BaseProjectile projectile = L.Gun.CurrentMunition.GetComponent<BaseProjectile>();
		// Once swallowed, the ingredient is parked at -10000 in y.
		Assert.Equal(-10000f, ingredient.transform.position.y);
		_swallowed?.Invoke();
		Assert.True(Tools.PointAt(_rabbid.m_rabbidHead.gameObject));
		// Frames run first, then HitRabbid and HitEvent are reset just before the click, so
		// whatever Hit reads afterwards comes from this shot and not from an earlier one.
		Engine.RunFrames(10);
		_rabbid.m_blackboard.SetValue("HitRabbid", false);
		_rabbid.m_blackboard.SetValue("HitEvent", null);
		PlayerInput.Click();
		return projectile;
	}

	static HitEvent.HitType? Hit(NPC_Controller _rabbid)
	{
		// Null when no hit event is on the blackboard.
		return _rabbid.m_blackboard.GetValue<HitEvent>("HitEvent")?.m_hitType;
	}

	[Fact]
	public void ProjectilesFlyHitTheRabbidsAndGoBackToTheirPoolsWithTheirEffects()
	{
		L.Load();
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(-0.8f, 0f, 1.8f));
		// flipbook signs, 2x2 at 10 fps: the third frame after 0.35 s; one lacking the property waits
		Renderer[] signs = new Renderer[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject sign = new GameObject("Sign" + i);
			// The object stays inactive while the private flipbook fields are set, so the
			// component only starts up, on activation, with its lines, columns and fps already in
			// place.
			sign.SetActive(false);
			(signs[i] = sign.AddComponent<MeshRenderer>()).sharedMaterial = new Material(Shader.Find("Standard")) { name = "Sign" + i };
			MaterialAnimation flipbook = sign.AddComponent<MaterialAnimation>();
			Scenes.Set(flipbook, "propertyName", i == 0 ? "_MainTex" : "_EmissionMap");
			Scenes.Set(flipbook, "lines", 2);
			Scenes.Set(flipbook, "columns", 2);
			Scenes.Set(flipbook, "fps", 10);
			sign.SetActive(true);
		}
		// 0.35 s at 10 fps is 3.5 frame times.
		Engine.RunSeconds(0.35f);
		Assert.Equal(new Vector2(0f, 1f), signs[0].material.GetTextureOffset("_MainTex"));
		// soda: swallowed (its colour), a rocket that blows up at the aimed rabbid
		Animation animation = L.Gun.GetComponent<Animation>();
		Material skin = L.Gun.GetComponent<Renderer>().sharedMaterial;
		Missile missile = (Missile)Shoot(IngredientsIDs.SodaCan, rabbid, () =>
			Assert.True(L.Said("SYN_201") && Posted(204u) && animation.IsPlaying("swallowAnimationIdle") && skin.GetTexture("_SecTex").name == "SodaCan" && skin.GetFloat("_Blend") == 1f));
		Assert.True(animation.IsPlaying("bigShootAnimation") && Until(() => Hit(rabbid) != null, 2f));
		Assert.True(Hit(rabbid) == HitEvent.HitType.SodaWatermelon && InPool(missile, "SodaCan") && Posted(301u));
		// Only effects above ground are counted, and Single requires exactly one such soda blast.
		GenericFXController blast = Object.FindObjectsOfType<GenericFXController>().Single(_fx => _fx.fxType == GenericFXType.SodaExplosion && _fx.transform.position.y > 0f);
		Near(rabbid.transform.position, blast.transform.position, 1.5f);
		ExplosionArea area = Object.FindObjectOfType<ExplosionArea>();
		Engine.RunSeconds(0.6f);
		Assert.True(InPool(area) && !area.gameObject.activeSelf && animation.IsPlaying("idleAnimation") && skin.GetFloat("_Blend") == 0f);
		// corn: five shots; one hits the rabbid, back to its pool
		TommyGun corn = (TommyGun)Shoot(IngredientsIDs.CornCub, rabbid);
		Engine.RunSeconds(0.7f);
		CornFx[] bursts = Object.FindObjectsOfType<CornFx>().Where(_c => _c.transform.position.y > 0f).ToArray();
		Assert.Equal(5, bursts.Length);
		Assert.True(InPool(corn, "CornCub"));
		// (no particle simulated: the collision message sent as Unity would)
		bursts[0].GetComponentInChildren<CornFXTrigger>().SendMessage("OnParticleCollision", rabbid.gameObject);
		Assert.True(Hit(rabbid) == HitEvent.HitType.Burst && Posted(402u) && InPool(bursts[0]));
		// hot pepper: flames set the rabbid alight
		FlameThrower flame = (FlameThrower)Shoot(IngredientsIDs.HotPepper, rabbid);
		Engine.RunSeconds(0.2f);
		flame.attachedFlame.SendMessage("OnParticleCollision", rabbid.gameObject);
		RabbidsFlame fire = rabbid.GetComponentInChildren<RabbidsFlame>();
		Assert.True(Hit(rabbid) == HitEvent.HitType.FlameThrower && flame.attachedFlame.isPlaying && fire.enabled && fire.mainParticleSystem.isPlaying);
		Assert.True(Until(() => InPool(flame, "HotPepper"), 6f));
		// a flame thrower with nothing in its reach: its flame goes forward, its whole length
		FlameThrowerController thrower = new GameObject("FlameThrowerController").AddComponent<FlameThrowerController>();
		// Pitched -90 about x, it faces straight up from 20 m over the floor, so its raycast meets
		// nothing.
		thrower.transform.position = new Vector3(0f, 20f, 0f);
		thrower.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		// The particle system sits on the thrower's own object, so GetComponent below finds the
		// one the thrower drives.
		Scenes.Set(thrower, "attachedParticleSystem", thrower.gameObject.AddComponent<ParticleSystem>());
		Scenes.Set(thrower, "raycastDistance", 3f);
		thrower.fireOnce();
		// With nothing hit, the start speed equals raycastDistance.
		Assert.Equal(3f, thrower.GetComponent<ParticleSystem>().startSpeed);
		// watermelon: a grenade; splash, blast, splatter, then all pooled
		Grenade grenade = (Grenade)Shoot(IngredientsIDs.Watermelon, rabbid);
		Assert.True(Until(() => InPool(grenade, "Watermelon"), 3f));
		WatermelonSplatter splatter = Object.FindObjectsOfType<WatermelonSplatter>().Single(_s => _s.transform.position.y > -1f);
		Assert.True(splatter.splatterParticleSystem.isPlaying);
		Engine.RunSeconds(6f);
		Assert.True(InPool(splatter) && !splatter.gameObject.activeSelf && InPool(blast, "SodaExplosion"));
		Done();
	}

	[Fact]
	public void ARabbidShowsHowTheTeleporterWorksAndANonPlayersChameleonThrowsItsTongueWhereItPoints()
	{
		itemTeleportGun gun = null;
		TeleportWaypoint target = null;
		POI_Demo_Teleporter demo = null;
		NPC_Controller rabbid = null;
		itemChameleonGun chameleon = null;
		Rabbids.LoadLevel(() =>
		{
			foreach (string state in new[] { "ToolAim", "Teleport", "WatchTool" })
				Rabbids.AddState(state, 1f, state == "ToolAim" ? Rabbids.Frames(Rabbids.Frame(10, "MRK_Tool_Shoot"), Rabbids.Frame(20, "MRK_Tool_ShootEnd")) : null);
			NPC_AnimConfig.OverrideControllers controllers = Rabbids.AnimConfig.m_overrideControllers;
			foreach (RuntimeAnimatorController controller in new[] { controllers.Default, controllers.Carrying, controllers.Code })
				controller.AddAnyStateTransition("ToolAim").AddCondition(AnimatorConditionMode.If, 0f, "ToolAim");
			gun = Tools.TeleportGun(new Vector3(2f, 0.5f, 3f));
			// The chained assignment sets both false: no player user, and no beam until the rabbid
			// aims.
			gun.m_userIsPlayer = gun.m_lineRenderer.enabled = false;
			target = Tools.Waypoint("Target", new Vector3(-3f, 0f, 6f));
			demo = new GameObject("DemoTeleporter").AddComponent<POI_Demo_Teleporter>();
			demo.transform.position = new Vector3(1f, 0f, 5f);
			demo.m_target = target;
			demo.m_teleporterGun = gun;
			// One hash per demo step, with the first left at 0.
			Scenes.Set(demo, "m_animsHash", new[] { 0, Animator.StringToHash("Teleport"), Animator.StringToHash("WatchTool") });
			rabbid = Rabbids.Spawn(new Vector3(-1f, 0f, 6f), new BTAction_FindPOI(), new BTAction_ActivatePOI());
			chameleon = Tools.ChameleonGun(new Vector3(2f, 1f, 1f));
			chameleon.m_userIsPlayer = false;
			// Facing +x, so the tongue's reach is measured along x.
			chameleon.transform.rotation = Quaternion.LookRotation(Vector3.right);
			chameleon.gameObject.SetActive(true);
		});
		// the rabbid with the teleporter goes to the demo place, aims (beam), shoots: on the waypoint; watches it
		rabbid.GrabStart(gun.gameObject, gun.transform);
		Assert.True(Until(() => gun.m_lineRenderer.enabled, 3f) && Posted(gun.m_eventTeleportVortex) && target.m_halo.isPlaying);
		Assert.True(Until(() => (rabbid.transform.position - target.transform.position).magnitude < 0.01f, 2f));
		Assert.True(Posted(target.m_eventTeleportPoint) && Posted(gun.m_eventTeleportValidate) && !gun.m_lineRenderer.enabled);
		Assert.True(Until(() => rabbid.m_animator.GetCurrentAnimatorStateInfo(0).IsName("WatchTool"), 3f) && Until(() => !demo.IsActive(), 3f));
		// a chameleon not in the player's hand: its tongue goes 4 m along itself, not the player's remote
		chameleon.use();
		Transform tongue = GameObject.Find("TongueEnd").transform;
		float farthest = 0f;
		// Forty single steps; farthest keeps the greatest reach along x.
		for (int i = 0; i < 40; i++)
		{
			Engine.Step();
			farthest = Mathf.Max(farthest, tongue.position.x - chameleon.transform.position.x);
			// The tongue's distance from the chameleon's x axis, found by removing its projection
			// on Vector3.right, must stay within 0.3 m.
			Assert.InRange((tongue.position - chameleon.transform.position - Vector3.Project(tongue.position - chameleon.transform.position, Vector3.right)).magnitude, 0f, 0.3f);
		}
		// The reach must be 4 m, give or take 0.3.
		Assert.InRange(farthest, 3.7f, 4.3f);
		Done();
	}
}
