/*
 * Holds the look of a grid's button column: its caption, font, text color, normal and pressed
 * images, and a rounded-corner flag. The constructor fills in defaults around the caption. The
 * properties read and write the internal fields with no checks. Clone builds a new style whose
 * fields match this one.
 */
using System.Drawing;
using TelleRa.Workflow;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// 表示表格的按钮列的样式设置。
    /// </summary>
    public class GridColumnButtonStyle
    {
        /// <summary>
        /// These fields are internal, so code in the same assembly can read and set them directly
        /// without going through the properties. Clone uses this to copy values field by field.
        /// </summary>
        internal Font font;
        internal Bitmap image;
        internal Bitmap imageDown;
        internal Color textColor;
        internal string labelCaption;
        internal bool roundedButton;

        /// <summary>
        /// 初始化GridColumnButtonStyle类的新实例。
        /// </summary>
        /// <param name="LabelCaption">控件上显示的内容，可以用标记。</param>
        public GridColumnButtonStyle(string LabelCaption)
        {
            // Each new style gets its own Arial 9-point regular font, black text, no images and
            // square corners.
            this.font = new Font("Arial", 9, FontStyle.Regular);
            this.image = null;
            this.imageDown = null;
            this.textColor = Color.Black;
            this.labelCaption = LabelCaption;
            this.roundedButton = false;
        }

        /// <summary>
        /// 获取或设置在按钮上呈现的文本的字体。字体大小会影响界面控件的布局，调用时注意。
        /// </summary>
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        /// <summary>
        /// 显示在按钮上的图像。
        /// </summary>
        public Bitmap Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }
        }

        /// <summary>
        /// 鼠标按下时显示在按钮上的图像。
        /// </summary>
        public Bitmap ImageDown
        {
            get
            {
                return imageDown;
            }
            set
            {
                imageDown = value;
            }
        }

        /// <summary>
        /// 在按钮上呈现的文本的颜色。
        /// </summary>
        public Color TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
            }
        }

        /// <summary>
        /// 控件上显示的内容，可以用标记。
        /// </summary>
        public string LabelCaption
        {
            get
            {
                return labelCaption;
            }
            set
            {
                labelCaption = value;
            }
        }

        /// <summary>
        /// 获取或设置一个值，指示是否圆角。圆角对边框有影响，但对边框细时没有影响，所以只有自己画的控件自己做处理，仅有的几个标准Windows控件对此不予理会。
        /// </summary>
        public bool RoundedButton
        {
            get
            {
                return roundedButton;
            }
            set
            {
                roundedButton = value;
            }
        }

        /// <summary>
        /// Makes a shallow copy. The new style has the same caption, color and flag, but it refers
        /// to the same Font and Bitmap objects, so disposing one of them through either style
        /// affects both.
        /// </summary>
        public GridColumnButtonStyle Clone()
        {
            GridColumnButtonStyle retVal;
            retVal = new GridColumnButtonStyle(labelCaption);

            // This replaces the default font the constructor just created, so the copy carries
            // this style's font.
            retVal.font = font;
            retVal.image = image;
            retVal.imageDown = imageDown;

            retVal.roundedButton = roundedButton;
            retVal.textColor = textColor;
            return retVal;
        }
    }
}
