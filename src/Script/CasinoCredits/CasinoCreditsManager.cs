/*
 * Keeps a persistent casino credit balance and the best balance ever reached in PlayerPrefs,
 * behind a self-creating singleton that survives scene loads. Writing credits clamps the value at
 * zero, raises the best value when it is exceeded, and notifies listeners through a static event.
 * ChipConfiguration only holds per-chip display data.
 */
using UnityEngine;
using System;

public class CasinoCreditsManager : MonoBehaviour_CustomBase {

	public 			int 	initCredits 	= 100;





	#region Chips configuration
	[Serializable]
	public class ChipConfiguration {
		public float				value;
		public string				spriteName;
		public Material				material;
		public Vector2				offsetUVs;
		public Vector2				sizeUVs;
		
		/// <summary>
		/// Chains to the full constructor with a zero UV offset and a zero UV size.
		/// </summary>
		public ChipConfiguration(float chipValue = 1f, string chipSpriteName = "", Material chipMaterial = null) : this(chipValue, Vector2.zero, Vector2.zero, chipSpriteName, chipMaterial) {
		}

		public ChipConfiguration(float chipValue, Vector2 chipOffsetUVs, Vector2 chipSizeUVs, string chipSpriteName = "", Material chipMaterial = null) {
			value				= chipValue;
			offsetUVs			= chipOffsetUVs;
			sizeUVs				= chipSizeUVs;
			
			spriteName			= chipSpriteName;
			material 			= chipMaterial;
		}
	}
	#endregion





	protected static CasinoCreditsManager	_manager = null;
	public static CasinoCreditsManager manager {
		get {
			// AddComponent runs Awake at once, and Awake stores the new component in _manager, so
			// the return below sees it.
			if (_manager == null) {
				GameObject go = new GameObject ("CasinoCreditsManager (AutoInstantiated)");
				go.AddComponent<CasinoCreditsManager>();
			}
			return _manager; 
		} protected set {
			_manager = value;
		}
	}





	#region Monobehaviour functions
	protected void Awake ()
	{
		// A second instance removes only its component and leaves its GameObject in place.
		if(!_manager)
		{
			manager = this;
			DontDestroyOnLoad(this.gameObject);
		} else
		{
			Destroy (this);
			return;
		}
	}
	#endregion






	public delegate void CasinoCreditChange(float newCreditValue, bool isGreater);
	public static event CasinoCreditChange onCasinoCreditChanged;

	public const string CASINO_CREDITS 		= "CASINO_CREDITS";
	public const string CASINO_CREDITS_BEST = "CASINO_CREDITS_BEST";

	[ContextMenu("Reset CasinoCredits PlayerPrefs")]
	private void ResetCasinoCreditsPlayerPrefs() {
		PlayerPrefs.DeleteKey(CASINO_CREDITS);
	}
	
	public float 		credits {
		get {
			// A missing key is seeded with initCredits, so the first read returns 100 by default.
			if(!PlayerPrefs.HasKey(CASINO_CREDITS)) {
				PlayerPrefs.SetFloat(CASINO_CREDITS, initCredits);
			}
			return PlayerPrefs.GetFloat(CASINO_CREDITS);
		} set {
			// The old stored value is read before writing. Setting -20 when the balance is 50
			// stores 0 and raises the event with (0, false).
			bool isGreater = credits < value;

			PlayerPrefs.SetFloat(CASINO_CREDITS, Mathf.Max (value, 0f));
			credits_Best = credits;

			if(onCasinoCreditChanged != null)
			{
				onCasinoCreditChanged(credits, isGreater);
			}
		}
	}
	
	public float		credits_Best {
		get {
			if(!PlayerPrefs.HasKey(CASINO_CREDITS_BEST)) {
				PlayerPrefs.SetFloat(CASINO_CREDITS_BEST, credits);
			}
			return PlayerPrefs.GetFloat(CASINO_CREDITS_BEST);
		} private set {
			// The best value never goes down: with a best of 200, storing 150 keeps 200.
			PlayerPrefs.SetFloat(CASINO_CREDITS_BEST, Mathf.Max (value, credits_Best));
		}
	}
}
