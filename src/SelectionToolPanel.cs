using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionToolPanel : MonoBehaviour
{
    [SerializeField] private Toggle selectionToolToggle;

    public static SelectionToolPanel Instance;
    public bool IsSelectionToolActive => selectionToolToggle.isOn;
    public List<GameObject> SelectedPoints { get; } = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
