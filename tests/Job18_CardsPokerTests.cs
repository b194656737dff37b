/*
 * Checks poker hand evaluation over seven cards and three card views that show a card's face or
 * back and animate it. Short strings such as "Qs" become cards through index-aligned lookup
 * tables. Hands are ranked, and compared in both orders to check that the sign agrees. The view
 * tests drive reveal, dimming and movement over fixed frames, then read rotation, scale, colour,
 * UVs and materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using V = CardLogic.CardValue;

public class Job18_CardsPokerTests : EngineTest
{
	/// <summary>
	/// Each letter's position lines up with the same position in Values or Colors, so "Qs" is rank
	/// index 10 and suit index 3.
	/// </summary>
	const string Ranks = "23456789TJQKA", Suits = "cdhs";
	static readonly V[] Values = { V.DEUX, V.TROIS, V.QUATRE, V.CINQ, V.SIX, V.SEPT, V.HUIT, V.NEUF, V.DIX, V.VALET, V.DAME, V.ROI, V.AS };
	static readonly CardLogic.CardColor[] Colors = { CardLogic.CardColor.TREFLE, CardLogic.CardColor.CARREAU, CardLogic.CardColor.COEUR, CardLogic.CardColor.PIQUE };

	static CardLogic Card(string s) => new CardLogic(Colors[Suits.IndexOf(s[1])], Values[Ranks.IndexOf(s[0])]);
	/// <summary>
	/// The inverse of Card, used to print the chosen five cards in the order the hand keeps them.
	/// </summary>
	static string Name(CardLogic c) => "" + Ranks[Array.IndexOf(Values, c.value)] + Suits[Array.IndexOf(Colors, c.color)];
	/// <summary>
	/// Cards are separated by single spaces; five or seven are passed here.
	/// </summary>
	static PokerHandLogic Hand(string cards) => new PokerHandLogic(cards.Split(' ').Select(Card).ToList());

	/// <summary>
	/// Each row gives seven cards, the expected hand type and the best five in handCards order. The
	/// ace counts low and goes last in a 5-high straight, and a straight flush wins over a higher
	/// plain straight in the same cards. With two trips, the higher set makes the three and two of
	/// the lower make the pair. Of three pairs, the top two are kept along with the best remaining
	/// kicker.
	/// </summary>
	[Theory]
	[InlineData("Th Jh Qh Kh Ah 2c 3d", PokerHandLogic.HandValueType.ROYAL_FLUSH, "Ah Kh Qh Jh Th")]
	[InlineData("9d 8d 7d 6d 5d Kc 2h", PokerHandLogic.HandValueType.STRAIGHT_FLUSH, "9d 8d 7d 6d 5d")]
	[InlineData("Ac 2c 3c 4c 5c 9d Kh", PokerHandLogic.HandValueType.STRAIGHT_FLUSH, "5c 4c 3c 2c Ac")]
	[InlineData("Tc 9d 8d 7d 6d 5d 2h", PokerHandLogic.HandValueType.STRAIGHT_FLUSH, "9d 8d 7d 6d 5d")]
	[InlineData("Kh Qh Qs Js Ts 9s 8s", PokerHandLogic.HandValueType.STRAIGHT_FLUSH, "Qs Js Ts 9s 8s")]
	[InlineData("7s 7h 7d 7c Kd 2s 3h", PokerHandLogic.HandValueType.FOUR_OF_A_KIND, "7d 7h 7s 7c Kd")]
	[InlineData("Ks Kh Kd 9c 9d 9s 2h", PokerHandLogic.HandValueType.FULL_HOUSE, "Ks Kh Kd 9c 9d")]
	[InlineData("2h 5h 9h Jh Kh Tc Qd", PokerHandLogic.HandValueType.FLUSH, "Kh Jh 9h 5h 2h")]
	[InlineData("5c 6d 7h 8s 9d 9c 2h", PokerHandLogic.HandValueType.STRAIGHT, "9d 8s 7h 6d 5c")]
	[InlineData("Ad 2c 3h 4s 5d Kc 9h", PokerHandLogic.HandValueType.STRAIGHT, "5d 4s 3h 2c Ad")]
	[InlineData("Qs Qh Qd 2c 7d 9s Kh", PokerHandLogic.HandValueType.THREE_OF_A_KIND, "Qs Qh Qd Kh 9s")]
	[InlineData("Ah Ad Kc Ks 3d 3h 2c", PokerHandLogic.HandValueType.TWO_PAIR, "Ah Ad Kc Ks 3d")]
	[InlineData("Jc Jd 2h 5s 9c Kd Ac", PokerHandLogic.HandValueType.ONE_PAIR, "Jc Jd Ac Kd 9c")]
	[InlineData("2c 4d 6h 8s Tc Qd Ah", PokerHandLogic.HandValueType.HIGH_CARD, "Ah Qd Tc 8s 6h")]
	public void SevenCards_GiveTheBestFiveCardHand(string cards, PokerHandLogic.HandValueType expected, string bestFive)
	{
		PokerHandLogic hand = Hand(cards);
		Assert.Equal(expected, hand.handValue);
		Assert.Equal(bestFive, string.Join(" ", hand.handCards.Select(Name)));
	}

	[Fact]
	public void Compare_OrdersHandTypesFromStraightFlushToHighCard()
	{
		string[] ladder = { "Th Jh Qh Kh Ah", "9d 8d 7d 6d 5d", "7s 7h 7d 7c Kd", "Ks Kh Kd 9c 9d", "2h 5h 9h Jh Kh",
			"5c 6d 7h 8s 9d", "Qs Qh Qd 2c 7d", "Ah Ad Kc Ks 3d", "Jc Jd 2h 5s 9c", "2c 4d 6h 8s Tc" };
		for (int i = 0; i + 1 < ladder.Length; i++)
		{
			// Compare is positive when the first hand is better and negative when it is worse;
			// both orders are checked for each neighbouring pair in the ladder.
			Assert.True(PokerHandLogic.Compare(Hand(ladder[i]), Hand(ladder[i + 1])) > 0, ladder[i] + " > " + ladder[i + 1]);
			Assert.True(PokerHandLogic.Compare(Hand(ladder[i + 1]), Hand(ladder[i])) < 0, ladder[i + 1] + " < " + ladder[i]);
		}
	}

	/// <summary>
	/// The pair, trips or quads decide before kickers, and the second pair breaks a two-pair tie.
	/// The 5-high straight loses to a 6-high one, kickers decide equal groups down to the fifth
	/// card, and hands that differ only in suits compare as 0.
	/// </summary>
	[Theory]
	[InlineData("Kh Kd 7c 4s 2h", "Qh Qd Ac 4d 2c", 1)]
	[InlineData("Kh Kd Ac 4s 2h", "Ks Kc Qc 4d 2c", 1)]
	[InlineData("Ah Ad 9c 9s 3d", "Ac As 8d 8h Kd", 1)]
	[InlineData("Ah Ad 9c 9s Kd", "Ac As 9d 9h Qd", 1)]
	[InlineData("6c 5d 4h 3s 2d", "5c 4d 3c 2h Ac", 1)]
	[InlineData("Ah 9h 7h 4h 2h", "Kd Qd Jd 9d 7d", 1)]
	[InlineData("Kc Kd Kh 2s 2c", "Qc Qd Qh As Ac", 1)]
	[InlineData("9c 9d 9h 9s 2c", "9c 9d 9h 9s Ac", -1)]
	[InlineData("Ah 9d 7c 5s 3h", "As 9c 7d 5h 2h", 1)]
	[InlineData("Ac Kd 9h 7s 3c", "Ad Kh 9s 7c 3d", 0)]
	[InlineData("Th Jh Qh Kh Ah", "Ts Js Qs Ks As", 0)]
	public void Compare_SameTypeGoesToItsCardsThenKickers(string a, string b, int sign)
	{
		Assert.Equal(sign, Math.Sign(PokerHandLogic.Compare(Hand(a), Hand(b))));
		Assert.Equal(-sign, Math.Sign(PokerHandLogic.Compare(Hand(b), Hand(a))));
	}

	/// <summary>
	/// A shaderless material that is told apart only by identity and name.
	/// </summary>
	static Material Mat(string name) => new Material((Shader)null) { name = name };

	/// <summary>
	/// Creates a child face object and returns its filter, with its renderer through the out
	/// parameter.
	/// </summary>
	static MeshFilter Face(string name, Transform parent, out MeshRenderer renderer)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		renderer = go.AddComponent<MeshRenderer>();
		return go.AddComponent<MeshFilter>();
	}

	/// <summary>
	/// xy holds the expected UVs flattened as x0, y0, x1, y1 and so on; the vertex count must match
	/// as well.
	/// </summary>
	static void AssertUvs(Mesh mesh, params float[] xy)
	{
		Vector2[] uv = mesh.uv;
		Assert.Equal(xy.Length / 2, uv.Length);
		for (int i = 0; i < uv.Length; i++)
		{
			Assert.Equal(xy[2 * i], uv[i].x, 4);
			Assert.Equal(xy[2 * i + 1], uv[i].y, 4);
		}
	}

	/// <summary>
	/// Angle in degrees between the local rotation and the given Euler angles, so a small value
	/// means a match however the angles are written.
	/// </summary>
	static float AngleFrom(Transform t, Vector3 euler) => Quaternion.Angle(t.localRotation, Quaternion.Euler(euler));

	[Fact]
	public void CardMesh_ShowsItsCardHiddenThenRevealsDimsAndMoves()
	{
		GameObject card = Inactive("card");
		PermaLerpTo lerp = card.AddComponent<PermaLerpTo>();
		CardMesh cm = card.AddComponent<CardMesh>();
		cm.permaLerpTo = lerp;
		cm.cardFrontMeshFilter = Face("front", card.transform, out cm.cardFrontMeshRenderer);
		cm.cardBackMeshFilter = Face("back", card.transform, out cm.cardBackMeshRenderer);
		cm.cardMaterial1 = Mat("low");
		cm.cardMaterial2 = Mat("high");
		cm.cardMaterialBack = Mat("back");
		cm.eulerAnglesFrom = new Vector3(0, 180, 0);
		cm.positionFrom = new Vector3(0, -10, 0);
		cm.positionTo = new Vector3(1, 2, 0);
		card.SetActive(true);
		// One frame lets the card start before its logic is set.
		EngineHost.RunFrame(0.1f);

		// Setting a card without the instant flag builds the meshes and picks the materials, but
		// keeps the card turned to eulerAnglesFrom.
		cm.SetCardLogic(Card("Qs"));
		Mesh front = cm.cardFrontMeshFilter.sharedMesh, back = cm.cardBackMeshFilter.sharedMesh;
		// The queen of spades maps to one cell, 1/7 wide and 1/4 tall, of the second material's
		// sheet, listed corner by corner; the back uses the whole texture.
		AssertUvs(front, 2f / 7, 1, 3f / 7, 1, 3f / 7, 0.75f, 2f / 7, 0.75f);
		AssertUvs(back, 0, 0, 1, 0, 1, 1, 0, 1);
		Assert.Equal(new Vector3(-31, 44, 0), front.vertices[0]);
		// The front faces -z and the back faces +z, so the two quads face opposite ways.
		Assert.All(front.normals, n => Assert.True(n.z < -0.99f));
		Assert.All(back.normals, n => Assert.True(n.z > 0.99f));
		Assert.Same(cm.cardMaterial2, cm.cardFrontMeshRenderer.sharedMaterial);
		Assert.Same(cm.cardMaterialBack, cm.cardBackMeshRenderer.sharedMaterial);
		Assert.Equal(Card("Qs"), cm.cardLogic);
		EngineHost.RunFrames(5, 0.1f);
		Assert.True(AngleFrom(card.transform, cm.eulerAnglesFrom) < 0.01f);

		// Reveal eases the card toward zero degrees through PermaLerpTo: 55° to 70° are still left
		// after 1 s, and under 1° after 6 s.
		cm.Reveal();
		EngineHost.RunFrames(10, 0.1f);
		Assert.InRange(AngleFrom(card.transform, Vector3.zero), 55f, 70f);
		EngineHost.RunFrames(50, 0.1f);
		Assert.True(AngleFrom(card.transform, Vector3.zero) < 1f);

		// Downlight eases the scale toward 0.75; InstantNormallight restores 1 at once.
		cm.Downlight();
		EngineHost.RunFrames(30, 0.1f);
		Assert.Equal(0.75f, card.transform.localScale.x, 3);
		cm.InstantNormallight();
		Assert.Equal(Vector3.one, card.transform.localScale);

		// MoveToGame puts the card at positionFrom at once, and the card then eases to positionTo.
		cm.MoveToGame();
		Assert.Equal(cm.positionFrom, card.transform.localPosition);
		EngineHost.RunFrames(30, 0.1f);
		Assert.True(Vector3.Distance(cm.positionTo, card.transform.localPosition) < 0.01f);
		// After InstantMoveFromGame, the next frame shows the card at positionFrom.
		cm.InstantMoveFromGame();
		EngineHost.RunFrame(0.1f);
		Assert.Equal(cm.positionFrom, card.transform.localPosition);

		// With the instant flag the 7 of clubs shows face up at once and uses the first material.
		cm.SetCardLogic(Card("7c"), true);
		Assert.Same(cm.cardMaterial1, cm.cardFrontMeshRenderer.sharedMaterial);
		Assert.True(AngleFrom(card.transform, Vector3.zero) < 0.01f);
		AssertNoErrors();
	}

	[Fact]
	public void AnimatedMeshCard_TweensFromOneTransformToAnother()
	{
		Transform table = new GameObject("table").transform, from = new GameObject("from").transform, to = new GameObject("to").transform;
		from.localPosition = new Vector3(0, -5, 0);
		to.localPosition = new Vector3(2, 0, 0);
		to.localEulerAngles = new Vector3(0, 0, 90);
		GameObject card = Inactive("card");
		AnimatedMeshCard amc = card.AddComponent<AnimatedMeshCard>();
		amc.tweenPosition = card.AddComponent<TweenPosition>();
		amc.tweenRotation = card.AddComponent<TweenRotation>();
		// The tweens start disabled, so they run only when the card starts them.
		amc.tweenPosition.enabled = amc.tweenRotation.enabled = false;
		amc.cardFrontMeshFilter = Face("front", card.transform, out amc.cardFrontMeshRenderer);
		amc.cardBackMeshFilter = Face("back", card.transform, out amc.cardBackMeshRenderer);
		amc.cardMaterial1 = Mat("low");
		amc.cardMaterial2 = Mat("high");
		card.SetActive(true);
		EngineHost.RunFrame(0.125f);

		// The ace of hearts uses the first material and another cell of its sheet.
		amc.SetCardLogic(Card("Ah"));
		AssertUvs(amc.cardFrontMeshFilter.sharedMesh, 6f / 7, 0.75f, 1, 0.75f, 1, 0.5f, 6f / 7, 0.5f);
		Assert.Same(amc.cardMaterial1, amc.cardFrontMeshRenderer.sharedMaterial);

		// Animate reparents the card under table and starts from from's local pose. With 0 and 1
		// the tween spans 1 s here, so 0.5 s lands halfway: (1, -2.5, 0) and 45° about z.
		amc.Animate(table, 0f, 1f, from, to);
		Assert.Same(table, card.transform.parent);
		Assert.Equal(from.localPosition, card.transform.localPosition);
		EngineHost.RunFrames(4, 0.125f);
		Assert.True(Vector3.Distance(new Vector3(1, -2.5f, 0), card.transform.localPosition) < 1e-4f);
		Assert.True(AngleFrom(card.transform, new Vector3(0, 0, 45)) < 0.01f);
		EngineHost.RunFrames(4, 0.125f);
		Assert.True(Vector3.Distance(to.localPosition, card.transform.localPosition) < 1e-4f);
		Assert.True(AngleFrom(card.transform, to.localEulerAngles) < 0.01f);

		// With a null start, the tween begins at the card's current pose (2, 0, 0). After 0.25 s
		// toward from's (0, -5, 0) the card is at (1.5, -1.25, 0), where StopAnimation freezes it.
		amc.AnimateWithoutParenting(0f, 1f, null, from);
		EngineHost.RunFrames(2, 0.125f);
		amc.StopAnimation();
		Vector3 stopped = card.transform.localPosition;
		EngineHost.RunFrames(8, 0.125f);
		Assert.Equal(stopped, card.transform.localPosition);
		Assert.True(Vector3.Distance(new Vector3(1.5f, -1.25f, 0), stopped) < 1e-4f);
		AssertNoErrors();

		// A missing front filter is logged as an error rather than thrown, so this step comes
		// after AssertNoErrors.
		amc.cardFrontMeshFilter = null;
		amc.SetCardLogic(Card("2d"));
		Assert.Contains("cardFrontMeshFilter is null", EngineHost.Errors);
	}

	[Fact]
	public void CardSprite_ShowsBackOrFaceAndAnimatesRevealAndDimming()
	{
		GameObject card = Inactive("card");
		SpriteRenderer sr = card.AddComponent<SpriteRenderer>();
		CardSprite cs = card.AddComponent<CardSprite>();
		// One sprite per rank for a suit, named like the card strings, so the name of the shown
		// sprite reads as the card.
		List<Sprite> Suit(string s) => Ranks.Select(r => new Sprite { name = r + s }).ToList();
		cs.sprites_TREFLE = Suit("c");
		cs.sprites_CARREAU = Suit("d");
		cs.sprites_COEUR = Suit("h");
		cs.sprites_PIQUE = Suit("s");
		cs.backSprite = new Sprite { name = "back" };
		cs.tweenRotation_part1 = card.AddComponent<TweenRotation>();
		// Part one turns from zero to 90° about y, and part two turns from -90° back to zero.
		cs.tweenRotation_part1.to = new Vector3(0, 90, 0);
		cs.tweenRotation_part2 = card.AddComponent<TweenRotation>();
		cs.tweenRotation_part2.from = new Vector3(0, -90, 0);
		cs.tweenRotation_part1.enabled = cs.tweenRotation_part2.enabled = false;
		card.SetActive(true);
		EngineHost.RunFrame(0.125f);

		// The instant flag shows the face; without it the card shows its back.
		cs.SetCardLogic(Card("Ks"), true);
		Assert.Equal("Ks", sr.sprite.name);
		cs.SetCardLogic(Card("Ah"));
		Assert.Equal("back", sr.sprite.name);

		// Part one reaches 90° after 0.5 s with the back still shown; Reveal_Part2 swaps in the
		// face and runs part two back to zero.
		cs.Reveal();
		EngineHost.RunFrames(4, 0.125f);
		Assert.True(AngleFrom(card.transform, new Vector3(0, 90, 0)) < 0.01f);
		Assert.Equal("back", sr.sprite.name);
		cs.Reveal_Part2();
		Assert.Equal("Ah", sr.sprite.name);
		EngineHost.RunFrames(4, 0.125f);
		Assert.True(AngleFrom(card.transform, Vector3.zero) < 0.01f);

		// Halfway through the dimming, red is 0.75, between white's 1 and grey's 0.5, and the
		// scale is 0.875. After 1 s the colour is grey and the scale is downScale.
		cs.Downlight();
		EngineHost.RunFrames(4, 0.125f);
		Assert.Equal(0.75f, sr.color.r, 3);
		Assert.Equal(0.875f, card.transform.localScale.x, 3);
		EngineHost.RunFrames(4, 0.125f);
		Assert.Equal(Color.grey, sr.color);
		Assert.Equal(cs.downScale, card.transform.localScale);
		// InstantNormallight restores white and unit scale without a frame.
		cs.InstantNormallight();
		Assert.Equal(Color.white, sr.color);
		Assert.Equal(Vector3.one, card.transform.localScale);

		// Hide shows the back sprite again.
		cs.Hide();
		Assert.Equal("back", sr.sprite.name);
		AssertNoErrors();
	}
}
