using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Robot_2
{
    /// <summary>
    /// The owner of a set of quads: the device their nodes are built on, the camera and matrices
    /// their hit lines are projected through, the layer range drawn and the node textures.
    /// </summary>
    public class Arm1
    {
        public GraphicsDevice GraphicsDevice;
        public ArmCamera Camera = new ArmCamera();
        public Matrix Trasition_Zoom_Matrix = Matrix.Identity;
        public Matrix GlobalViewMatrix = Matrix.Identity;
        public Matrix GlobalProjectionMatrix = Matrix.Identity;
        public int LayerRenderStart;
        public int Layers;
        public Texture2D LavaTexture;
        public Texture2D RockTexture;
        public Texture2D DangerTexture;
        public Texture2D IceTexture;

        public Arm1(GraphicsDevice device)
        {
            GraphicsDevice = device;
        }
    }

    /// <summary>
    /// A camera at a world position, with the matrix that places what it sees on screen.
    /// </summary>
    public class ArmCamera
    {
        public Vector2 Position;
        public Matrix TranslationMatrix = Matrix.Identity;
    }

    /// <summary>
    /// The player a hit line is drawn for.
    /// </summary>
    public class Player
    {
    }
}
