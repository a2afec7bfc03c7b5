/*
 * Runs one water turret. While activated, its looping 12-frame sprite fires a water bullet each
 * time it reaches frame 11. The turret then updates those bullets and turns each one that stops
 * being alive into a splash animation at its position. Update should run before Draw, which draws
 * everything relative to cam.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using BelreRo;

namespace Robot_2
{
	public class TurretClass
	{
		TextureAnimation Sprite;
		TextureAnimation WaterBullet;
		Texture2D WaterHitTexture;
		Game1 Parent;
		public Vector2 Pos;
		List<WaterHitAniamtionClass> WaterHitAniamtion = new List<WaterHitAniamtionClass>();
		List<WaterBullet> Bullets = new List<WaterBullet>();
		SoundEffect WaterConon;
		/// <summary>
		/// Public field. When it is false, the turret stops animating and firing, and Draw shows
		/// the destroyed texture with smoke.
		/// </summary>
		public bool Actiavated = true;
		Texture2D TurretDestryoed;
		/// <summary>
		/// Set on frame 11 and cleared on frame 0, so several updates landing on frame 11 still
		/// fire only once per loop.
		/// </summary>
		bool Fired;

		public TurretClass(Game1 TheParent, Vector2 StartPos)
		{
			Parent = TheParent;
			Pos = StartPos;
			Sprite = new TextureAnimation(
				Parent.Content.Load<Texture2D>("imgs\\mobs\\turret"),
				12, 110);
			Sprite.Looped = true;
			WaterBullet = new TextureAnimation(
				Parent.Content.Load<Texture2D>("imgs\\mobs\\waterbullet"),
				6, 50);
			WaterBullet.Looped = true;
			WaterConon = Parent.Content.Load<SoundEffect>("audio\\effects\\water canon");
			TurretDestryoed = Parent.Content.Load<Texture2D>("imgs\\mobs\\turrentdestryoed");
			WaterHitTexture = Parent.Content.Load<Texture2D>("imgs\\mobs\\waterbullet_hit");
		}

		public void Update(ref float dt)
		{
			// All bullets are drawn with this one animation, so they all show the same frame.
			WaterBullet.Update(dt);

			if (Actiavated)
			{
				Sprite.Update(dt);
				
				if (Sprite.CurrentFrame == 11)
				{
					if (Fired == false)
					{
						// The field named WaterBullet hides the type inside this class, so the
						// type name is qualified here.
						Bullets.Add(new Robot_2.WaterBullet(Pos + new Vector2(26, 8)));
						// Full volume when the player is within 300 units vertically (turret Y
						// 500, player Y 650 gives 150); otherwise 0.8.
						if (MathHelper.Distance(Parent.Player.Pos.Y, Pos.Y) < 300)
						{
							WaterConon.Play(1f, 0, 0);
						}
						else
						{
							WaterConon.Play(0.8f, 0, 0);
						}
						Fired = true;
					}
				}

				if (Sprite.CurrentFrame == 0)
				{
					Fired = false;
				}
			}

			// Indices are removed in descending order, so each removal leaves the lower indices
			// still to come in place.
			Stack<int> RemoveThese = new Stack<int>();
			for (int i = 0; i < Bullets.Count; i++)
			{
				Bullets[i].Update(ref dt, ref Parent);
				if (Bullets[i].alive == false)
				{
					WaterHitAniamtion.Add(new WaterHitAniamtionClass(
						new TextureAnimation(WaterHitTexture, 4, 80),
						Bullets[i].Pos));
					RemoveThese.Push(i);
				}
			}
			while (RemoveThese.Count > 0)
			{
				Bullets.RemoveAt(RemoveThese.Pop());
			}

			for (int i = 0; i < WaterHitAniamtion.Count; i++)
			{
				WaterHitAniamtion[i].Sprite.Update(dt);
				if (WaterHitAniamtion[i].Sprite.Ended == true)
				{
					WaterHitAniamtion.RemoveAt(i);
				}
			}
		}

		public void Draw(ref SpriteBatch sb, ref Vector2 cam)
		{
			if (Actiavated)
			{
				Sprite.Draw(ref sb,
					Pos + new Vector2(40, 0) - cam, Color.White);
			}
			else
			{
				sb.Draw(TurretDestryoed,
					Pos + new Vector2(40, 0) - cam, Color.White);

				// Triggered on every Draw call while the turret is deactivated.
				Parent.SmokeEffect.Trigger(Pos + new Vector2(52, 34));
			}

			for (int i = 0; i < Bullets.Count; i++)
			{
				WaterBullet.Draw(ref sb,
					Bullets[i].Pos + new Vector2(40, 0) - cam, Color.White);
			}

			for (int i = 0; i < WaterHitAniamtion.Count; i++)
			{
				WaterHitAniamtion[i].Sprite.Draw(
					ref sb,
					WaterHitAniamtion[i].Pos + new Vector2(15, 0) - cam, Color.White);
			}
		}
	}
}
