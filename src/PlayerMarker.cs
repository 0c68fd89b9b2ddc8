/*
 * Draws a marker mesh from a TimedSpline of recorded points. Each frame it builds either a small
 * square around the spline's point at time 0 or, when the curve has moved far enough in x, a
 * ribbon sampled every step seconds over recordTime. AddPoint damps each point's vertical change
 * before storing it. While the frame time is near zero, rendering is hidden and the mesh is left
 * as it is.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour {
    public float recordTime = 5.0f;
    float step = 0.25f;
    public float width = 0.002f;

    public TimedSpline xyCurve;
    Vector3[] vertexesSimple = new Vector3[4];
    Vector3[] verticesTrail;
    Vector2[] textureCoordinatesTrail;
    int[] trianglesTrail;
    /// <summary>
    /// Two triangles over the square's corners: 0 and 1 on the right, 2 and 3 on the left.
    /// </summary>
    int[] trianglesSimple = new int[6]{0, 1, 3, 0, 3, 2 }; 
    Vector2[] textureCoordinatesSimple = new Vector2[4]
    {
        new Vector2(1, 1),
        new Vector2(1, 0),
        new Vector2(0.5f, 1),
        new Vector2(0.5f, 0)
    };

    // Use this for initialization
    void Start()
    {
        Mesh triangleMesh = new Mesh();

        GetComponent<MeshFilter>().mesh = triangleMesh;
        if (xyCurve == null)
        {
            xyCurve = new TimedSpline(recordTime, 0.002f);
        }
        GetComponent<Renderer>().sharedMaterial.renderQueue = 4001;
    }


    private void SimpleMesh() {

        float curWidth = width * 0.5f;

        Vector3[] vertexes = vertexesSimple;
        var pos = xyCurve.Evaluate(0);

        vertexes[0] = pos + (Vector3.right + Vector3.up) * curWidth;
        vertexes[1] = pos + (Vector3.right + Vector3.down) * curWidth;
        vertexes[2] = pos + (Vector3.left + Vector3.up) * curWidth;
        vertexes[3] = pos + (Vector3.left + Vector3.down) * curWidth;

        int[] triangles = trianglesSimple;
        Vector2[] textureCords = textureCoordinatesSimple;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        // Clears first so the trail's triangle indices, which reach past these four vertices, are
        // gone before the smaller vertex array is assigned.
        mesh.Clear();
        mesh.vertices = vertexes;
        mesh.uv = textureCords;
        mesh.triangles = triangles;
    }


    /// <summary>
    /// Buffers only grow, and only when size exceeds the current vertex count. The size/2 columns
    /// give (columns - 1) quads of two triangles each; for example, size 40 gives 20 columns and 19
    /// * 6 = 114 indices.
    /// </summary>
    void GetBuffers(ref Vector3[] verticies, ref Vector2[] tectureCords, ref int[] triangles, ref int vertexNum, int size)
    {
        if (vertexNum < size)
        {
            vertexNum = size;

            verticies = new Vector3[vertexNum];
            tectureCords = new Vector2[vertexNum];

            var fCount = vertexNum / 2;
            triangles = new int[((fCount - 1) * 2) * 3];
        }
    }

    int vertexNumTrail = -1;

    private void MeshWithTail()
    {
        int count = Mathf.RoundToInt(recordTime / step);
        int vertexNum = count * 2;//верх + низ

        GetBuffers(ref verticesTrail, ref textureCoordinatesTrail, ref trianglesTrail, ref vertexNumTrail, vertexNum);

        Vector3[] vertexes = verticesTrail;
        int[] triangles = trianglesTrail;
        Vector2[] textureCords = textureCoordinatesTrail;
        int vertexIndex = 0;
        int triangleIndex = 0;
        int texIndex = 0;

        float curWidth = width * 0.5f;

        for (int i = 0; i < count; i++)
        {
            var xy = xyCurve.Evaluate(i * step);
            vertexes[vertexIndex++] = xy + Vector3.up* curWidth;
            vertexes[vertexIndex++] = xy + Vector3.down * curWidth;

            if (i < count - 1)
            {
                // After column i, vertexIndex points at the top vertex of column i + 1; for i = 0
                // the quad is the triangles (1, 3, 0) and (2, 0, 3).
                triangles[triangleIndex++] = vertexIndex - 1;
                triangles[triangleIndex++] = vertexIndex + 1;
                triangles[triangleIndex++] = vertexIndex - 2;

                triangles[triangleIndex++] = vertexIndex;
                triangles[triangleIndex++] = vertexIndex - 2;
                triangles[triangleIndex++] = vertexIndex + 1;
            }

            // U runs from 1 at the first sample down to 1 / count at the last, which is 0.05 with
            // 20 samples.
            float texPos = 1 - (float)i / count;
            textureCords[texIndex++] = new Vector2(texPos, 1);
            textureCords[texIndex++] = new Vector2(texPos, 0);
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertexes;
        mesh.triangles = triangles;
        mesh.uv = textureCords;
    }

    void UpdateMesh()
    {
        var curve = xyCurve;
        float x1, x2;
        Vector3 vec;
        vec = curve.Evaluate(0);
        x1 = vec.x;

        vec = curve.Evaluate(recordTime / 2);
        x2 = vec.x;
        // The trail is used only when x at time 0 exceeds x at half of recordTime by more than
        // width.
        if (x1 - x2 > width)
        {
            MeshWithTail();
        }
        else
        {
            SimpleMesh();
        }
    }


    public void AddPoint(Vector3 point, float period)
    {
        if (xyCurve.pointsNum > 0)
        {
            float delta = 0.5f; //подобрано экспериментально
            var basePoint = xyCurve.lastPoint;
            // Only the vertical change is scaled: from base y 0 to new y 10 with period 0.1, the
            // stored y is 0 + 0.1 * 0.5 * 10 = 0.5.
            point.y = basePoint.y + period * delta * (point.y - basePoint.y);
        }
        xyCurve.AddPoint(point, period);
    }
    // Update is called once per frame
    void Update()
    {
        bool isPause = Time.deltaTime < Mathf.Epsilon;

        GetComponent<Renderer>().enabled = !isPause;

        if (isPause)
            return;

        UpdateMesh();
    }
}
