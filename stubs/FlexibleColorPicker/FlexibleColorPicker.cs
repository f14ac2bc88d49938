// Stands in for the FlexibleColorPicker asset: holds the picked colour; SetColor (and the user picking)
// changes it and raises onColorChange with the new colour.
using System;
using UnityEngine;
using UnityEngine.Events;

public class FlexibleColorPicker : MonoBehaviour
{
    [Serializable]
    public class ColorUpdateEvent : UnityEvent<Color>
    {
    }

    [SerializeField] private Color startingColor = Color.white;
    public ColorUpdateEvent onColorChange = new ColorUpdateEvent();

    private Color _color;
    private bool _set;

    public Color color
    {
        get => _set ? _color : startingColor;
        set => SetColor(value);
    }

    public void SetColor(Color newColor)
    {
        var changed = !_set || _color != newColor;
        _color = newColor;
        _set = true;
        if (changed) onColorChange.Invoke(newColor);
    }
}
