/*
 * Shows a generated map either as a texture on a plane scaled to the texture's pixel size, or as a
 * mesh with a matching collider.
 */
using UnityEngine;

public class MapDisplay : MonoBehaviour {
    [SerializeField] private Renderer     textureRenderer;
    [SerializeField] private MeshFilter   meshFilter;
    [SerializeField] private MeshRenderer meshRenderer;

    public void DrawTexture(Texture2D texture) {
        textureRenderer.sharedMaterial.mainTexture = texture;
        textureRenderer.transform.localScale = new Vector3(texture.width, 1, texture.height);
    }

    public void DrawMesh(MeshData meshData) {
        Mesh mesh = meshData.CreateMesh();
        meshFilter.sharedMesh = mesh;

        // The old collider on the child named "Mesh" is destroyed and a new one is added, because
        // Destroy only takes effect at the end of the frame.
        GameObject walls = transform.Find("Mesh").gameObject;
        Destroy(walls.GetComponent<MeshCollider>());
        MeshCollider collider = walls.AddComponent<MeshCollider>();
        collider.sharedMesh = mesh;

        // Zero friction with Minimum combine modes means anything touching the walls slides along
        // them, whatever friction its own material has.
        PhysicMaterial material = new PhysicMaterial();
        material.dynamicFriction = 0f;
        material.staticFriction = 0f;

        material.frictionCombine = PhysicMaterialCombine.Minimum;
        material.bounceCombine = PhysicMaterialCombine.Minimum;

        collider.sharedMaterial = material;
    }
}
