/*
 * Draws a layered parallax backdrop and saves or loads a level as XML. BackdropClassHandler owns
 * carts, two lists of boxes and a looping track animation. Its Update wraps the layer positions
 * against the camera, spawns and moves sprites, and removes boxes flagged in the previous Draw.
 * Its Draw paints everything back to front, with each layer offset by the camera times that
 * layer's factor. FileStruct flattens tiles and placed things into arrays for XmlSerializer.
 * LevelSavingAndLoading writes that struct to disk, or reads it back, applies it through
 * FileStruct.Load and then reloads the tile textures.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Robot_2
{
    /// <summary>
    /// A sprite that moves by a fixed velocity each Update and jumps back to a start point once it
    /// passes the horizontal edge it is heading for.
    /// </summary>
    public class Cart
    {
        public Vector2 Pos_Offset;
        public Vector2 Vel;
        public Texture2D Sprite;
        public Cart(Vector2 pos, Vector2 vel, Texture2D sprite)
        {
            this.Pos_Offset = pos;
            this.Vel = vel;
            this.Sprite = sprite;
        }

        public void Update()
        {
            Pos_Offset = Pos_Offset + Vel;
            if (Vel.X > 0)
            {
                // A right-moving cart restarts 100 steps of velocity before (0,-30), so it slides
                // back into view. For Vel (2,0.4) that is (-200,-70), which reaches (0,-30) after
                // 100 updates.
                if (Pos_Offset.X > 1280)
                {
                    Pos_Offset = new Vector2(0, -30) - Vel * 100;
                }
            }
            else
            {
                // This branch also takes a zero X velocity; left movers restart at (1280,300), the
                // same point the small carts start from.
                if (Pos_Offset.X < -100)
                {
                    Pos_Offset = new Vector2(1280, 300);
                }
            }
        }

        public void Draw(ref SpriteBatch sb, Vector2 BasePos, Vector2 Camera, float layer)
        {
            // Only the layer's base is scaled by the parallax factor; the cart's own offset is
            // added in screen pixels. With BasePos 0, Camera (0,100) and layer 0.2, the base lands
            // at (0,-20).
            sb.Draw(Sprite, (BasePos - Camera) * layer + Pos_Offset, Color.White);
        }
    }

    /// <summary>
    /// A box that slides along a rail, then tips and falls under gravity. It flags Die once its
    /// center is drawn outside the 1280x720 screen.
    /// </summary>
    public class BoxClass
    {
        public Vector2 Pos, Vel;
        Texture2D Sprite;
        bool OnRail = true;
        float rot;
        public bool Die;
        public BoxClass(Vector2 pos, Texture2D Tex)
        {
            Sprite = Tex;
            Pos = pos;
            // Lifts the box by its height less 40 so it sits above the given point; each direction
            // then lifts it further.
            Pos.Y -= (Tex.Height - 40);
            // check to see which direction it must travel
            if (pos.X < 100)
            {
                Vel.X = 1.1f;
                Pos.Y -= (Tex.Height + 8);
            }
            if (pos.X > 800)
            {
                Vel = Vector2.Transform(new Vector2(1.1f, 0), Matrix.CreateRotationZ(0.4f));
                Vel *= -1;
                rot = 0.4f;
                Pos.Y -= (Tex.Height - 36);
            }
        }

        public void Update()
        {
            Pos += Vel;
            if (Vel.X > 0)
            {
                // Past X 225 (right movers) or below 1140 (left movers), the box leaves the rail
                // and rot changes by 0.04 rad on every update after that.
                if (Pos.X > 225)
                {
                    OnRail = false;
                    rot += 0.04f;
                }
            }
            if (Vel.X < 0)
            {
                if (Pos.X < 1140)
                {
                    OnRail = false;
                    rot -= 0.04f;
                }
            }
            // OnRail is never set back to true, so once off the rail, Vel.Y grows by 0.2 each
            // update and the box keeps speeding downward.
            if (!OnRail)
            {
                Vel.Y += 0.2f;
            }
        }

        public void Draw(ref SpriteBatch sb, Vector2 basPos)
        {
            // Pos is the sprite center because the origin is centered, so this tests the center
            // plus the layer offset. The box is still drawn this frame; the handler's next Update
            // removes it.
            if (!new Rectangle(0, 0, 1280, 720).Contains(new Point((int)(basPos.X + Pos.X), (int)(basPos.Y + Pos.Y))))
            {
                Die = true;
            }
            sb.Draw(Sprite, Pos + basPos, null, Color.White, rot, new Vector2(Sprite.Width / 2, Sprite.Height / 2), 1, SpriteEffects.None, 0);
        }
    }

    /// <summary>
    /// Owns every backdrop sprite. Update must run each frame before Draw, because Draw sets the
    /// Die flags that Update then acts on.
    /// </summary>
    public class BackdropClassHandler
    {
        private Texture2D FarBackGround, WireBackground, WireBackGround2, NearBackGround, BoxOne, Box2;
        /// <summary>
        /// Parallax factors: the share of camera movement each layer follows. Smaller factors make
        /// a layer move less.
        /// </summary>
        float WireLayer, NeareLayer;
        Vector2 WireBackGroundPos, NeareBackGroundPos;
        Cart[] LargeCarts = new Cart[3];
        Cart[] SmallCarts = new Cart[5];
        BelreRo.TextureAnimation TrackAnimation;
        List<BoxClass> LBoxs = new List<BoxClass>();
        List<BoxClass> RBoxs = new List<BoxClass>();
        /// <summary>
        /// Spawn timers, counted in the same units as dt and reset after passing 3000.
        /// </summary>
        float TimeSinceAddLBox, TimeSinceAddRBox;

        public BackdropClassHandler(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            //Load background
            FarBackGround = Content.Load<Texture2D>("imgs\\background\\background");
            WireBackground = Content.Load<Texture2D>("imgs\\background\\WireLyaer");
            WireBackGround2 = Content.Load<Texture2D>("imgs\\background\\WireLayer2");
            NearBackGround = Content.Load<Texture2D>("imgs\\background\\Layer01");
            BoxOne = Content.Load<Texture2D>("imgs\\background\\box1");
            Box2 = Content.Load<Texture2D>("imgs\\background\\box2");
            TrackAnimation = new BelreRo.TextureAnimation(Content.Load<Texture2D>("imgs\\background\\tracksanimation"), 5, 50);
            // Looped so the track frames keep repeating.
            TrackAnimation.Looped = true;
            //Initialize Layers with relative position to camera
            NeareBackGroundPos = Vector2.Zero;
            NeareLayer = 0.4f;
            WireBackGroundPos = Vector2.Zero;
            WireLayer = 0.2f;
            //Load Cart Sprite
            LargeCarts[0] = new Cart(new Vector2(0, -30), new Vector2(2, 0.4f), Content.Load<Texture2D>("imgs\\background\\cart1"));
            // Large carts start 0, 200 and 500 velocity steps along the same path, giving (0,-30),
            // (400,50) and (1000,170).
            LargeCarts[1] = new Cart(new Vector2(0, -30) + new Vector2(2, 0.4f) * 200, new Vector2(2, 0.4f), Content.Load<Texture2D>("imgs\\background\\cart1"));
            LargeCarts[2] = new Cart(new Vector2(0, -30) + new Vector2(2, 0.4f) * 500, new Vector2(2, 0.4f), Content.Load<Texture2D>("imgs\\background\\cart1"));
            for (int i = 0; i < SmallCarts.Length; i++)
            {
                // Small carts are spaced 140 steps apart, moving left: i=1 starts at (1280-280,
                // 300+56) = (1000,356).
                SmallCarts[i] = new Cart(new Vector2(1280, 300) + new Vector2(-2, 0.4f) * i * 140, new Vector2(-2, 0.4f), Content.Load<Texture2D>("imgs\\background\\cart2"));
            }
        }


        public void Update(float dt, ref Vector2 Camera)
        {
            //Update modifiers
            Vector2 LayerOffset = (WireBackGroundPos - Camera) * WireLayer;
            // Keeps the wire layer's screen Y between -1280 and 0 by moving its base
            // 1280/WireLayer world units, which is 6400 for 0.2. After scaling, that is exactly
            // 1280 pixels, and Draw's second copy covers the gap.
            if (LayerOffset.Y > 0)
            {
                WireBackGroundPos -= new Vector2(0, 1280 / WireLayer);
            }
            if (LayerOffset.Y < -1280)
            {
                WireBackGroundPos += new Vector2(0, 1280 / WireLayer);
            }
            LayerOffset = (NeareBackGroundPos - Camera) * NeareLayer;
            // The same wrap for the near layer, with a 720-pixel range; at 0.4 the base moves by
            // 1800.
            if (LayerOffset.Y > 0)
            {
                NeareBackGroundPos -= new Vector2(0, 720 / NeareLayer);
            }
            if (LayerOffset.Y < -720)
            {
                NeareBackGroundPos += new Vector2(0, 720 / NeareLayer);
            }

            TimeSinceAddLBox += dt;
            TimeSinceAddRBox += dt;

            if (TimeSinceAddLBox > 3000)
            {

                // A pair of boxes is added only while the list holds fewer than six: one at Y 0
                // and one at Y 1280, matching the two wire layer copies. The timer resets even
                // when no pair is added.
                if (LBoxs.Count < 6)
                {
                    LBoxs.Add(new BoxClass(new Vector2(0, 0), BoxOne));
                    LBoxs.Add(new BoxClass(new Vector2(0, 1280), BoxOne));
                }
                TimeSinceAddLBox = 0;
            }

            if (TimeSinceAddRBox > 3000)
            {

                if (RBoxs.Count < 6)
                {
                    // X 1280 is past 800, so these boxes take the tilted, left-moving path; the
                    // left list's X 0 gives right movers.
                    RBoxs.Add(new BoxClass(new Vector2(1280, 0), Box2));
                    RBoxs.Add(new BoxClass(new Vector2(1280, 1280), Box2));
                }
                TimeSinceAddRBox = 0;
            }


            for (int i = 0; i < LBoxs.Count; i++)
            {
                LBoxs[i].Update();
            }
            for (int i = 0; i < RBoxs.Count; i++)
            {
                RBoxs[i].Update();
            }

            for (int i = 0; i < LargeCarts.Length; i++)
            {
                LargeCarts[i].Update();
            }
            for (int i = 0; i < SmallCarts.Length; i++)
            {
                SmallCarts[i].Update();
            }

            //Remove Dead Boxes
            Stack<int> DeadBoxList = new Stack<int>(6);
            for (int i = 0; i < RBoxs.Count; i++)
            {
                if (RBoxs[i].Die)
                {
                    DeadBoxList.Push(i);
                }
            }
            while (DeadBoxList.Count > 0)
            {
                RBoxs.RemoveAt(DeadBoxList.Pop());
            }
            for (int i = 0; i < LBoxs.Count; i++)
            {
                if (LBoxs[i].Die)
                {
                    DeadBoxList.Push(i);
                }
            }
            while (DeadBoxList.Count > 0)
            {
                LBoxs.RemoveAt(DeadBoxList.Pop());
            }
            // Advances the track animation by the same dt used for the box timers.
            TrackAnimation.Update(dt);
        }

        /// <summary>
        /// Order sets depth: fixed far background, two wire tiles, carts, tracks, left boxes, the
        /// flipped track, right boxes, and the near layer last, on top.
        /// </summary>
        public void Draw(ref SpriteBatch sb, ref Vector2 Camera)
        {
            //draw wire wire layer
            sb.Draw(FarBackGround, Vector2.Zero, Color.White);
            sb.Draw(WireBackground, (WireBackGroundPos - Camera) * WireLayer, Color.White);
            sb.Draw(WireBackground, (WireBackGroundPos - Camera) * WireLayer + new Vector2(0, 1280), Color.White);

            sb.Draw(WireBackGround2, (WireBackGroundPos - Camera) * WireLayer, Color.White);
            sb.Draw(WireBackGround2, (WireBackGroundPos - Camera) * WireLayer + new Vector2(0, 1280), Color.White);
            //cycle through cart lists

            for (int i = 0; i < SmallCarts.Length; i++)
            {
                SmallCarts[i].Draw(ref sb, WireBackGroundPos, Camera, WireLayer);
                // Shifting the base by 1280/WireLayer world units lands each cart 1280 pixels
                // lower on screen, on the second wire tile.
                SmallCarts[i].Draw(ref sb, WireBackGroundPos + new Vector2(0, 1280 / WireLayer), Camera, WireLayer);
            }

            for (int i = 0; i < LargeCarts.Length; i++)
            {
                LargeCarts[i].Draw(ref sb, WireBackGroundPos, Camera, WireLayer);
                LargeCarts[i].Draw(ref sb, WireBackGroundPos + new Vector2(0, 1280 / WireLayer), Camera, WireLayer);
            }

            // draw extra stuff
            TrackAnimation.Draw(ref sb, new Vector2(0, WireLayer * (WireBackGroundPos.Y - Camera.Y) - 300), Color.White);
            TrackAnimation.Draw(ref sb, new Vector2(0, WireLayer * (WireBackGroundPos.Y - Camera.Y) + 980), Color.White);

            for (int i = 0; i < LBoxs.Count; i++)
            {
                // Left boxes get the wire layer offset raised by 200; right boxes use it
                // unchanged.
                LBoxs[i].Draw(ref sb, (WireBackGroundPos - Camera) * WireLayer - new Vector2(0, 200));
            }
            // Right-side track, mirrored and rotated 0.4 rad, the same angle left-moving boxes
            // start at.
            TrackAnimation.Draw(ref sb, new Vector2(1150, WireLayer * (WireBackGroundPos.Y - Camera.Y) - 100), Color.White, 0.4f, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            TrackAnimation.Draw(ref sb, new Vector2(1150, WireLayer * (WireBackGroundPos.Y - Camera.Y) + 1180), Color.White, 0.4f, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            for (int i = 0; i < RBoxs.Count; i++)
            {
                RBoxs[i].Draw(ref sb, (WireBackGroundPos - Camera) * WireLayer);
            }
            sb.Draw(NearBackGround, (NeareBackGroundPos - Camera) * NeareLayer, Color.White);
            // The near layer is drawn twice, 720 pixels apart, matching its wrap range in Update.
            sb.Draw(NearBackGround, (NeareBackGroundPos - Camera) * NeareLayer + new Vector2(0, 720), Color.White);
        }

    }

    /// <summary>
    /// Public arrays that XmlSerializer can write. Positions and byte types are kept in parallel
    /// arrays that must match in length.
    /// </summary>
    public struct FileStruct
    {
        public byte[] gametiles;
        public Vector2[] GameObjects;

        public Vector2[] GameTurrets;

        public Vector2[] PowerUpPos;
        public byte[] PowerUpType;

        public Vector2[] bgpos;
        public byte[] bgtype;


        public FileStruct(ref TileClass[,] tiles, ref List<ObjectClass> objects, ref List<TurretClass> turrets, ref List<UpgradeClass> upgrade, ref List<BackgroundClass> background)
        {
            // Tiles are flattened with the vertical index varying fastest: index = j*VerTiles + k.
            // Load reads them back in the same order.
            gametiles = new byte[TileClass.HorTiles * TileClass.VerTiles];
            int i = 0;
            for (int j = 0; j < TileClass.HorTiles; j++)
            {
                for (int k = 0; k < TileClass.VerTiles; k++)
                {
                    gametiles[i] = tiles[j, k].Type;
                    i++;
                }
            }
            GameObjects = new Vector2[objects.Count];
            for (int j = 0; j < objects.Count; j++)
            {
                GameObjects[j] = objects[j].Pos;
            }

            GameTurrets = new Vector2[turrets.Count];
            for (int j = 0; j < turrets.Count; j++)
            {
                GameTurrets[j] = turrets[j].Pos;
            }

            PowerUpPos = new Vector2[upgrade.Count];
            PowerUpType = new byte[upgrade.Count];
            for (int j = 0; j < upgrade.Count; j++)
            {
                PowerUpPos[j] = upgrade[j].Pos;
                PowerUpType[j] = upgrade[j].type;
            }

            bgpos = new Vector2[background.Count];
            bgtype = new byte[background.Count];
            for (int j = 0; j < background.Count; j++)
            {
                bgpos[j] = background[j].Pos;
                // The backdrop Id is stored as a byte.
                bgtype[j] = (byte)background[j].Id;
            }
        }

        /// <summary>
        /// Writes tile types into the existing array, which must be HorTiles x VerTiles, and
        /// replaces the objects list. Turrets, upgrades and backdrops go into the parent's lists.
        /// Missing arrays leave those lists empty. Tile textures are not set here.
        /// </summary>
        public void Load(ref TileClass[,] tiles, ref List<ObjectClass> objects, Microsoft.Xna.Framework.Content.ContentManager Content, Game1 parent)
        {
            int i = 0;
            for (int j = 0; j < TileClass.HorTiles; j++)
            {
                for (int k = 0; k < TileClass.VerTiles; k++)
                {
                    tiles[j, k].Type = gametiles[i];
                    i++;
                }
            }

            objects.Clear();
            for (int j = 0; j < GameObjects.Length; j++)
            {
                objects.Add(new ObjectClass(Content, GameObjects[j]));
            }

            parent.GameTurrets.Clear();
            if (GameTurrets != null)
            {
                for (int j = 0; j < GameTurrets.Length; j++)
                {
                    parent.GameTurrets.Add(new TurretClass(parent, GameTurrets[j]));
                }
            }

            parent.GameUpgades.Clear();
            if (PowerUpPos != null)
            {
                for (int j = 0; j < PowerUpPos.Length; j++)
                {
                    // PowerUpType is indexed by PowerUpPos's length, so the two arrays must have
                    // equal length.
                    parent.GameUpgades.Add(new UpgradeClass(PowerUpPos[j], PowerUpType[j]));
                }
            }

            parent.GameBackdrops.Clear();
            if (bgtype != null)
            {
                for (int j = 0; j < bgtype.Length; j++)
                {
                    parent.GameBackdrops.Add(new BackgroundClass(bgpos[j], bgtype[j]));
                }
            }
        }
    }

    public class LevelSavingAndLoading
    {
        /// <summary>
        /// Holds the last struct saved or loaded.
        /// </summary>
        FileStruct _Data;

        public void Save(ref TileClass[,] tiles, ref List<ObjectClass> gameobjects, ref List<TurretClass> turrets, ref List<UpgradeClass> power, ref List<BackgroundClass> bg)
        {
            // File.Create overwrites any existing level at Content/Level.lvl, relative to the
            // working directory.
            Stream file = File.Create(Path.Combine("Content", "Level.lvl"));
            _Data = new FileStruct(ref tiles, ref gameobjects, ref turrets, ref power, ref bg);
            XmlSerializer formater = new XmlSerializer(typeof(FileStruct));
            formater.Serialize(file, _Data);
            file.Close();
        }

        public void Load(ref TileClass[,] tiles, Texture2D[] tilestex, ref List<ObjectClass> gameobjects, Microsoft.Xna.Framework.Content.ContentManager content, Game1 parent)
        {
            // Closed at the end, or on the way out when the file cannot be read or applied.
            using Stream file = File.OpenRead(Path.Combine(content.RootDirectory, "Level.lvl"));
            XmlSerializer formater = new XmlSerializer(typeof(FileStruct));
            _Data = (FileStruct)formater.Deserialize(file);
            _Data.Load(ref tiles, ref gameobjects, content, parent);
            for (int i = 0; i < TileClass.HorTiles; i++)
            {
                for (int j = 0; j < TileClass.VerTiles; j++)
                {
                    // Runs after _Data.Load because each texture is chosen from the tile type just
                    // restored.
                    tiles[i, j].LoadTexture(tiles[i, j].Type, tilestex);
                }
            }
            file.Close();
        }
    }


}
