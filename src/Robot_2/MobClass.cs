/*
 * Drives the player robot in a tile game that scrolls vertically. It reads keyboard and gamepad
 * input into a velocity, resolves that velocity against a tile grid and pushable objects, moves
 * the robot and draws it. Each frame, Update runs the bombs, trail and gravity, then HandleInputs,
 * then CheckCol, and only then moves Pos. After a death it runs a timed fade and respawns from the
 * values that AddCheckPoint stored. Much state is shared with the Game1 parent: pad states, score,
 * the slow-down timer, particle effects, lava height and the arm that can hold the player.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using ProjectMercury;
using ProjectMercury.Emitters;

namespace Robot_2
{
	public class MobClass
	{

		/// <summary>
		/// The collision box is 34x40 and starts 3 px right of Pos, while the body sprite is drawn
		/// 40 px right of it; Vel is scaled by dt/43 vertically and dt/40 horizontally, with dt in
		/// milliseconds.
		/// </summary>
		public Vector2 Pos, Vel;
		Texture2D Sprite,Sprite_X_Ray, Wheels, BombTexture, SpriteWheel;

		KeyboardState kb, lastkb;
		/// <summary>
		/// Set by CheckCol on contact; Update clears it once 100 ms pass with no new contact, or
		/// while the arm holds the player.
		/// </summary>
		public bool Ground;

		bool Moved;

		/// <summary>
		/// Type of the last tile stood on; type 4 gives slower acceleration capped at 10, ice
		/// particles and no ground friction, and standing on an object sets it to 1.
		/// </summary>
		byte groundtype;

		/// <summary>
		/// Count of slow-down charges; each new press of V or pad X spends one and sets
		/// parent.SlowDownTimeRemaining to 5000.
		/// </summary>
		public int TimeBombs;
		public float Helth, MaxHelth;
		/// <summary>
		/// While MaxEnergy is 0 the air jump does nothing at all; each air jump costs one Energy.
		/// </summary>
		public float Energy, MaxEnergy;

		Random Rd = new Random();
		List<BombClass> Bombs = new List<BombClass>();

		public Game1 parent;

		/// <summary>
		/// Air jumps left: set to 1 on every landing and to 0 while the arm holds the player.
		/// </summary>
		int jumpcounter;

		public Texture2D StopWatch;

		float _TimeSinceLastGround;
		public BelreRo.TextureAnimation FlameSprite,SmallFlameSprite;

		SoundEffect Jump, DoubleJump, JumpError;
		SoundEffectInstance Bounce;
		public SoundEffect PowerUpHealth, PowerUpEnergy;

		public SoundEffectInstance MoveSound;


		Texture2D Broken, WheelBroken;

		/// <summary>
		/// Facing right; chooses the sprite flip and the direction stored in each trail ghost.
		/// </summary>
		bool Forward = true;

		/// <summary>
		/// Set by a ground jump and cleared on landing; while it is set and the robot is still
		/// rising, letting go of jump adds extra fall speed, so the hop is shorter.
		/// </summary>
		bool SlowJump;
		/// <summary>
		/// When set, the next frame with jump held skips the ground jump and clears the flag.
		/// </summary>
		public bool NoJump;

		/// <summary>
		/// Milliseconds since the last bomb, counted only up to about 1000; a new bomb needs more
		/// than 300.
		/// </summary>
		float TimeSinceLastBomb;
		float _minimumtriggerperiod,_lasttirggerperiod;


		/// <summary>
		/// While frozen this ramps from -1 to 1 and wraps; its absolute value is the alpha of the
		/// X-ray overlay.
		/// </summary>
		public float flahser;
		/// <summary>
		/// Seconds of freeze left; Update counts it down with dt / 1000.
		/// </summary>
		public float frozentimer;

		/// <summary>
		/// One faded copy of the body, left behind each frame during slow-down; it lives 0.5 s.
		/// </summary>
		public class TrailClass
		{

			public Vector2 Pos;
			public float LifeTime;
			public bool FacingLeft;
			public TrailClass(Vector2 inpos, bool fleft)
			{
				Pos = inpos;
				LifeTime = 0.5f;
				FacingLeft = fleft;
			}

		}

		List<TrailClass> TimeTrail = new List<TrailClass>();


		/// <summary>
		/// Energy and MaxEnergy start at 0, so there are no air jumps until something raises
		/// MaxEnergy.
		/// </summary>
		public MobClass(ContentManager Content, Game1 theparent)
		{
			WheelBroken = Content.Load<Texture2D>("imgs\\mobs\\wheel_broken");
			Broken = Content.Load<Texture2D>("imgs\\mobs\\playermob_broken");
			parent = theparent;
			Pos = new Vector2(300, 49750);
			Vel = Vector2.Zero;
			Sprite = Content.Load<Texture2D>("imgs\\mobs\\playermob");
			Sprite_X_Ray = Content.Load<Texture2D>("imgs\\mobs\\robot_xray");
			Wheels = Content.Load<Texture2D>("imgs\\mobs\\wheel");
			BombTexture = Content.Load<Texture2D>("imgs\\mobs\\bomb");
			StopWatch = Content.Load<Texture2D>("imgs\\gui\\stopwatch");
			SpriteWheel = Content.Load<Texture2D>("imgs\\mobs\\playermobwheel");
			MaxHelth = 100;
			Helth = 100;
			Energy = 0;
			MaxEnergy = 0;
			// Both flame animations share one sheet. FlameSprite is restarted on each air jump,
			// while SmallFlameSprite loops and only animates in frames where the robot steers in
			// the air.
			FlameSprite = new BelreRo.TextureAnimation(Content.Load<Texture2D>("imgs\\mobs\\flames"), 4, 40);
			SmallFlameSprite = new BelreRo.TextureAnimation(Content.Load<Texture2D>("imgs\\mobs\\flames"), 4, 40);
			FlameSprite.Render_If_Paused = false;
			SmallFlameSprite.Looped = true;
			SmallFlameSprite.Animate = false;
			FlameSprite.Animate = false;
			SmallFlameSprite.Render_If_Paused = false;
			Jump = Content.Load<SoundEffect>("audio\\effects\\jump");
			DoubleJump = Content.Load<SoundEffect>("audio\\effects\\double jump");
			JumpError = Content.Load<SoundEffect>("audio\\effects\\bounce error");
			Bounce = Content.Load<SoundEffect>("audio\\effects\\bounce on tile").CreateInstance();
			Bounce.Volume = 0.8f;
			PowerUpEnergy = Content.Load<SoundEffect>("audio\\effects\\energy pack");
			PowerUpHealth = Content.Load<SoundEffect>("audio\\effects\\health pack");
			MoveSound = Content.Load<SoundEffect>("audio\\effects\\robot moving").CreateInstance();
			// HandleInputs starts this loop when horizontal speed is above 0.1 and stops it below
			// that.
			MoveSound.IsLooped = true;



		}

		/// <summary>
		/// Restarts the robot at thepos, 10 px lower. It zeroes lives, energy and time charges and
		/// clears bombs; checkpoint fields, Dead and the trail are left as they are.
		/// </summary>
		public void Set(Vector2 thepos) {
			parent.GetReadyCountDown = 2000;
			Pos = thepos + new Vector2(0,10);
			Vel = Vector2.Zero;
			MaxHelth = 100;
			Helth = 100;
			Energy = 0;
			MaxEnergy = 0;
			TimeBombs = 0;
			Lives = 0;
			frozentimer = 0;
			Bombs.Clear();
		}


		/// <summary>
		/// Called from Update after gravity and before CheckCol, so velocity set here is tested
		/// against tiles in the same frame. Keyboard edges use lastkb, which is saved at the end;
		/// parent.LastPad is not updated here.
		/// </summary>
		public void HandleInputs(float dt)
		{
			SmallFlameSprite.Animate = false;
			kb = Keyboard.GetState();
			parent.Pad = GamePad.GetState(parent.PlayerOne.Controler);


			// Pickups can push the values past their maxima, so they are clamped here each frame.
			if (Helth > MaxHelth)
				Helth = MaxHelth;

			if (Energy > MaxEnergy)
				Energy = MaxEnergy;

			// Edge-triggered: fires only on the frame the key or button goes down, so holding it
			// spends one charge.
			if (((kb.IsKeyDown(Keys.V)) && (lastkb.IsKeyUp(Keys.V))) || ((parent.Pad.Buttons.X == ButtonState.Pressed) &&(parent.LastPad.Buttons.X == ButtonState.Released)))
			{
				if (TimeBombs > 0)
				{
					TimeBombs--;
					parent.SlowDownTimeRemaining = 5000;
				}
				
			}

			if (TimeSinceLastBomb < 1000)
			{
				TimeSinceLastBomb += dt;
			}

			if (((kb.IsKeyDown(Keys.B)) && (lastkb.IsKeyUp(Keys.B))) || ((parent.Pad.IsButtonDown(Buttons.LeftTrigger)) && (parent.LastPad.IsButtonUp(Buttons.LeftTrigger))))
			{
				if (TimeSinceLastBomb > 300)
				{
					// The bomb is placed at Pos plus (20,20); the 300 ms cooldown check above
					// stops a new one until then.
					Bombs.Add(new BombClass(Pos + new Vector2(20, 20)));
					TimeSinceLastBomb = 0;
				}

			}
			



			// The step is added per frame and is not scaled by dt: 0.2 capped at 10 on ice, 1
			// capped at 12 on other ground, 0.5 capped at 12 in the air.
			if (kb.IsKeyDown(Keys.Left) || parent.Pad.DPad.Left == ButtonState.Pressed)
			{
				
				if (Ground)
				{
					if (groundtype == 4)
					{
						rotspeed = -1;
						Vel.X +=-0.2f;

						((ConeEmitter)parent.IceEffect[1]).Direction = -0.5f;
						parent.IceEffect.Trigger(Pos + new Vector2(76, 40));

						if (Vel.X < -10)
							Vel.X = -10;
					}
					else
					{
						Vel.X += -1f;
						if (Vel.X < -12)
							Vel.X = -12;
					}
	
				}
				else
				{
					SmallFlameSprite.Animate = true;
					Vel.X += -0.5f;
					if (Vel.X < -12)
						Vel.X = -12;
				}
				Forward = false;
				Moved = true;
			}

			// Added on top of any DPad or key input in the same frame, with a 0.1 dead zone; for
			// example, stick X 0.5 on plain ground adds 0.5 per frame.
			if (System.Math.Abs(parent.Pad.ThumbSticks.Left.X) > 0.1f)
			{
				if (Ground)
				{
					if (groundtype == 4)
					{
						rotspeed = parent.Pad.ThumbSticks.Left.X;
						Vel.X += parent.Pad.ThumbSticks.Left.X * 0.2f;

						// With the stick pushed left, ice particles fire at both the 76 and 40
						// offsets; with it pushed right, only at 40.
						if (parent.Pad.ThumbSticks.Left.X > 0)
						{
							
							((ConeEmitter)parent.IceEffect[1]).Direction = MathHelper.Pi + 0.5f;
						}
						else
						{
							((ConeEmitter)parent.IceEffect[1]).Direction = -0.5f;
							parent.IceEffect.Trigger(Pos + new Vector2(76, 40));

						}

						parent.IceEffect.Trigger(Pos + new Vector2(40, 40));



						if (Vel.X > 10)
							Vel.X = 10;
						if (Vel.X < -10)
							Vel.X = -10;
					}
					else
					{
						Vel.X += parent.Pad.ThumbSticks.Left.X;
						if (Vel.X > 12)
							Vel.X = 12;
						if (Vel.X < -12)
							Vel.X = -12;
					}
				}
				else
				{
					SmallFlameSprite.Animate = true;
					Vel.X += parent.Pad.ThumbSticks.Left.X * 0.5f;
					if (Vel.X > 12)
						Vel.X = 12;
					if (Vel.X < -12)
						Vel.X = -12;
				}

				if (parent.Pad.ThumbSticks.Left.X > 0)
				{
					Forward = true;
				}
				else
				{
					Forward = false;
				}
				Moved = true;
			}

			if (kb.IsKeyDown(Keys.Right) || parent.Pad.DPad.Right == ButtonState.Pressed)
			{
				if (Ground)
				{
					if (groundtype == 4)
					{
						rotspeed = 1;
						((ConeEmitter)parent.IceEffect[1]).Direction = MathHelper.Pi + 0.5f;
						parent.IceEffect.Trigger(Pos + new Vector2(40, 40));
						Vel.X += 0.2f;
						if (Vel.X > 10)
							Vel.X = 10;

					}
					else
					{
						Vel.X += 1;
						if (Vel.X > 12)
							Vel.X = 12;
					}
				}
				else
				{
					SmallFlameSprite.Animate = true;
					Vel.X += 0.5f;
					if (Vel.X > 12)
						Vel.X = 12;
				}
				Forward = true;
				Moved = true;
			}

			// If the robot is airborne with an air jump left, this is an energy jump; otherwise it
			// is a ground jump. When airborne with MaxEnergy 0, neither branch does anything.
			if (kb.IsKeyDown(Keys.Space) || parent.Pad.Buttons.A == ButtonState.Pressed)
			{
				if ((jumpcounter > 0) && (!Ground))
				{
					if ((MaxEnergy > 0))
					{
						// The air jump needs both Space and pad A to be up in the previous frame,
						// so holding either one blocks it.
						if ((lastkb.IsKeyUp(Keys.Space) && (parent.LastPad.Buttons.A == ButtonState.Released)))
						{
							if (Energy > 0)
							{
								FlameSprite.Reset(true);
								// Upward speed is only raised to 20, never lowered: -25 stays -25
								// and -5 becomes -20.
								if (Vel.Y > -20)
									Vel.Y = -20;
								parent.PlayerOne.SetSRumble(0.3f, 80);
								DoubleJump.Play(0.8f, 0, 0);
								jumpcounter--;
								Energy--;
								parent.CurrentScore += 5;
							}
							else
							{
								// Pressing with no energy costs 20 score and selects tutorial 8;
								// it is shown only the first time.
								JumpError.Play();
								parent.CurrentScore -= 20;
								parent.CurrentTutorial = 8;
								if (!parent.ShownOutOfEnergyTutorial)
								{
									parent.ShowingTutorial = true;
									parent.ShownOutOfEnergyTutorial = true;
								}
							}
						}
					}
				}
				else
				{
					if (!NoJump)
					{
						// Only pad A's previous state is checked here, not Space, so holding Space
						// jumps again on each landing.
						if ((parent.LastPad.Buttons.A == ButtonState.Released) && (Ground))
						{
							if (Vel.Y > -20)
								Vel.Y = -20;
							parent.JumpEffect.Trigger(Pos + new Vector2(60, 40));
							parent.CurrentScore -= 1;
							// Pitch is random, between -0.1 and about -0.43.
							Jump.Play(0.2f, -(float)Rd.NextDouble() / 3 - 0.1f, 0f);
							Ground = false;


							SlowJump = true;
						}
						
					}
					else
						NoJump = false;
				}

			}

			// Short-hop gravity: with dt 16.666 it adds 0.4 per frame on top of normal gravity,
			// while jump is released and Vel.Y is below 1.
			if (!parent.Arm.GotPlayer)
			{
				if (SlowJump && Vel.Y < 1f)
				{
					if ((parent.Pad.Buttons.A == ButtonState.Released) && (kb.IsKeyUp(Keys.Space)))
					{
						Vel.Y += 0.4f * (dt / 16.666f);
					}
				}
			}

			if (System.Math.Abs(Vel.X) > 0.1f)
			{
				if (MoveSound.State != SoundState.Playing)
				{
					MoveSound.Play();
					MoveSound.Volume = 0.1f;
				}
				else
				{
					// Pitch falls from 1 at rest to 0 at speed 11 and to about -0.09 at the cap of
					// 12.
					MoveSound.Pitch = 1 - (System.Math.Abs(Vel.X) / 11);
				}

			}
			else
			{
				if (MoveSound.State != SoundState.Stopped)
					MoveSound.Stop();
			}
			

			// Saved last, so that the next call's key checks compare against this frame.
			lastkb = kb;

			

		}



		/// <summary>
		/// Advances one frame of dt milliseconds: either the death sequence or normal play.
		/// </summary>
		public void Update(ref float dt, ref TileClass[,] tiles, ref List<ObjectClass> gameobject)
		{

			// Die sets DeadTimer to -2000, so the wreck shows for 2 s. From 0 to 300 it fades to
			// black every frame; above 300 it fades back and pauses music every frame; above 600
			// it respawns once and resets the timer.
			if (Dead)
			{
				DeadTimer += dt;
				
				if (DeadTimer > 300)
				{
					parent.GameMusic.Pause();
					parent.GameTransistions.FadeFrom(Color.Black, 300);
					MoveSound.Pause();
					parent.SlowDownTimeRemaining = 0;
				}
				
				if ((DeadTimer > 0) && (DeadTimer < 300))
				{
					parent.GameTransistions.FadeTo(Color.Black, 300);
				}

				if (DeadTimer > 600)
				{
					Bombs.Clear();
					parent.GameMusic.Resume();
					parent.GameMusic.ReplayCurrentTrack();
					Dead = false;

					DeadTimer = 0;
					parent.Arm.Reset();
					parent.GetReadyCountDown = 2000;

					// Respawn restores the checkpoint's maxima and refills energy and health to
					// them, then uses up one life.
					parent.ResetTiles(false);
					parent.Lava.Height = _CheckPointLava;
					Pos = _CheckPointPos;
					TimeBombs = _CheckPointTimeBombs;
					MaxEnergy = _CheckPointEnergy;
					Energy = MaxEnergy;
					MaxHelth = _CheckPointHelth;
					Helth = MaxHelth;
					Lives--;

					// Turrets with a smaller Y than the checkpoint, higher up the level, are
					// switched back on.
					for (int i = 0; i < parent.GameTurrets.Count; i++)
					{
						if (parent.GameTurrets[i].Pos.Y < _CheckPointPos.Y)
						{
							parent.GameTurrets[i].Actiavated = true;
						}
					}

					// PersonalBest keeps the smaller of the two values.
					if (parent.CurrentHighestPoint < parent.PersonalBest)
						parent.PersonalBest = parent.CurrentHighestPoint;
					
				}


			}
			else
			{

				// Indices are collected first, so that Bombs is not changed while it is being
				// iterated.
				Stack<int> RemoveThese = new Stack<int>();

				for (int i = 0; i < Bombs.Count; i++)
				{
					Bombs[i].Update(ref dt, ref tiles, this, ref parent.GameTurrets,this);
					if (!Bombs[i].alive)
					{
						RemoveThese.Push(i);

					}

				}

				// Indices come off the stack in descending order, so each RemoveAt leaves the lower
				// indices still to come in place, however many bombs expire in one frame.
				while (RemoveThese.Count > 0)
				{
					int index = RemoveThese.Pop();

					// Objects within sqrt(12000), about 109.5 px, are pushed away in proportion to
					// (110 - horizontal distance)/110. At 20 px that factor is about 0.82: a 40
					// sideways push, plus 24.5 upward if the bomb is below. Index u is used for
					// both parent.GameObjects and the gameobject argument, so the two must line
					// up.
					for (int u = 0; u < parent.GameObjects.Count; u++)
					{
						if (Vector2.DistanceSquared(Bombs[index].pos, parent.GameObjects[u].Pos) < 12000)
						{
							float X_Dist = MathHelper.Distance(Bombs[index].pos.X, parent.GameObjects[u].Pos.X);

							if (Bombs[index].pos.Y > gameobject[u].Pos.Y)
								gameobject[u].Vel.Y -= 30f * ((110f - X_Dist) / 110f); 

							if (Bombs[index].pos.X > parent.GameObjects[u].Pos.X)
								gameobject[u].Vel.X -= 49 * ((110 - X_Dist) / 110); 
							else
								gameobject[u].Vel.X += 49 * ((110 - X_Dist) / 110); 
						}
					}




					parent.ExsplostionEffect.Trigger(Bombs[index].pos + new Vector2(40, 0));
					parent.Audio_Effect_Bomb[4].Play(0.6f, 0,0);
					parent.CameraShakeTime = 200;
					parent.CamerShakeStrenth += 6;
					parent.PlayerOne.SetSRumble(0.4f, 100);
					Bombs.RemoveAt(index);
				}

				// While frozen, |flahser| goes 1 to 0 to 1 every 200 ms. Update then returns
				// before gravity, input, collision and movement, unless the arm holds the player.
				if (frozentimer > 0)
				{
					frozentimer -= dt / 1000;
					flahser += dt / 100;
					if (flahser > 1)
						flahser = -1;
					if (!parent.Arm.GotPlayer)
					{
						return;
					}
				}

				// One ghost is added per frame for as long as slow-down lasts.
				if (parent.SlowDownTimeRemaining > 0)
				{
					TimeTrail.Add(new TrailClass(Pos + new Vector2(40, 0), !Forward));
				}

				for (int i = 0; i < TimeTrail.Count; i++)
				{
					TimeTrail[i].LifeTime -= dt / 1000;


					if (TimeTrail[i].LifeTime <= 0)
					{
						TimeTrail.RemoveAt(i);
					}
				}

				SmallFlameSprite.Update(dt);
				FlameSprite.Update(dt);
				// Cleared before HandleInputs, which sets it again on any horizontal input.
				Moved = false;

				if (!parent.Arm.GotPlayer)
				{
					// Gravity is 1.7 per 43 ms, about 0.66 per frame at dt 16.666; it is not
					// applied while the arm holds the player.
					Vel.Y += 1.7f * (dt / 43);
				}
				else
				{
					Ground = false;
					jumpcounter = 0;
				}
					
					
				// Caps fall speed before input and collision use it.
				if (Vel.Y > 50)
					Vel.Y = 50;

				HandleInputs(dt);

				// Ground lapses 100 ms after the last contact; CheckCol just below can set it
				// again in this frame.
				if (Ground)
				{
					_TimeSinceLastGround += dt;
					if (_TimeSinceLastGround > 100)
						Ground = false;
				}


				CheckCol(ref tiles, ref gameobject);
				

				

				// On plain ground with no input, Vel.X loses 10% per frame; on ice it keeps its
				// speed and the wheel spin stops. In the air the wheels slow by 10% and Vel.X by
				// 2% each frame.
				if (Ground)
				{
					SlowJump = false;
					if (!Moved)
					{
						if (groundtype != 4)
						{
							Vel.X *= 0.9f;
						}
						else
						{
							if (!Moved)
								rotspeed = 0;
						}
					}
					if (groundtype != 4)
						rotspeed = Vel.X/30;
				}
				else
				{
					rotspeed *= 0.9f;
					Vel.X *= 0.98f;
				}


				// Vertical and horizontal use different divisors: at dt 16.666, Vel.Y 20 moves
				// about 7.75 px and Vel.X 12 moves 5 px.
				Pos.Y += Vel.Y * (dt/43);
				Pos.X += Vel.X * (dt/40);

				float hperc = Helth / MaxHelth;

				if (hperc < 0.5f)
				{
					_lasttirggerperiod += dt;
					// The period shrinks with health: 50 ms at half health, every frame near none.
					_minimumtriggerperiod = 100 * hperc;

					if (_lasttirggerperiod > _minimumtriggerperiod)
					{
						parent.SmokeEffect.Trigger(Pos + new Vector2(60, 10));
						_lasttirggerperiod = 0;
					}
					
				}

				// Accumulated per frame and used as the wheel rotation in radians when drawing.
				wheelsrot += rotspeed;



			} //else dead
			
		}


		/// <summary>
		/// Tests the 3x3 tiles around the tile holding Pos with two predicted boxes, each moved by
		/// one unscaled Vel step on its own axis. For each tile, vertical contact is resolved
		/// first, then horizontal contact unless a bounce set velset; game objects are checked
		/// last.
		/// </summary>
		public void CheckCol(ref TileClass[,] tiles, ref List<ObjectClass> gameobject)
		{
			Point tilestest = new Point((int)Pos.X / TileClass.TileSize, (int)Pos.Y / TileClass.TileSize);

			bool velset = false;


			Rectangle PosVelX = new Rectangle((int)(Pos.X + Vel.X + 3), (int)(Pos.Y), 34, 40);


			Rectangle PosVelY = new Rectangle((int)(Pos.X) + 3, (int)(Pos.Y + Vel.Y+0.5f),34, 40);

			Rectangle TileRec = new Rectangle(0, 0, TileClass.TileSize, TileClass.TileSize);
			bool Brk;
			for (int X = tilestest.X - 1; X < tilestest.X + 2; X++)
			{
				for (int Y = tilestest.Y - 1; Y < tilestest.Y + 2; Y++)
				{
					Brk = false;
					// Column -1 lies off the left edge; instead of indexing it, the player is
					// nudged 1 pixel right. The other cells off the grid are skipped.
					if (X == -1)
					{
						Pos.X += 1;
						Brk = true;
					}
					else if (X >= TileClass.HorTiles || Y < 0 || Y >= TileClass.VerTiles)
						Brk = true;

					if (!Brk)
					{
						// Type 0 is empty, and disabled tiles are ignored.
						if ((tiles[X, Y].Type != 0) && (tiles[X,Y].Enabled == true))
						{

							// Type 7 collides with a 46x46 box inset by 2 px.
							if (tiles[X, Y].Type == 7)
							{
								TileRec.X = (X * TileClass.TileSize) + 2;
								TileRec.Y = (Y * TileClass.TileSize) + 2;
								TileRec.Width = 46;
								TileRec.Height = 46;
							}
							else
							{
								TileRec.X = X * TileClass.TileSize;
								TileRec.Y = Y * TileClass.TileSize;
								TileRec.Width = TileClass.TileSize;
								TileRec.Height = TileClass.TileSize;
							}

							// A type 5 tile that already overlaps the current, unmoved box is
							// skipped, so the robot can pass through it from inside.
							if (tiles[X,Y].Type == 5)
							{
								Rectangle Trec = new Rectangle((int)(Pos.X + 1), (int)Pos.Y + 1, 35,39);
								if (Trec.Intersects(TileRec))
								{
									Brk = true;
								}
							}

							if (!Brk)
							{

								if ((PosVelY.Intersects(TileRec)) && (!velset))
								{

									// Type 7 costs 2 health and 4 score per frame of contact, or
									// 0.5 health while the arm holds the player.
									if (tiles[X,Y].Type == 7)
									{
										if (parent.Arm.GotPlayer)
										{
											Helth -= 0.5f;
										}
										else
											Helth -= 2f;

										parent.CurrentScore -= 4;
										
										if (parent.Arm.GotPlayer)
										{
											parent.Electricity.Trigger((new Vector2(60, 250)));
										}
										else
											parent.Electricity.Trigger((new Vector2(60, 320)));

									}

									// Falling, the box's 40 px height is set on the tile's top;
									// rising, it is placed 51 below the tile's top; speeds between
									// -1 and 1 leave Y alone.
									if (Vel.Y > 1)
									{
										Pos.Y = Y * TileClass.TileSize - 40;
									}
									else if ((Vel.Y < -1))
									{

										Pos.Y = Y * TileClass.TileSize + 51;
									}

									if (Vel.Y > 0)
									{
										_TimeSinceLastGround = 0;
										Ground = true;
										// Dust is triggered once above speed 13, twice above 20
										// and three times above 30.
										if (Vel.Y > 13)
										{
											parent.LandEffect.Trigger(Pos + new Vector2(60, 40));
										}

										if (Vel.Y > 20)
										{
											parent.LandEffect.Trigger(Pos + new Vector2(60, 40));
										}

										if (Vel.Y > 30)
										{
											parent.LandEffect.Trigger(Pos + new Vector2(60, 40));
										}

										
										jumpcounter = 1;
										groundtype = tiles[X, Y].Type;
										// Landing on a type 3 tile starts its animation once, when
										// it isn't already running.
										if ((tiles[X, Y].Type == 3) && (tiles[X, Y].Enabled) && (!tiles[X, Y].Sprite.Animate))
										{
											tiles[X, Y].Sprite.Reset(true);
											parent.CrumbleEffect.Trigger((new Vector2(X*TileClass.TileSize+40,Y*TileClass.TileSize))+new Vector2(20,50));
										}

									}
									else if (Vel.Y < -2)
									{
										Rectangle ptest;


										ptest = PosVelY;
										ptest.X -= 5;
										if ((!ptest.Intersects(TileRec)) && X > 0)
										{

											if ((tiles[X - 1, Y].Type == 0) || (!tiles[X - 1, Y].Enabled))
											{
												Pos.X -= 5;
												PosVelY.X -= 5;

												Brk = true;
											}
										}
										if (!Brk)
										{
											ptest.X += 10;
											if ((!ptest.Intersects(TileRec)) && X < TileClass.HorTiles - 1)
											{
												if ((tiles[X + 1, Y].Type == 0) || (!tiles[X + 1, Y].Enabled))
												{
													Pos.X += 5;
													PosVelY.X += 5;

													Brk = true;
												}
											}
										}

									}


									// After a corner nudge Vel.Y is kept, so the jump goes on.
									if (!Brk)
									{

										// Type 6 reflects impacts of 10 or more at 90%: Vel.Y 20
										// becomes -18. velset then stops any further vertical or
										// horizontal resolution in this call.
										if (tiles[X, Y].Type != 6)
										{
											Vel.Y = 0;
										}
										else
										{
											if (System.Math.Abs(Vel.Y) < 10)
											{
												Vel.Y = 0;
											}
											else
											{
												velset = true;
												Vel.Y *= -0.9f;
												Bounce.Play();
											}
										}
									}
								}


								if (!velset && (PosVelX.Intersects(TileRec)))
								{
									if (tiles[X, Y].Type == 7)
									{

										if (parent.Arm.GotPlayer)
										{
											Helth -= 0.5f;
										}
										else
											Helth -= 2f;

										parent.CurrentScore -= 4;


										if (parent.Arm.GotPlayer)
										{
											parent.Electricity.Trigger((new Vector2(60, 250)));
										}
										else
											parent.Electricity.Trigger((new Vector2(60, 320)));

									}

									// While the arm holds the player, type 7 tiles do damage but
									// do not block sideways.
									if ((!parent.Arm.GotPlayer) || (tiles[X, Y].Type != 7))
									{
										// Position is snapped only above speed 5; slower contact
										// just zeroes Vel.X.
										if (Vel.X < -5)
										{
											Pos.X = X * TileClass.TileSize + 52;
										}
										else if (Vel.X > 5)
										{
											Pos.X = X * TileClass.TileSize - 41;
										}
										Vel.X = 0;
									}
								}



							
							}

						}
					}
				}
			}

			// Game objects are tested as 45x50 boxes starting at their Pos.
			TileRec.Width = 45;
			TileRec.Height = 50;

			for (int i = 0; i < gameobject.Count; i++)
			{
				
				TileRec.X = (int)gameobject[i].Pos.X;
				TileRec.Y = (int)gameobject[i].Pos.Y;

				if (PosVelX.Intersects(TileRec))
				{
					// A side hit passes two thirds of the speed to the object: 12 gives it 8.
					gameobject[i].Vel.X = Vel.X / 1.5f;
					Vel.X = 0;
				}

				// Any vertical overlap puts the robot on top of the object, even while rising, and
				// counts as ground of type 1.
				if (PosVelY.Intersects(TileRec))
				{
					Pos.Y = gameobject[i].Pos.Y - 40;


					groundtype = 1;
					_TimeSinceLastGround = 0;
					Ground = true;

					jumpcounter = 1;
					Vel.Y = 0;
				}
			}

			


		}

		float rotspeed;
		float wheelsrot;
		public bool Dead = false;
		float DeadTimer;
		/// <summary>
		/// Has no effect while already dead; the -2000 start gives the 2 s pause before the fade.
		/// </summary>
		public void Die()
		{
			if (!Dead)
			{
				DeadTimer = -2000;
				parent.ExsplostionEffect.Trigger(Pos + new Vector2(60, 40));
				Dead = true;
				parent.Attempts++;
				

			}
		}


		/// <summary>
		/// While dead, draws the wreck and returns before the bomb loop, so bombs are not drawn.
		/// </summary>
		public void Draw(ref SpriteBatch sb, ref Vector2 cam)
		{

			if (Dead)
			{
				if (Forward)
				{
					sb.Draw(Broken, Pos - cam + new Vector2(40, 00), Color.White);
				}
				else
				{
					sb.Draw(Broken, Pos - cam + new Vector2(40, 00), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
				}

				sb.Draw(WheelBroken, Pos - cam + new Vector2(48, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(WheelBroken, Pos - cam + new Vector2(60, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(WheelBroken, Pos - cam + new Vector2(72, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				return;

			}
			else
			{

				// Ghost alpha is 0.3 times the remaining life: 0.15 when new, falling to 0.
				for (int i = 0; i < TimeTrail.Count; i++)
				{
					float Life = TimeTrail[i].LifeTime;
					if (Life > 1)
						Life = 1;

					if (TimeTrail[i].FacingLeft)
					{
						
						sb.Draw(Sprite, TimeTrail[i].Pos - cam, null, Color.White * Life * 0.3f, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
					}
					else
					{
						sb.Draw(Sprite, TimeTrail[i].Pos - cam, Color.White * Life * 0.3f);
					}
				}

				if (Forward)
				{
					if (!Ground)
						SmallFlameSprite.Draw(ref sb, Pos - cam + new Vector2(6, 2), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0f);
					
            		// While frozen, the X-ray overlay is drawn over the body with alpha |flahser|.
            		if (frozentimer > 0)
					{
						sb.Draw(Sprite, Pos - cam + new Vector2(40, 00),  Color.White);
						sb.Draw(Sprite_X_Ray, Pos - cam + new Vector2(40, 00), Color.White*System.Math.Abs(flahser));
					}
					else
						sb.Draw(Sprite, Pos - cam + new Vector2(40, 00),  Color.White);

				}
				else
				{
					if (!Ground)
						SmallFlameSprite.Draw(ref sb, Pos - cam + new Vector2(80, 2), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.FlipHorizontally, 0);
					
            		if (frozentimer > 0)
					{
						sb.Draw(Sprite, Pos - cam + new Vector2(40, 00), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
						sb.Draw(Sprite_X_Ray, Pos - cam + new Vector2(40, 00), null, Color.White*System.Math.Abs(flahser), 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
					}
					else
						sb.Draw(Sprite, Pos - cam + new Vector2(40, 00), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
				}

				// Three wheels 12 px apart, each rotated by wheelsrot about the point (6.5, 6.5).
				sb.Draw(Wheels, Pos - cam + new Vector2(48, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(Wheels, Pos - cam + new Vector2(60, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(Wheels, Pos - cam + new Vector2(72, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				FlameSprite.Draw(ref sb, Pos - cam + new Vector2(45, 90), Color.White, -(float)System.Math.PI / 2, Vector2.Zero, 1,SpriteEffects.None,0f);

				if (parent.SlowDownTimeRemaining > 0)
				{
					// The stopwatch is scaled by the remaining slow-down time divided by 4000.
					sb.Draw(StopWatch, Pos - cam + new Vector2(65, -15), null, Color.White,0f,new Vector2(13,15), parent.SlowDownTimeRemaining / 4000,SpriteEffects.None,0f);
				}
			} // else dead

			for (int i = 0; i < Bombs.Count; i++)
			{
				Bombs[i].Draw(ref sb, ref BombTexture,ref cam);
			}
		}



		/// <summary>
		/// Variant used with an extra offset and angle: it draws the single SpriteWheel image
		/// rotated by angle about (20,20) instead of body and wheels. Bombs are still drawn without
		/// the offset.
		/// </summary>
		public void Draw(ref SpriteBatch sb, ref Vector2 cam, ref float angle,Vector2 offset)
		{
			if (Dead)
			{
				if (Forward)
				{
					sb.Draw(Broken, Pos + offset - cam + new Vector2(40, 00), Color.White);
				}
				else
				{
					sb.Draw(Broken, Pos + offset - cam + new Vector2(40, 00), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
				}

				sb.Draw(WheelBroken, Pos + offset - cam + new Vector2(48, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(WheelBroken, Pos + offset - cam + new Vector2(60, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				sb.Draw(WheelBroken, Pos + offset - cam + new Vector2(72, 35), null, Color.White, wheelsrot, new Vector2((50f - 37f) / 2, (50f - 37f) / 2), 1, SpriteEffects.None, 0);
				return;
			}
			else
			{

				if (Forward)
				{
					sb.Draw(SpriteWheel, Pos + offset - cam + new Vector2(60, 20), null, Color.White, angle, new Vector2(40 / 2, 40 / 2), 1, SpriteEffects.None, 0);
					if (!Ground)
						SmallFlameSprite.Draw(ref sb, Pos + offset - cam + new Vector2(6, 2), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0f);
				}
				else
				{
					sb.Draw(SpriteWheel, Pos + offset - cam + new Vector2(60, 20), null, Color.White, angle, new Vector2(40 / 2, 40 / 2), 1, SpriteEffects.FlipHorizontally, 0);
					if (!Ground)
						SmallFlameSprite.Draw(ref sb, Pos + offset - cam + new Vector2(80, 2), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.FlipHorizontally, 0f);
				}

				FlameSprite.Draw(ref sb, Pos - cam + offset, Color.White);

				if (parent.SlowDownTimeRemaining > 0)
				{
					sb.Draw(StopWatch, Pos + offset - cam + new Vector2(65, -15), null, Color.White, 0f, new Vector2(13, 15), parent.SlowDownTimeRemaining / 4000, SpriteEffects.None, 0f);
				}
			} // else dead

			for (int i = 0; i < Bombs.Count; i++)
			{
				Bombs[i].Draw(ref sb, ref BombTexture, ref cam);
			}
		}


		/// <summary>
		/// Incremented by AddLife; each respawn uses up one.
		/// </summary>
		public int Lives;

		/// <summary>
		/// Captured by AddCheckPoint and restored on respawn and by LoadCheckPointFromStart.
		/// </summary>
		float _CheckPointLava;
		public Vector2 _CheckPointPos;
		float _CheckPointHelth;
		float _CheckPointEnergy;
		int _CheckPointTimeBombs;

		/// <summary>
		/// thepos is not used.
		/// </summary>
		public void AddLife(Vector2 thepos) {
			Lives++;
        }

		/// <summary>
		/// Stores maxima rather than current values, so a restore refills health and energy. The
		/// lava level is stored 150 above its current height value.
		/// </summary>
		public void AddCheckPoint(Vector2 thepos)
		{
			_CheckPointLava = parent.Lava.Height + 150;
			_CheckPointPos = thepos;
			_CheckPointTimeBombs = TimeBombs;
			_CheckPointEnergy = MaxEnergy;
			_CheckPointHelth = MaxHelth;
		}

		/// <summary>
		/// Same restore as a respawn, without using up a life, resetting tiles or turrets, or
		/// touching music.
		/// </summary>
		public void LoadCheckPointFromStart() {
			Pos = _CheckPointPos;
			parent.Lava.Height = _CheckPointLava;
			Pos = _CheckPointPos;
			TimeBombs = _CheckPointTimeBombs;
			MaxEnergy = _CheckPointEnergy;
			Energy = MaxEnergy;
			MaxHelth = _CheckPointHelth;
			Helth = MaxHelth;
		}

	}
}
