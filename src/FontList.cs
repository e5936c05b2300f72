using System.Collections.Generic;
using UnityEngine;

public class FontList : MonoBehaviour
{
    public static FontList Instance;

    private readonly List<string> fontNames = new List<string>();

    public IReadOnlyList<string> FontNames
    {
        get { return fontNames; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Initilize()
    {
        fontNames.Clear();
        fontNames.AddRange(Font.GetOSInstalledFontNames());
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
