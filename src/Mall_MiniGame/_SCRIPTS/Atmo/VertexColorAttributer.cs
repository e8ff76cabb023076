/*
 * Paints every vertex of this object's mesh with VertexColor at start, and again whenever
 * AttributeColor is set.
 */
using UnityEngine;

public class VertexColorAttributer : MonoBehaviour
{
    public bool AttributeColor;
    public Color VertexColor = new Color(1f, 1f, 1f, 1f);

    void Start()
    {
        ColorMesh();
    }

    void Update()
    {
        // AttributeColor acts as a one-shot trigger that clears itself after recoloring.
        if (AttributeColor)
        {
            ColorMesh();
            AttributeColor = false;
        }
    }

    void ColorMesh()
    {
        Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
        Color32[] colorMesh = new Color32[mesh.vertices.Length];

        for (int i = 0; i < mesh.vertices.Length; i++)
            colorMesh[i] = VertexColor;

        mesh.colors32 = colorMesh;

        Debug.Log("Added Color");
    }
}
