/*
 * While enabled, hooks a tick callback into UpdateEventDispatcher that offsets every vertex of a
 * cached original mesh along waveVector by a sine of time and of the vertex's original x. The
 * result is written to the filter's instance mesh. Rebuilding from the original each tick keeps
 * the offsets from piling up.
 */
using UnityEngine;

public class WaveAnimationOnMeshVertices : MonoBehaviour_CustomBase
{
	public MeshFilter filter;
	public Vector3 waveVector;
	public float waveTimeFrequency = 1f;
	public float waveSpaceFrequency = 0.2f;
	
	public bool recalculateNormals = true;
	
	protected Mesh originalMesh;
	
	public void ResetCachedOriginalMesh()
	{
		originalMesh = null;
	}
	
	protected void OnEnable()
	{
		if(filter != null)
		{
			if(originalMesh == null)
			{
				originalMesh = filter.sharedMesh;
			}
			
			// Registration happens only when a filter is set, but OnDisable always unregisters.
			UpdateEventDispatcher.AddUpdateDelegate(WaveAnimationUpdate);
		}
	}
	
	protected void OnDisable()
	{
		UpdateEventDispatcher.RemoveUpdateDelegate(WaveAnimationUpdate);
	}
	
	protected void WaveAnimationUpdate()
	{		
		if(originalMesh == null)
		{
			originalMesh = filter.sharedMesh;
		}
		
		Vector3[] vertices = originalMesh.vertices;
		
		for(int i=0 ; i<vertices.Length ; i++)
		{
			Vector3 v = vertices[i];
			
			vertices[i] = v + waveVector*SpaceTimeFunction(v, Time.time);
		}
		
		// Reading MeshFilter.mesh gives this filter its own mesh instance, so the shared asset
		// read above stays unchanged.
		filter.mesh.vertices = vertices;
		
		if(recalculateNormals)
		{
			filter.mesh.RecalculateNormals();
		}
	}
	
	protected float SpaceTimeFunction(Vector3 verticeOriginalPosition, float time)
	{
		// The phase lags by x*waveSpaceFrequency: with 0.2, a vertex at x=5 trails one at x=0 by
		// one radian, so the wave travels toward +x.
		return Mathf.Sin(time*waveTimeFrequency-verticeOriginalPosition.x*waveSpaceFrequency);
	}
}
