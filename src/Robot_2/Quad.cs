using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Robot_2
{
    /// <summary>
    /// One collision node of a Quad. It holds the node's position, coin state and hit state, and
    /// draws itself through the shared map effect. Type 8 (TexNo == 8) is drawn as a square; every
    /// other type is drawn as a circle.
    /// </summary>
    public class HitNodes
    {
        public HitNodes(Quad theparent, Microsoft.Xna.Framework.Graphics.GraphicsDevice deviceparam)
        {
            Parent = theparent;
            // Both arrays hold 64 vertices, matching the loops in DrawHitRect. TestLine is rebuilt
            // on every DrawHitRect call, so only TestLine2 needs filling here.
            TestLine = new VertexPositionColor[64];
            TestLine2 = new VertexPositionColor[64];
            for (int a = 0; a < TestLine2.Length; a++)
            {

                TestLine2[a] = new VertexPositionColor(new Vector3(0, 0, 0), Color.White);
            }
            // Each node creates its own BasicEffect on the given device. A Quad with nodes
            // therefore creates 17 of them.
            basicEffect = new BasicEffect(deviceparam);
            basicEffect.LightingEnabled = false;
            basicEffect.VertexColorEnabled = true;
        }

        public Quad Parent;
        public Microsoft.Xna.Framework.Vector2 offset;
        public bool HasCoin;
        public byte CoinState;
        public float CoinSpinPos;
        //general controls
        public Boolean Active = false;
        /// <summary>
        /// The node's index within its Quad, which holds at most 17 nodes.
        /// </summary>
        public byte n;//byte pointing to the node
        public Microsoft.Xna.Framework.Vector2 Cord;//x and y cord of the nodes origin together in a vector2
        public Microsoft.Xna.Framework.Vector2 TexRes = new Vector2();//special class to find distance from x of mid to start x, and y's pretty much the same

        //Texture Handling
        public byte TexNo;//byte pointing to either 1 of 5 textures
        /// <summary>
        /// Defaults to 1, while TexNo starts at 0. The two fields are set independently.
        /// </summary>
        public byte Texture = 1;

        //hit controls
        public byte Hit = 0;//0 no hit, 1 start attached to nd1, 2 linked to second node, 3 end att to nd2, also sets r plains direction etc
        public byte Hit1nd = 0;//save nodes for hit reactions
        public byte Hit2nd = 0;
        public float theta;
        public Microsoft.Xna.Framework.Vector2 R1;//2 plains where the player rides the plain for x and y
        public Microsoft.Xna.Framework.Vector2 R2;

        //for drawing hit lines
        public VertexPositionColor[] TestLine;
        public VertexPositionColor[] TestLine2;
        public BasicEffect basicEffect = null;
        /// <summary>
        /// Builds a vertical column of 64 points, one every 16 units, starting at TexRes and
        /// spanning 0..1008 in Y. The points are moved into camera space, scaled by the transition
        /// zoom and projected to clip space. Type 8 nodes are skipped entirely.
        /// </summary>
        public void DrawHitRect(Player ply)
        {
            if (TexNo != 8)
            {
                for (int b = 0; b < TestLine.Length; b++)
                {

                    // Y runs from -TexRes.Y to 1008 - TexRes.Y. For example, TexRes.Y = 100 gives
                    // -100, -84, ..., 908.
                    TestLine[b] = new VertexPositionColor(new Vector3(0 + TexRes.X, (b * 16) - TexRes.Y, 0), Color.White);
                }

                Matrix WorldMatrix = Matrix.Identity;
                // The node's origin is taken relative to the camera before the camera matrix
                // applies. A node at the camera position therefore lands where the camera matrix
                // alone puts the origin.
                Matrix ViewMatrix = Parent.Parent.Camera.TranslationMatrix * Matrix.CreateTranslation((Cord - Parent.Parent.Camera.Position).X, (Cord - Parent.Parent.Camera.Position).Y, 0);

                // The transforms must run in this order: camera translation, then zoom scaling,
                // then projection. Scaling after projection would scale clip-space values instead
                // of pixels.
                for (int e = 0; e < TestLine.Length; e++)
                {
                    TestLine[e].Position = Vector3.Transform(TestLine[e].Position, ViewMatrix);
                }

                for (int e = 0; e < TestLine.Length; e++)
                {
                    // Only the X and Y scale terms of the zoom matrix are used. Any translation or
                    // rotation in it is ignored, and Z is forced to 0.
                    TestLine[e].Position = new Vector3(TestLine[e].Position.X * Parent.Parent.Trasition_Zoom_Matrix.M11, TestLine[e].Position.Y * Parent.Parent.Trasition_Zoom_Matrix.M22, 0);
                }
                //Projection Matrix
                Matrix ProjectionMatrix = Matrix.CreateOrthographicOffCenter(0, Parent.Parent.GraphicsDevice.PresentationParameters.BackBufferWidth, Parent.Parent.GraphicsDevice.PresentationParameters.BackBufferHeight, 0, 0, 1);
                for (int e = 0; e < TestLine.Length; e++)
                {
                    TestLine[e].Position = Vector3.Transform(TestLine[e].Position, ProjectionMatrix);
                }
                //general State

                Parent.Parent.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                Parent.Parent.GraphicsDevice.DepthStencilState = DepthStencilState.None;
                //Effect Handling
                basicEffect.World = WorldMatrix;
                // The vertices were already transformed by hand into clip space, so the effect
                // adds no view or projection of its own.
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = Matrix.Identity;
            }


        }

        /// <summary>
        /// Draws the node shape, then the coin if there is one. Both are drawn from the vertex
        /// arrays starting at vertex offset.X, so offset.X must index a valid run in each strip.
        /// </summary>
        public void Draw(VertexPositionColor[] CircleStrip, VertexPositionColor[] SquareStrip, Effect Mapeffect)
        {
            // For a circle node the world origin is Cord shifted by (+64, -16). For example, Cord
            // (100, 200) gives a translation of (164, 184). Square nodes (type 8) sit exactly at
            // Cord.
            Matrix localworld = Matrix.CreateTranslation((Cord.X - 16) + 80, (Cord.Y - 64) + 48, 0);
            if (TexNo == 8)
            {
                localworld = Matrix.CreateTranslation(Cord.X, Cord.Y, 0);

            }

            // Depth testing is off, so nodes and coins layer in call order rather than by Z.
            Parent.Parent.GraphicsDevice.DepthStencilState = DepthStencilState.None;//dds used to use 640 deep stencil
            Mapeffect.CurrentTechnique = Mapeffect.Techniques["FourTextures"];
            Mapeffect.Parameters["xWorld"].SetValue(localworld);
            Mapeffect.Parameters["xView"].SetValue(Parent.Parent.GlobalViewMatrix);
            Mapeffect.Parameters["xProjection"].SetValue(Parent.Parent.GlobalProjectionMatrix);
            // True while this quad's layer is below LayerRenderStart + Layers. This lets the
            // shader shade in-range layers differently from the rest.
            Mapeffect.Parameters["xNodeMap1State"].SetValue(Parent.Layer < Parent.Parent.LayerRenderStart + Parent.Parent.Layers);
            Mapeffect.Parameters["xActiveTexture"].SetValue(Parent.Parent.LavaTexture);
            Mapeffect.Parameters["xDarkTexture"].SetValue(Parent.Parent.RockTexture);
            Mapeffect.Parameters["xSpikesTexture"].SetValue(Parent.Parent.DangerTexture);
            Mapeffect.Parameters["xIceTexture"].SetValue(Parent.Parent.IceTexture);
            // Apply must come after every parameter is set. Parameters set after Apply are not
            // used until the next Apply.
            Mapeffect.CurrentTechnique.Passes[0].Apply();

            if (TexNo != 8)
            {
                // A triangle list of 32 triangles reads 96 vertices. CircleStrip must hold at
                // least offset.X + 96 vertices.
                Parent.Parent.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, CircleStrip, (int)offset.X, 32);
            }

            if (TexNo == 8)
            {
                // 18 triangles read 54 vertices from SquareStrip, starting at offset.X.
                Parent.Parent.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, SquareStrip, (int)offset.X, 18);
            }

            if (HasCoin)
            {
                // The coin re-sends every shared parameter because it switches technique on the
                // same effect. Values from the node draw above are not relied on.
                Mapeffect.CurrentTechnique = Mapeffect.Techniques["CoinTexture"];
                Mapeffect.Parameters["xWorld"].SetValue(Matrix.CreateTranslation(Cord.X, Cord.Y, 0));
                Mapeffect.Parameters["xView"].SetValue(Parent.Parent.GlobalViewMatrix);
                Mapeffect.Parameters["xProjection"].SetValue(Parent.Parent.GlobalProjectionMatrix);
                Mapeffect.Parameters["xNodeMap1State"].SetValue(Parent.Layer < Parent.Parent.LayerRenderStart + Parent.Parent.Layers);
                Mapeffect.Parameters["xActiveTexture"].SetValue(Parent.Parent.LavaTexture);
                Mapeffect.Parameters["xDarkTexture"].SetValue(Parent.Parent.RockTexture);
                Mapeffect.Parameters["xSpikesTexture"].SetValue(Parent.Parent.DangerTexture);
                Mapeffect.Parameters["xIceTexture"].SetValue(Parent.Parent.IceTexture);
                // The Z scale follows the cosine of the spin position, so it runs between -1 and
                // 1. At 0 the coin is seen edge-on, and negative values show the mirrored side. A
                // larger CoinSpinPos step per frame spins it faster.
                Mapeffect.Parameters["xCoinZScale"].SetValue((float)Math.Cos(CoinSpinPos / (1000 / 13.33253433f)));
                if (Parent.EffectivelyActive)
                {
                    // Frames are 32 pixels wide on a 512-wide sheet, so CoinState picks the
                    // column. For example, CoinState 3 gives 96/512 = 0.1875.
                    Mapeffect.Parameters["xTextcords"].SetValue(new Vector2((float)(CoinState * 32) / 512, 0));
                }
                else
                {
                    // An inactive quad shifts the UV by 0.25, which is 128 pixels on the 512
                    // sheet, so inactive coins use a separate run of frames.
                    Mapeffect.Parameters["xTextcords"].SetValue(new Vector2(((float)(CoinState * 32) / 512) + 0.25f, 0));
                }
                Mapeffect.CurrentTechnique.Passes[0].Apply();
                // 14 triangles read 42 vertices from the same SquareStrip start as the square
                // node.
                Parent.Parent.GraphicsDevice.DrawUserPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, SquareStrip, (int)offset.X, 14);
                // Clears the UV shift so the next draw using this shared effect does not inherit
                // it.
                Mapeffect.Parameters["xTextcords"].SetValue(new Vector2(0, 0));

            }
        }
    }

    /// <summary>
    /// A thin list wrapper so quads can be enumerated with foreach. Reading or writing an index
    /// outside 0..Count-1 throws, as List does.
    /// </summary>
    public class QuadPool : IEnumerable<Quad>
    {
        List<Quad> Pool = new List<Quad>();
        public void AddQuad(Quad New)
        {
            Pool.Add(New);
        }

        public Quad this[int index]
        {
            get { return Pool[index]; }
            set { Pool[index] = value; }
        }
        #region IEnumerable<Quad> Members

        public IEnumerator<Quad> GetEnumerator()
        {
            return Pool.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Pool.GetEnumerator();
        }

        #endregion

        public void Clear()
        {
            Pool.Clear();
        }
    }

    /// <summary>
    /// One map tile. Node storage is optional: Nodes holds 17 slots, but they are filled only when
    /// the quad is constructed with hasnodes.
    /// </summary>
    public class Quad
    {

        /// <summary>
        /// A value of 0 means the quad is not drawn. Any other value is the quad state.
        /// </summary>
        public byte QuadState = 7;//0 for dont draw this, any other is the quad state. as a byte to help any kind of texture hadling later on
        public byte QuadConState = 7;//same as above reguardless of the quad state
        public int SpecialState = 0;//used in the editor for the node cross map and other special states

        public Microsoft.Xna.Framework.Vector2 basevector;//vector for position in relation to the other quads
        public Microsoft.Xna.Framework.Vector2 mainvector;//vector passed by level that indicates the origin
        public Microsoft.Xna.Framework.Vector2 InGamePosition;
        public Microsoft.Xna.Framework.Vector2 Temp;
        public int Layer;

        /// <summary>
        /// Set by the caller and not tied to the array size. Loops over Nodes should not exceed 17.
        /// </summary>
        public byte NodeCount;//for faint easy access of how many nodes this quad has

        /// <summary>
        /// Slots stay null unless the quad was built with hasnodes == true. Check HasNodes before
        /// touching them.
        /// </summary>
        public HitNodes[] Nodes = new HitNodes[17];
        public bool HidingNodes;
        public bool HasNodes = false;
        /// <summary>
        /// Selects which coin frame set HitNodes.Draw uses.
        /// </summary>
        public bool EffectivelyActive = false;


        public float theta;

        //depricated

        public int QuadX;
        public int QuadY;

        public Arm1 Parent;

        public Microsoft.Xna.Framework.Vector2 movement;

        public Quad(Arm1 targ)
        {
            InitializeQuad(targ);
        }

        /// <summary>
        /// Layer and NodeCount are stored even when hasnodes is false. In that case, Nodes stays
        /// all null.
        /// </summary>
        public Quad(Arm1 targ ,bool hasnodes, int layer, byte nodecount)
        {
            InitializeQuad(targ);
            Layer = layer;
            NodeCount = nodecount;
            if (hasnodes == true)
            {
                for (int a = 0; a < Nodes.Length; a++)
                {
                    // Each node needs the parent's GraphicsDevice, so the Arm1 passed in must
                    // already have its device created.
                    Nodes[a] = new HitNodes(this,targ.GraphicsDevice);
                }
                HasNodes = true;
            }


        }

        /// <summary>
        /// Shared by both constructors. It fixes the texture origin at (320, 200) before any other
        /// field is set.
        /// </summary>
        private void InitializeQuad(Arm1 targ)
        {
            Parent = targ;
            //gets the origin of the texture
            mainvector.X = 320;
            mainvector.Y = 200;
        }
    }
}
