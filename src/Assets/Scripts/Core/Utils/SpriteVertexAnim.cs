using UnityEngine;

/// <summary>
/// Builds a quad mesh at Start and recomputes its four vertices every frame. Each corner is
/// displaced by a cosine offset on x and a sine offset on y with its own phase, speed and
/// amplitude. That offset is then rotated by the per-vertex angle plus globalRotation. Missing
/// MeshRenderer and MeshFilter components are added, and the mesh, material and texture are
/// assigned.
/// </summary>
public class SpriteVertexAnim : MonoBehaviour
{
    [System.Serializable]
    public class VertexParams
    {
        /// <summary>
        /// Index i is vertex i in computeMesh's order: top-left, top-right, bottom-left,
        /// bottom-right. The default amplitudes of (1,1,0,0) therefore move only the top corners.
        /// </summary>
        public float[] vertex = new float[4];

        public VertexParams(float _v1, float _v2, float _v3, float _v4)
        {
            vertex[0] = _v1;
            vertex[1] = _v2;
            vertex[2] = _v3;
            vertex[3] = _v4;
        }
    }

    Mesh _mesh;
    public Texture _texture;
    public Material _material;

    public float globalSync = 0;
    public float globalRotation = 0; // Rotation de tous les vertex
    public float globalSpeed = 1;
    public float globalAmplitude = 1;

    public Vector2 SpriteSize = new Vector2(1, 1);

    public VertexParams speedX = new VertexParams(1, 1, 1, 1);
    public VertexParams speedY = new VertexParams(1, 1, 1, 1);

    public VertexParams vertexSync = new VertexParams(0, 0, 0, 0);
    public VertexParams vertexSyncX = new VertexParams(0, 0, 0, 0);
    public VertexParams vertexSyncY = new VertexParams(0, 0, 0, 0);
    public VertexParams vertexAngle = new VertexParams(0, 0, 0, 0);
    public VertexParams vertexAmplitudeX = new VertexParams(1, 1, 0, 0);
    public VertexParams vertexAmplitudeY = new VertexParams(1, 1, 0, 0);

    void Start()
    {
        CreateMesh();
    }

    public void Update()
    {
        computeMesh();
    }

    void computeMesh()
    {
        // SpriteSize is a half-extent, so the default quad spans from -1 to 1 on both axes, two
        // units on a side.
        Vector3[] originalVertices = new Vector3[4]
        {
            new Vector3(-SpriteSize.x, SpriteSize.y, 0), //A
	        new Vector3(SpriteSize.x, SpriteSize.y, 0), //D
	        new Vector3(-SpriteSize.x, -SpriteSize.y, 0), //C
	        new Vector3(SpriteSize.x, -SpriteSize.y, 0) //B
        };

        Vector3[] modifiedVertices = new Vector3[4];

        float sync = 0.0f;
        float curAngle = 0.0f;
        float x = 0.0f;
        float y = 0.0f;
        float rotatedX, rotatedY;
        float cosa, sina;

        float currentTime = Time.time;
        for (uint i = 0; i < 4; ++i)
        {
            // The shared time phase is offset per vertex, so the corners can wave out of step with
            // one another.
            sync = currentTime * globalSpeed + globalSync + vertexSync.vertex[i];
            curAngle = vertexAngle.vertex[i] + globalRotation;

            // Example at time 0 with the defaults: sync is 0, x = cos(0) * 1 * 1 = 1 and y =
            // sin(0) = 0. The angle is 0, so vertex 0 moves from (-1,1) to (0,1).
            x = Mathf.Cos(sync * speedX.vertex[i] + vertexSyncX.vertex[i]) * vertexAmplitudeX.vertex[i] * globalAmplitude;
            y = Mathf.Sin(sync * speedY.vertex[i] + vertexSyncY.vertex[i]) * vertexAmplitudeY.vertex[i] * globalAmplitude;
            // The angles are in radians because the Mathf trigonometry functions take radians.
            cosa = Mathf.Cos(curAngle);
            sina = Mathf.Sin(curAngle);

            // A standard 2D rotation of the offset, applied before it is added to the corner.
            rotatedX = x * cosa - (y * sina);
            rotatedY = x * sina + y * cosa;

            modifiedVertices[i] = new Vector3(originalVertices[i].x + rotatedX, (originalVertices[i].y + rotatedY), 0);
        }
        // The UVs follow the vertex order, mapping the texture's corners onto the quad's corners.
        Vector2[] uvs = new Vector2[4]
        {
            new Vector2(0, 1),
	        new Vector2(1, 1),
	        new Vector2(0, 0),
	        new Vector2(1, 0)
        };
        // Two triangles share the diagonal between vertices 1 and 2.
        int[] tris = new int[6]
        {
            0, 1, 2,
            2, 1, 3
        };
        // Clearing first lets the new vertex array be set without being checked against the
        // previous triangle list.
        _mesh.Clear();
        _mesh.vertices = modifiedVertices;
        _mesh.uv = uvs;
        _mesh.triangles = tris;
        _mesh.RecalculateNormals();
    }

    void CreateMesh()
    {
        _mesh = new Mesh();
        // The mesh is filled before it is handed to the MeshFilter, so the first frame already
        // shows the shape.
        computeMesh();

        GameObject curObj = gameObject;
        if (curObj.GetComponent<MeshRenderer>() == null)
        {
            curObj.AddComponent<MeshRenderer>();
        }
        if (curObj.GetComponent<MeshFilter>() == null)
        {
            curObj.AddComponent<MeshFilter>();
        }

        curObj.GetComponent<MeshFilter>().mesh = _mesh;

        // This writes through sharedMaterial, so the texture change applies to every renderer that
        // uses that material.
        curObj.GetComponent<Renderer>().sharedMaterial = _material;
        curObj.GetComponent<Renderer>().sharedMaterial.mainTexture = _texture;
    }
}
