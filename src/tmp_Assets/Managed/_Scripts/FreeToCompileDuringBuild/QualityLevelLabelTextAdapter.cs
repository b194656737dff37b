/*
 * Shows the current quality level index in an NGUI label after a fixed or localized prefix. It
 * follows a sibling CyclicQualitySelection's changes and also sets the label once at Start.
 */
using UnityEngine;

public class QualityLevelLabelTextAdapter : MonoBehaviour
{
	public UILabel labelToChange;
	public bool useLocalization = true;

	public string stringUsed = "QUALITY";

	protected void Start()
	{
		CyclicQualitySelection cyclicQualitySelection = GetComponent<CyclicQualitySelection>();
		if(cyclicQualitySelection != null){
			cyclicQualitySelection.onQualityLevelChange += OnQualityLevelChange;
		}
		OnQualityLevelChange(QualitySettings.GetQualityLevel());
	}

	protected void OnQualityLevelChange(int newQualityLevel)
	{
		if(labelToChange != null)
		{
			if(useLocalization)
			{
				labelToChange.text = Localization.Get(stringUsed) + newQualityLevel.ToString();
			}
			else
			{
				// The index is appended with no separator, so "QUALITY" and level 2 give
				// "QUALITY2".
				labelToChange.text = stringUsed + newQualityLevel.ToString();
			}
		}

	}


}
