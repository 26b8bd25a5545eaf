/*
 * Gives a curve 2D ground collision with an EdgeCollider2D on a child object. Create places that
 * child at the curve's local origin with the ground tag and layer, and Setup adds the collider.
 * Each frame, Update compares the curve's point count with the stored count. When they differ and
 * the curve has points, it reloads the collider from the points, converted with XY().
 */
using UnityEngine;
using System.Collections.Generic;

public class CurveEdgeCollider : MonoBehaviour {
    protected EdgeCollider2D _edgeCollider;

    private Curve _curve;
    /// <summary>
    /// Point count compared against the curve's current count in Update to decide whether the
    /// collider is reloaded.
    /// </summary>
    private int _curveCount;

    private void InitMesh() { }

    public static void Create(Curve curve) {
        GameObject newGo = new GameObject("Collision Edge");
        newGo.tag = GameSettings.GroundColliderTag;
        newGo.layer = GameSettings.GroundLayer;
        newGo.transform.parent = curve.transform;
        newGo.transform.localPosition = Vector3.zero;
        newGo.AddComponent<CurveEdgeCollider>().Setup(curve);
    }

    private void Setup(Curve curve) {
        _curve = curve;
        _edgeCollider = gameObject.AddComponent<EdgeCollider2D>();
    }

    private void Update() {
        List<Vector3> points = _curve.GetPoints();
        int pointsCount = points.Count;
        if(_curveCount != pointsCount) {
            if(pointsCount > 0) {
                // Reset runs before the new points are assigned, so the point array replaces the
                // collider's previous state wholesale.
                _edgeCollider.Reset();
                _edgeCollider.points = points.ConvertAll<Vector2>(c => { return c.XY(); }).ToArray();
            } else {
                return;
            }
        }
    }
}
