/*
 * Tool panel for placing animation points; its own active state is what the rest of the program
 * reads as the tool being on. Awake sets Instance and hides the panel, so Start's check that every
 * UI reference is assigned runs the first time the panel is shown. The point-count slider is
 * undoable: its value is captured when a drag starts, and an undo step is added when the drag
 * ends. Toggle handlers update their labels, and the click-and-drag handler writes the setting
 * that AnimationLinesController.OnDrag reads.
 */
using UnityEngine;
using UnityEngine.UI;
using Torsatra.WorkingRegion;

[RequireComponent(typeof(CursorHelper))]
public class AnimationPointsPanel : MonoBehaviour
{
    [Header("Toggles")]
    [SerializeField] private Toggle addPointsToggle;
    [SerializeField] private Toggle deletePointsToggle;
    [SerializeField] private Toggle customPathsToggle;
    [SerializeField] private Toggle offsetCornersToggle;
    [SerializeField] private Toggle clickAndDragToggle;
    [SerializeField] private Slider generatePointsSlider;
    [Header("Labels")]
    [SerializeField] private Text customPathsLabel;
    [SerializeField] private Text offsetCornersLabel;
    [SerializeField] private Text clickAndDragLabel;
    [SerializeField] private GameObject straightenPath;

    private float generatePointsUndo;
    private float generatePointsRedo;
    private bool customPathsUndo, customPathsRedo, offsetCornersUndo, offsetCornersRedo, clickAndDragUndo, clickAndDragRedo;

    public static AnimationPointsPanel Instance;
    public Toggle AddPointsToggle => addPointsToggle;
    public Toggle DeletePointsToggle => deletePointsToggle;
    public bool IsCustomPaths => customPathsToggle.isOn;
    /// <summary>
    /// True whenever the panel is shown; AnimationLinesController checks it before creating,
    /// dragging or saving lines.
    /// </summary>
    public bool AnimationPointsActive => gameObject.activeSelf;

    private void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }
    private void Start()
    {
        if (!addPointsToggle || !deletePointsToggle || !generatePointsSlider || !customPathsToggle || !offsetCornersToggle || !clickAndDragToggle || !straightenPath || !customPathsLabel || !offsetCornersLabel || !clickAndDragLabel)
            Debug.LogError(Constants.UI_NOT_INITIALIZED);
    }
    public void ShowHidePanel()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
    public void OnAddPointsHandler()
    {

    }
    public void OnDeletePointsHandler()
    {

    }
    public void OnStartGeneratePointsHandler()
    {
        // Value before the slider drag, restored by the undo step.
        generatePointsUndo = generatePointsSlider.value;
    }
    public void OnEndGeneratePointsHandler()
    {
        UndoController.Instance.Add(GeneratePointsUndo, GeneratePointsRedo);
    }
    void GeneratePointsUndo()
    {
        // The value current at undo time becomes the redo target.
        generatePointsRedo = generatePointsSlider.value;
        generatePointsSlider.value = generatePointsUndo;
    }
    void GeneratePointsRedo()
    {
        generatePointsSlider.value = generatePointsRedo;
    }
    public void OnCustomPathHandler()
    {
        straightenPath.SetActive(customPathsToggle.isOn);
        TextHelper.ChangeTextAndColor(customPathsLabel, customPathsToggle);
        // Tells every line to redraw as a custom path or a straight line.
        AnimationLinesController.Instance.SendPathMessage();
    }
    void CustomPathsUndo()
    {
        customPathsToggle.isOn = !customPathsToggle.isOn;
    }
    void CustomPathsRedo()
    {
        customPathsToggle.isOn = !customPathsToggle.isOn;
    }

    public void OnOffsetCornersHandler()
    {
        TextHelper.ChangeTextAndColor(offsetCornersLabel, offsetCornersToggle);
    }
    void OffsetCornersUndo()
    {
        offsetCornersToggle.isOn = !offsetCornersToggle.isOn;
    }
    void OffsetCornersRedo()
    {
        offsetCornersToggle.isOn = !offsetCornersToggle.isOn;
    }

    public void OnClickAndDragHandler()
    {
        TextHelper.ChangeTextAndColor(clickAndDragLabel, clickAndDragToggle);
        // Stored in project data, where OnDrag reads it.
        ProjectManager.Instance.Data.animationPointsData.clickAndDrag = clickAndDragToggle.isOn;
    }
    void ClickAndDragUndo()
    {
        clickAndDragToggle.isOn = !clickAndDragToggle.isOn;
    }
    void ClickAndDragRedo()
    {
        clickAndDragToggle.isOn = !clickAndDragToggle.isOn;
    }

    public void OnStraightenPathHandler()
    {

    }
    private void OnDestroy()
    {
        Instance = null;
    }
}
