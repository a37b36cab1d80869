/*
 * Holds a comment's text, background and text colours, and bold flag; GetConfig builds an instance
 * from a serialized parameter byte array through the base class's generic loader.
 */
using System.Drawing;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// A comment line and the colours it is shown in.
    /// </summary>
    public partial class CommentConfig : WorkflowFunctionConfig
    {
        public string Comment { get; set; } = "";
        /// <summary>
        /// A new instance starts with black text on white.
        /// </summary>
        public Color BackgroundColor { get; set; } = Color.White;
        public Color TextColor { get; set; } = Color.Black;
        public bool Bold { get; set; }

        /// <summary>
        /// Private, so callers outside the class get instances through GetConfig.
        /// </summary>
        CommentConfig()
        {
        }

        CommentConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static CommentConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<CommentConfig>(Parameters);
        }
    }
}
