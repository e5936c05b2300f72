/*
 * Turns pointer input on the working image into animation lines and keeps them in step with the
 * project data. OnPointerDown creates a LineController at the clicked UV, OnDrag stretches it
 * straight or extends its custom path, and OnPointerUp stores it in lineData and registers an undo
 * step. After loading or Save, lineData is the same object as
 * ProjectManager.Instance.Data.lineData, so edits reach the project directly. Undo and redo swap
 * in cloned snapshots, then rebuild every line object from the data through
 * InitializeLinesFromSave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Torsatra.WorkingRegion;
using Torsatra.Settings;

public class AnimationLinesController : MonoBehaviour
{
    [SerializeField] private LineController lineRendererTemplate;
    [SerializeField] private RectTransform lineRendererParent;
    [SerializeField] private Transform endPointsParent;
    [SerializeField] private RectTransform mainWorkingImage;
    [SerializeField] private Canvas canvas;

    private Vector3 startPoint, endPoint;
    private LineController lineController;
    /// <summary>
    /// UV margin that keeps new points inside the image: a click at u = 1.2 is clamped to 0.995.
    /// </summary>
    private const float POINT_EDGE_MARGIN = 0.005f;
    private GameObject[] animatedPoints;
    private bool isInteractive = true;


    [SerializeField] private LineData lineData;
    /// <summary>
    /// Snapshot of lineData taken at pointer down; RegisterUndoRedo uses it as the undo state.
    /// </summary>
    [SerializeField] private LineData lineDataUndo;
    public static AnimationLinesController Instance;
    private bool disableDrag;

    public Transform EndPointsParent
    {
        get
        {
            return endPointsParent;
        }
    }
    public Canvas Canvas
    {
        get
        {
            return canvas;
        }
    }
    public GameObject[] AnimatedPoints
    {
        get
        {
            // Found by tag on each read, so the result reflects points created or destroyed since
            // the last call.
            return GameObject.FindGameObjectsWithTag(Constants.START_ANIMATION_POINT);
        }
    }
    public LineData LineData
    {
        get
        {
            return lineData;
        }
    }
    public RectTransform LineRendererParent
    {
        get
        {
            return lineRendererParent;
        }
    }
    public LineController LineController
    {
        get
        {
            return lineController;
        }
        set
        {
            lineController = value;
        }
    }
    private LineData LineDataUndo
    {
        get
        {
            // Created empty on first read, so an undo step registered before any pointer down
            // restores an empty line set.
            if (lineDataUndo == null)
            {
                this.lineDataUndo = new LineData();
                this.lineDataUndo.lines = new List<Line>();
            }
            return lineDataUndo;
        }
        set
        {
            lineDataUndo = value;
        }
    }
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {

        // The rebuild waits for the end of the frame inside the coroutine, while visibility is
        // applied at once.
        StartCoroutine(InitializeLinesFromSave());
        ShowHideLinesAndMesh(LayersPanel.Instance.PointsLayerToggleEnabled, LayersPanel.Instance.MeshLayerToggleEnabled);
    }
    IEnumerator InitializeLinesFromSave()
    {
        yield return new WaitForEndOfFrame();
        // Removes every existing line and end point object before recreating them, so applying
        // data does not double the objects; Destroy takes effect later in the frame.
        foreach (Transform child in lineRendererParent.transform) Destroy(child.gameObject);
        foreach (Transform child in endPointsParent) Destroy(child.gameObject);

        // Takes the project's LineData by reference, not a copy.
        this.lineData = ProjectManager.Instance.Data.lineData;
        if (this.lineData != null && this.lineData.lines != null)
        {
            foreach (var item in lineData.lines)
            {
                if (item != null)
                {
                    // The saved ID is reused, so later SaveLines, UpdateLine and RemoveLine calls
                    // match it.
                    CreateLine(item.StartPosition, item.EndPosition, Canvas.worldCamera, item, item.ID);
                    SendPathMessage();
                }
            }
        }
        else
        {
            // With no saved lines, an empty set is started, which Save later publishes to the
            // project.
            lineData = new LineData();
            lineData.lines = new List<Line>();
        }
        Settings.Instance.AnimationPointsColor();
    }
    internal void RegisterUndoRedo()
    {
        // Both states are cloned, so later edits to lineData leave the stored steps unchanged.
        LineData undo = LineDataUndo.Clone();
        LineData redo = lineData.Clone();
        UndoController.Instance.Add(() =>
        {
            ApplyLines(undo);
        }, () =>
        {
            ApplyLines(redo);
        });
    }

    private void ApplyLines(LineData data)
    {
        this.LineRendererParent.BroadcastMessage("SelectOrDeselectPoints", false, SendMessageOptions.DontRequireReceiver);
        SelectionToolPanel.Instance.SelectedPoints.Clear();
        // Cloned again, so the snapshot held by the undo step stays intact for repeated undo and
        // redo.
        this.lineData = data.Clone();
        Save();
        StartCoroutine(InitializeLinesFromSave());
        MeshController.Instance.ClearMesh();
    }

    public void OnPointerDown(BaseEventData eventData)
    {
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }
        PointerEventData pointerEventData = (PointerEventData)eventData;

        if (SelectionToolPanel.Instance.IsSelectionToolActive) return;

        // A left click with Add on, or a right click with Delete on, starts a line. Any other
        // press clears lineController, so the following drag and pointer up add nothing.
        if (AnimationPointsPanel.Instance.AnimationPointsActive && ((AnimationPointsPanel.Instance.AddPointsToggle.isOn && pointerEventData.button == PointerEventData.InputButton.Left) || (AnimationPointsPanel.Instance.DeletePointsToggle.isOn && pointerEventData.button == PointerEventData.InputButton.Right)))
        {
            Vector3 uv = VectorHelper.GetUV(Input.mousePosition);
            uv.x = Mathf.Clamp(uv.x, POINT_EDGE_MARGIN, 1.0f - POINT_EDGE_MARGIN);
            uv.y = Mathf.Clamp(uv.y, POINT_EDGE_MARGIN, 1.0f - POINT_EDGE_MARGIN);
            startPoint = uv;
            // Starts as a zero-length line at the press point; OnDrag moves its end.
            CreateLine(uv, uv, pointerEventData.pressEventCamera);
            lineController.LineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(startPoint));
            lineController.LineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(startPoint));
            // The snapshot is taken before the new line is saved, so undo removes it.
            UpdateUndoData();
            Settings.Instance.AnimationPointsColor();
        }
        else
        {
            lineController = null;
        }
    }
    public void OnPointerUp(BaseEventData eventData)
    {
        if (AnimationPointsPanel.Instance != null && AnimationPointsPanel.Instance.AnimationPointsActive)
        {
            // An undo step is registered on every pointer up while the panel is open, including
            // presses that created no line.
            SaveLines();
            RegisterUndoRedo();
            lineController = null;
        }
    }
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            // Holding N suspends dragging; releasing it allows dragging again.
            disableDrag = true;
        }
        if (Input.GetKeyUp(KeyCode.N))
        {
            disableDrag = false;
        }
    }
    public void OnDrag(BaseEventData eventData)
    {
        // Dragging needs the project's click-and-drag setting on, N not held and the panel open.
        if (!ProjectManager.Instance.Data.animationPointsData.clickAndDrag || disableDrag || !AnimationPointsPanel.Instance.AnimationPointsActive)
            return;

        if (SelectionToolPanel.Instance.IsSelectionToolActive) return;

        endPoint = VectorHelper.GetUV(eventData.currentInputModule.input.mousePosition);

        // Custom-path lines are saved on every drag event; straight lines are saved at pointer up.
        if (lineController != null && AnimationPointsPanel.Instance.IsCustomPaths)
        {
            DrawCustomLine(endPoint);
            SaveLines();
        }
        else
            DrawDirectLine(startPoint, endPoint);
    }

    internal void UpdateUndoData()
    {
        this.LineDataUndo = this.lineData.Clone();
    }

    private void DrawDirectLine(Vector3 startPosition, Vector3 endPosition)
    {
        if (lineController != null)
        {
            lineController.LineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(startPosition));
            lineController.LineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(endPosition));
            lineController.SetPositioForEndPoint(endPosition);
        }
    }

    public void DrawCustomLine(Vector2 position)
    {
        if (lineController != null)
        {
            lineController.SetPositioForEndPoint(position);
            // The renderer is resized to the path before every point is redrawn in world space.
            lineController.LineRenderer.positionCount = lineController.Line.customPath.Count;
            for (int i = 0; i < lineController.Line.customPath.Count; i++)
            {
                lineController.LineRenderer.SetPosition(i, VectorHelper.GetConvertedWorldPosition(lineController.Line.customPath[i]));
            }
        }
    }
    public void CreateLine(Vector3 startPosition, Vector3 endPosition, Camera camera, Line line = null, int ID = 0)
    {
        lineController = Instantiate(lineRendererTemplate);
        lineController.transform.SetParent(lineRendererParent.transform, false);
        lineController.LineRenderer.positionCount = 2;
        // ID 0 marks a new line, which takes the controller's instance ID; a loaded line keeps its
        // own.
        lineController.Line.ID = ID == 0 ? lineController.GetInstanceID() : ID;
        if (line != null)
        {
            // The path list is assigned, not copied, so the controller's line and the passed line
            // share it.
            lineController.Line.customPath = line.customPath;
            lineController.LineRenderer.positionCount = line.customPath.Count;
        }
        lineController.SetPositioForStartPoint(startPosition);
        lineController.SetPositioForEndPoint(endPosition);
        // New lines take the current layer visibility and interactive state.
        ShowHideLinesAndMesh(LayersPanel.Instance.PointsLayerToggleEnabled, LayersPanel.Instance.MeshLayerToggleEnabled);
        lineController.BroadcastMessage("Interactable", isInteractive, SendMessageOptions.DontRequireReceiver);
    }
    public void SaveLines()
    {
        if (lineController != null)
        {
            // Adds only if no line has that ID, because custom-path drags call this repeatedly for
            // the same line.
            if (!lineData.lines.Exists(x => x.ID == lineController.Line.ID))
            {
                lineData.lines.Add(lineController.Line);
            }
            Save();
        }
    }
    public bool UpdateLine(Line line)
    {
        // Matched by ID; returns false and changes nothing if absent.
        int idx = lineData.lines.FindIndex(x => x.ID == line.ID);
        bool updated = idx != -1;
        if (updated)
        {
            lineData.lines[idx] = line;
            Save();
        }
        return updated;
    }
    public bool RemoveLine(Line line)
    {
        var computedLine = lineData.lines.Find(x => x.ID == line.ID);
        bool removed = computedLine != null;
        if (removed)
        {
            lineData.lines.Remove(computedLine);
            Save();
            MeshController.Instance.RemoveVertex(line);
        }
        return removed;
    }
    public void ShowHideLinesAndMesh(bool isPointsVisible, bool isMeshVisible)
    {
        // With points and mesh shown, ShowHideLine(false) is sent. With points only, meshes are
        // hidden and ShowHideLine(true) is sent. Otherwise everything is hidden, including the
        // mesh when only the mesh was asked for.
        if (isPointsVisible && isMeshVisible)
        {
            lineRendererParent.gameObject.SetActive(isPointsVisible);
            endPointsParent.gameObject.SetActive(isPointsVisible);
            MeshController.Instance.ShowHideAdditionalMeshes(isMeshVisible);
            lineRendererParent.gameObject.BroadcastMessage("ShowHideLine", false, SendMessageOptions.DontRequireReceiver);
        }
        else if (isPointsVisible && !isMeshVisible)
        {
            lineRendererParent.gameObject.SetActive(isPointsVisible);
            endPointsParent.gameObject.SetActive(isPointsVisible);
            MeshController.Instance.ShowHideAdditionalMeshes(isMeshVisible);
            lineRendererParent.gameObject.BroadcastMessage("ShowHideLine", isPointsVisible, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            lineRendererParent.gameObject.SetActive(isPointsVisible);
            endPointsParent.gameObject.SetActive(isPointsVisible);
            MeshController.Instance.ShowHideAdditionalMeshes(false);
        }
    }
    public void SendPathMessage()
    {
        lineRendererParent.gameObject.BroadcastMessage("ShowAsCustomPathOrLikeDirectLine", SendMessageOptions.DontRequireReceiver);
    }
    private void Save()
    {
        // Publishes the reference, so later edits to lineData reach the project without another
        // call.
        ProjectManager.Instance.Data.lineData = this.lineData;
    }
    void OnDestroy()
    {
        lineController = null;
        Instance = null;
    }
    public void DisableLineController()
    {
        foreach (var item in AnimatedPoints)
        {
            item.transform.parent.SendMessage("DisableController");
        }
    }
    public void EnableLineController()
    {
        foreach (var item in AnimatedPoints)
        {
            item.transform.parent.SendMessage("EnableController");
        }
    }

    public void UpdateInteractiveState(bool state)
    {
        // Stored so lines created later by CreateLine get the same state.
        isInteractive = state;
        LineRendererParent.BroadcastMessage("Interactable", state, SendMessageOptions.DontRequireReceiver);
    }
}
