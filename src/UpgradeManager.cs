using System;
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
    public event Action onUpgradeComplete;

    public void CheckVerison()
    {
        PlayerPrefs.SetString("Version", Application.version);
        onUpgradeComplete?.Invoke();
    }
}
