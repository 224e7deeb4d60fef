// Stand-in for the console's avatar system: descriptions, animations and a renderer that draws nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        public bool IsValid => true;

        public static AvatarDescription CreateRandom() => new AvatarDescription();
    }

    public enum AvatarAnimationPreset { MaleSurprised, FemaleYawn }

    public struct AvatarExpression { }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset) { }

        public IList<Matrix> BoneTransforms { get; } = new List<Matrix>();

        public AvatarExpression Expression { get; } = new AvatarExpression();

        /// <summary>
        /// Update leaves the animation as it is in this stub, unlike XNA, which advances it by the
        /// elapsed time.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop) { }
    }

    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription description) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }
    }
}
