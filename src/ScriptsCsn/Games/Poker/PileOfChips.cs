using UnityEngine;
using System.Collections.Generic;

public class PileOfChips : MonoBehaviour_CustomBase {
	
	public string chipPoolCode = string.Empty;
	public float chipHeight = 0.115f;
	public float angleVariation = 30f;
	
    protected List<GameObject> chipsInPile = new List<GameObject>();




	/// <summary>
	/// Creates the chips composition representing the pile, prioritizing chips with smallest values.
	/// La methode créer la composition des jetons que compose la pile, en privilegiant les jetons au valeur le plus faible.
	/// </summary>
	/// <returns>The pile chips composition.</returns>
	/// <param name="valueOfChipsPile">Value of chips pile : La valeur de la pile.</param>
	/// <param name="chipConfigurations">Chip configurations : les configurations pouvant composer la pile.</param>
	/// <param name="minChipsNumber">Minimum number of chips in the pile : le nombre minimum de jetons composant la pile (semi forcé : la méthode privilegera les petits jetons pour atteindre ce minimum, sans dépasser la valeur de la pile, il se peut cependant qu'il ne soit pas atteint).</param>
	public static List<CasinoCreditsManager.ChipConfiguration> CreatePileComposition(float valueOfChipsPile, List<CasinoCreditsManager.ChipConfiguration> chipConfigurations, int minChipsNumber = -1) {
		
		if(chipConfigurations == null) {
			Debug.LogError("chipConfigurations is null");
			return null;
		}
		if(chipConfigurations.Count <= 0) {
			Debug.LogError("chipConfigurations is empty");
			return null;
		}
		
		// Sorts the caller's list in place, ascending by value, so index 0 is always the smallest
		// chip and the greedy passes below can walk from the largest down.
		chipConfigurations.Sort(delegate(CasinoCreditsManager.ChipConfiguration x, CasinoCreditsManager.ChipConfiguration y) { return x.value<y.value?-1:x.value>y.value?1:0; });
		

		//we first calculate the amount of chips of each type
		int[] numberOfChipsOfEachType = new int[chipConfigurations.Count];
		
		float rest = valueOfChipsPile;
		int totalNumberOfChips = 0;
		
		// Greedy split, largest chips first. Example with chips 1, 5, 10, 25 and value 37: one 25
		// leaves 12, one 10 leaves 2, no 5, two 1s, so 4 chips in total.
		for(int i=chipConfigurations.Count-1; i>=0; i--) {
			
			numberOfChipsOfEachType[i] = Mathf.FloorToInt(rest / chipConfigurations[i].value);
			rest -= numberOfChipsOfEachType[i] * chipConfigurations[i].value;
			totalNumberOfChips += numberOfChipsOfEachType[i];
			
		}


		// Second pass, run only when the greedy split gives too few chips. Some larger chips are
		// held back so their value falls through to smaller types. minValue tracks the chip count
		// reached so far, starting from the greedy count.
		if(minChipsNumber > 0 && totalNumberOfChips < minChipsNumber) {

			float minValue = totalNumberOfChips;

			rest = valueOfChipsPile;
			totalNumberOfChips = 0;
			
			for(int i=chipConfigurations.Count-1; i>=0; i--) {
				
				// Index 0 has no smaller type to break into, so it always takes whatever value is
				// left.
				if(i > 0 && minValue < minChipsNumber) {
					//we calculte the maximum number for each type of chips

					int numberOfMinValueChipsRequired = Mathf.CeilToInt(minChipsNumber - minValue);//on calcul le nombre de petits jetons nécessaires
					
					// This is the net gain in chips when one chip of this type is paid in the next
					// smaller type instead. For 25 over 10 it is 1.5: one chip becomes 2.5.
					float valueRateBetweenChipTypes = (chipConfigurations[i].value / chipConfigurations[i-1].value) - 1;//on calcul le taux entre la valeur des jetons du type courant par rapport au jetons les plus faible
					
					int maximumChipsOfCurrentType = Mathf.FloorToInt(rest / chipConfigurations[i].value);//on calcul le nombre de jetons maximal necessaire pour le type courant
					// This is how many chips of this type must be held back to gain the missing
					// chips. Example: 3 more chips are needed at a rate of 1.5, so 2 chips are
					// held back.
					int minimumChipsOfCurrentType = Mathf.CeilToInt(numberOfMinValueChipsRequired / valueRateBetweenChipTypes);//on calcul nombre minimal de jetons necesssaire pour le type courant
					numberOfChipsOfEachType[i] = Mathf.Max(maximumChipsOfCurrentType - minimumChipsOfCurrentType, 0);

					// Only chips that were really available to hold back count toward the minimum,
					// so the target may still be missed.
					minValue += Mathf.Min(minimumChipsOfCurrentType,maximumChipsOfCurrentType) * valueRateBetweenChipTypes;

				} else {
					numberOfChipsOfEachType[i] = Mathf.FloorToInt(rest / chipConfigurations[i].value);
				}

				rest -= numberOfChipsOfEachType[i] * chipConfigurations[i].value;
				totalNumberOfChips += numberOfChipsOfEachType[i];
				
			}
			
		}

		// The remainder is non-zero when the value is not a multiple of the smallest chip, or
		// through float rounding. The composition is still returned.
		if(rest > 0) {
			Debug.LogWarning("Le Reste du calcul de la pile de jeton est non nul : " + rest);
		}
		
		//then we create the pile
		List<CasinoCreditsManager.ChipConfiguration> resultPile = new List<CasinoCreditsManager.ChipConfiguration>(totalNumberOfChips);
		// The result is ordered smallest value first, so the smallest chips end up at the bottom
		// of the spawned stack.
		for(int chipTypeIndex=0; chipTypeIndex<numberOfChipsOfEachType.Length; chipTypeIndex++) {
			for(int chipNumberOfThatTypeSpawned=0; chipNumberOfThatTypeSpawned<numberOfChipsOfEachType[chipTypeIndex]; chipNumberOfThatTypeSpawned++) { 
				resultPile.Add(chipConfigurations[chipTypeIndex]);
			}
		}
		
		return resultPile;

	}


	/// <summary>
	/// Determines whether instance has chips has spawned.
	/// </summary>
	/// <returns>true if this instance has chips has spawned; otherwise, false.</returns>
	public bool HasChipsSpawned() {
		return (chipsInPile != null && chipsInPile.Count > 0);
	}


	/// <summary>
	/// Creates the pile of chips depending of the amount of it value and of chip types available.
	/// </summary>
	/// <param name="valueOfChipsPile">Value of chips pile.</param>
	/// <param name="chipConfigurations">Chip configurations.</param>
	/// <param name="minChipsNumber">Minimum number of chips.</param>
	/// <param name="maxChipsNumber">Maximum number of chips that are spawned.</param>
	public void CreatePileOfChips(float valueOfChipsPile, List<CasinoCreditsManager.ChipConfiguration> chipConfigurations, int minChipsNumber = -1, int maxChipsNumber = -1) {
		// Previous chips are released first, so a rebuilt pile never mixes old and new chips.
		DestroyChipsInPile();
		SpawnPileOfChips(CreatePileComposition(valueOfChipsPile, chipConfigurations, minChipsNumber), maxChipsNumber);
	}


	/// <summary>
	/// Spawns the pile of chips depending on the pile composition passed in argument.
	/// </summary>
	/// <param name="pileComposition">Pile composition, set of chips that will make up the pila.</param>
	/// <param name="maxChipsNumber">Maximum number of chips that are spawned.</param>
	public void SpawnPileOfChips(List<CasinoCreditsManager.ChipConfiguration> pileComposition, int maxChipsNumber = -1) {
		// A null composition, which CreatePileComposition returns for null or empty
		// configurations, spawns nothing.
		if(pileComposition == null) {
			return;
		}
		//Spawn dynamically the pile of chips depending on the list generated
		for(int chipIndex=0; chipIndex < pileComposition.Count  &&  (maxChipsNumber == -1 || chipIndex < maxChipsNumber) ; chipIndex++) {
			// The position passed rises by chipHeight per chip; with the default 0.115, chip 4
			// sits at 0.46. Each chip gets a random yaw between 0 and angleVariation degrees.
			GameObject newPiece = GameObjectPoolManager.manager.CreateNewInstanceOf(chipPoolCode, Vector3.up * chipHeight * chipIndex, Vector3.up * Random.Range(0,angleVariation), _transform);
			Renderer rendererComponent = newPiece.GetComponentInChildren<Renderer>();
			if(rendererComponent != null) {
				// sharedMaterial swaps the material reference without creating a per-renderer
				// material instance.
				rendererComponent.sharedMaterial = pileComposition[chipIndex].material;
			}
			chipsInPile.Add(newPiece);
		}
	}


	/// <summary>
	/// Destroys the chips in pile.
	/// </summary>
	public void DestroyChipsInPile() {
		
		if(chipsInPile == null) {
			chipsInPile = new List<GameObject>();
		}
		
		//Destroy the current chips to prepare for the new amount of chips
		for(int chipPoolIndex=chipsInPile.Count-1; chipPoolIndex>=0; chipPoolIndex--) {
			// Chips go back to the pool when a pool manager exists. Otherwise they are destroyed
			// outright.
			if(GameObjectPoolManager.manager != null) {
				GameObjectPoolManager.manager.DestroyGameObject(chipsInPile[chipPoolIndex]);
			} else {
				Destroy(chipsInPile[chipPoolIndex]);
			}
		}
		chipsInPile.Clear();

	}


	/// <summary>
	/// Animates the scale of pile of chips.
	/// </summary>
	/// <param name="scaleTo">Scale the pile will goes to.</param>
	/// <param name="instant">If set to <c>true</c> the change will be instantaneous, else, it will be animated.</param>
	public void AnimeScale(Vector3 scaleTo, bool instant = false) {
		// An existing PermaLerpTo is reused, so repeated calls never stack several of them.
		PermaLerpTo permaLerpToComponent = GetComponent<PermaLerpTo>();
		if(permaLerpToComponent == null) {
			permaLerpToComponent = gameObject.AddComponent<PermaLerpTo>();
		}
		
		permaLerpToComponent.lerpLocalScale = true;
		permaLerpToComponent.lerpLocalScaleTo = scaleTo;
		
		if(instant) {
			// Setting the scale directly leaves the lerp already at its target, which makes the
			// change immediate.
			_transform.localScale = scaleTo;
		}
	}


}
