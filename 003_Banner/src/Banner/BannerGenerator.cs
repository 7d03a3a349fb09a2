/*
 * Builds a banner mesh and material for a BannerData and assigns them to its MeshFilter and
 * MeshRenderer. GenerateMesh copies the vertices and triangles of bannerMesh, or of a quad built
 * from rect, and writes main-layer UVs to channel 0, symbol-layer UVs to channel 1 and sway data
 * to vertex colors. CreateMaterial copies the renderer's material and sets the three banner
 * colors. Both results are cached per data object; Start applies the serialized data and Init
 * replaces it, destroying what was built for the previous data.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Banner
{
    /// <summary>
    /// Attach to any quad to have banner mesh with banner shader generated.
    /// </summary>
    public sealed class BannerGenerator : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter meshFilter;
        [SerializeField]
        private MeshRenderer meshRenderer;
        /// <summary>
        /// Point treated as fixed for sway: vertices within moveFixMinRadius of it get weight 0 and
        /// those beyond moveFixMaxRadius get weight 1.
        /// </summary>
        [SerializeField]
        private Vector3 moveFixPoint = Vector3.zero;
        [SerializeField]
        private float moveFixMinRadius;
        [SerializeField]
        private float moveFixMaxRadius = 1;
        /// <summary>
        /// Per-axis weights whose products with a vertex's coordinates are summed into the green
        /// vertex channel.
        /// </summary>
        [SerializeField]
        private Vector3 flagMoveScale = Vector3.one;
        [SerializeField]
        private BannerData data = new BannerData();
        [SerializeField]
        private Rect rect = new Rect(Vector2.zero, Vector2.one);
        [SerializeField]
        private Mesh bannerMesh;
        /// <summary>
        /// The caches are kept per generator, so its own rect, source mesh and sway shape its banner;
        /// they are keyed by BannerData reference, not by content.
        /// </summary>
        private Dictionary<BannerData, Material> cachedMaterials
            = new Dictionary<BannerData, Material>();
        private Dictionary<BannerData, Mesh> cachedMeshes
            = new Dictionary<BannerData, Mesh>();
        public void Init(BannerData newData)
        {
            // The mesh and material made for the old data are dropped and destroyed before switching.
            if (cachedMaterials.Remove(data, out var oldMaterial)) Destroy(oldMaterial);
            if (cachedMeshes.Remove(data, out var oldMesh)) Destroy(oldMesh);
            data = newData;
            meshFilter.sharedMesh = GetMesh(data);
            meshRenderer.sharedMaterial = GetMaterial(data);
        }
        private void Start()
        {
            meshFilter.sharedMesh = GetMesh(data);
            meshRenderer.sharedMaterial = GetMaterial(data);
        }
        /// <summary>
        /// Builds on the first request for a data reference and returns that same instance
        /// afterwards.
        /// </summary>
        private Material GetMaterial(BannerData data)
        {
            if (cachedMaterials.ContainsKey(data))
            {
                return cachedMaterials[data];
            }
            var mat = CreateMaterial(data);
            cachedMaterials.Add(data, mat);
            return mat;
        }
        private Mesh GetMesh(BannerData data)
        {
            if (cachedMeshes.ContainsKey(data))
            {
                return cachedMeshes[data];
            }
            var mesh = GenerateMesh(data);
            cachedMeshes.Add(data, mesh);
            return mesh;
        }
        private Material CreateMaterial(BannerData data)
        {
            // Starts from a copy of the shared material the renderer currently holds, so its
            // shader and other properties carry over, and sets only the three colors.
            var material = new Material(meshRenderer.sharedMaterial);
            material.SetColor("_Color", data.MainColor);
            material.SetColor("_SecondaryColor", data.SecondaryColor);
            material.SetColor("_SymbolColor", data.SymbolColor);
            return material;
        }
        [ContextMenu("Regenerate Mesh")]
        public void RegenerateMesh()
        {
            if (meshFilter == null)
            {
                return;
            }
            // DestroyImmediate also works in edit mode, where this context-menu command can run;
            // the new mesh then takes the same cache slot.
            if (cachedMeshes.TryGetValue(data, out var oldMesh)) DestroyImmediate(oldMesh);
            meshFilter.sharedMesh = cachedMeshes[data] = GenerateMesh(data);
        }
        public Mesh GenerateMesh(BannerData data)
        {
            var mesh = new Mesh();
            // Without an assigned bannerMesh, a temporary quad built from rect is used.
            var targetMesh = bannerMesh;
            if(targetMesh == null)
            {
                targetMesh = CreateDummy();
            }
            var vertices = targetMesh.vertices;
            var indices = targetMesh.triangles;
            // Only the temporary quad is destroyed, after its arrays have been copied out;
            // bannerMesh is only read.
            if (targetMesh != bannerMesh) DestroyImmediate(targetMesh);
            var mainUVs = new Vector2[vertices.Length];
            var symbolUVs = new Vector2[vertices.Length];
            var colors = new Color[vertices.Length];
            for (int i = 0; i < vertices.Length;i++)
            {
                mainUVs[i] = data.GetMainUV(rect, vertices[i]);
            }
            for (int i = 0; i < vertices.Length; i++)
            {
                symbolUVs[i] = data.GetSymbolUV(rect, vertices[i]);
            }
            for (int i = 0; i < colors.Length; i++)
            {
                var pos = Vector3.Scale(vertices[i], flagMoveScale);
                // Red holds the sway weight from GetMoveDistance, green holds the sum of the
                // scaled coordinates and blue is 0, with alpha 1. Example: flagMoveScale (1,1,0)
                // and vertex (0.5,0.25,0) give green 0.75.
                colors[i] = new Color(GetMoveDistance(vertices[i]), pos.x+pos.y+pos.z, 0);
            }
            mesh.SetVertices(vertices);
            mesh.SetUVs(0, mainUVs);
            mesh.SetUVs(1, symbolUVs);
            mesh.SetColors(colors);
            mesh.SetTriangles(indices, 0);
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            // Passing true frees the CPU-side copy, so the returned mesh's data can no longer be
            // read back from script.
            mesh.UploadMeshData(true);
            return mesh;
        }
        private float GetMoveDistance(Vector3 position)
        {
            // Example with the fix point at the origin and radii 0 and 1: a vertex at distance 0.5
            // gets 0.5, and one at distance 2 is clamped to 1.
            return Mathf.Clamp01((((position - moveFixPoint).magnitude) - moveFixMinRadius) / (moveFixMaxRadius - moveFixMinRadius));
        }
        private Mesh CreateDummy()
        {
            var mesh = new Mesh();
            var scale = rect.size * 0.5f;
            var vertices = new List<Vector3>()
            {
                (Vector3)rect.center + new Vector3(-scale.x, scale.y),
                (Vector3)rect.center + new Vector3(scale.x, scale.y),
                (Vector3)rect.center + new Vector3(scale.x, -scale.y),
                (Vector3)rect.center + new Vector3(-scale.x, -scale.y),
            };
            // Two triangles over top-left, top-right, bottom-right and bottom-left, wound
            // clockwise when seen from negative z.
            var indices = new List<int>()
            {
                0,1,2,
                0,2,3
            };
            mesh.SetVertices(vertices);
            mesh.SetTriangles(indices, 0);
            return mesh;
        }
        private void OnDestroy()
        {
            // Releases only the mesh and material cached for the current data.
            if (cachedMeshes.Remove(data, out var mesh)) Destroy(mesh);
            if (cachedMaterials.Remove(data, out var material)) Destroy(material);
        }
    }
}
