/*
 * Keeps one row of bricks along a SmoothPath. The number of slots is the path length divided by
 * brickSize, rounded. Slot i spawns the prefab at configWithPrefabs[i], spaced evenly along the
 * path, and gets a support object from the owning manager. Each placement calls SmoothPath with an
 * offset made of personnalOffset plus the manager's position times inputSpeedMultiplier.
 * GetPathPositionCurrentOffset and GetPositiveDirectionVector repeat that calculation so bricks
 * can pass the path's motion to a ball. Init must be called before spawning for supports to be
 * created and for the speed to come from the manager.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BricksManager_BricksPath : MonoBehaviour_CustomBase {
    public enum BrickPlacementMode {
        TRANSFORM, RIGIDBODY
    }

    /// <summary>
    /// Null until Init. While it is null, spawning creates no supports, and speed and offset ignore
    /// the manager.
    /// </summary>
    public BricksManager owner { get; protected set; }

    #region variables
    public float personnalOffset = 0.0f;

    [Range(0.5f, 100f)]
    public float brickSize = 1f;
    public int numberOfBrickSpace { 
        get {
            return _numberOfBrickSpace;
        }
        protected set {
            _numberOfBrickSpace = value;
        } 
    }
    [SerializeField] private int _numberOfBrickSpace; // le padding va en diminuer d'autant, dans le SmoothPath, A CALCULER AU MOMENT DU POP !

    /// <summary>
    /// Scales both the manager's position and its speed for this path. A negative value runs the
    /// path backwards, mirrors the support tails and flips the direction given to balls.
    /// </summary>
    [Range(-100f, 100f)]
    public float inputSpeedMultiplier = 1f;

    // ATTENTION, SMOOTH PATH POSITIONNE LE CENTRE !!
    public SmoothPath smoothPath;
    /// <summary>
    /// One entry per slot. A null entry leaves its slot empty and starts a new run of supports.
    /// </summary>
    public List<GameObject> configWithPrefabs = null;
    
    [SerializeField] private List<Brick_Base> bricks;

    public BrickPlacementMode brickPlacementMode = BrickPlacementMode.TRANSFORM; // fixé dans le inspector
    #endregion

    #region implémentation fonction du BricksManager
    public void RecalculateNumberOfBrickSpace() {
        // Example: a path length of 10 with a brickSize of 1.5 gives 6.67, which rounds to 7
        // slots.
        numberOfBrickSpace = Mathf.RoundToInt(smoothPath.pathLength / brickSize);
    }

    public int bricksCount {
        get {
            return (bricks != null ? bricks.Count : 0);
        }
    }

    /// <summary>
    /// Wraps any index into range. Example with 5 bricks: -1 gives 4 and 7 gives 2. The loops take
    /// about |index| / count steps.
    /// </summary>
    public Brick_Base GetBrick(int index) {
        if(bricks == null || bricksCount == 0) { return null; }

        while(index < 0) { index += bricksCount; }
        while(bricksCount <= index) { index -= bricksCount; }

        if(0 <= index && index < bricks.Count) {
            return bricks[index];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Indexes the list directly; the caller must pass an index within 0 and bricksCount - 1.
    /// </summary>
    public Brick_Base GetBrickWithoutIndexCheck(int index) {
        return bricks[index];
    }

    public float selfInputSpeed {
        get {
            // Without an owner the speed is 1 times the multiplier.
            return (owner != null ? owner.GetSpeed() : 1f) * inputSpeedMultiplier;
        }
    }
    #endregion

    #region cycle de vie
    public void Init(BricksManager bricksManager) {
        owner = bricksManager;

        SpawnBricksIfNecessary();
    }

    public void DestroyBricks() {
        if(bricks != null && bricks.Count > 0) {
            // The field is swapped to a fresh empty list before the old bricks are destroyed, so
            // it never holds bricks that are being removed. In edit mode Unity requires
            // DestroyImmediate, because Destroy is not allowed there.
            var tempList_bricks = bricks;
            bricks = new List<Brick_Base>();
            for (int i = 0; i < tempList_bricks.Count; i++)
            {
                if (tempList_bricks[i] != null)
                {
                    if(Application.isPlaying) { Destroy(tempList_bricks[i].gameObject); }
                    else { DestroyImmediate(tempList_bricks[i].gameObject); }
                    tempList_bricks[i] = null;
                }
            }
            tempList_bricks.Clear();
        }
    }

    public void SpawnBricksIfNecessary(float offset = 0f) {
        RecalculateNumberOfBrickSpace();
        int numberOfBrickSpace = this.numberOfBrickSpace;
        if(bricks != null) {
            // Drops entries whose objects were destroyed elsewhere, since Unity compares destroyed
            // objects equal to null.
            bricks.RemoveAll(item => item == null);
        }

        // Rebuilds only when the brick count differs from the smaller of the non-null prefab count
        // and the slot count. Example: 8 non-null prefabs and 6 slots expect 6 bricks.
        if(bricks == null
               || bricks.Count != Mathf.Min(configWithPrefabs.Where(cwp => cwp != null).Count(), numberOfBrickSpace)) {
            if(bricks == null) {
                bricks = new List<Brick_Base>(numberOfBrickSpace);
            }

            DestroyBricks();

            if(configWithPrefabs.Count > numberOfBrickSpace) {
                Debug.LogWarning("configWithPrefabs has more elements than the smoothPath can borrow ( " + numberOfBrickSpace + " ) : ignoring the spared elements");
            }

            int supportsIndex = 0;

            // Spacing is path length over slot count, with a guard against division by zero.
            // Example: a path length of 12 with 6 slots puts slot i at 2i. Empty slots keep their
            // space, so later bricks do not shift.
            float distanceBetween2ElementsOnPath = smoothPath.pathLength / (numberOfBrickSpace > 0 ? numberOfBrickSpace : 1);

            for (int i = 0; i < numberOfBrickSpace && i < configWithPrefabs.Count; ++i)
            {
                if (configWithPrefabs[i] != null)
                {
                    GameObject newObject = Instantiate(configWithPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                    Brick_Base newBrick = newObject.GetComponent<Brick_Base>();
                    newBrick._transform.parent = _transform;
                    // The name is the two-digit slot number and the prefab name, for example "03 -
                    // " followed by the prefab name.
                    newBrick.gameObject.name = i.ToString("00") + " - " + configWithPrefabs[i].name;

                    if(owner != null) {
                        GameObject currentSupportPrefab = null;
                        Vector3 currentEulerAngleOnSupportInstantiation = Vector3.zero;
                        
                        // supportsIndex counts bricks since the start of the path or the last
                        // empty slot. The first tail-length bricks of each run get tail prefabs,
                        // and the rest get the body prefab. Example with 2 tail prefabs and a
                        // positive multiplier: tail[0], tail[1], body, body. With a multiplier of
                        // zero or less: tail[1], tail[0], both turned 180 degrees, then body.
                        if(owner.prefabsSupportTail != null && owner.prefabsSupportTail.Length > 0) {
                            if(supportsIndex < owner.prefabsSupportTail.Length) {
                                if(inputSpeedMultiplier > 0) {
                                    // queue directe
                                    currentSupportPrefab = owner.prefabsSupportTail[supportsIndex];
                                }
                                else {
                                    // queue en miroir, il faut aussi retourner celle-ci sur l'axe X ( Vector3.up * 180f )
                                    currentSupportPrefab = owner.prefabsSupportTail[(owner.prefabsSupportTail.Length - 1) - supportsIndex];
                                    currentEulerAngleOnSupportInstantiation = Vector3.up * 180f;
                                }
                            }
                            else {
                                currentSupportPrefab = owner.prefabSupportBody;
                            }
                        }
                        else {
                            currentSupportPrefab = owner.prefabSupportBody;
                        }

                        supportsIndex += 1;

                        if (currentSupportPrefab != null)
                        {
                            GameObject newSupport = Instantiate(currentSupportPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                            var tSupportInstance = newSupport.transform;
                            // Attached at the brick's origin with no offset and unit scale, so it
                            // moves with the brick.
                            tSupportInstance.parent = newBrick._transform;
                            tSupportInstance.localPosition = Vector3.zero;
                            tSupportInstance.localEulerAngles = currentEulerAngleOnSupportInstantiation;
                            tSupportInstance.localScale = Vector3.one;
                        }
                    }

                    newBrick.Init(this, i, i * distanceBetween2ElementsOnPath);
                    bricks.Add(newBrick);
                }
                else {
                    // An empty slot breaks the run, so the next brick starts its tail again from
                    // the first prefab.
                    supportsIndex = 0;
                }

            }
        }

        // Bricks are placed even when nothing was respawned. With the default argument they sit at
        // personnalOffset.
        PlaceBricksOnCycle(offset);
    }

    public void PlaceBricksOnCycle(float offset) {

        if(bricks != null && bricks.Count > 0) {
            switch(brickPlacementMode) {
                case BrickPlacementMode.RIGIDBODY:
                    // Example: a personnalOffset of 2, an offset of 5 and a multiplier of -1 give
                    // -3. The placement mode only decides whether SmoothPath moves the transforms
                    // or the rigidbodies.
                    smoothPath.ApplyPathToRigidbodiesForValues<Brick_Base>(bricks, personnalOffset + (offset * inputSpeedMultiplier));
                    break;
                case BrickPlacementMode.TRANSFORM:
                    smoothPath.ApplyPathToTransformForValues<Brick_Base>(bricks, personnalOffset + (offset * inputSpeedMultiplier));
                    break;
                default:
                    smoothPath.ApplyPathToTransformForValues<Brick_Base>(bricks, personnalOffset + (offset * inputSpeedMultiplier));
                    break;
            }
        }
    }
    #endregion



    public Vector3 GetPositiveDirectionVector(float floatValue) {
        // The path direction is reversed when the multiplier is negative. Mathf.Sign(0) is 1, so a
        // multiplier of zero keeps it.
        return (smoothPath.GetPositiveDirectionVector(floatValue) * Mathf.Sign(inputSpeedMultiplier));
    }

    /// <summary>
    /// Recomputes the offset of the last placement from the manager's stored position value.
    /// Brick_Base adds its own path position to this to find where it currently sits.
    /// </summary>
    public float GetPathPositionCurrentOffset() {
        float offset = 0f;
        if(owner != null) {
            offset += owner.GetPositionValue() * inputSpeedMultiplier;
        }
        offset += personnalOffset;
        return offset;
    }

    [ContextMenu("Repeat Bricks config scheme until path is full")]
    private void RepeatBricksConfigSchemeUntilPathIsFull() {
        if(configWithPrefabs == null) {
            configWithPrefabs = new List<GameObject>();
        }
        int ogConfiglength = configWithPrefabs.Count;
        int pathLength = Mathf.RoundToInt(smoothPath.pathLength / brickSize);
        for(int ogConfigindex = ogConfiglength; ogConfiglength > 0 && ogConfigindex < pathLength; ogConfigindex++) {
            var indexInOgConfig = ogConfigindex % ogConfiglength;
            configWithPrefabs.Add(configWithPrefabs[indexInOgConfig]);
        }
    }
}
