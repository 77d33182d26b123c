/*
 * Builds TextMeshPro rich-text strings: monospace wrapping, hex colour and highlight tags, and
 * coloured labels for node states. Every colour goes through toHex, which writes each channel as
 * uppercase hex digits. getColorTag, getMarkTag and getIndentLevelTag wrap that hex value in
 * opening tags, and the matching Off methods return the closing tags. nodeStateToString pairs
 * getColorForNode with getColorTagOff so each label it returns is closed.
 */
using UnityEngine;

public static class RenderingUtils
{
    private static Color32 m_baseFontColor = new Color32(255, 255, 255, 255);
    /// <summary>
    /// Seven-entry palette that getIndentLevelTag indexes modulo its length, so nesting deeper than
    /// seven levels repeats colours.
    /// </summary>
    private static Color32[] m_fontColors = new Color32[] {
        new Color32(255, 255, 255, 255),
        new Color32(255, 0, 0, 255),
        new Color32(0, 255, 0, 255),
        new Color32(0, 0, 255, 255),
        new Color32(255, 0, 255, 255),
        new Color32(0, 255, 255, 255),
        new Color32(255, 255, 0, 255)
    };

    public static string monospace(string input)
    {
        return "<mspace=1.2em>" + input + "</mspace>";
    }

    /// <summary>
    /// Blends white with the palette colour at colorNum, weighting the palette by colorFactor;
    /// colorNum must be non-negative for the modulo to give a valid index. Example: colorNum 1
    /// (red), factor 0.3 gives g = 255*0.7 = 178.5, truncated to 178, so the tag is
    /// &lt;color=#FFB2B2&gt;. Level 0 is white blended with white and stays #FFFFFF.
    /// </summary>
    public static string getIndentLevelTag(int colorNum, float colorFactor = 0.3f)
    {
        double colorFactorOpposite = 1.0f - colorFactor;
        Color32 coloring = m_fontColors[colorNum % m_fontColors.Length];
        return "<color=" +
             RenderingUtils.toHex( (int) (m_baseFontColor.r*colorFactorOpposite + coloring.r*colorFactor),
                                   (int) (m_baseFontColor.g*colorFactorOpposite + coloring.g*colorFactor),
                                   (int) (m_baseFontColor.b*colorFactorOpposite + coloring.b*colorFactor) )
          + ">";
    }

    /// <summary>
    /// X2 pads to at least two digits, so channels in 0..255 give a seven-character #RRGGBB string.
    /// </summary>
    public static string toHex(int r, int g, int b)
    {
        return "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
    }

    public static string getColorTag(int r, int g, int b)
    {
        return "<color=" + RenderingUtils.toHex(r, g, b) + ">";
    }

    public static string getColorTagOff()
    {
        return "</color>";
    }

    public static string getMarkTag(int r, int g, int b)
    {
        // The appended two hex digits become the alpha byte of an #RRGGBBAA value, so the
        // highlight is partly transparent and the text stays readable.
        return "<mark=" + RenderingUtils.toHex(r, g, b) + "6b>";
    }

    public static string getMarkTagOff()
    {
        return "</mark>";
    }

    /// <summary>
    /// Opens with the state's colour, appends its label and closes the tag; an unknown state throws
    /// inside getColorForNode before the switch is reached.
    /// </summary>
    public static string nodeStateToString(NodeMap.NODE_STATE s)
    {
        string ret = RenderingUtils.getColorForNode(s);
        switch( s )
        {
            case NodeMap.NODE_STATE.DONE:
                ret += "Done";
                break;
            case NodeMap.NODE_STATE.UNLOCKED:
                ret += "Unlocked";
                break;
            case NodeMap.NODE_STATE.LOCKED:
                ret += "Locked";
                break;
        }

        return ret + RenderingUtils.getColorTagOff();
    }

    public static string getColorForNode(NodeMap.NODE_STATE state)
    {
        switch (state)
        {
            case NodeMap.NODE_STATE.DONE:
                return RenderingUtils.getColorTag(0,255,0);
            case NodeMap.NODE_STATE.LOCKED:
                return RenderingUtils.getColorTag(255, 0, 0);
            case NodeMap.NODE_STATE.UNLOCKED:
                return RenderingUtils.getColorTag(255, 255, 255);
        }
        // Reached only for a value outside the three handled states.
        throw new System.Exception("No NODE_STATE given");
    }
}
