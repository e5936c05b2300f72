using System;
using UnityEngine;
using Torsatra.WorkingRegion;

/// <summary>
/// The open project's data. A layer's pixels are null when the project has none saved.
/// </summary>
[Serializable]
public class ProjectData
{
    public LineData lineData = new LineData();
    public FeatherPreviewData featherPreviewData = new FeatherPreviewData();
    public AnimationPointsData animationPointsData = new AnimationPointsData();
    public AnimationPropertiesData animationPropertiesData = new AnimationPropertiesData();
    public string texturePath;
    public Color32[] backgroundLinesPixels;
    public Color32[] foregroundLinesPixels;
    public Color32[] highlightMaskPixels;
}

[Serializable]
public class FeatherPreviewData
{
    public float backgroundSliderValue;
    public float foregroundSliderValue;
}

[Serializable]
public class AnimationPointsData
{
    public bool clickAndDrag = true;
}
