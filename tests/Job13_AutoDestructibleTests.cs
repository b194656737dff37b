/*
 * Checks self-removing effects: particle systems, bursts, custom particles, sound players, curve
 * animation and a growing disk mesh. Each plays after coming out of GameObjectPoolManager and then
 * goes back to it, or destroys itself when no pool exists. Build attaches the components for an
 * effect name to any object, so the same setup serves pool prefabs and objects placed straight
 * into the scene. Time advances with EngineHost.RunSeconds, and states are checked midway and at
 * the end. The sounds option decides whether sound effects play at all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class Job13_AutoDestructibleTests : EngineTest
{
	/// <summary>
	/// Each name is used as the prefab name, the pool id and the Build case.
	/// </summary>
	static readonly string[] Effects = { "Sparks", "Burst", "Smoke", "Pop", "Blast", "Fade" };

	static OptionsManager Options(bool soundsOn)
	{
		PlayerPrefs.SetInt("OPTION_SOUNDS", soundsOn ? 1 : 0);
		GameObject go = Inactive("Options");
		OptionsManager om = go.AddComponent<OptionsManager>();
		// The option is built without its constructor, so the sounds value written just above is
		// the saved state the manager starts from.
		var o = (OptionsManager.Option)RuntimeHelpers.GetUninitializedObject(typeof(OptionsManager.Option));
		o.name = OptionsManager.OPTION_SOUNDS;
		om.options = new List<OptionsManager.Option> { o };
		go.SetActive(true);
		return om;
	}

	static ParticleSystem Particles(GameObject go, float duration, float lifetime)
	{
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		// Each system is non-looping with the given duration and start lifetime: Sparks emits for
		// 0.5 s with 1 s particles, and Blast for 0.25 s with 0.5 s particles.
		ps.loop = false;
		ps.duration = duration;
		ps.startLifetime = lifetime;
		return ps;
	}

	static AudioClipRandomPlayer Player(GameObject go, float seconds)
	{
		go.AddComponent<AudioSource>();
		AudioClipRandomPlayer p = go.AddComponent<AudioClipRandomPlayer>();
		// One clip whose length in seconds is the given value, using 44100 × seconds samples.
		p.audioClips = new List<AudioClip> { AudioClip.Create(go.name + " sound", (int)(44100 * seconds), 1, 44100, false) };
		return p;
	}

	static T Effect<T>(GameObject prefab) where T : PoolableObject
	{
		T t = prefab.AddComponent<T>();
		t.gameObjectIDForPool = prefab.name;
		return t;
	}

	/// <summary>
	/// A curve is used only when one is given, and V animates only the x component.
	/// </summary>
	static AutodestructibleAnimatedObject.CustomAnimationCurve C(AnimationCurve c = null) => new AutodestructibleAnimatedObject.CustomAnimationCurve { useCurve = c != null, animationCurve = c };
	static AutodestructibleAnimatedObject.CustomVector3Animation V(AnimationCurve x = null) => new AutodestructibleAnimatedObject.CustomVector3Animation { curveX = C(x), curveY = C(), curveZ = C() };

	static GameObject Prefab(string name) => Build(EngineHost.CreatePrefab(name));

	static GameObject Build(GameObject p)
	{
		switch (p.name)
		{
			case "Sparks":
				Particles(p, 0.5f, 1f);
				Effect<AutoDestructibleParticleSystem>(p);
				break;
			case "Burst":
				var burst = Effect<AutoDestructibleParticleSystemBurst>(p);
				burst.particleSystems = new List<ParticleSystem>();
				foreach (string child in new[] { "A", "B" })
				{
					GameObject c = new GameObject(child);
					c.transform.parent = p.transform;
					burst.particleSystems.Add(Particles(c, 0.1f, 1f));
				}
				// Each child starts with one particle per burst.
				// SetTotalNumberOfParticlesInBurst(7) later changes this, and each of the two
				// children is then expected to hold 3.
				burst.numberOfParticlesInBurst = new[] { 1, 1 };
				break;
			case "Smoke":
				Particles(p, 0.5f, 1f);
				p.AddComponent<ParticleCustomSystem>();
				Effect<AutoDestructibleParticleCustomSystem>(p).particleCustomSystem = p.GetComponent<ParticleCustomSystem>();
				break;
			case "Pop":
				Effect<AutodestructibleWithSounds>(p).audioClipRandomPlayers = new List<AudioClipRandomPlayer> { Player(p, 1f) };
				break;
			case "Blast":
				var blast = Effect<AutodestructibleParticleSystemsWithSounds>(p);
				blast.particleSystems = new List<ParticleSystem> { Particles(p, 0.25f, 0.5f) };
				blast.audioClipRandomPlayers = new List<AudioClipRandomPlayer> { Player(p, 1.5f) };
				break;
			case "Fade":
				var fade = Effect<AutodestructibleAnimatedObject>(p);
				fade.transformToAnimate = p.transform;
				fade.localPositionAnimation = V();
				fade.localEulerAnglesAnimation = V();
				// Scale x goes from 1 to 3 and sprite alpha from 1 to 0 over one second, so at 0.5
				// s the scale is 2 and the alpha is 0.5.
				fade.localScaleAnimation = V(AnimationCurve.Linear(0f, 1f, 1f, 3f));
				fade.spriteRendererToAnimate = p.AddComponent<SpriteRenderer>();
				fade.packedSpriteAlphaAnimation = C(AnimationCurve.Linear(0f, 1f, 1f, 0f));
				break;
			case "Disk":
				DynamicDiskWithBorderMesh mesh = p.AddComponent<DynamicDiskWithBorderMesh>();
				foreach (string part in new[] { "Inside", "Border" })
				{
					GameObject c = new GameObject(part);
					c.transform.parent = p.transform;
					c.AddComponent<MeshRenderer>();
					if (part == "Inside") mesh.diskMeshFilter = c.AddComponent<MeshFilter>();
					else mesh.borderMeshFilter = c.AddComponent<MeshFilter>();
				}
				var spawn = Effect<DynamicDiskWithBorderSpawn>(p);
				spawn.dynamicDiskWithBorderMesh = mesh;
				// The disk grows to size 2 over 1 s, and halfway through its radius and the x of
				// its first outer vertex are 1.
				spawn.targetSize = 2f;
				spawn.animationDuration = 1f;
				break;
		}
		return p;
	}

	static GameObjectPoolManager Pool(params string[] names)
	{
		GameObject go = Inactive("Pool");
		GameObjectPoolManager pool = go.AddComponent<GameObjectPoolManager>();
		pool.gameObjectPoolConfigurations = names.Select(n => new GameObjectPoolManager.GameObjectPoolConfiguration { name = n, prefabOriginal = Prefab(n) }).ToList();
		go.SetActive(true);
		return pool;
	}

	/// <summary>
	/// An object counts as back in the pool when it is inactive, none of its id is in the scene,
	/// and exactly one is stored.
	/// </summary>
	static bool Stored(GameObjectPoolManager pool, string id, GameObject go)
		=> !go.activeSelf && pool.GetNumberOfInstancesInSceneOf(id) == 0 && pool.GetNumberOfInstancesStoredOf(id) == 1;

	[Fact]
	public void EachEffectPlaysThenGoesBackToThePoolByItself()
	{
		Options(true);
		GameObjectPoolManager pool = Pool(Effects);
		Dictionary<string, GameObject> live = Effects.ToDictionary(n => n, n => pool.CreateNewInstanceOf(n));
		live["Burst"].GetComponent<AutoDestructibleParticleSystemBurst>().SetTotalNumberOfParticlesInBurst(7);
		live["Smoke"].GetComponent<AutoDestructibleParticleCustomSystem>().SetParticleShapeScale(2f);

		// At 0.5 s all six effects are still active and mid-animation.
		EngineHost.RunSeconds(0.5f);
		Assert.All(Effects, n => Assert.True(live[n].activeSelf, n));
		Assert.True(live["Sparks"].GetComponent<ParticleSystem>().particleCount > 0);
		Assert.All(live["Burst"].GetComponentsInChildren<ParticleSystem>(), ps => Assert.Equal(3, ps.particleCount));
		Assert.Equal(2f, live["Smoke"].transform.localScale.x, 4);
		Assert.True(live["Pop"].GetComponent<AudioSource>().isPlaying);
		Assert.True(live["Blast"].GetComponent<AudioSource>().isPlaying);
		Assert.Equal(2f, live["Fade"].transform.localScale.x, 3);
		Assert.Equal(0.5f, live["Fade"].GetComponent<SpriteRenderer>().color.a, 3);

		// At 1.3 s Blast is still active because its 1.5 s sound outlasts its 0.75 s of particles.
		// By 2.0 s every effect is stored again.
		EngineHost.RunSeconds(0.8f);
		Assert.True(live["Blast"].activeSelf);
		EngineHost.RunSeconds(0.7f);
		Assert.All(Effects, n => Assert.True(Stored(pool, n, live[n]), n));
		AssertNoErrors();
	}

	[Fact]
	public void WithSoundsOff_NothingIsHeard_AndOnlyTheParticlesAreWaitedFor()
	{
		// With sounds off, Pop has nothing left to wait for and is stored at once. Blast is stored
		// within a second, after only its particles, and nothing is played.
		Options(false);
		GameObjectPoolManager pool = Pool("Pop", "Blast");
		GameObject pop = pool.CreateNewInstanceOf("Pop"), blast = pool.CreateNewInstanceOf("Blast");
		Assert.True(Stored(pool, "Pop", pop));
		EngineHost.RunSeconds(1f);
		Assert.True(Stored(pool, "Blast", blast));
		Assert.Empty(AudioSource.playHistory);
		AssertNoErrors();
	}

	[Fact]
	public void WithoutAPool_EffectsPlacedInTheSceneDestroyThemselvesAtTheEnd()
	{
		var placed = new List<GameObject>();
		foreach (string n in new[] { "Sparks", "Fade" })
		{
			GameObject go = Build(Inactive(n));
			go.GetComponent<PoolableObject>().gameObjectIDForPool = "";
			go.SetActive(true);
			placed.Add(go);
		}
		// With no pool manager in the scene, both effects are still active at 0.5 s and destroyed
		// by 2.0 s, and a message reports that each object is destroyed instead of stored.
		EngineHost.RunSeconds(0.5f);
		Assert.All(placed, go => Assert.True(go != null && go.activeInHierarchy));
		EngineHost.RunSeconds(1.5f);
		Assert.All(placed, go => Assert.True(go == null));
		Assert.Contains(EngineHost.Log, e => e.message == "GameObjectPoolManager not found : destroying the object.");
	}

	[Fact]
	public void DiskSpawn_GrowsToItsSizeEachTimeItComesOutOfThePool()
	{
		GameObjectPoolManager pool = Pool("Disk");
		// Two rounds check that an instance taken from the pool a second time grows again from the
		// start to radius 1 at 0.5 s and 2 at the end.
		for (int round = 0; round < 2; round++)
		{
			GameObject disk = pool.CreateNewInstanceOf("Disk");
			DynamicDiskWithBorderMesh m = disk.GetComponent<DynamicDiskWithBorderMesh>();
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(1f, m.diskMeshRadiusUsed, 3);
			Assert.Equal(1f, m.diskMeshFilter.mesh.vertices[1].x, 3);
			EngineHost.RunSeconds(1f);
			Assert.Equal(2f, m.diskMeshRadiusUsed, 4);
			pool.DestroyGameObject(disk);
		}
		AssertNoErrors();
	}
}
