using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Card moved and turned by position and rotation tweens. It builds its faces with the same atlas
/// layout as CardMesh, so changes to either must be made in both.
/// </summary>
public class AnimatedMeshCard : MonoBehaviour_CustomBase
{
	public const float cardBridgeWidth = 56.0f;
    public const float cardPokerWidth = 62.0f;
    public const float cardHeight = 88.0f;

	public TweenPosition tweenPosition;
	public TweenRotation tweenRotation;
	public Vector3 positionFrom;
	public Vector3 positionTo;
	public Vector3 eulerAnglesFrom;
	public Vector3 eulerAnglesTo;

	public PermaLerpTo permaLerpTo;
	
	public Material cardMaterial1;
	protected static Material cardMaterial1Changeable;
	public Material cardMaterial2;
	protected static Material cardMaterial2Changeable;
	public Material cardMaterialBack;

	public MeshRenderer cardFrontMeshRenderer;
	public MeshFilter cardFrontMeshFilter;
	public MeshRenderer cardBackMeshRenderer;
	public MeshFilter cardBackMeshFilter;

	protected Vector2 backUvTopLeft = Vector2.zero;
	protected Vector2 backUvBottomRight = Vector2.one;

	/// <summary>
	/// Only set through SetCardLogic here or by subclasses.
	/// </summary>
	public CardLogic cardLogic
	{
		get;
		protected set;
	}

	/// <summary>
	/// Sets the card logic without card flip animation
	/// </summary>
	/// <param name="newCardLogic">New card logic.</param>
	public void SetCardLogic (CardLogic newCardLogic, bool revealed = false)
	{
		// The mesh is rebuilt at once; rotation and tweens are left as they are.
		cardLogic = newCardLogic;

		AdaptMeshToCardLogic();
	}
	

	/// <summary>
	/// Parent the card and animate it
	/// </summary>
	public void Animate (Transform parent, float delay = 0.0f, float duration = 1.0f, Transform from = null, Transform to = null)
	{
		// Parented before the tween reads local values, so the default target of zero is the new
		// parent's origin.
		_transform.parent = parent;
		AnimateWithoutParenting (delay, duration, from, to);
	}
	

	/// <summary>
	/// Animate card from transform to transform without parenting
	/// </summary>
	public void AnimateWithoutParenting (float delay = 0.0f, float duration = 1.0f, Transform from = null, Transform to = null)
	{
		// Both ends are read as local values of the given transforms, so they only line up with
		// transforms under the card's parent. Without from, the card starts from its current local
		// pose; without to, it ends at local zero position and zero rotation.
		Animate_Move (from != null ? from.localPosition : _transform.localPosition, to != null ? to.localPosition : Vector3.zero, delay, duration);
		Animate_Rotate (from != null ? from.localEulerAngles : _transform.localEulerAngles, to != null ? to.localEulerAngles : Vector3.zero, delay, duration);
	}
	

	/// <summary>
	/// Animate move using TweenPosition
	/// </summary>
	public void Animate_Move (Vector3 from, Vector3 to, float delay = 0.0f, float duration = 1.0f)
	{
		if (tweenPosition != null) {
			
			// Disabled while reconfiguring so the tween cannot advance on half-set values.
			tweenPosition.enabled = false;
		
			tweenPosition.from = from;
			tweenPosition.to = to;
	
			// Snapped to the start now so the card does not wait at its old spot during the delay.
			_transform.localPosition = tweenPosition.from;
			
			tweenPosition.delay = delay;
			tweenPosition.duration = duration;
			
			tweenPosition.enabled = true;

			// Reset before playing so a tween that already finished runs again from the start.
			tweenPosition.ResetToBeginning ();
			tweenPosition.PlayForward ();
		}
	}
	

	/// <summary>
	/// Animate rotate using TweenRotation
	/// </summary>
	public void Animate_Rotate (Vector3 fromEulerAngles, Vector3 toEulerAngles, float delay = 0.0f, float duration = 1.0f)
	{
		if (tweenRotation != null) {
			tweenRotation.enabled = false;
	
			tweenRotation.from = fromEulerAngles;
			tweenRotation.to = toEulerAngles;

			// Snapped to the start rotation now so the card does not keep its old angle during the
			// delay.
			_transform.localEulerAngles = tweenRotation.from;
	
			tweenRotation.duration = duration;
			tweenRotation.delay = delay;
			
			tweenRotation.enabled = true;

			tweenRotation.ResetToBeginning ();
			tweenRotation.PlayForward ();
		}
	}
	

	/// <summary>
	/// Stops the position and rotation animation.
	/// </summary>
	public void StopAnimation ()
	{
		// The card stays wherever the tweens left it; it is not moved to either end.
		if (tweenPosition != null) tweenPosition.enabled = false;
		if (tweenRotation != null) tweenRotation.enabled = false;
	}

	/// <summary>
	/// Same layout as CardMesh: seven columns per material, right to left, AS and HUIT at 6/7, SEPT
	/// and JOKER at 0. Any other value falls to column 0.
	/// </summary>
	protected float GetUvX(CardLogic.CardValue cardValue)
	{
		float uvX = 0.0f;
		
		switch (cardValue)
		{
		case CardLogic.CardValue.AS:
			uvX = 6.0f / 7.0f;
			break;
		case CardLogic.CardValue.DEUX:
			uvX = 5.0f / 7.0f;
			break;
		case CardLogic.CardValue.TROIS:
			uvX = 4.0f / 7.0f;
			break;
		case CardLogic.CardValue.QUATRE:
			uvX = 3.0f / 7.0f;
			break;
		case CardLogic.CardValue.CINQ:
			uvX = 2.0f / 7.0f;
			break;
		case CardLogic.CardValue.SIX:
			uvX = 1.0f / 7.0f;
			break;
		case CardLogic.CardValue.SEPT:
			uvX = 0.0f;
			break;
		case CardLogic.CardValue.HUIT:
			uvX = 6.0f / 7.0f;
			break;
		case CardLogic.CardValue.NEUF:
			uvX = 5.0f / 7.0f;
			break;
		case CardLogic.CardValue.DIX:
			uvX = 4.0f / 7.0f;
			break;
		case CardLogic.CardValue.VALET:
			uvX = 3.0f / 7.0f;
			break;
		case CardLogic.CardValue.DAME:
			uvX = 2.0f / 7.0f;
			break;
		case CardLogic.CardValue.ROI:
			uvX = 1.0f / 7.0f;
			break;
		case CardLogic.CardValue.JOKER:
			uvX = 0.0f / 7.0f;
			break;
		default:
			break;
		}
		
		return uvX;
	}
	
	/// <summary>
	/// Must split the values exactly as GetUvX numbers its columns. Any other value leaves a null
	/// material.
	/// </summary>
	protected Material GetCardFrontMaterial (CardLogic.CardValue cardValue)
	{
		Material cardFrontMaterial = null;
		
		switch (cardValue)
		{
		//	new value order
		case CardLogic.CardValue.DEUX:
		case CardLogic.CardValue.TROIS:
		case CardLogic.CardValue.QUATRE:
		case CardLogic.CardValue.CINQ:
		case CardLogic.CardValue.SIX:
		case CardLogic.CardValue.SEPT:
		case CardLogic.CardValue.AS:
			cardFrontMaterial = cardMaterial1;
			break;
		case CardLogic.CardValue.HUIT:
		case CardLogic.CardValue.NEUF:
		case CardLogic.CardValue.DIX:
		case CardLogic.CardValue.VALET:
		case CardLogic.CardValue.DAME:
		case CardLogic.CardValue.ROI:
		case CardLogic.CardValue.JOKER:
			cardFrontMaterial = cardMaterial2;
			break;
		default:
			break;
		}
		
		return cardFrontMaterial;
	}
	
	/// <summary>
	/// Rows counted from the bottom: CARREAU, TREFLE, COEUR, PIQUE. Any other value falls to row 0.
	/// </summary>
	protected float GetUvY(CardLogic.CardColor cardColor)
	{
		float uvY = 0.0f;

		switch (cardColor)
		{
		case CardLogic.CardColor.CARREAU:
			uvY = 0.0f;
			break;
		case CardLogic.CardColor.TREFLE:
			uvY = 1f / 4f;
			break;
		case CardLogic.CardColor.COEUR:
			uvY = 2f / 4f;
			break;
		case CardLogic.CardColor.PIQUE:
			uvY = 3f / 4f;
			break;
		default:
			break;
		}
		
		return uvY;
	}
	


	/// <summary>
	/// Builds a test mesh and rends it into cardMeshRenderer.
	/// </summary>
	[ContextMenu("Build Test Mesh")]
	public void BuildTestMeshes()
	{
		SetCardLogic (new CardLogic (CardLogic.CardColor.PIQUE, CardLogic.CardValue.DAME), false);
	}

	/// <summary>
	/// Change all things in mesh, material, uvs to fit cards logic 
	/// </summary>
	protected void AdaptMeshToCardLogic ()
	{
		if (cardFrontMeshFilter == null) {
			Debug.LogError ("cardFrontMeshFilter is null");
			return;
		}
		
		if (cardBackMeshFilter == null) {
			Debug.LogError ("cardBackMeshFilter is null");
			return;
		}
		
		/**********/
		/** FRONT  */
		/**********/
		
		Mesh cardFrontMesh = null;
		
		// Gives this filter its own mesh instance, so other cards sharing the asset are not
		// rewritten.
		cardFrontMesh = cardFrontMeshFilter.mesh;
		
		if (cardFrontMesh == null) {
			cardFrontMeshFilter.mesh = new Mesh ();
			
			cardFrontMesh = cardFrontMeshFilter.mesh;
		}
		
		// Cleared so old triangles cannot index past the new vertices.
		cardFrontMesh.Clear ();
		
		/**********/
		/** BACK  */
		/**********/
		
		Mesh cardBackMesh = null;
		
		cardBackMesh = cardBackMeshFilter.mesh;
		
		if (cardBackMesh == null) {
			cardBackMeshFilter.mesh = new Mesh ();
			
			cardBackMesh = cardBackMeshFilter.mesh;
		}
		
		cardBackMesh.Clear ();
	
		/**********/
		/** BOTH  */
		/**********/
	
		Vector3[] meshVertices = new Vector3[4];
		// Corners: 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left of a 62 by 88 quad
		// centred on the origin.
		int[] meshTriangles = new int[6];
		int[] meshTrianglesReverse = new int[6];
		Vector2[] meshUvs = new Vector2[4];
		Vector2[] meshUvs2 = new Vector2[4];
		
		// Build the vertices
		meshVertices [0] = new Vector3 (-cardPokerWidth / 2f, cardHeight / 2f, 0f);
		meshVertices [1] = new Vector3 (+cardPokerWidth / 2f, cardHeight / 2f, 0f);
		meshVertices [2] = new Vector3 (+cardPokerWidth / 2f, -cardHeight / 2f, 0f);
		meshVertices [3] = new Vector3 (-cardPokerWidth / 2f, -cardHeight / 2f, 0f);
		
		// First triangle
		// Vertex 0 is the origin
		// Vertex 1 is the end of base
		// Vertex 3 is the end of height
		meshTriangles [0] = 0;
		meshTriangles [1] = 1;
		// Clockwise seen from -z, the side Unity draws as the front.
		meshTriangles [2] = 3;
		
		// Second triangle forms a square
		// Vertex 1 is the end of base
		// Vertex 2 is the vertex caused by adding height to base getting vertor order mathematically correct
		// Vertex 3 is the end of height
		meshTriangles [3] = 1;
		meshTriangles [4] = 2;
		meshTriangles [5] = 3;

		// Build triangles in reverse winding order for the back face
		meshTrianglesReverse [0] = 1;
		// Reversed so the back is drawn only from +z.
		meshTrianglesReverse [1] = 0;
		meshTrianglesReverse [2] = 2;
		meshTrianglesReverse [3] = 0;
		meshTrianglesReverse [4] = 3;
		meshTrianglesReverse [5] = 2;
		
		// Build UVs
		Vector2 sizeUv = new Vector2 (1.0f / 7.0f, 1.0f / 4.0f);
		
		// Example: PIQUE DAME samples u 2/7 to 3/7 and v 3/4 to 1.
		Vector2 originUv = new Vector2 (GetUvX (cardLogic.value), GetUvY (cardLogic.color));


		meshUvs [0] = originUv + new Vector2 (0.0f,  	sizeUv.y);
		meshUvs [1] = originUv + new Vector2 (sizeUv.x, sizeUv.y);
		meshUvs [2] = originUv + new Vector2 (sizeUv.x, 0.0f);
		meshUvs [3] = originUv + new Vector2 (0.0f, 	0.0f);

		meshUvs2 [0] = new Vector2 (backUvTopLeft.x, 	backUvTopLeft.y);
		meshUvs2 [1] = new Vector2 (backUvBottomRight.x, 	backUvTopLeft.y);
		meshUvs2 [2] = new Vector2 (backUvBottomRight.x, 	backUvBottomRight.y);
		meshUvs2 [3] = new Vector2 (backUvTopLeft.x, 	backUvBottomRight.y);
		
		// Put the vertices into the mesh
		cardFrontMesh.vertices = meshVertices;
		// Vertices before UVs and triangles, which must match or index within them.
		cardBackMesh.vertices = meshVertices;
		
		// Put the UVs into the mesh
		cardFrontMesh.uv = meshUvs;
		cardBackMesh.uv = meshUvs2;
		
		// Put the triangles into the mesh
		cardFrontMesh.triangles = meshTriangles;
		cardBackMesh.triangles = meshTrianglesReverse;
	
		/**  FRONT PART  **/
	
		// Assign the mesh to the filter
		// * Must do this before assigning material or the renderer will cause errors
		if (cardFrontMeshFilter != null && cardFrontMeshFilter.sharedMesh != cardFrontMesh) {
			cardFrontMeshFilter.sharedMesh = cardFrontMesh;
		}

		if (cardFrontMeshRenderer != null)
		{
			cardFrontMeshRenderer.sharedMaterial = GetCardFrontMaterial(cardLogic.value);
		}
		
		/**  BACK PART **/
	
		if (cardBackMeshFilter != null && cardBackMeshFilter.sharedMesh != cardBackMesh) {
			cardBackMeshFilter.sharedMesh = cardBackMesh;
		}

		if (cardBackMeshRenderer != null)
		{
			cardBackMeshRenderer.sharedMaterial = cardMaterialBack;
		}
		
		// Recalculate normals and bounds, then optimize the meshes
		cardFrontMesh.RecalculateNormals ();
		cardFrontMesh.RecalculateBounds ();
		cardFrontMesh.Optimize ();
		
		cardBackMesh.RecalculateNormals ();
		cardBackMesh.RecalculateBounds ();
		cardBackMesh.Optimize ();

	}
}
