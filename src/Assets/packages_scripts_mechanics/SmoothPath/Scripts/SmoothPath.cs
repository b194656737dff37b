/*
 * Abstract base for paths that map path values to local positions, rotations and direction
 * vectors, and place elements along them by transform or by rigidbody. Each overload without an
 * offset forwards to its abstract counterpart with an offset of 0. Elements expose their
 * transform, rigidbody and path position through IElementOnPath. pathLength is serialized, and
 * only subclasses can set it.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SmoothPath : MonoBehaviour_CustomBase {
	
	public Color gizmoWireColor = Color.white;
	
	[SerializeField]
	private float _pathLength;
	public float pathLength
	{
		get
		{
			return _pathLength;
		}
		protected set
		{
			_pathLength = value;
		}
	}

	public virtual void OnEnable()
	{
	}

    public abstract List<Vector3> GetLocalPositionsForValues(float[] values);
    public abstract List<Quaternion> GetLocalRotationsForValues(float[] values);

    public void ApplyPathToTransformForValues<T>(List<T> elements) where T : IElementOnPath
    {
        ApplyPathToTransformForValues<T>(elements, 0f);
    }
    public abstract void ApplyPathToTransformForValues<T>(List<T> elements, float offset) where T : IElementOnPath;

    public void ApplyPathToRigidbodiesForValues<T>(List<T> elements) where T : IElementOnPath
    {
        ApplyPathToRigidbodiesForValues<T>(elements, 0f);
    }
    public abstract void ApplyPathToRigidbodiesForValues<T>(List<T> elements, float offset) where T : IElementOnPath;

    public abstract Vector3 GetPositiveDirectionVector(float floatValue);
    public abstract Vector3 GetPositiveDirectionVector<T>(T element, float offset) where T : IElementOnPath;

    public interface IElementOnPath
    {
        Transform GetTransform();
        Rigidbody GetRigidbody();
        float GetPathPosition();
    }
}
