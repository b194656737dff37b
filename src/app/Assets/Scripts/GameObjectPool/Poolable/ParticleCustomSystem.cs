using UnityEngine;

/// <summary>
/// Custom emission shape for a particle system: coord1.constant1 is the scale of the shape.
/// A particle system's shape follows its transform's scale, so the scale is applied to this transform every frame.
/// </summary>
public class ParticleCustomSystem : MonoBehaviour_CustomBase
{
	[System.Serializable]
	public class Coordinate
	{
		public	float	constant1	=	1f;
	}

	public	Coordinate	coord1			=	new Coordinate();

	protected	void	LateUpdate()
	{
		Vector3		shapeScale	=	Vector3.one * coord1.constant1;
		if (_transform.localScale != shapeScale)
		{
			_transform.localScale	=	shapeScale;
		}
	}
}
