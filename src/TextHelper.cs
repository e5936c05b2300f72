using UnityEngine;
using UnityEngine.UI;

public static class TextHelper
{
    public static void ChangeTextAndColor(Text label, Toggle toggle)
    {
        label.text = toggle.isOn ? "On" : "Off";
        label.color = toggle.isOn ? Color.white : Color.gray;
    }
}
