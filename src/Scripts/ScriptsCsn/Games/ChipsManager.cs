/*
 * Registers the first ChipsManager as a static singleton and removes any later duplicate
 * component.
 */
using UnityEngine;

public class ChipsManager : MonoBehaviour_CustomBase {

	public static ChipsManager manager { get { return _manager; }  private set { _manager = value; } }
	private static ChipsManager _manager;
	

	protected virtual void Awake() {
		
		if(manager == null) {
			manager = this;
		} else {
			Debug.LogError("More than one ChipsManager, destroying this one.");
			// Only this component is removed; its GameObject stays.
			Destroy(this);
			return;
		}
		
	}
}
