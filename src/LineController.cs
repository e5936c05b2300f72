using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The line template's component: the renderer, this line's Line and its start and end markers.
/// customPath always begins at the start point and ends at the end point.
/// </summary>
public class LineController : MonoBehaviour
{
    [SerializeField] private LineRenderer lineRenderer;
    [SerializeField] private Line line = new Line();
    [SerializeField] private Image startPoint, endPoint;

    private const float SelectedScale = 1.5f;
    private const float DimmedAlpha = 0.5f;

    public LineRenderer LineRenderer => lineRenderer;
    public Line Line => line;

    private static bool IsCustomPaths => AnimationPointsPanel.Instance != null && AnimationPointsPanel.Instance.IsCustomPaths;

    public void SetPositioForStartPoint(Vector3 uv)
    {
        line.StartPosition = uv;
        if (line.customPath.Count == 0)
        {
            line.customPath.Add(uv);
        }
        else
        {
            line.customPath[0] = uv;
        }

        Vector3 position = VectorHelper.GetConvertedWorldPosition(uv);
        startPoint.transform.position = position;
        if (lineRenderer.positionCount > 0)
        {
            lineRenderer.SetPosition(0, position);
        }
    }

    /// <summary>
    /// In custom-path mode a point that differs from the path's last one is appended; otherwise it
    /// replaces the last one.
    /// </summary>
    public void SetPositioForEndPoint(Vector3 uv)
    {
        line.EndPosition = uv;
        List<Vector2> path = line.customPath;
        if (path.Count < 2 || (IsCustomPaths && path[path.Count - 1] != (Vector2)uv))
        {
            path.Add(uv);
        }
        else
        {
            path[path.Count - 1] = uv;
        }

        Vector3 position = VectorHelper.GetConvertedWorldPosition(uv);
        endPoint.transform.position = position;
        if (lineRenderer.positionCount > 1)
        {
            lineRenderer.SetPosition(lineRenderer.positionCount - 1, position);
        }
    }

    public void SelectOrDeselectPoints(bool selected)
    {
        float scale = selected ? SelectedScale : 1f;
        startPoint.transform.localScale = new Vector3(scale, scale, 1f);
        endPoint.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void ShowHideLine(bool visible)
    {
        lineRenderer.enabled = visible;
    }

    public void ShowAsCustomPathOrLikeDirectLine()
    {
        if (IsCustomPaths)
        {
            lineRenderer.positionCount = line.customPath.Count;
            for (int i = 0; i < line.customPath.Count; i++)
            {
                lineRenderer.SetPosition(i, VectorHelper.GetConvertedWorldPosition(line.customPath[i]));
            }
        }
        else
        {
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(line.StartPosition));
            lineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(line.EndPosition));
        }
    }

    public void Interactable(bool state)
    {
        SetMarkersInteractable(state);
    }

    public void DisableController()
    {
        SetMarkersInteractable(false);
    }

    public void EnableController()
    {
        SetMarkersInteractable(true);
    }

    /// <summary>
    /// Markers stay active so the tag search still finds them; they are dimmed and stop taking
    /// clicks.
    /// </summary>
    private void SetMarkersInteractable(bool state)
    {
        foreach (Image marker in new[] { startPoint, endPoint })
        {
            Color color = marker.color;
            marker.color = new Color(color.r, color.g, color.b, state ? 1f : DimmedAlpha);
            marker.raycastTarget = state;
        }
    }
}
