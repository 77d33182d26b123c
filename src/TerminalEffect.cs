/*
 * Adds a mesh filter and renderer at start and fills the mesh with two triangles covering the unit
 * square in the XY plane. It then sets the given shader and passes two colour properties whose
 * components exceed 1. Update does nothing.
 */
using UnityEngine;

public class TerminalEffect : MonoBehaviour
{

    public Shader m_shader;

    // Use this for initialization
    void Start()
    {

        gameObject.AddComponent<MeshFilter>();
        MeshRenderer mRend = gameObject.AddComponent<MeshRenderer>();
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        // Six vertices with none shared, forming triangles (0,0)-(0,1)-(1,1) and
        // (1,1)-(1,0)-(0,0).
        mesh.vertices = new Vector3[] {
      new Vector3(0f, 0f, 0f),
      new Vector3(0f, 1f, 0f),
      new Vector3(1f, 1f, 0f),

      new Vector3(1f, 1f, 0f),
      new Vector3(1f, 0f, 0f),
      new Vector3(0f, 0f, 0f)
    };

        mesh.triangles = new int[] { 0, 1, 2, 3, 4, 5 };

        mRend.material.shader = m_shader;
        mRend.material.SetColor(Shader.PropertyToID("_TermColor"), new Color(0.5f, 3.0f, 0.5f));
        mRend.material.SetColor(Shader.PropertyToID("_TermBoltColor"), new Color(0.0f, 0.0f, 10.0f));

    }

    // Update is called once per frame
    void Update()
    {

    }

}
