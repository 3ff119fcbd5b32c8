/*
 * Logs a message wrapped in a rich-text color tag, with each public method choosing one of the
 * fixed hex colors held in the fields. The text then shows in that color wherever the log view
 * renders rich text.
 */
using UnityEngine;

public class Tracer
{
    private static readonly string color_red = "#FF0000";
    private static readonly string color_green = "#00FF00";
    private static readonly string color_yellow = "#FFFF00";
    private static readonly string color_orange = "#FFC900";
    private static readonly string color_cyan = "#00FFFF";
    private static readonly string color_pink = "#FF00FF";
    private static readonly string color_brown = "#804000";
    private static readonly string color_black = "#000000";
    private static readonly string color_light_green = "#80FF80";
    private static readonly string color_light_red = "#FF8080";

    public static void Red(object _msg)
    {
        Show(color_red, _msg);
    }

    public static void Green(object _msg)
    {
        Show(color_green, _msg);
    }

    public static void Yellow(object _msg)
    {
        Show(color_yellow, _msg);
    }

    public static void Orange(object _msg)
    {
        Show(color_orange, _msg);
    }

    public static void Cyan(object _msg)
    {
        Show(color_cyan, _msg);
    }

    public static void Pink(object _msg)
    {
        Show(color_pink, _msg);
    }

    public static void Brown(object _msg)
    {
        Show(color_brown, _msg);
    }

    public static void Black(object _msg)
    {
        Show(color_black, _msg);
    }

    public static void LightGreen(object _msg)
    {
        Show(color_light_green, _msg);
    }

    public static void LightRed(object _msg)
    {
        Show(color_light_red, _msg);
    }

    private static void Show(string _encodeColor, object _msg)
    {
        // Every color goes out at warning level, so each traced line appears as a warning. The
        // message object is formatted by string.Format, so null prints as empty text and any other
        // object uses its ToString.
        DebugHelper.LogWarningFormat("<color={0}>{1}</color>", _encodeColor, _msg);
    }
}
