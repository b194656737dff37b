/*
 * Shows a playing card through a SpriteRenderer, using either the face sprite for its CardLogic or
 * a back sprite. The CardLogic-to-Sprite table is static, so it is built once from the sprite
 * lists of the first instance that gets SetCardLogic, and all instances share it. Reveal turns the
 * card with a first rotation tween. Reveal_Part2, when called, swaps in the face sprite and plays
 * a second rotation of the same length. Downlight and Normallight tween color and scale toward
 * their targets, and the Instant variants set the end values directly.
 */
using UnityEngine;
using System.Collections.Generic;



public class CardSprite : AnimatedGuiCard {


	public SpriteRenderer spriteRenderer;
	public Sprite backSprite;
	/// <summary>
	/// Each suit list is indexed by position in System.Enum.GetValues order, which sorts by
	/// underlying value. The JOKER slot is skipped but still uses up an index.
	/// </summary>
	public List<Sprite> sprites_CARREAU;
	public List<Sprite> sprites_TREFLE;
	public List<Sprite> sprites_COEUR;
	public List<Sprite> sprites_PIQUE;
	
	/// <summary>
	/// Once this is true, the sprite lists of later instances are never read.
	/// </summary>
	protected static bool spritesInitialized = false;
	
	
	public TweenRotation tweenRotation_part1;
	public TweenRotation tweenRotation_part2;



	public TweenColor tweenColor;
	public Color normalColor = Color.white;
	public Color downColor = Color.grey;
	
	public TweenScale tweenScale;
	public Vector3 normalScale = Vector3.one;
	public Vector3 downScale = Vector3.one * .75f;

	/// <summary>
	/// A lookup succeeds only if the card's CardLogic equals a key built here under the
	/// dictionary's default comparer.
	/// </summary>
	protected static Dictionary<CardLogic, Sprite> cardSprites = null;


	public override void SetCardLogic (CardLogic newCardLogic, bool revealed = false) {
		this.cardLogic = newCardLogic;
		
		// This must run before SetRevealState, which reads cardSprites without checking it for
		// null.
		InitializeSpriteDictionnaryIfNecessary(this);
		
		SetRevealState(revealed);
	}
	public void SetRevealState(bool revealed) {
		// The renderer is looked up lazily. If the object has none, the reveal state changes
		// nothing.
		if(spriteRenderer == null) {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		if(spriteRenderer != null) {
			if(revealed) {
				Sprite s;
				if(cardSprites.TryGetValue(cardLogic, out s)) {
					spriteRenderer.sprite = s;
				}
				else {
					// When the key is missing, the renderer keeps whatever sprite it showed
					// before.
					Debug.LogWarning("Can't find card sprite for : "+cardLogic.ToString());
				}
				
			}
			else {
				spriteRenderer.sprite = backSprite;
			}
		}
	}
	protected static void InitializeSpriteDictionnaryIfNecessary(CardSprite instance) {
		if(spritesInitialized == false) {
			// The capacity is sized for 4 suits of 13 cards each.
			cardSprites = new Dictionary<CardLogic, Sprite>(4*13);
			
			int i = 0;
			foreach(CardLogic.CardValue cardValue in System.Enum.GetValues(typeof(CardLogic.CardValue))) {
				// A short list ends the suit early. With 10 sprites, only the first 10 enum values
				// are considered and later values get no entry.
				if(i < instance.sprites_CARREAU.Count) {
					// Because i still increments on JOKER, if JOKER is the third value, list
					// element 2 is never used.
					if(cardValue != CardLogic.CardValue.JOKER) {
						cardSprites.Add(new CardLogic(CardLogic.CardColor.CARREAU, cardValue),
						                instance.sprites_CARREAU[i]);
					}
				}
				else {
					break;
				}
				i++;
			}
			
			i = 0;
			foreach(CardLogic.CardValue cardValue in System.Enum.GetValues(typeof(CardLogic.CardValue))) {
				if(i < instance.sprites_TREFLE.Count) {
					if(cardValue != CardLogic.CardValue.JOKER) {
						cardSprites.Add(new CardLogic(CardLogic.CardColor.TREFLE, cardValue),
						                instance.sprites_TREFLE[i]);
					}
				}
				else {
					break;
				}
				i++;
			}
			
			i = 0;
			foreach(CardLogic.CardValue cardValue in System.Enum.GetValues(typeof(CardLogic.CardValue))) {
				if(i < instance.sprites_COEUR.Count) {
					if(cardValue != CardLogic.CardValue.JOKER) {
						cardSprites.Add(new CardLogic(CardLogic.CardColor.COEUR, cardValue),
						                instance.sprites_COEUR[i]);
					}
				}
				else {
					break;
				}
				i++;
			}
			
			i = 0;
			foreach(CardLogic.CardValue cardValue in System.Enum.GetValues(typeof(CardLogic.CardValue))) {
				if(i < instance.sprites_PIQUE.Count) {
					if(cardValue != CardLogic.CardValue.JOKER) {
						cardSprites.Add(new CardLogic(CardLogic.CardColor.PIQUE, cardValue),
						                instance.sprites_PIQUE[i]);
					}
				}
				else {
					break;
				}
				i++;
			}
			
			// The flag is set only after all four suits are mapped.
			spritesInitialized = true;
		}
	}




	public override void Reveal() {
		// Reveal uses no delay and a 1-second total, split evenly between the two rotation halves.
		Reveal_Part1(0, 1);
	}
	public void Reveal_Part1(float delay, float duration) {
		if(tweenRotation_part1 != null) {
			// Part 1 gets half the total, so 1 second becomes 0.5 seconds.
			tweenRotation_part1.duration = duration * .5f;
			tweenRotation_part1.delay = delay;
			tweenRotation_part1.enabled = true;
			tweenRotation_part1.ResetToBeginning();
			tweenRotation_part1.PlayForward();
		}
	}


	public void Reveal_Part2() {
		SetRevealState(true);
		if(tweenRotation_part2 != null && tweenRotation_part1 != null) {
			// Part 2 copies part 1's duration and starts at once, so both halves match. Part 2 is
			// skipped entirely when part 1 is absent.
			tweenRotation_part2.duration = tweenRotation_part1.duration;
			tweenRotation_part2.delay = 0f;
			tweenRotation_part2.enabled = true;
			tweenRotation_part2.ResetToBeginning();
			tweenRotation_part2.PlayForward();
		}
	}

	public override void InstantReveal() {
		SetRevealState(true);
		if(tweenRotation_part1 != null) {
			tweenRotation_part1.enabled = false;
		}
		if(tweenRotation_part2 != null) {
			tweenRotation_part2.enabled = false;
			// Snapping to part 2's end angle leaves the card fully turned face-up.
			_transform.localEulerAngles = tweenRotation_part2.to;
		}
	}
	
	public override void Hide() {
		SetRevealState(false);
		if(tweenRotation_part1 != null) {
			tweenRotation_part1.enabled = false;
			// Resetting to part 1's start angle puts the card back where a new Reveal begins.
			_transform.localEulerAngles = tweenRotation_part1.from;
		}
		if(tweenRotation_part2 != null) {
			tweenRotation_part2.enabled = false;
		}
	}
	
	
	
	/// <summary>
	/// Highlighting has no visual effect on this card type.
	/// </summary>
	public override void Highlight() {}
	public override void InstantHighlight() {}
	
	public override void Downlight() {
		float delay = 0f;
		float duration = 1f;
		
		if(tweenColor == null) {
			// A missing tween is added on first use and reused on later calls.
			tweenColor = gameObject.AddComponent<TweenColor>();
		}
		if(tweenColor != null) {
			tweenColor.duration = duration;
			tweenColor.delay = delay;
			// Starting from the current color lets an interrupted fade continue from where it
			// stopped instead of jumping.
			tweenColor.from = spriteRenderer.color;
			tweenColor.to = downColor;
			tweenColor.enabled = true;
			tweenColor.ResetToBeginning();
			tweenColor.PlayForward();
		}
		
		
		if(tweenScale == null) {
			tweenScale = gameObject.AddComponent<TweenScale>();
		}
		if(tweenScale != null) {
			tweenScale.duration = duration;
			tweenScale.delay = delay;
			// Starting from the current scale likewise avoids a jump.
			tweenScale.from = _transform.localScale;
			tweenScale.to = downScale;
			tweenScale.enabled = true;
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
	}
	
	public override void InstantDownlight() {
		if(tweenColor == null) {
			tweenColor = gameObject.AddComponent<TweenColor>();
		}
		if(tweenColor != null) {
			// Disabling the tween before setting the value keeps a running fade from overwriting
			// it.
			tweenColor.enabled = false;
			spriteRenderer.color = downColor;
		}
		
		if(tweenScale == null) {
			tweenScale = gameObject.AddComponent<TweenScale>();
		}
		if(tweenScale != null) {
			tweenScale.enabled = false;
			_transform.localScale = downScale;
		}
	}
	
	/// <summary>
	/// This mirrors Downlight, but targets normalColor and normalScale.
	/// </summary>
	public override void Normallight() {
		float delay = 0f;
		float duration = 1f;
		
		if(tweenColor == null) {
			tweenColor = gameObject.AddComponent<TweenColor>();
		}
		if(tweenColor != null) {
			tweenColor.duration = duration;
			tweenColor.delay = delay;
			tweenColor.from = spriteRenderer.color;
			tweenColor.to = normalColor;
			tweenColor.enabled = true;
			tweenColor.ResetToBeginning();
			tweenColor.PlayForward();
		}
		
		
		if(tweenScale == null) {
			tweenScale = gameObject.AddComponent<TweenScale>();
		}
		if(tweenScale != null) {
			tweenScale.duration = duration;
			tweenScale.delay = delay;
			tweenScale.from = _transform.localScale;
			tweenScale.to = normalScale;
			tweenScale.enabled = true;
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
	}
	
	/// <summary>
	/// This mirrors InstantDownlight, snapping to the normal color and scale.
	/// </summary>
	public override void InstantNormallight() {
		if(tweenColor == null) {
			tweenColor = gameObject.AddComponent<TweenColor>();
		}
		if(tweenColor != null) {
			tweenColor.enabled = false;
			spriteRenderer.color = normalColor;
		}
		
		if(tweenScale == null) {
			tweenScale = gameObject.AddComponent<TweenScale>();
		}
		if(tweenScale != null) {
			tweenScale.enabled = false;
			_transform.localScale = normalScale;
		}
	}
	

}
