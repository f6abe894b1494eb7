/*
 * Lays a trail mesh behind a wheel while its trigger touches something. FixedUpdate clears the
 * contact flag and opens a step, OnTriggerStay sets the flag again, and Update then adds one quad
 * from the previous pose to the current one. Quads live in a ring of Steps slots, so the oldest
 * quad is overwritten once all slots are used.
 */
using UnityEngine;

public class WheelTrailRenderer : MonoBehaviour
{
    public int Steps = 100;
    public float Lenght = 1f;
    public float Width = 1f;
    public Material Material;

    private static Transform parent;
    private Transform rendererTransform;
    private int[] triangles;
    private Vector3[] vertices;
    private Vector2[] uv;
    private int index;
    private Mesh mesh;
    private Vector3 prevPos;
    private Vector3 prevRight;
    private float uvPos;
    private bool colliding = false;
    private bool step = false;


    protected void Awake()
    {
        // All trails share one root, which is made again if it was destroyed. The root and each
        // renderer stay at the origin, so the world-space vertices from AddStep stay where they
        // were laid.
        if (parent == null) { parent = new GameObject("Trails").transform; }
        mesh = new Mesh { name = "Trail" };
        mesh.MarkDynamic();
        // These arrays are sized once from Steps, and slots not yet written keep all-zero vertices
        // that draw nothing.
        triangles = new int[Steps * 6];
        vertices = new Vector3[Steps * 4];
        uv = new Vector2[Steps * 4];

        CreateTriangles();

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        rendererTransform = new GameObject("TrailRenderer").transform;
        rendererTransform.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Material;
        rendererTransform.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        rendererTransform.SetParent(parent);

        prevPos = transform.position;
        prevRight = transform.right;
    }

    protected void OnDestroy()
    {
        if (rendererTransform != null) { Destroy(rendererTransform.gameObject); }
        // The mesh was created in code, so it is destroyed here along with the renderer object.
        Destroy(mesh);
    }

    /// <summary>
    /// Adds at most one quad per physics step, and only if a trigger contact was seen in that step.
    /// Between steps in contact the previous pose is kept, so the next quad joins this one.
    /// </summary>
    protected void Update()
    {
        if (colliding && step)
        {
            step = false;
            AddStep();
            UpdateMesh();
        }
        else if (colliding)
        {
            return;
        }
        // Out of contact, the pose follows the wheel every frame, so a new trail starts where
        // contact began.
        prevPos = transform.position;
        prevRight = transform.right;
    }

    protected void FixedUpdate()
    {
        colliding = false;
        step = true;
    }

    private void CreateTriangles()
    {
        for (int i = 0; i < Steps; i++)
        {
            var triangleIndex = i * 6;
            var vertexIndex = i * 4;
            // Quad i uses vertices 4i to 4i+3 as two triangles that share 4i+1 and 4i+2; for
            // example, quad 2 fills triangle entries 12 to 17 from vertices 8 to 11.
            triangles[triangleIndex] = vertexIndex;
            triangles[triangleIndex + 1] = vertexIndex + 1;
            triangles[triangleIndex + 2] = vertexIndex + 2;

            triangles[triangleIndex + 3] = vertexIndex + 1;
            triangles[triangleIndex + 4] = vertexIndex + 3;
            triangles[triangleIndex + 5] = vertexIndex + 2;
        }
    }

    private void AddStep()
    {
        var pos = transform.position;
        var right = transform.right;
        var diff = (pos - prevPos).magnitude;
        var i = index * 4;
        vertices[i + 0] = prevPos + prevRight * Width * .5f;
        vertices[i + 1] = prevPos + prevRight * Width * -.5f;
        vertices[i + 2] = pos + right * Width * .5f;
        vertices[i + 3] = pos + right * Width * -.5f;

        uv[i + 0] = new Vector2(uvPos, 1);
        uv[i + 1] = new Vector2(uvPos, 0);
        // u grows by distance over Lenght: starting from 0.8, a move of 0.5 with Lenght 1 ends
        // this quad at 1.3, and the wrap below starts the next quad at 0.3, which lines up when
        // the texture repeats.
        uvPos += diff / Lenght;

        uv[i + 2] = new Vector2(uvPos, 1);
        uv[i + 3] = new Vector2(uvPos, 0);

        uvPos = Mathf.Repeat(uvPos, 1);

        index = (index + 1) % Steps;
    }

    private void UpdateMesh()
    {
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    protected void OnTriggerStay(Collider collider)
    {
        colliding = true;
    }
}
