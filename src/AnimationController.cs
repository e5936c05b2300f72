/*
 * Plays back the drawn animation lines by moving one mesh vertex per line on each frame.
 * PlayAnimationHandler toggles playback. On start it builds magnitudeMap, the running path lengths
 * of every line, sets the frame rate and hides some layers; on stop it restores them. While
 * playing, Update advances a looping clock, and GetFrameByTime turns that time into a position for
 * each line, along its custom path or straight between its end points. It writes into
 * MeshController.Vertex3D at DEFAULT_VERTICES_COUNT plus the line index, then pushes the array
 * into the animated mesh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Torsatra.WorkingRegion;

public class AnimationController : MonoBehaviour
{
    [SerializeField] private Toggle playAnimationToggle;

    private static AnimationController instance;
    /// <summary>
    /// True while playback runs; Update advances the clock only then, and PlayAnimationHandler
    /// reads it to choose between starting and stopping.
    /// </summary>
    [SerializeField] private bool IsplayAnimation;
    private Material material;
    /// <summary>
    /// Running clock in seconds since the current loop began, reset to zero at each wrap and by
    /// PlayAnimationHandler.
    /// </summary>
    private float startOfAnimation;
    /// <summary>
    /// One list per line, in LineData order: entry k is the path length from point 0 to point k +
    /// 1, so the last entry is the whole length. Points (0,0), (3,0), (3,4) give [3, 7].
    /// </summary>
    private List<float>[] magnitudeMap;
    private float lastElapsedTime;
    /// <summary>
    /// Layer toggle states captured when playback starts, so stopping can put the layers back as
    /// they were.
    /// </summary>
    private bool NeedToShowMask, NeedToShowLines, NeedToShowImage;

    public static AnimationController Instance => instance;
    public float LastElapsedTime => lastElapsedTime;
    public bool IsAnimationPlaying => IsplayAnimation;

    /// <summary>
    /// Write-only: sets the UI toggle and the flag together, without the layer and frame-rate work
    /// that PlayAnimationHandler does.
    /// </summary>
    public bool PlayAnimation
    {
        set
        {
            playAnimationToggle.isOn = value;
            IsplayAnimation = value;
        }
    }


    void Awake()
    {
        instance = this;
        StartCoroutine(Initialization());
    }
    IEnumerator Initialization()
    {
        // Defers the material lookup until the first frame has finished, so other components have
        // run their Awake and Start first; the stop branch of PlayAnimationHandler needs material
        // set.
        yield return new WaitForEndOfFrame();
        material = LayersController.Instance.BGMaterial;
    }
    public void PlayAnimationHandler()
    {
        this.startOfAnimation = 0;
        // Called before the flag flips, so the argument is true when starting and false when
        // stopping.
        MeshController.Instance.NeedMeshForAnimation(!IsplayAnimation, MeshController.Instance.RedLines.mesh);
        if (!IsplayAnimation)
        {
            IsplayAnimation = true;
            // magnitudeMap is rebuilt on each start, so path edits made while stopped are picked
            // up.
            CalculateCustomPath();
            Application.targetFrameRate = AnimationProperties.Instance.FPS;
            NeedToShowMask = LayersPanel.Instance.MaskLayerToggle.isOn;
            NeedToShowLines = LayersPanel.Instance.LinesLayerToggle.isOn;
            NeedToShowImage = LayersPanel.Instance.ImageLayerToggle.isOn;
            // Mask and lines are hidden and the image is forced on during playback; the stop
            // branch restores only the toggles recorded in the NeedToShow flags.
            if (NeedToShowMask) LayersPanel.Instance.MaskLayerToggle.isOn = false;
            if (NeedToShowLines) LayersPanel.Instance.LinesLayerToggle.isOn = false;
            if (!NeedToShowImage) LayersPanel.Instance.ImageLayerToggle.isOn = true;
            LayersController.Instance.OriginGameObject.SetActive(false);
        }
        else
        {
            if (NeedToShowMask) LayersPanel.Instance.MaskLayerToggle.isOn = true;
            if (NeedToShowLines) LayersPanel.Instance.LinesLayerToggle.isOn = true;
            LayersPanel.Instance.ImageLayerToggle.isOn = NeedToShowImage;
            Application.targetFrameRate = Initializer.DEFAULT_FRAME_RATE;
            // Alpha goes back to 1 while the colour's RGB is kept.
            material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
            // The origin object reappears only if the image layer ends up on.
            LayersController.Instance.OriginGameObject.SetActive(LayersPanel.Instance.ImageLayerToggle.isOn);
            IsplayAnimation = false;
        }
    }
    private void Update()
    {
        // Selecting any UI object whose tag is not PlayToggle stops playback through the
        // PlayAnimation setter, which leaves layers and frame rate as they are.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag != "PlayToggle") PlayAnimation = false;
        if (IsplayAnimation)
        {
            startOfAnimation += Time.deltaTime;
            float elapsedTime;
            // On passing the duration, the frame just before the end is drawn and the clock
            // restarts. With seconds = 2 and a clock of 2.01, 1.999 is drawn and the next frame
            // counts from 0 plus its delta.
            if (startOfAnimation > AnimationProperties.Instance.AnimationPropertiesData.seconds)
            {
                elapsedTime = AnimationProperties.Instance.AnimationPropertiesData.seconds - 0.001f;
                startOfAnimation = 0;
            }
            else elapsedTime = startOfAnimation;

            lastElapsedTime = elapsedTime;
            GetFrameByTime(elapsedTime);
        }
    }
    public void GetFrameByTime(float elapsedTime)
    {
        // Wraps times beyond one cycle, which SetSecondImage relies on.
        elapsedTime %= AnimationProperties.Instance.AnimationPropertiesData.seconds;
        for (int i = 0; i < AnimationLinesController.Instance.LineData.lines.Count; i++)
        {
            Line computedLine = AnimationLinesController.Instance.LineData.lines[i];
            // Lines with fewer than two path points are skipped in both modes, so their vertex
            // keeps its previous value.
            if (computedLine.customPath.Count < 2) continue;
            Vector3 newPoint;
            if (AnimationPointsPanel.Instance.IsCustomPaths)
            {
                List<float> lineMagnitudeMap = magnitudeMap[i];
                // Distance travelled along the path: time fraction times total length. With
                // seconds = 4, elapsed 1 and length 7 it is 1.75.
                float pathProgress = elapsedTime / AnimationProperties.Instance.AnimationPropertiesData.seconds * lineMagnitudeMap[lineMagnitudeMap.Count - 1];
                int lastInd = lineMagnitudeMap.Count - 1;
                // Default position, kept if no segment matches below: the line's end when
                // reversed, else its start.
                if (AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                    newPoint = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.EndPosition), this.transform);
                else
                    newPoint = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.StartPosition), this.transform);

                // Walks the path from its end for reverse playback that is not ping-pong, for the
                // second half of forward ping-pong (mode 1) and for the first half of reverse ping-pong.
                if (AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && AnimationProperties.Instance.AnimationPropertiesData.mode != 1 || (!AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && AnimationProperties.Instance.AnimationPropertiesData.mode == 1 && pathProgress >= lineMagnitudeMap[lineMagnitudeMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH || (AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && AnimationProperties.Instance.AnimationPropertiesData.mode == 1 && pathProgress <= lineMagnitudeMap[lineMagnitudeMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH)))
                {
                    if (AnimationProperties.Instance.AnimationPropertiesData.mode == 1 && !AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                        pathProgress -= lineMagnitudeMap[lineMagnitudeMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH;
                    // Mode 1 fits a full trip into each half of the cycle, so the distance is
                    // doubled; other modes use it as is.
                    pathProgress *= AnimationProperties.Instance.AnimationPropertiesData.mode == 1 ? 2 : 1;
                    // remainingMagnitude is the distance from point j+1 to the last point. j = -1
                    // stands for point 0, where it is the whole length.
                    for (int j = lastInd - 1; j >= -1; j--)
                    {
                        // Searching from the last segment backward, the first j whose remaining
                        // distance covers pathProgress holds the point.
                        float remainingMagnitude = lineMagnitudeMap[lastInd] - ((j == -1) ? 0 : lineMagnitudeMap[j]);
                        if (remainingMagnitude >= pathProgress)
                        {
                            // Worked case: map [3, 7], pathProgress 2. At j = 0 the remaining
                            // distance is 4 and the segment from point 1 to point 2 is 4 long.
                            // currentMagnitudeLength is 2 - 4 + 4 = 2, so the point is halfway
                            // from path[2] back to path[1].
                            float magnitudeBetweenPoints = lineMagnitudeMap[j + 1] - ((j == -1) ? 0 : lineMagnitudeMap[j]);
                            float currentMagnitudeLength = pathProgress - remainingMagnitude + magnitudeBetweenPoints;
                            float newPointProgressBetweenPoints = currentMagnitudeLength / magnitudeBetweenPoints;
                            Vector2 pointA = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 2];
                            Vector2 pointB = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 1];
                            Vector2 convertedToCanvasSpacePoint = VectorHelper.ConvertVector(VectorHelper.GetPosition(pointA), this.transform);
                            Vector2 convertedToCanvasSpacePointNext = VectorHelper.ConvertVector(VectorHelper.GetPosition(pointB), this.transform);
                            Vector2 segment = (convertedToCanvasSpacePointNext - convertedToCanvasSpacePoint);
                            newPoint = new Vector3(convertedToCanvasSpacePoint.x + segment.x * newPointProgressBetweenPoints, convertedToCanvasSpacePoint.y + segment.y * newPointProgressBetweenPoints, Constants.VECTOR_Z_ZERO);
                            break;
                        }
                    }
                }
                else
                {
                    // In reverse ping-pong, the second half is measured from the split point and
                    // walks forward.
                    if (AnimationProperties.Instance.AnimationPropertiesData.mode == 1 && AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation) pathProgress -= lineMagnitudeMap[lineMagnitudeMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH;
                    pathProgress *= AnimationProperties.Instance.AnimationPropertiesData.mode == 1 ? 2 : 1;
                    // Finds the first point whose running length is strictly past pathProgress; a
                    // progress equal to the full length matches nothing and leaves the default
                    // position.
                    for (int j = 0; j < lineMagnitudeMap.Count; j++)
                    {
                        float magnitudeToNextPoint = lineMagnitudeMap[j];
                        if (magnitudeToNextPoint > pathProgress)
                        {
                            // Worked case: map [3, 7], pathProgress 5. j = 0 fails because 3 is
                            // not above 5. At j = 1 the segment is 4 long and
                            // currentMagnitudeLength is 5 - 7 + 4 = 2, so the point is halfway
                            // from path[1] to path[2].
                            float magnitudeBetweenPoints = lineMagnitudeMap[j] - ((j == 0) ? 0 : lineMagnitudeMap[j - 1]);
                            float currentMagnitudeLength = pathProgress - magnitudeToNextPoint + magnitudeBetweenPoints;
                            float newPointProgressBetweenPoints = currentMagnitudeLength / magnitudeBetweenPoints;
                            Vector2 pointA = AnimationLinesController.Instance.LineData.lines[i].customPath[j];
                            Vector2 pointB = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 1];
                            Vector2 convertedToCanvasSpacePoint = VectorHelper.ConvertVector(VectorHelper.GetPosition(pointA), this.transform);
                            Vector2 convertedToCanvasSpacePointNext = VectorHelper.ConvertVector(VectorHelper.GetPosition(pointB), this.transform);
                            Vector2 segment = (convertedToCanvasSpacePointNext - convertedToCanvasSpacePoint);
                            newPoint = new Vector3(convertedToCanvasSpacePoint.x + segment.x * newPointProgressBetweenPoints, convertedToCanvasSpacePoint.y + segment.y * newPointProgressBetweenPoints, Constants.VECTOR_Z_ZERO);
                            break;
                        }
                    }
                }
                // Vertex slots for lines start after DEFAULT_VERTICES_COUNT; the write is skipped
                // if the array is not that long.
                if (MeshController.Instance.Vertex3D.Length > Constants.DEFAULT_VERTICES_COUNT + i) MeshController.Instance.Vertex3D[Constants.DEFAULT_VERTICES_COUNT + i] = newPoint;
            }
            else
            {
                // computedLine is the stored Line object, so from and to are rewritten on the
                // saved data itself.
                if (AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                {
                    computedLine.from = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.EndPosition), this.transform);
                    computedLine.to = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.StartPosition), this.transform);
                }
                else
                {
                    computedLine.from = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.StartPosition), this.transform);
                    computedLine.to = VectorHelper.ConvertVector(VectorHelper.GetPosition(computedLine.EndPosition), this.transform);
                }
                Animation(i, elapsedTime, computedLine);
            }
        }
        // Assigned once after all lines, so the mesh receives the whole updated array.
        MeshController.Instance.AnimatedMesh.mesh.vertices = MeshController.Instance.Vertex3D;
    }
    /// <summary>
    /// Straight mode moves the vertex from from to to in proportion to time over the duration: with
    /// seconds = 4 and time 1 it sits a quarter of the way. Mode 1 first folds time with
    /// Mathf.PingPong over seconds × HALF_OF_ANIMATION_PATH and doubles it, so the point goes out
    /// and back within one cycle.
    /// </summary>
    private void Animation(int ind, float time, Line line)
    {
        float easingTime = 0f;
        if (AnimationProperties.Instance.AnimationPropertiesData.mode == 1)
        {
            time = Mathf.PingPong(time, AnimationProperties.Instance.AnimationPropertiesData.seconds * Constants.HALF_OF_ANIMATION_PATH) * 2f;
        }
        easingTime = time / AnimationProperties.Instance.AnimationPropertiesData.seconds;
        float x = line.from.x + (line.to.x - line.from.x) * easingTime;
        float y = line.from.y + (line.to.y - line.from.y) * easingTime;
        Vector3 newPoint = new Vector3(x, y, Constants.VECTOR_Z_ZERO);
        if (MeshController.Instance.Vertex3D.Length > Constants.DEFAULT_VERTICES_COUNT + ind) MeshController.Instance.Vertex3D[Constants.DEFAULT_VERTICES_COUNT + ind] = newPoint;
    }
    /// <summary>
    /// Maps a time to a value that is 1 at the start of each cycle and 0 at its midpoint. Code 0
    /// gives a triangle, 1 gives 1 - sin, 2 gives a raised cosine, and other codes give 0. At a
    /// quarter cycle the three give 0.5, about 0.293 and 0.5.
    /// </summary>
    internal float Easing(float value)
    {
        value = value % AnimationProperties.Instance.AnimationPropertiesData.seconds;
        value = value / AnimationProperties.Instance.AnimationPropertiesData.seconds;
        float easingValue = 0.0f;
        switch (AnimationProperties.Instance.AnimationPropertiesData.easing)
        {
            case 2:
                easingValue = (Mathf.Cos(2 * value * Mathf.PI) + 1) / 2;
                break;
            case 1:
                easingValue = 1f - Mathf.Sin(value * Mathf.PI);
                break;
            case 0:
                easingValue = 2.0f * Mathf.Abs(0.5f - value);
                break;
            default:
                easingValue = 0.0f;
                break;
        }
        return easingValue;
    }
    public void SetSecondImage(float frameTime)
    {
        // Shifts the frame by seconds × HALF_OF_ANIMATION_PATH; GetFrameByTime wraps it back into
        // the cycle.
        float secondImageTime = frameTime + AnimationProperties.Instance.AnimationPropertiesData.seconds * Constants.HALF_OF_ANIMATION_PATH;
        GetFrameByTime(secondImageTime);
    }
    internal void CalculateCustomPath()
    {
        magnitudeMap = new List<float>[AnimationLinesController.Instance.LineData.lines.Count];
        for (int i = 0; i < AnimationLinesController.Instance.LineData.lines.Count; i++)
        {
            Line line = AnimationLinesController.Instance.LineData.lines[i];
            magnitudeMap[i] = new List<float>();
            float length = 0.0f;
            // Lines with fewer than two points get a single 0 so every line has a list;
            // GetFrameByTime skips those lines anyway.
            if (line.customPath.Count > 1)
            {
                for (int j = 0; j < line.customPath.Count - 1; j++)
                {
                    Vector3 vectorLength = line.customPath[j + 1] - line.customPath[j];
                    length += vectorLength.magnitude;
                    magnitudeMap[i].Add(length);
                }
            }
            else magnitudeMap[i].Add(length);


        }
    }
    void OnDestroy()
    {
        instance = null;
    }
}
