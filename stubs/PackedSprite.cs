// Stand-in for SpriteManager 2's PackedSprite (outside code that can't be had): a sprite component
// that only keeps the colour the game sets; nothing is drawn.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	Color color = Color.white;

	public Color Color { get { return color; } }

	public void SetColor(Color c)
	{
		color = c;
	}
}
