using UnityEngine;
using UnityEngine.UI;

public class LayersPanel : MonoBehaviour
{
    [SerializeField] private Toggle maskLayerToggle;
    [SerializeField] private Toggle linesLayerToggle;
    [SerializeField] private Toggle imageLayerToggle;
    [SerializeField] private Toggle pointsLayerToggle;
    [SerializeField] private Toggle meshLayerToggle;

    public static LayersPanel Instance;
    public Toggle MaskLayerToggle => maskLayerToggle;
    public Toggle LinesLayerToggle => linesLayerToggle;
    public Toggle ImageLayerToggle => imageLayerToggle;
    public bool PointsLayerToggleEnabled => pointsLayerToggle.isOn;
    public bool MeshLayerToggleEnabled => meshLayerToggle.isOn;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
