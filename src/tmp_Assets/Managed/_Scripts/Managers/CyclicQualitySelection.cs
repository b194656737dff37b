/*
 * Advances the active quality level to the next entry in QualitySettings, wrapping after the last,
 * and passes the new index to subscribers.
 */
using UnityEngine;

public class CyclicQualitySelection : MonoBehaviour_CustomBase
{
	public event System.Action<int> onQualityLevelChange;

	public bool debugLog = false;

	public bool applyExpensiveChanges = true;

	public void ChangeQualityToNext()
	{
		if(QualitySettings.names.Length > 0)
		{
			int currentQualityLevel = QualitySettings.GetQualityLevel();
			if(currentQualityLevel >= 0)
			{
				// With 6 levels and level 5 active, (5+1) % 6 selects 0.
				int newQualityLevel = (currentQualityLevel + 1) % QualitySettings.names.Length;
				QualitySettings.SetQualityLevel(newQualityLevel, applyExpensiveChanges);
				if(onQualityLevelChange != null)
				{
					onQualityLevelChange(newQualityLevel);
				}

				if(debugLog)
				{
					Debug.Log("New QualitySetting index : " + newQualityLevel);


					for (int i = 0; i < QualitySettings.names.Length; i++) {
						Debug.Log("QualitySetting " + i + " : " + QualitySettings.names[i]);
					}

				}


			}
		}
	}

}
