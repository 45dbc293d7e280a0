/*
 * Every frame, rebuilds the navigation mesh data over a box at the object's position sized by its
 * scale, until disableDynamicNavMesh is set.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 随地图缩小重建导航网格
/// </summary>
public class LocalNavMeshBuilder : MonoBehaviour {
    // 地图缩到最小后不再重建
    [HideInInspector]
    public bool disableDynamicNavMesh = false;

    void Update() {
        if (!disableDynamicNavMesh) {
            NavMeshBuilder.UpdateNavMeshData(new Bounds(transform.position, transform.localScale));
        }
    }
}
