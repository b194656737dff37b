/*
 * Covers components that keep counters and flags in PlayerPrefs: product purchases, flags, casino
 * credits with a best value, a charge currency that refills with wall-clock time, application
 * data, and a real-time countdown. Saved values are written before a component is built so its
 * startup reads them. A manager is reached either through an added component or through its static
 * manager property, which the second test shows creating one when none exists. Charge timing
 * depends on DateTime.Now, so ages are made predictable by the helper below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class Job10_SavedCountersTests : EngineTest
{
	const string ChargeKey = RealTimeReloadableCurrency.PLAYER_PREFS_KEY_START_CHARGING_DATE;

	// Saved dates keep whole seconds: save early in a second so the elapsed time is N.0 to N.5 s.
	static void SaveDateSecondsAgo(string key, int seconds)
	{
		// With 45 seconds, saving at x.2 s drops the .2 from the string, so the age read back is
		// 45.2 s plus the test's running time, which stays under 46 s.
		while (DateTime.Now.Millisecond > 500)
			Thread.Sleep(20);
		PlayerPrefs.SetString(key, DateTime.Now.AddSeconds(-seconds).ToString());
	}

	/// <summary>
	/// The optional setup runs while the object is inactive, so values such as
	/// reloadingTimeInSeconds are in place before the component's startup code.
	/// </summary>
	static T Placed<T>(Action<T> setup = null) where T : Component
	{
		GameObject go = Inactive(typeof(T).Name);
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	[Fact]
	public void PurchasesFlagsAndCreditsAreKept_ChargesComeWithRealTime_AppIsDescribed()
	{
		SaveDateSecondsAgo(ChargeKey, 45);
		GameObject go = Inactive("Managers");
		var products = go.AddComponent<NonConsumableProductsManager>();
		var flags = go.AddComponent<FlagsManager>();
		var casino = go.AddComponent<CasinoCreditsManager>();
		casino.initCredits = 250;
		var currency = go.AddComponent<RealTimeReloadableCurrency>();
		// At 20 s per charge with a start date 45 s ago, two charges are ready (40 s) and 5 s
		// count toward the third, leaving 20 − 5 = 15 s to wait.
		currency.reloadingTimeInSeconds = 20;
		var app = go.AddComponent<AppDataContainer>();
		go.SetActive(true);
		app.Setup("Wall Breaker", "1.2", "com.example.wallbreaker", 12);
		EngineHost.RunFrame();

		Assert.False(products.IsNonConsumableProductPurchased("full"));
		// The purchase is saved as 1 under NonConsumablePurchase_ plus the product id, and it is
		// visible through the static manager.
		products.PurchaseNonConsumableProduct("full");
		Assert.True(NonConsumableProductsManager.manager.IsNonConsumableProductPurchased("full"));
		Assert.Equal(1, PlayerPrefs.GetInt("NonConsumablePurchase_full"));

		flags.SetFlag("tutorial", true);
		Assert.True(FlagsManager.manager.IsFlagUp("tutorial"));

		var changes = new List<(float, bool)>();
		CasinoCreditsManager.CasinoCreditChange h = (v, up) => changes.Add((v, up));
		// The handler is removed in finally so this static event stays clean for other tests.
		CasinoCreditsManager.onCasinoCreditChanged += h;
		try
		{
			Assert.Equal(250f, CasinoCreditsManager.manager.credits);
			casino.credits = 400f;
			casino.credits = 120f;
		}
		finally { CasinoCreditsManager.onCasinoCreditChanged -= h; }
		// Each assignment raises the event with the new value and whether it went up: 250 → 400 is
		// up and 400 → 120 is down. The saved best stays at 400.
		Assert.Equal(new[] { (400f, true), (120f, false) }, changes);
		Assert.Equal(120f, PlayerPrefs.GetFloat(CasinoCreditsManager.CASINO_CREDITS));
		Assert.Equal(400f, PlayerPrefs.GetFloat(CasinoCreditsManager.CASINO_CREDITS_BEST));

		Assert.True(currency.HasSomeCharges());
		Assert.Equal(15, currency.GetSecondsToNextCharge());
		Assert.Equal("00:15", currency.GetTimeStringToNextCharge());
		// Consuming returns both charges and moves the saved start date forward by 40 s, which
		// keeps the leftover 5 s of progress. The next charge is still 15 s away and the saved
		// date is about 5–6 s old.
		Assert.Equal(2, currency.ConsumeAllCharges());
		Assert.False(currency.HasSomeCharges());
		Assert.Equal("00:15", currency.GetTimeStringToNextCharge());
		Assert.InRange((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString(ChargeKey))).TotalSeconds, 5.0, 6.0);

		Assert.Equal("Platform Name : \nApplication Name : Wall Breaker\nVersion Name : 1.2\nBundle Identifier : com.example.wallbreaker\nAndroid Version Code : 12",
			AppDataContainer.GetStringDescription());
		AssertNoErrors();
	}

	[Fact]
	public void Managers_MadeWhenMissing_OneOfEach_FlagsAndPurchasesFollowTheirRules()
	{
		// Reading the static manager with no instance present creates one named
		// "(AutoInstantiated)". Querying an unknown flag returns false but creates the flag, so
		// DoesFlagExist is true until DeleteFlag.
		FlagsManager flags = FlagsManager.manager;
		Assert.Equal("FlagsManager (AutoInstantiated)", flags.gameObject.name);
		Assert.False(flags.IsFlagUp("seen"));
		Assert.True(flags.DoesFlagExist("seen"));
		flags.DeleteFlag("seen");
		Assert.False(flags.DoesFlagExist("seen"));

		NonConsumableProductsManager products = NonConsumableProductsManager.manager;
		// Buying the same product twice logs one warning, and the product stays purchased.
		products.PurchaseNonConsumableProduct("noads");
		products.PurchaseNonConsumableProduct("noads");
		Assert.Single(EngineHost.Log, e => e.type == LogType.Warning && e.message == "Product noads is already purchased.");

		AppDataContainer app = Placed<AppDataContainer>();
		// A second Setup on the same container, and a Setup on a duplicate container, leave the
		// first values in place: the static fields still hold "First" and 1.
		app.Setup("First", "1", "a.b", 1);
		app.Setup("Again", "2", "c.d", 2);
		GameObject extra = Inactive("Extra");
		// Duplicates of each manager on another object remove themselves within a frame, and the
		// first instances stay as the static managers.
		extra.AddComponent<FlagsManager>();
		extra.AddComponent<NonConsumableProductsManager>();
		var app2 = extra.AddComponent<AppDataContainer>();
		extra.SetActive(true);
		app2.Setup("Second", "3", "e.f", 3);
		EngineHost.RunFrame();

		Assert.Null(extra.GetComponent<FlagsManager>());
		Assert.Null(extra.GetComponent<NonConsumableProductsManager>());
		Assert.Null(extra.GetComponent<AppDataContainer>());
		Assert.Same(flags, FlagsManager.manager);
		Assert.Same(products, NonConsumableProductsManager.manager);
		Assert.Equal("First", AppDataContainer.applicationName);
		Assert.Equal(1, AppDataContainer.androidVersionCode);
	}

	[Fact]
	public void Credits_SavedValueBeatsInit_NeverBelowZero_BestKept()
	{
		// A saved 80 wins over initCredits and also seeds the best value.
		PlayerPrefs.SetFloat(CasinoCreditsManager.CASINO_CREDITS, 80f);
		CasinoCreditsManager casino = CasinoCreditsManager.manager;
		Assert.Equal(80f, casino.credits);
		Assert.Equal(80f, casino.credits_Best);
		// Subtracting 200 from 80 clamps the credits at 0 and leaves the best untouched.
		casino.credits -= 200f;
		Assert.Equal(0f, casino.credits);
		Assert.Equal(80f, casino.credits_Best);
	}

	[Fact]
	public void Currency_BadOrFutureDates_AndStartCharging()
	{
		// An unparsable saved date counts as a fresh start: there are no charges, the full 90 s
		// (01:30) remains to wait, and a parsable date is written back.
		PlayerPrefs.SetString(ChargeKey, "not a date");
		RealTimeReloadableCurrency currency = Placed<RealTimeReloadableCurrency>(c => c.reloadingTimeInSeconds = 90);
		Assert.False(currency.HasSomeCharges());
		Assert.Equal(0, currency.ConsumeAllCharges());
		Assert.Equal("01:30", currency.GetTimeStringToNextCharge());
		Assert.True(DateTime.TryParse(PlayerPrefs.GetString(ChargeKey), out _));

		// StartCharging keeps a start date that lies in the future. With a past start date, it
		// restarts charging from now, so no charges remain.
		DateTime future = DateTime.Now.AddMinutes(5);
		currency.startChargingDate = future;
		currency.StartCharging();
		Assert.Equal(future, currency.startChargingDate);
		Assert.False(currency.HasSomeCharges());

		currency.startChargingDate = DateTime.Now.AddMinutes(-5);
		Assert.True(currency.HasSomeCharges());
		currency.StartCharging();
		Assert.False(currency.HasSomeCharges());
		AssertNoErrors();
	}

	[Fact]
	public void RealtimeCountDown_LogsTimeSinceTheSavedDateAndSavesNow()
	{
		// A date saved two hours back makes the logged interval start with "02:00:0" (under ten
		// seconds of drift), and the key is then rewritten with the current time.
		PlayerPrefs.SetString("TestLastDate", DateTime.Now.AddHours(-2).ToString());
		Placed<RealtimeCountDown>();
		EngineHost.RunFrame();
		Assert.Contains(EngineHost.Log, e => e.message.StartsWith("Since last date : 02:00:0"));
		Assert.InRange((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("TestLastDate"))).TotalSeconds, 0.0, 2.0);
	}
}
