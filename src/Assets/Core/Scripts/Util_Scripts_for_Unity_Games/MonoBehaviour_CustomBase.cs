using UnityEngine;

// Base of the project's scripts: gives the object's own components, looked up once and kept.
// Properties (no Awake here), so subclasses keep their own Awake and can use them from anywhere.
public class MonoBehaviour_CustomBase : MonoBehaviour
{
	private Transform __transform;
	public Transform _transform
	{
		get
		{
			if (__transform == null)
			{
				__transform = this.transform;
			}
			return __transform;
		}
	}

	private Rigidbody __rigidbody;
	public Rigidbody _rigidbody
	{
		get
		{
			if (__rigidbody == null)
			{
				__rigidbody = GetComponent<Rigidbody>();
			}
			return __rigidbody;
		}
	}

	private ParticleSystem __particleSystem;
	public ParticleSystem _particleSystem
	{
		get
		{
			if (__particleSystem == null)
			{
				__particleSystem = GetComponent<ParticleSystem>();
			}
			return __particleSystem;
		}
	}
}
