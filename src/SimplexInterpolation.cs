/*
 * Static helpers that interpolate values over a 2D triangle and test whether a point lies in a
 * triangle. Both Lerp overloads weight each vertex's value by the area of the sub-triangle formed
 * by the point and the other two vertices, then divide by the full area. A zero-area triangle
 * falls back to vertex A's value. PointIsInTriangle runs SameSide once per edge.
 */
using UnityEngine;

public static class SimplexInterpolation
{
    public static float Lerp(Vector2 a_point,
                             Vector2 a_vertexA, float a_valueA,
                             Vector2 a_vertexB, float a_valueB,
                             Vector2 a_vertexC, float a_valueC)
    {
        // For A(0,0), B(1,0), C(0,1) and point (0,0), only area B-C-P is nonzero at 0.5, and the
        // full area is 0.5, so the result is valueA. Areas are absolute, so the weights sum to one
        // only for points inside or on the triangle.
        float sigmaA = AreaOfTriangle(a_vertexA, a_vertexB, a_point) * a_valueC;
        float sigmaB = AreaOfTriangle(a_vertexA, a_vertexC, a_point) * a_valueB;
        float sigmaC = AreaOfTriangle(a_vertexB, a_vertexC, a_point) * a_valueA;
        float fullArea = AreaOfTriangle(a_vertexA, a_vertexB, a_vertexC);

        if (Mathf.Approximately(fullArea, 0.0f))
        {
            Debug.LogError("Cannot interpolate for triangle of area 0");
            return a_valueA;
        }

        return (sigmaA + sigmaB + sigmaC) / fullArea;
    }

    public static Vector3 Lerp(Vector2 a_point,
                               Vector2 a_vertexA, Vector3 a_valueA,
                               Vector2 a_vertexB, Vector3 a_valueB,
                               Vector2 a_vertexC, Vector3 a_valueC)
    {
        // Same weighting as the float overload, applied to each vector component.
        Vector3 sigmaA = AreaOfTriangle(a_vertexA, a_vertexB, a_point) * a_valueC;
        Vector3 sigmaB = AreaOfTriangle(a_vertexA, a_vertexC, a_point) * a_valueB;
        Vector3 sigmaC = AreaOfTriangle(a_vertexB, a_vertexC, a_point) * a_valueA;
        float fullArea = AreaOfTriangle(a_vertexA, a_vertexB, a_vertexC);

        if (Mathf.Approximately(fullArea, 0.0f))
        {
            Debug.LogError("Cannot interpolate for triangle of area 0");
            return a_valueA;
        }

        return (sigmaA + sigmaB + sigmaC) / fullArea;
    }


    public static bool SameSide(Vector3 a_pointA, Vector3 a_pointB, Vector3 a_vertexA, Vector3 a_vertexB)
    {
        Vector3 cp1 = Vector3.Cross(a_vertexB - a_vertexA, a_pointA - a_vertexA);
        Vector3 cp2 = Vector3.Cross(a_vertexB - a_vertexA, a_pointB - a_vertexA);
        // A zero dot product, from a point on the edge's line, counts as the same side, so points
        // on an edge are inside.
        if (Vector3.Dot(cp1, cp2) >= 0)
        {
            return true;
        }
        return false;
    }

    public static bool PointIsInTriangle(Vector3 a_point, Vector3 a_vertexA, Vector3 a_vertexB, Vector3 a_vertexC)
    {
        if (SameSide(a_point, a_vertexA, a_vertexB, a_vertexC) && SameSide(a_point, a_vertexB, a_vertexA, a_vertexC) && SameSide(a_point, a_vertexC, a_vertexA, a_vertexB))
        {
            return true;
        }
        return false;
    }

    static float AreaOfTriangle(Vector2 a_vertexA, Vector2 a_vertexB, Vector2 a_vertexC)
    {
        // Half the absolute shoelace determinant: (0,0), (2,0), (0,2) gives 4 / 2 = 2.
        return Mathf.Abs((a_vertexA.x * (a_vertexB.y - a_vertexC.y) + a_vertexB.x * (a_vertexC.y - a_vertexA.y) + a_vertexC.x * (a_vertexA.y - a_vertexB.y)) / 2f);
    }

    static float VolumeOfTetrahedron(Vector3 a_vertexA, Vector3 a_vertexB, Vector3 a_vertexC)
    {
        return Mathf.Abs( (a_vertexA.x * (a_vertexB.y * a_vertexC.z - a_vertexB.z * a_vertexC.y) + a_vertexA.y * (a_vertexB.x * a_vertexC.z - a_vertexB.z * a_vertexC.x) - a_vertexA.z * (a_vertexB.x * a_vertexC.y - a_vertexB.y * a_vertexC.x)) / 6f );
    }
}
