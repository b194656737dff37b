/*
 * Rebuilds the sibling disk and border meshes every frame, in edit mode too, using their current
 * radius.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicDiskWithBorderMesh_RunInEditor : MonoBehaviour_CustomBase
{
	protected DynamicDiskWithBorderMesh component;

	public void Start()
	{
		component = GetComponent<DynamicDiskWithBorderMesh>();
	}

	public void Update()
	{
		if(component != null)
		{
			component.SetDiskSize(component.diskMeshRadiusUsed);
		}
	}
}
