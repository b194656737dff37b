/*
 * Coordinates several brick paths that share one moving position value. Init can first collect the
 * paths from this object's active children. It then initialises each path, which spawns its bricks
 * and gives each path this manager as owner, and places all bricks at the given position. After
 * that, PlaceBricks moves every path only when the position value changes. The manager also holds
 * shared data that paths and bricks read back: support prefabs, a stored speed, and the side
 * bounce angle used by Brick_Base.
 */
using UnityEngine;
using System.Collections.Generic;

public class BricksManager : MonoBehaviour_CustomBase {

    #region public variables
    public List<GameObject> bricksPrefabs = null;
    public List<Color> bricksPrefabsColors = null;

    public GameObject prefabSupportBody = null;
    /// <summary>
    /// Used in order for the first bricks of each run of bricks on a path; prefabSupportBody is
    /// used for the rest.
    /// </summary>
    public GameObject[] prefabsSupportTail = null;

    public List<BricksManager_BricksPath> bricksPaths;

    
    /// <summary>
    /// Written only by SaveSpeed. Each path multiplies it by its own factor to get its speed.
    /// </summary>
    private float currentSpeed;

    private float oldPositionValue = 0f;

    [Range(0, 90)]
    public float brickSideTrajectoryAngleFromPath = 45; // = (1f, 0, 1f).normalized

    public bool buildBricksPathsFromTransformChildrenAtInit = true;
    #endregion
    
    #region cycle de vie
    [ContextMenu("Build Bricks Paths From Transform Children")]
    private void BuildBricksPathsFromTransformChildren() {
        if(bricksPaths == null) {
            bricksPaths = new List<BricksManager_BricksPath>();
        }
        bricksPaths.Clear();

        for(int i = 0; i < _transform.childCount; i++) {
            var t = _transform.GetChild(i);
            // Inactive children are skipped, and the paths keep their child order.
            if(t.gameObject.activeSelf) {
                var bp = t.GetComponent<BricksManager_BricksPath>();
                if(bp != null) {
                    bricksPaths.Add(bp);
                }
            }
        }
    }

    public virtual void Init(float positionValue) {
        if(buildBricksPathsFromTransformChildrenAtInit)
            BuildBricksPathsFromTransformChildren();

        // Example: Init(3) first sets the stored value to 4, so PlaceBricks(3) sees a change and
        // places everything.
        oldPositionValue = positionValue + 1f; // pour forcer après le premier update à placer les éléments
        for(int i = 0; i < bricksPaths.Count; i++) {
            bricksPaths[i].Init(this);
        }

        PlaceBricks(positionValue);
    }

    public void SaveSpeed(float newSpeed) {
        currentSpeed = newSpeed;
    }
    public float GetSpeed() {
        return currentSpeed;
    }

    public float GetPositionValue() {
        return oldPositionValue;
    }

    public void PlaceBricks(float newPositionValue) {
        // Exact float comparison; passing the same value again moves nothing.
        if(newPositionValue != oldPositionValue) {
            for(int i = 0; i < bricksPaths.Count; i++) {
                bricksPaths[i].PlaceBricksOnCycle(newPositionValue);
            }
        }
        // Stored even when unchanged. GetPositionValue returns it, and the paths use it to compute
        // brick offsets for ball effects.
        oldPositionValue = newPositionValue;
    }

    [ContextMenu("Reset Bricks")]
    public void ResetBricks() {
        DestroyBricks();
        SpawnBricksIfNecessary();
    }

    [ContextMenu("Spawn Bricks If Necessary")]
    private void SpawnBricksIfNecessary() {
        for (int i = 0; i < bricksPaths.Count; i++)
        {
            bricksPaths[i].SpawnBricksIfNecessary();
        }
    }

    [ContextMenu("Destroy Bricks")]
    private void DestroyBricks() {
        for (int i = 0; i < bricksPaths.Count; i++)
        {
            bricksPaths[i].DestroyBricks();
        }
    }
    #endregion
    
    
}
