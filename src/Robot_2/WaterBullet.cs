/*
 * Moves a water bullet right and ends it on its first hit: a solid, enabled tile under its
 * top-left corner, any game object, or the player, who loses 40 health and 120 score and gets
 * frozentimer 0.5. TurretClass reads alive and Pos after each Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelreRo;

namespace Robot_2
{
	public class WaterBullet
	{
		private Vector2 Vel = new Vector2(10, 0);
		public bool alive = true;
		public Vector2 Pos;

		public WaterBullet(Vector2 startpos)
		{
			Pos = startpos;
		}

		public void Update(ref float dt, ref Game1 parent)
		{
			// Calcuate new position
			{
				// Dividing by 16.6666 scales the step to a 60 fps frame, so dt 33.3 moves the
				// bullet 20 units.
				Pos += Vel * (dt / 16.6666f);
			}

			Rectangle thisrect = new Rectangle(
				(int)Pos.X,
				(int)Pos.Y,
				20, 20);

			// Tile-Collision
			{
				Point tp = new Point(
					(int)(Pos.X / TileClass.TileSize),
					(int)(Pos.Y / TileClass.TileSize));
				Rectangle tilerect = new Rectangle(
					tp.X * TileClass.TileSize,
					tp.Y * TileClass.TileSize,
					TileClass.TileSize,
					TileClass.TileSize);

				if (thisrect.Intersects(tilerect))
				{
					if (parent.Tiles[tp.X, tp.Y].Type != 0 && parent.Tiles[tp.X, tp.Y].Enabled == true)
					{
						alive = false;
					}
				}
			}

			// Object Collisions
			for (int i = 0; i < parent.GameObjects.Count; i++)
			{
				// Objects get a 45 by 50 box against the bullet's 20 by 20.
				Rectangle objrect = new Rectangle(
					(int)parent.GameObjects[i].Pos.X,
					(int)parent.GameObjects[i].Pos.Y,
					50 - 5,
					50);

				if (thisrect.Intersects(objrect))
				{
					alive = false;
					// Snapping X to the target places the splash that TurretClass spawns at the
					// target.
					Pos.X = parent.GameObjects[i].Pos.X;
				}
			}

			//And lastly, player collision
			if (alive)
			{
				// Checked only if no tile or object hit happened this update, so the player cannot
				// also be damaged by that bullet.
				Rectangle objrect = new Rectangle(
					(int)parent.Player.Pos.X,
					(int)parent.Player.Pos.Y,
					40, 40);

				if (thisrect.Intersects(objrect))
				{
					alive = false;
					parent.Player.Helth -= 40;
					parent.CurrentScore -= 120;
					Pos.X = parent.Player.Pos.X;
					parent.Player.frozentimer = 0.5f;
				}
			}
		}
	}
}
