using UnityEngine;

/// <summary>
/// Custom emission shape for a particle system: coord1.constant1 is the scale of the shape.
/// A particle system's shape follows its transform's scale, so the scale is applied to shapeTransform
/// (this transform if left empty) every frame.
/// </summary>
public class ParticleCustomSystem : MonoBehaviour_CustomBase
{
	[System.Serializable]
	public class Coordinate
	{
		public	float	constant1	=	1f;
	}

	public	Coordinate	coord1			=	new Coordinate();
	public	Transform	shapeTransform;

	protected	void	LateUpdate()
	{
		Transform	t	=	shapeTransform != null ? shapeTransform : _transform;
		Vector3		shapeScale	=	Vector3.one * coord1.constant1;
		if (t.localScale != shapeScale)
		{
			t.localScale	=	shapeScale;
		}
	}
}
