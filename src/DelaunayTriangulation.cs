/*
 * Holds small index-based records for triangulation: a triangle as three vertex indices, and an
 * edge as two.
 */
using UnityEngine;

struct Triangle
{
    public int VertexA;
    public int VertexB;
    public int VertexC;

    public Triangle(int a_vertexA, int a_vertexB, int a_vertexC)
    {
        VertexA = a_vertexA;
        VertexB = a_vertexB;
        VertexC = a_vertexC;
    }
}

internal class Edge
{
    public int VertexA;
    public int VertexB;

    public Edge(int a_vertexA, int a_vertexB)
    {
        this.VertexA = a_vertexA;
        this.VertexB = a_vertexB;
    }

    /// <summary>
    /// A default edge joins vertex 0 to itself.
    /// </summary>
    public Edge() : this(0, 0) { }

    /// <summary>
    /// Edges match regardless of direction: (2,5) equals both (5,2) and (2,5).
    /// </summary>
    public bool Equals(Edge other)
    {
        return (this.VertexA == other.VertexB && this.VertexB == other.VertexA) ||
                (this.VertexA == other.VertexA && this.VertexB == other.VertexB);
    }
}
