/*
 * Abstract base for a GUI card bound to a CardLogic that moves the card between two local
 * positions through a PermaLerpTo and leaves reveal, hide and highlight states to subclasses. Each
 * move sets the lerp target on permaLerpTo. The animated forms first snap the card to the start
 * position. The Instant forms put the card and the target at the same spot, so the card is placed
 * at once.
 */
using UnityEngine;

public abstract class AnimatedGuiCard : MonoBehaviour_CustomBase
{
	/// <summary>
	/// Readable by anyone, but assignable only by this class and its subclasses.
	/// </summary>
	public CardLogic cardLogic
	{
		get;
		protected set;
	}

	public Vector3 positionFrom;
	public Vector3 positionTo;
	public PermaLerpTo permaLerpTo = null;

	//_____________________________________________________
	public void MoveFromGame()
	{
		if (permaLerpTo != null)
		{
			// Snapping to positionTo first makes the move toward positionFrom start from the same
			// spot every time, wherever the card was before.
			permaLerpTo._transform.localPosition = positionTo;

			permaLerpTo.lerpLocalPosition = true;

			permaLerpTo.lerpLocalPositionTo = positionFrom;
		}
	}

	//_____________________________________________________
	public void InstantMoveFromGame()
	{
		if (permaLerpTo != null)
		{
			permaLerpTo.lerpLocalPosition = true;

			permaLerpTo.lerpLocalPositionTo = positionFrom;
			// Position and target match, so the card sits at positionFrom right away.
			permaLerpTo._transform.localPosition = positionFrom;
		}
	}

	//_____________________________________________________
	public void MoveToGame()
	{
		if (permaLerpTo != null)
		{
			// Mirror of MoveFromGame: the card starts at positionFrom and positionTo becomes the
			// target.
			permaLerpTo._transform.localPosition = positionFrom;

			permaLerpTo.lerpLocalPosition = true;

			permaLerpTo.lerpLocalPositionTo = positionTo;
		}
	}

	//_____________________________________________________
	public void InstantMoveToGame()
	{
		if (permaLerpTo != null)
		{
			permaLerpTo.lerpLocalPosition = true;

			permaLerpTo.lerpLocalPositionTo = positionTo;
			permaLerpTo._transform.localPosition = positionTo;
		}
	}

	//_____________________________________________________
	public abstract void SetCardLogic(CardLogic newCardLogic, bool revealed = false);

	//_____________________________________________________
	public abstract void Reveal();

	//_____________________________________________________
	public abstract void InstantReveal();

	//_____________________________________________________
	public abstract void Hide();

	//_____________________________________________________
	public abstract void Highlight();

	//_____________________________________________________
	public abstract void InstantHighlight();

	//_____________________________________________________
	public abstract void Downlight();

	//_____________________________________________________
	public abstract void InstantDownlight();

	//_____________________________________________________
	public abstract void Normallight();

	//_____________________________________________________
	public abstract void InstantNormallight();
}
