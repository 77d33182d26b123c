// Stand-in for TextMeshPro: a text mesh that holds its rich text and measures it in lines, one
// unit of height a line, so that the game's fitting loops trim real text. It draws nothing; the
// console player in Player.cs prints it.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text = string.Empty;
        public RectTransform rectTransform = new RectTransform();

        public Vector2 GetPreferredValues(string value)
        {
            return new Vector2(0.0f, value.Split('\n').Length);
        }
    }
}
