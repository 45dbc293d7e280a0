/*
 * Turns a heading in degrees about the y axis into a flat force: 0 points along +z, 90 along +x.
 */
using UnityEngine;

public class Util {
    /// <summary>
    /// 沿朝向角度(绕y轴)得到地面上的力
    /// </summary>
    public static Vector3 GetForceByAngles(float angle, float force) {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Sin(rad) * force, 0, Mathf.Cos(rad) * force);
    }
}
