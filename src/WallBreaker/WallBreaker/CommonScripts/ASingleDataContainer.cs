/*
 * Abstract component base holding a single public value of type T.
 */
using UnityEngine;

public abstract class ASingleDataContainer<T> : MonoBehaviour_CustomBase
{
	public T data = default(T);
}
