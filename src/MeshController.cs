using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The animated mesh: its own vertices, then one vertex per line in the order of the line list.
/// </summary>
public class MeshController : MonoBehaviour
{
    [SerializeField] private MeshFilter redLines, animatedMesh;

    private readonly List<int> lineIds = new List<int>();

    public static MeshController Instance;
    public MeshFilter RedLines => redLines;
    public MeshFilter AnimatedMesh => animatedMesh;
    public Vector3[] Vertex3D { get; private set; } = new Vector3[0];

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Starting: each line's vertex begins at its start point, in canvas space as the playback
    /// converts points. Stopping: the resting mesh's vertices go back.
    /// </summary>
    public void NeedMeshForAnimation(bool starting, Mesh mesh)
    {
        lineIds.Clear();
        if (starting)
        {
            List<Vector3> vertices = mesh.vertices.Take(Constants.DEFAULT_VERTICES_COUNT).ToList();
            Transform canvasSpace = AnimationController.Instance.transform;
            foreach (Line line in AnimationLinesController.Instance.LineData.lines)
            {
                vertices.Add(VectorHelper.ConvertVector(VectorHelper.GetPosition(line.StartPosition), canvasSpace));
                lineIds.Add(line.ID);
            }
            Vertex3D = vertices.ToArray();
        }
        else
        {
            Vertex3D = mesh.vertices;
        }

        animatedMesh.mesh.vertices = Vertex3D;
        animatedMesh.gameObject.SetActive(starting);
    }

    public void ClearMesh()
    {
        lineIds.Clear();
        Vertex3D = Vertex3D.Take(Constants.DEFAULT_VERTICES_COUNT).ToArray();
    }

    public void RemoveVertex(Line line)
    {
        int index = lineIds.IndexOf(line.ID);
        if (index == -1)
        {
            return;
        }

        lineIds.RemoveAt(index);
        List<Vector3> vertices = Vertex3D.ToList();
        vertices.RemoveAt(Constants.DEFAULT_VERTICES_COUNT + index);
        Vertex3D = vertices.ToArray();
    }

    public void ShowHideAdditionalMeshes(bool visible)
    {
        redLines.gameObject.SetActive(visible);
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
