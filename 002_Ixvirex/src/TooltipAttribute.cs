/*
 * Unity property attribute storing one tooltip text, fixed at construction.
 */
using UnityEngine;

public class TooltipAttribute : PropertyAttribute
{
    public readonly string text;

    public TooltipAttribute(string text)
    {
        this.text = text;
    }
}
