using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Poker Hand Logic.
/// Logique de la main de poker, cette classe permet de determiner la valeur de la main du joeur
/// </summary>
public class PokerHandLogic {
	
	
	/// <summary>
	/// The Hand value type.
	/// </summary>
	public enum HandValueType {
		HIGH_CARD      = 0,
		ONE_PAIR       = 1,
		TWO_PAIR       = 2,
		THREE_OF_A_KIND= 3,
		STRAIGHT       = 4,
		FLUSH          = 5,
		FULL_HOUSE     = 6,
		FOUR_OF_A_KIND = 7,
		STRAIGHT_FLUSH = 8,
		ROYAL_FLUSH    = 9,

	}


	/// <summary>
	/// The indexed card colors.
	/// </summary>
	protected static CardLogic.CardColor[] indexedCardColors = { CardLogic.CardColor.CARREAU, CardLogic.CardColor.COEUR, CardLogic.CardColor.PIQUE, CardLogic.CardColor.TREFLE };
	/// <summary>
	/// The indexed card values.
	/// As 2 is lower that every other card values, and as straight can start by an As, there is an initial phantom As followed by the classic list of card value.
	/// </summary>
	protected static CardLogic.CardValue[] indexedCardValues = { 
		CardLogic.CardValue.AS, 
		CardLogic.CardValue.DEUX, CardLogic.CardValue.TROIS, CardLogic.CardValue.QUATRE, CardLogic.CardValue.CINQ, 
		CardLogic.CardValue.SIX, CardLogic.CardValue.SEPT, CardLogic.CardValue.HUIT, CardLogic.CardValue.NEUF, 
		CardLogic.CardValue.DIX, CardLogic.CardValue.VALET, CardLogic.CardValue.DAME, CardLogic.CardValue.ROI, CardLogic.CardValue.AS };


	/// <summary>
	/// Gets the member of each hand value type.
	/// </summary>
	/// <value>The hand value.</value>
	public HandValueType handValue { get; protected set; }
	/// <summary>
	/// Gets the cards that compound the hand.
	/// </summary>
	/// <value>The hand cards.</value>
	public List<CardLogic> handCards { get; protected set; }


	/// <summary>
	/// Gets the index of the highest card of the straight (if any).
	/// </summary>
	/// <value>The highest card of the straight.</value>
	public int highestStraightIndex { get; protected set; }
	/// <summary>
	/// Gets the index of the highest card of the straight flush (if any), the one that determine the value of the straight flush.
	/// </summary>
	/// <value>The highest card of the straight flush.</value>
	public int highestStraightFlushIndex { get; protected set; }
	/// <summary>
	/// Gets the index of the 4 identical cards (if any).
	/// </summary>
	/// <value>The index of the cards by4.</value>
	public int indexOfCardsBy4 { get; protected set; }
	/// <summary>
	/// Gets the index of the 3 identical cards (if any).
	/// </summary>
	/// <value>The index of the cards by3.</value>
	public int indexOfCardsBy3 { get; protected set; }
	/// <summary>
	/// Gets the index of the 2 identical cards (if any).
	/// </summary>
	/// <value>The index of the cards by2.</value>
	public int indexOfCardsBy2 { get; protected set; }
	/// <summary>
	/// Gets the index of the 2 different identical cards (if any).
	/// </summary>
	/// <value>The index of the cards by2 bis.</value>
	public int indexOfCardsBy2Bis { get; protected set; }


	/// <summary>
	/// Initializes a new instance of the <see cref="PokerHandLogic"/> class.
	/// </summary>
	/// <param name="cardsAvailableForHand">List of cards that can be use to determine the hand.</param>
	public PokerHandLogic(List<CardLogic> cardsAvailableForHand) {

		//We create a table to store the nubmer of time each cards value appear
		int[] cardsAvailableForHandAsIndexes = new int[indexedCardValues.Length];
		for(int i=0; i<cardsAvailableForHandAsIndexes.Length; i++) {
			cardsAvailableForHandAsIndexes[i] = 0;
		}

		//We create a table to store the nubmer of time each cards color appear
		int[] cardsAvailableForHandPerColor = new int[indexedCardColors.Length];
		for(int i=0; i<cardsAvailableForHandPerColor.Length; i++) {
			cardsAvailableForHandPerColor[i] = 0;
		}


		//We analyse each cards
		for(int cardIndex=0; cardIndex<cardsAvailableForHand.Count; cardIndex++) {
			CardLogic card = cardsAvailableForHand[cardIndex];
			
			// There is no break here, so an ace increments both index 0 and index 13. The low slot
			// is what lets A-2-3-4-5 count as a straight.
			for(int i=0; i<indexedCardValues.Length; i++) {
				if(indexedCardValues[i] == card.value) {
					cardsAvailableForHandAsIndexes[i] ++;
				}
			}

			for(int i=0; i<indexedCardColors.Length; i++) {
				if(indexedCardColors[i] == card.color) {
					cardsAvailableForHandPerColor[i] ++;
					// Each color appears once in indexedCardColors, so the first match is the only
					// one.
					break;
				}
			}
		}
		


		//Now we begin to analyse info and determine the hand value


		//We check for straights
		bool hasStraight = false;
		highestStraightIndex = -1;

		//We check for straight flush
		bool hasStraightFlush = false;
		highestStraightFlushIndex = -1;
		List<CardLogic.CardColor> validColorsForStraightFlush = null;


		//We check for 2/3/4 identical cards
		indexOfCardsBy4 = -1;
		indexOfCardsBy3 = -1;
		indexOfCardsBy2 = -1;
		indexOfCardsBy2Bis = -1;


		//We first start by going thought each cards to locate list of value/color
		for(int cardValueIndex=(indexedCardValues.Length-1); cardValueIndex>=0; cardValueIndex--) {
			
			//We check for straights
			if( !hasStraight ) {
				//if the card is valid, we add it to the list of valid cards use for the straight
				if( cardsAvailableForHandAsIndexes[cardValueIndex] > 0 ) {
					//if it is the first one of the series, we store it
					if( highestStraightIndex == -1 ) {
						highestStraightIndex = cardValueIndex;
					}

					//if there is 5 consecutive values in a serie, we got a straight
					if((highestStraightIndex-cardValueIndex) >= 4) {
						hasStraight = true;
					}
				//If the card is not valid, we stop the straight from continue
				} else {
					highestStraightIndex = -1;
				}
			}

			//Now we do the same for the straight flush
			if( !hasStraightFlush ) {
				//if the card is valid, we add it to the list of valid cards use for the straight flush
				if( cardsAvailableForHandAsIndexes[cardValueIndex] > 0 ) {
					//if it is the first one of the series, we store it
					if( highestStraightFlushIndex == -1 ) {
						highestStraightFlushIndex = cardValueIndex;
						// A new run starts with every color held at this value.
						validColorsForStraightFlush = (from card in cardsAvailableForHand where (card.value == indexedCardValues[cardValueIndex]) group card by card.color into colorGroup select colorGroup.First().color).ToList();

					//if not we remove from the list of valid color (for the flush) all the cards that do not exist for the current value (mean this can't be a flush)
					} else {
						// Only colors present at every value of the run so far are kept.
						validColorsForStraightFlush = validColorsForStraightFlush.Intersect((from card in cardsAvailableForHand where (card.value == indexedCardValues[cardValueIndex]) group card by card.color into colorGroup select colorGroup.First().color)).ToList();
						if(validColorsForStraightFlush.Count <= 0) {
							// When no color survives, the run restarts at this value. It is then
							// extended upward through higher values that still share a color with
							// it, so a single-color run overlapping the broken one is not lost.
							highestStraightFlushIndex = cardValueIndex;
							validColorsForStraightFlush = (from card in cardsAvailableForHand where (card.value == indexedCardValues[cardValueIndex]) group card by card.color into colorGroup select colorGroup.First().color).ToList();
							while(highestStraightFlushIndex+1 < indexedCardValues.Length) {
								List<CardLogic.CardColor> upperColors = validColorsForStraightFlush.Intersect(from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightFlushIndex+1]) select card.color).ToList();
								if(upperColors.Count <= 0) {
									break;
								}
								highestStraightFlushIndex++;
								validColorsForStraightFlush = upperColors;
							}
						}
					}

					//if there is 5 consecutive values of the same color in a serie, we got a straight flush
					if(validColorsForStraightFlush.Count > 0 && (highestStraightFlushIndex-cardValueIndex) >= 4) {
						hasStraightFlush = true;
					}
				} else {
					highestStraightFlushIndex = -1;
				}
			}


			//We check now for 2/3/4 cards of the same values (except for At that have some specific hand)
			if( cardValueIndex > 0 ) {
				if(indexOfCardsBy4 == -1 && cardsAvailableForHandAsIndexes[cardValueIndex] == 4) {
					indexOfCardsBy4 = cardValueIndex;
				} else if(indexOfCardsBy3 == -1 && cardsAvailableForHandAsIndexes[cardValueIndex] >= 3) {
					indexOfCardsBy3 = cardValueIndex;
				} else if(cardsAvailableForHandAsIndexes[cardValueIndex] >= 2) {
					if(indexOfCardsBy2 == -1) {
						indexOfCardsBy2 = cardValueIndex;
					} else if(indexOfCardsBy2Bis == -1 && indexedCardValues[cardValueIndex] != indexedCardValues[indexOfCardsBy2]) {
						indexOfCardsBy2Bis = cardValueIndex;
					} 
				}
			}
		}


		//Now, we got the different value to check for flush
		List<CardLogic.CardColor> validColorsForFlush = new List<CardLogic.CardColor>();
		for(int index=0; index<indexedCardColors.Length; index++) {
			if(cardsAvailableForHandPerColor[index] >= 5) {
				validColorsForFlush.Add(indexedCardColors[index]);
			}
		}


		Debug.Log("indexOfCardsBy4 : "+indexOfCardsBy4);
		Debug.Log("indexOfCardsBy3 : "+indexOfCardsBy3);
		Debug.Log("indexOfCardsBy2 : "+indexOfCardsBy2);
		Debug.Log("indexOfCardsBy2bis : "+indexOfCardsBy2Bis);


		//We now calculate the value of the hand
		handCards = new List<CardLogic>(5);
		// The checks run strongest hand first, so a hand matching several categories takes the
		// best one.
		if( hasStraightFlush ) {
			//If the straight flush is a "royal flush", the strongest value will be when it start at 10, else, it just start a few cards before
			if(indexedCardValues[highestStraightFlushIndex] == CardLogic.CardValue.AS) {
				handValue = HandValueType.ROYAL_FLUSH;
				CardLogic.CardColor cardsColorUsed = validColorsForStraightFlush.First();
				handCards.Add(new CardLogic(cardsColorUsed, CardLogic.CardValue.AS));
				handCards.Add(new CardLogic(cardsColorUsed, CardLogic.CardValue.ROI));
				handCards.Add(new CardLogic(cardsColorUsed, CardLogic.CardValue.DAME));
				handCards.Add(new CardLogic(cardsColorUsed, CardLogic.CardValue.VALET));
				handCards.Add(new CardLogic(cardsColorUsed, CardLogic.CardValue.DIX));
			} else {
				handValue = HandValueType.STRAIGHT_FLUSH;
				CardLogic.CardColor cardsColorUsed = validColorsForStraightFlush.First();
				handCards.Add(new CardLogic(cardsColorUsed, indexedCardValues[highestStraightFlushIndex]));
				// For A-2-3-4-5 the top index is 4, so the last card comes from index 0, the low
				// ace.
				handCards.Add(new CardLogic(cardsColorUsed, indexedCardValues[highestStraightFlushIndex-1]));
				handCards.Add(new CardLogic(cardsColorUsed, indexedCardValues[highestStraightFlushIndex-2]));
				handCards.Add(new CardLogic(cardsColorUsed, indexedCardValues[highestStraightFlushIndex-3]));
				handCards.Add(new CardLogic(cardsColorUsed, indexedCardValues[highestStraightFlushIndex-4]));
			}
			
		} else if( indexOfCardsBy4 != -1 ) {
			handValue = HandValueType.FOUR_OF_A_KIND;
							
			// The four cards are built for all four colors rather than taken from the input.
			handCards.Add(new CardLogic(CardLogic.CardColor.CARREAU, indexedCardValues[indexOfCardsBy4]));
			handCards.Add(new CardLogic(CardLogic.CardColor.COEUR, indexedCardValues[indexOfCardsBy4]));
			handCards.Add(new CardLogic(CardLogic.CardColor.PIQUE, indexedCardValues[indexOfCardsBy4]));
			handCards.Add(new CardLogic(CardLogic.CardColor.TREFLE, indexedCardValues[indexOfCardsBy4]));
			// The kicker is the highest card of another value. At least one such card must be in
			// the input.
			handCards.Add((from card in cardsAvailableForHand where (card.value != indexedCardValues[indexOfCardsBy4]) orderby (int)card.value descending select card).First());
			
		} else if( indexOfCardsBy3 != -1 && indexOfCardsBy2 != -1 ) {
			handValue = HandValueType.FULL_HOUSE;
			
			// Take caps the three-card group at 3 when a value appears more often.
			handCards.AddRange((from card in cardsAvailableForHand where (card.value == indexedCardValues[indexOfCardsBy3]) select card).Take(3));
			handCards.AddRange((from card in cardsAvailableForHand where (card.value == indexedCardValues[indexOfCardsBy2]) select card).Take(2));
			

		} else if( validColorsForFlush.Count > 0 ) {
			handValue = HandValueType.FLUSH;
			
			CardLogic.CardColor flushColor = validColorsForFlush.First();
			handCards.AddRange((from card in cardsAvailableForHand where (card.color == flushColor) orderby (int)card.value descending select card).Take(5));
			
		} else if( hasStraight ) {
			handValue = HandValueType.STRAIGHT;
			
			handCards.Add((from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightIndex]) select card).First());
			handCards.Add((from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightIndex-1]) select card).First());
			handCards.Add((from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightIndex-2]) select card).First());
			handCards.Add((from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightIndex-3]) select card).First());
			handCards.Add((from card in cardsAvailableForHand where (card.value == indexedCardValues[highestStraightIndex-4]) select card).First());
			
		} else if( indexOfCardsBy3 != -1 ) {
			handValue = HandValueType.THREE_OF_A_KIND;
			
			handCards.AddRange((from card in cardsAvailableForHand  where (card.value == indexedCardValues[indexOfCardsBy3]) select card).Take(3));
			handCards.AddRange((from card in cardsAvailableForHand  where (card.value != indexedCardValues[indexOfCardsBy3]) orderby (int)card.value descending select card).Take(2));
			
		} else if( indexOfCardsBy2 != -1 ) {
			//if there is 2 differents pair
			if( indexOfCardsBy2Bis != -1 ) {
				handValue = HandValueType.TWO_PAIR;
				
				handCards.AddRange((from card in cardsAvailableForHand where (card.value == indexedCardValues[indexOfCardsBy2]) select card).Take(2));
				handCards.AddRange((from card in cardsAvailableForHand where (card.value == indexedCardValues[indexOfCardsBy2Bis]) select card).Take(2));
				handCards.Add((from card in cardsAvailableForHand where (card.value != indexedCardValues[indexOfCardsBy2]) && (card.value != indexedCardValues[indexOfCardsBy2Bis]) orderby (int)card.value descending select card).First());

				//if not we have only one pair
			} else {
				handValue = HandValueType.ONE_PAIR;
				
				handCards.AddRange((from card in cardsAvailableForHand where (card.value == indexedCardValues[indexOfCardsBy2]) select card).Take(2));
				handCards.AddRange((from card in cardsAvailableForHand where (card.value != indexedCardValues[indexOfCardsBy2]) orderby (int)card.value descending select card).Take(3));
				
			}
			
		} else {
			handValue = HandValueType.HIGH_CARD;
			
			handCards.AddRange((from card in cardsAvailableForHand orderby (int)card.value descending select card).Take(5));
			
		}
	}


	/// <summary>
	/// Compare the value of hand A with hand B and return an int greater than 0 if A is better (belongs to a stronger hand) or the difference between the index of their highest card value.
	/// </summary>
	/// <returns>An int greater than 0 if A is better (belongs to a stronger hand) or the difference between the index of their highest card value.</returns>
	/// <param name="a">Poker hand A.</param>
	/// <param name="b">Poker hand B.</param>
	public static int Compare(PokerHandLogic a, PokerHandLogic b) {

		//If the result is already not draw for the value of the hand
		if(a.handValue != b.handValue) {
			// Only the sign is meaningful: positive means a is stronger. The size is the distance
			// between the categories.
			return (int)a.handValue - (int)b.handValue;
		}


		//We compare the cards that have allowed the hand (i.e the 2 common cards and the combo blocking the others)
		int result = 0;
		switch (a.handValue) {
			// Royal flushes always tie, as colors are never ranked.
			case HandValueType.ROYAL_FLUSH :
				break;
			case HandValueType.STRAIGHT_FLUSH :
				result = a.highestStraightFlushIndex - b.highestStraightFlushIndex;
				break;
			case HandValueType.FOUR_OF_A_KIND :
				result = a.indexOfCardsBy4 - b.indexOfCardsBy4;
				break;
			case HandValueType.FULL_HOUSE :
				result = a.indexOfCardsBy3 - b.indexOfCardsBy3;
				if(result == 0) {
					result = a.indexOfCardsBy2 - b.indexOfCardsBy2;
				}
				break;
			// Flushes and high cards are settled only by the card-by-card pass below.
			case HandValueType.FLUSH :
				break;
			case HandValueType.STRAIGHT :
				result = a.highestStraightIndex - b.highestStraightIndex;
				break;
			case HandValueType.THREE_OF_A_KIND :
				result = a.indexOfCardsBy3 - b.indexOfCardsBy3;
				break;
			case HandValueType.TWO_PAIR :
				result = a.indexOfCardsBy2 - b.indexOfCardsBy2;
				if(result == 0) {
					result = a.indexOfCardsBy2Bis - b.indexOfCardsBy2Bis;
				}
				break;
			case HandValueType.ONE_PAIR :
				result = a.indexOfCardsBy2 - b.indexOfCardsBy2;
				break;
			case HandValueType.HIGH_CARD :
				break;
		}



		//If the both hand combo use the same pair / straight / flush / three/four/full of cards, we have to use the regular card value
		if(result == 0  &&  a.handValue != HandValueType.ROYAL_FLUSH) {

			//we order the cards of each hand by descending order
			List<CardLogic> orderedCardsFromHandA = (from card in a.handCards orderby (int)card.value descending select card).ToList();
			List<CardLogic> orderedCardsFromHandB = (from card in b.handCards orderby (int)card.value descending select card).ToList();

			//We use our generic code to allow to explore both card lists at once
			for(int cardIndex=0; cardIndex<orderedCardsFromHandA.Count && cardIndex<orderedCardsFromHandB.Count && result==0; cardIndex++) {

				//if both card have the same value, we go to the next one, if both card does not have the same value, we have get a winner
				if(orderedCardsFromHandA[cardIndex].value != orderedCardsFromHandB[cardIndex].value) {
					result = (int)orderedCardsFromHandA[cardIndex].value - (int)orderedCardsFromHandB[cardIndex].value;
				}
			}
		}



		//if they are absolutely identical code, the result will be still at 0
		return result;

	}

}
