/*
 * Declares a contract for elements reporting whether they can disappear and whether they have.
 */
using UnityEngine;

public interface IGlobalBrickGameElement
{
	bool CanDisappear();
	bool HasDisappeared();
}
