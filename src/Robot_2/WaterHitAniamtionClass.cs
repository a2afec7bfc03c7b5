/*
 * Pairs a splash animation with the world position where a water bullet died.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelreRo;

namespace Robot_2
{
	public class WaterHitAniamtionClass
	{
		public Vector2 Pos;
		public TextureAnimation Sprite;

		public WaterHitAniamtionClass(TextureAnimation Anim, Vector2 pos)
		{
			Pos = pos;
			Sprite = Anim;
		}
	}
}
