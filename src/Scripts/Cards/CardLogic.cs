using UnityEngine;
using System;

/// <summary>
/// Two cards with the same color and value are equal and hash alike.
/// </summary>
[Serializable]
public class CardLogic
{
	/// <summary>
	/// card colors
	/// </summary>
	public enum CardColor
	{
		// Real card color
		TREFLE,
		/// <summary>
		/// GetUvY places CARREAU in the first atlas row, so the atlas does not follow this order.
		/// </summary>
		CARREAU,
		COEUR,
		PIQUE,
	}

	/// <summary>
	/// card values
	/// </summary>
	public enum CardValue
	{
		// Real card values
		DEUX = 2,
		TROIS = 3,
		QUATRE = 4,
		CINQ = 5,
		SIX = 6,
		SEPT = 7,
		HUIT = 8,
		NEUF = 9,
		DIX = 10,
		VALET = 11,
		DAME = 12,
		ROI = 13,
		/// <summary>
		/// AS is 15 so it ranks above ROI when compared as a number; 14 is unused.
		/// </summary>
		AS = 15,
		JOKER = 100,
	}

	public CardLogic (CardColor cardColor, CardValue cardValue)
	{
		color = cardColor;
		value = cardValue;
	}

	public CardColor color {
		get;
		protected set;
	}
	
	public CardValue value {
		get;
		protected set;
	}

	/// <summary>
	/// Compare with the specified value.
	/// </summary>
	public override bool Equals (object obj)
	{
		if(obj is CardLogic)
		{
			CardLogic aCardLogic = obj as CardLogic;
			return aCardLogic.color == color && aCardLogic.value == value;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Gets the hash code of CardLogic
	/// </summary>
	public override int GetHashCode ()
	{
		// Example: PIQUE (3) and DAME (12) give (17*23+3)*23+12 = 9074.
		int prime = 17;
		int seed = 23;
		
		var hashCode = prime;
		hashCode = hashCode * seed + this.color.GetHashCode();
		hashCode = hashCode * seed + this.value.GetHashCode();
		
		return hashCode;
	}

	/// <summary>
	/// Return a nice string representation of this card object for debugging
	/// </summary>
	/// <returns>
	/// String (ie. "[CardLogic: color=PIQUE, value=DAME]")
	/// </returns>
	public override string ToString ()
	{
		// GetType makes subclasses print their own name.
		return string.Format ("[" + this.GetType().ToString() + ": color={0}, value={1}]", color, value);
	}

}
