/*
 * Builds static ground collision for a curve out of box colliders, one box per stretch of curve
 * points that stays nearly straight. Create walks the point list once, growing a segment from its
 * start point until the direction has bent far enough or the segment has become long enough. It
 * then closes the segment with GenerateBox and starts a new one at the segment's end. Each box is
 * a child of the curve, tagged and layered as ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurveBoxCollider : MonoBehaviour {
    private const float _colliderDepth = 5f;

    /// <summary>
    /// Centers the box on the segment midpoint and rotates its local x axis onto the segment, so
    /// the box's x size equals the segment length. The center is shifted down by half the 5-unit
    /// depth so the top face lies on the segment and the solid part sits below the curve.
    /// </summary>
    private static void GenerateBox(Curve c, Vector3 va, Vector3 vb) {
        GameObject newGo = new GameObject("c");
        Vector3 d = vb - va;
        newGo.layer = 10;
        newGo.transform.parent = c.transform;
        newGo.tag = GameSettings.GroundColliderTag;
        newGo.layer = GameSettings.GroundLayer;
        newGo.transform.localPosition = Vector3.Lerp(va, vb, 0.5f);
        newGo.transform.localRotation = Quaternion.FromToRotation(Vector3.right, d);
        BoxCollider bc = newGo.AddComponent<BoxCollider>();
        bc.size = new Vector3(d.magnitude, _colliderDepth, 10f);
        bc.center = new Vector3(0, -_colliderDepth / 2f, 0f);
    }

    public static void Create(Curve curve) {
        List<Vector3> points = curve.GetPoints();
        List<Vector3>.Enumerator pe = points.GetEnumerator();
        pe.MoveNext();
        Vector3 last = pe.Current;
        pe.MoveNext();
        Vector3 current_last = pe.Current;
        float accumDelta = 0f;
        float accumDistance = 0f;
        // The bend is summed as 1 minus the dot product of the segment direction and the next
        // step's direction. Points one unit apart on a straight line add no bend but one unit of
        // distance per step, so the sixth step passes 5 and closes a box six units long.
        while(pe.MoveNext()) {
            Vector3 next = pe.Current;
            Vector3 currentDir = (current_last - last).normalized;
            Vector3 nextDir = (next - current_last).normalized;
            float dp = Vector3.Dot(currentDir, nextDir);
            accumDelta += 1f - dp;
            accumDistance += (next - current_last).magnitude;
            // Closing a box makes current_last the shared start of the next segment, so
            // neighbouring boxes meet with no gap.
            if(accumDelta > 0.002f || accumDistance > _colliderDepth) {
                GenerateBox(curve, last, current_last);
                last = current_last;
                current_last = next;
                accumDelta = 0f;
                accumDistance = 0f;
            } else {
                current_last = next;
            }
        }
        // Closes the last open segment, which the loop leaves unfinished when the points run out.
        GenerateBox(curve, last, current_last);
    }
}
