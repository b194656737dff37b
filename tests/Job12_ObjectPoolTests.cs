/*
 * Tests GameObjectPoolManager, which is configured per name with a prefab and a number of
 * instances made at startup. CreateNewInstanceOf hands out a stored instance or instantiates a new
 * one. DestroyGameObject deactivates an object and parents it to the pool, or destroys it when its
 * configuration says so. In-scene and stored counts are checked after each step, along with helper
 * components that place, wake and fire pooled objects, and the errors logged for misuse.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Job12_ObjectPoolTests : EngineTest
{
	static GameObject Poolable<T>(string id) where T : PoolableObject
	{
		GameObject prefab = EngineHost.CreatePrefab(id);
		// The pool id is stored on the poolable component of the prefab.
		prefab.AddComponent<T>().gameObjectIDForPool = id;
		return prefab;
	}

	static GameObjectPoolManager.GameObjectPoolConfiguration Config(string name, GameObject prefab, int initial, bool destroy = false)
		=> new GameObjectPoolManager.GameObjectPoolConfiguration { name = name, prefabOriginal = prefab, initialNumberOfInstances = initial, destroyGameObjectInsteadOfStoring = destroy };

	static GameObjectPoolManager Pool(bool log, params GameObjectPoolManager.GameObjectPoolConfiguration[] configs)
	{
		GameObject go = Inactive("Pool");
		GameObjectPoolManager pool = go.AddComponent<GameObjectPoolManager>();
		pool.logUnityInstantiate = log;
		pool.gameObjectPoolConfigurations = configs.ToList();
		go.SetActive(true);
		return pool;
	}

	static void Click(int button, Vector3 at)
	{
		// A click is one frame with the button down, then one frame with it up, with the mouse at
		// the given screen position.
		EngineHost.SetMouse(at);
		EngineHost.SetMouseButton(button, true);
		EngineHost.RunFrame();
		EngineHost.SetMouseButton(button, false);
		EngineHost.RunFrame();
	}

	static (int, int) Counts(GameObjectPoolManager pool, string id) => (pool.GetNumberOfInstancesInSceneOf(id), pool.GetNumberOfInstancesStoredOf(id));

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void ClicksPlacePooledObjectsOnTheGround_ThePoolStoresReusesCountsAndDescribesThem()
	{
		GameObject cubePrefab = EngineHost.CreatePrefab("Cube");
		// Sphere has a poolable component and 2 pre-made instances. Cube is a plain prefab with 1,
		// which shows the pool also handles objects without PoolableObject.
		GameObjectPoolManager pool = Pool(false, Config("Sphere", Poolable<PoolableObject_Template>("Sphere"), 2), Config("Cube", cubePrefab, 1));
		GameObject cam = Inactive("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(3f, 10f, 2f);
		// The camera sits 10 units above (3, 0, 2) and looks straight down.
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.SetActive(true);
		GameObject tester = Inactive("Tester");
		TestPool tp = tester.AddComponent<TestPool>();
		tp.gameObjectToInstantiateID1 = "Sphere";
		tp.gameObjectToInstantiateID2 = "Cube";
		tester.SetActive(true);
		Assert.Equal((0, 2), Counts(pool, "Sphere"));
		Assert.Equal((0, 1), Counts(pool, "Cube"));

		// A left click at the screen centre (512, 384) places the sphere on the ground straight
		// below the camera.
		Click(0, new Vector3(512f, 384f, 0f));
		GameObject sphere = Object.FindObjectsOfType<PoolableObject_Template>().Single().gameObject;
		AssertNear(new Vector3(3f, 0f, 2f), sphere.transform.position);
		// A right click at y 768 places the cube 10 × tan 30° ≈ 5.77 units further along z, which
		// is the top edge of a 60° vertical view seen from 10 units up.
		Click(1, new Vector3(512f, 768f, 0f));
		AssertNear(new Vector3(3f, 0f, 2f + 10f * Mathf.Tan(30f * Mathf.Deg2Rad)), GameObject.Find("Cube(Clone)").transform.position);
		Assert.Equal((1, 1), Counts(pool, "Sphere"));
		Assert.Equal((1, 0), Counts(pool, "Cube"));

		// Returning the sphere deactivates it and parents it to the pool, so it counts as stored
		// again: 0 in scene, 2 stored.
		pool.DestroyGameObject(sphere);
		Assert.False(sphere.activeSelf);
		Assert.Same(pool.transform, sphere.transform.parent);
		Assert.Equal((0, 2), Counts(pool, "Sphere"));

		// Both stored spheres are handed out again, one of them being the returned object. They
		// come out active and unparented, and the given position is applied as local position.
		GameObject[] again = { pool.CreateNewInstanceOf("Sphere", new Vector3(1f, 2f, 3f)), pool.CreateNewInstanceOf("Sphere") };
		Assert.Contains(sphere, again);
		Assert.True(again.All(g => g.activeInHierarchy && g.transform.parent == null));
		Assert.Equal(new Vector3(1f, 2f, 3f), again[0].transform.localPosition);
		Assert.Equal((2, 0), Counts(pool, "Sphere"));
		// The description is a tab-separated header followed by one line per configuration, in
		// configuration order, giving in-scene and stored counts.
		Assert.Equal("\t\t\t InScene | Stored\nSphere\t 2 \t 0\nCube\t 1 \t 0\n", pool.GetPoolStateDescription());
		AssertNoErrors();
	}

	[Fact]
	public void Pool_GrowsWhenEmpty_DestroysWhenConfigured_ReportsUnknownIdsAndStrayDeletes()
	{
		GameObject boxPrefab = EngineHost.CreatePrefab("Box");
		GameObjectPoolManager pool = Pool(true,
			Config("Sphere", Poolable<PoolableObject>("Sphere"), 1),
			Config("Shot", Poolable<PoolableObject>("Shot"), 0, true),
			Config("Box", boxPrefab, 1, true));
		// Box's pre-made instance is created under the pool at startup even though Box is set to
		// destroy returned objects.
		GameObject oldBox = pool.transform.Find("Box(Clone)").gameObject;

		GameObject a = pool.CreateNewInstanceOf("Sphere");
		// With one Sphere stored, the second request instantiates a new one and, because
		// logUnityInstantiate is on, logs the count already existing.
		pool.CreateNewInstanceOf("Sphere");
		Assert.Contains(EngineHost.Log, e => e.message == "Instantiate new Sphere (already 1)");
		Assert.Equal((2, 0), Counts(pool, "Sphere"));
		pool.DestroyGameObject(a);
		// Returning a twice counts only once: the second call logs "Instantiated GameObject Sphere
		// is not in scene" and changes no count.
		pool.DestroyGameObject(a);
		Assert.Equal((1, 1), Counts(pool, "Sphere"));

		GameObject shot = pool.CreateNewInstanceOf("Shot");
		// Shot is destroyed on return. Asking for Box leaves the pre-made instance destroyed and
		// gives back a different, active box, so Box ends with one in scene and none stored.
		pool.DestroyGameObject(shot);
		GameObject box = pool.CreateNewInstanceOf("Box");
		Assert.Null(pool.CreateNewInstanceOf("Nothing"));
		pool.DestroyGameObject(null);
		GameObject extra = Inactive("Pool 2");
		extra.AddComponent<GameObjectPoolManager>();
		extra.SetActive(true);
		EngineHost.RunFrame();

		Assert.True(shot == null);
		Assert.Equal((0, 0), Counts(pool, "Shot"));
		Assert.True(oldBox == null);
		Assert.True(box != null && box.activeSelf);
		Assert.Equal((1, 0), Counts(pool, "Box"));
		Assert.Same(pool, GameObjectPoolManager.manager);
		Assert.Null(extra.GetComponent<GameObjectPoolManager>());
		// Exactly these three errors are expected, in this order.
		Assert.Equal(new[]
		{
			"Instantiated GameObject Sphere is not in scene",
			"GameObjectsPool does not have an object called by ID : Nothing",
			"Tried to destroy null in DestroyGameObject",
		}, EngineHost.Errors);
	}

	[Fact]
	public void PoolableRigidbody_SleepsWhenPlacedWakesNextFrame_AndNeedsARigidbody()
	{
		GameObject ballPrefab = Poolable<PoolableRigidbody>("Ball");
		ballPrefab.AddComponent<Rigidbody>();
		GameObjectPoolManager pool = Pool(false, Config("Ball", ballPrefab, 0), Config("Ghost", Poolable<PoolableRigidbody>("Ghost"), 0));

		// A placed PoolableRigidbody starts asleep, is awake after the next frame, and is put back
		// to sleep when returned to the pool.
		Rigidbody rb = pool.CreateNewInstanceOf("Ball").GetComponent<Rigidbody>();
		Assert.True(rb.IsSleeping());
		EngineHost.RunFrame();
		Assert.False(rb.IsSleeping());
		pool.DestroyGameObject(rb.gameObject);
		Assert.True(rb.IsSleeping());
		AssertNoErrors();

		pool.CreateNewInstanceOf("Ghost");
		// Ghost has no Rigidbody, which produces a single error naming the object.
		Assert.Equal("PoolableObject(PoolableRigidbody) Ghost(Clone) has no Rigidbody", EngineHost.Errors.Single());
	}

	[Fact]
	public void Shooter_FiresAPooledBulletTowardItsTargetEachPeriod_NoTargetIsAnError()
	{
		GameObjectPoolManager pool = Pool(false, Config("Bullet", Poolable<PoolableObject>("Bullet"), 0));
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(5f, 0f, 3f);
		GameObject shooter = Inactive("Shooter");
		shooter.transform.position = new Vector3(2f, 0f, -1f);
		ShootPeriodiclyTowardTarget s = shooter.AddComponent<ShootPeriodiclyTowardTarget>();
		s.target = target.transform;
		s.poolableBulletID = "Bullet";
		s.shootPeriod = 1f;
		shooter.SetActive(true);

		// Twelve frames of 0.25 s make 3 s, and with a 1 s period three bullets are fired.
		EngineHost.RunFrames(12, 0.25f);
		Assert.Equal(3, pool.GetNumberOfInstancesInSceneOf("Bullet"));
		foreach (PoolableObject bullet in Object.FindObjectsOfType<PoolableObject>())
		{
			AssertNear(new Vector3(2f, 0f, -1f), bullet.transform.position);
			// The direction from (2, 0, −1) to (5, 0, 3) is (3, 0, 4), whose length is 5, so
			// forward is (0.6, 0, 0.8).
			AssertNear(new Vector3(0.6f, 0f, 0.8f), bullet.transform.forward);
		}
		AssertNoErrors();

		GameObject lost = Inactive("Lost");
		// With no target, the shooter logs "No Target" and removes its own component without
		// firing.
		lost.AddComponent<ShootPeriodiclyTowardTarget>().poolableBulletID = "Bullet";
		lost.SetActive(true);
		EngineHost.RunFrame();
		Assert.Equal("No Target", EngineHost.Errors.Single());
		Assert.Null(lost.GetComponent<ShootPeriodiclyTowardTarget>());
		Assert.Equal(3, pool.GetNumberOfInstancesInSceneOf("Bullet"));
	}
}
