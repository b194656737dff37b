/*
 * Checks chip piles against the pool and the composition rules. A value is split into chip
 * configurations, and each chip is taken from a GameObjectPoolManager pool. The chips are stacked
 * by chipHeight with their configuration's material, then handed back to the pool when the pile
 * shrinks or is destroyed. The composition tests look only at the value mix, and the last test
 * checks that only one ChipsManager survives.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Chip = CasinoCreditsManager.ChipConfiguration;

public class Job19_ChipPilesTests : EngineTest
{
	/// <summary>
	/// Each chip carries a material named "m" plus its value, so a spawned chip's renderer shows
	/// which value it came from.
	/// </summary>
	static List<Chip> Chips(params float[] values) => values.Select(v => new Chip(v, "chip" + v, new Material((Shader)null) { name = "m" + v })).ToList();

	/// <summary>
	/// GroupBy keeps the order in which values first appear, so "2x1,2x5" also shows that a pile
	/// lists its small chips first.
	/// </summary>
	static string Values(List<Chip> pile) => string.Join(",", pile.GroupBy(c => c.value).Select(g => g.Count() + "x" + g.Key));

	[Fact]
	public void Pile_SpawnsItsChipsFromThePoolStackedWithTheirMaterials()
	{
		GameObject prefab = EngineHost.CreatePrefab("chip");
		prefab.AddComponent<PoolableObject>().gameObjectIDForPool = "chip";
		new GameObject("model").AddComponent<MeshRenderer>().transform.parent = prefab.transform;

		GameObject managers = Inactive("managers");
		GameObjectPoolManager pool = managers.AddComponent<GameObjectPoolManager>();
		pool.gameObjectPoolConfigurations = new List<GameObjectPoolManager.GameObjectPoolConfiguration>
		{
			new GameObjectPoolManager.GameObjectPoolConfiguration { name = "chip", prefabOriginal = prefab, initialNumberOfInstances = 4 },
		};
		managers.AddComponent<ChipsManager>();
		GameObject pileGo = Inactive("pile");
		PileOfChips pile = pileGo.AddComponent<PileOfChips>();
		pile.chipPoolCode = "chip";
		pile.chipHeight = 0.1f;
		managers.SetActive(true);
		pileGo.SetActive(true);
		EngineHost.RunFrame();

		List<Chip> chips = Chips(100, 25, 5, 1);
		// 6 splits as one 5 and one 1, which gives the two children checked next.
		pile.SpawnPileOfChips(PileOfChips.CreatePileComposition(6, chips));   // straight on the fresh pile
		Assert.True(pile.HasChipsSpawned());
		Assert.Equal(2, pileGo.transform.childCount);
		// 137 = 100 + 25 + 5 + 5 + 1 + 1, six chips where the pool starts with four, so the pool
		// has to grow by two. The chips stack bottom up as m1, m1, m5, m5, m25, m100, each 0.1
		// higher and turned by at most 30 degrees.
		pile.CreatePileOfChips(137, chips);
		Assert.True(pile.HasChipsSpawned());
		Assert.Equal(6, pileGo.transform.childCount);
		string[] expected = { "m1", "m1", "m5", "m5", "m25", "m100" };
		for (int i = 0; i < 6; i++)
		{
			Transform chip = pileGo.transform.GetChild(i);
			Assert.True(chip.gameObject.activeInHierarchy);
			Assert.Equal(0.1f * i, chip.localPosition.y, 5);
			Assert.InRange(chip.localEulerAngles.y, 0f, 30.01f);
			Assert.Equal(expected[i], chip.GetComponentInChildren<Renderer>().sharedMaterial.name);
		}
		Assert.Equal(6, pool.GetNumberOfInstancesInSceneOf("chip"));
		Assert.Equal(0, pool.GetNumberOfInstancesStoredOf("chip"));

		// 60 splits as 25 + 25 + 5 + 5, yet only two chips remain and the second shows the 5
		// material; the other four go back to the pool.
		pile.CreatePileOfChips(60, chips, -1, 2);
		Assert.Equal(2, pileGo.transform.childCount);
		Assert.Equal("m5", pileGo.transform.GetChild(1).GetComponentInChildren<Renderer>().sharedMaterial.name);
		Assert.Equal(2, pool.GetNumberOfInstancesInSceneOf("chip"));
		Assert.Equal(4, pool.GetNumberOfInstancesStoredOf("chip"));

		// With true the scale is already exact after five frames; without it the pile gets thirty
		// frames of 0.1 s to reach 0.5.
		pile.AnimeScale(Vector3.one * 2f, true);
		EngineHost.RunFrames(5);
		Assert.Equal(Vector3.one * 2f, pileGo.transform.localScale);
		pile.AnimeScale(Vector3.one * 0.5f);
		EngineHost.RunFrames(30, 0.1f);
		Assert.Equal(0.5f, pileGo.transform.localScale.y, 3);

		pile.DestroyChipsInPile();
		Assert.False(pile.HasChipsSpawned());
		Assert.Equal(6, pool.GetNumberOfInstancesStoredOf("chip"));
		AssertNoErrors();
	}

	[Theory]
	[InlineData(137f, -1, "2x1,2x5,1x25,1x100")]
	[InlineData(100f, 10, "10x5,2x25")]
	[InlineData(100f, 30, "15x1,17x5")]
	[InlineData(100f, 500, "100x1")]
	public void Composition_UsesBigChipsFirstOrSmallOnesForAMinimumCount(float value, int minChips, string expected)
	{
		// The configurations are passed unsorted. For 100 with a minimum of 10 the mix is 2x25 +
		// 10x5 (12 chips), with 30 it is 17x5 + 15x1 (32 chips), and 500 can't be reached, so it
		// falls back to 100 ones.
		List<Chip> pile = PileOfChips.CreatePileComposition(value, Chips(25, 1, 100, 5), minChips);
		Assert.Equal(expected, Values(pile));
		Assert.Equal(value, pile.Sum(c => c.value));
		AssertNoErrors();
	}

	[Fact]
	public void Composition_WarnsOfARestAndRefusesNoChips()
	{
		// 7.5 with only 5 and 1 chips gives 5 + 1 + 1 and logs a warning ending in the 0.5 left
		// over.
		Assert.Equal("2x1,1x5", Values(PileOfChips.CreatePileComposition(7.5f, Chips(5, 1))));
		Assert.Contains(EngineHost.Log, e => e.type == LogType.Warning && e.message.EndsWith(": 0.5"));

		Assert.Null(PileOfChips.CreatePileComposition(10f, null));
		Assert.Null(PileOfChips.CreatePileComposition(10f, new List<Chip>()));
		Assert.Equal(new[] { "chipConfigurations is null", "chipConfigurations is empty" }, EngineHost.Errors);
	}

	[Fact]
	public void ChipsManager_KeepsTheFirstAndDropsASecond()
	{
		ChipsManager first = new GameObject("first").AddComponent<ChipsManager>();
		ChipsManager second = new GameObject("second").AddComponent<ChipsManager>();
		EngineHost.RunFrame();
		Assert.Same(first, ChipsManager.manager);
		// Unity's overloaded equality makes a destroyed component compare equal to null, which is
		// how the dropped second manager shows.
		Assert.True(second == null);
		Assert.Contains("More than one ChipsManager, destroying this one.", EngineHost.Errors);
	}
}
