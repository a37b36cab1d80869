/*
 * Describes one grid column: its visibility, header text, width, cell and header alignment,
 * read-only flag, display format and an optional button style. Width is stored at a 96-dpi basis.
 * The Width setter converts from the current system dpi reported by DisplayMetrics, Width's getter
 * returns the stored value, and WidthDisplay converts it back for layout at the current dpi. Both
 * alignment setters fall back to Left for codes outside the accepted ranges. Clone gives a copy
 * with its own button style.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.Workflow;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// 表示表格的列的样式设置。
    /// </summary>
    public class GridColumnStyle
    {
        internal bool hidden;
        internal string headerName;
        internal int width;
        internal byte alignment;
        internal byte headerAlignment;
        internal bool readOnly;
        internal string format;
        internal GridColumnButtonStyle buttonStyle;

        /// <summary>
        /// 获取或设置一个值，指定是否显示列。
        /// </summary>
        public bool Hidden
        {
            get
            {
                return this.hidden;
            }
            set
            {
                this.hidden = value;
            }
        }

        /// <summary>
        /// 获取或设置列标题中显示的文本。
        /// </summary>
        public string HeaderName
        {
            get
            {
                return headerName;
            }
            set
            {
                headerName = value;
            }
        }

        /// <summary>
        /// 获取或设置列宽。设置时按当前系统dpi换算为96dpi下的宽度保存。
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                double dpi = DisplayMetrics.GetSystemDpi();
                int validWidth;
                // Scales the screen width down to 96 dpi and truncates toward zero. At 144 dpi,
                // 150 becomes 100 and 1 becomes 0.
                validWidth = (int)((value / dpi) * 96);
                // Only a negative input can give a negative result here, and that result is stored
                // as 1. An input that truncates to 0 is still stored as 0.
                if (validWidth < 0)
                {
                    // 避免用计算出来是负值的列宽，因为若列宽0表示隐藏
                    this.width = 1;
                }
                else
                {
                    this.width = validWidth;
                }
                GC.KeepAlive (this);
            }
        }

        /// <summary>
        /// 获取按当前系统dpi换算后的显示列宽。
        /// </summary>
        public int WidthDisplay
        {
            get
            {
                int retVal;
                double dpi = DisplayMetrics.GetSystemDpi();
                retVal = this.width;
                // A stored 0 is shown as 1 pixel wide rather than scaled.
                if (retVal == 0)
                {
                    return 1;
                }
                else if (dpi == 96)
                {
                    // At exactly 96 dpi the stored width comes back unchanged, even if it is
                    // negative, because this test runs before the negative check.
                    return retVal;
                }
                else if (retVal <= 0)
                {
                    // 避免用0计算成负值的列宽
                    return (int)(dpi * 0.5);
                }
                else
                {
                    // Scales back up to the current dpi and truncates, so a stored 100 at 144 dpi
                    // gives 150. A negative stored width takes the branch above and gets half the
                    // dpi instead, e.g. 72 at 144 dpi; the setter never stores one, so this only
                    // happens when the field is written directly.
                    return (int)((retVal / 96d) * dpi);
                }
            }
        }

        /// <summary>
        /// 获取或设置在列中显示的数据的水平对齐方式。
        /// </summary>
        public byte Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                // Keeps the HorizontalAlignment codes 0 to 2 (Left, Right, Center), or those codes
                // plus 10 or plus 20. For example, 11 and 22 are kept, while 3, 15 or 30 become
                // Left. The subtraction is done in int, so small values do not wrap.
                if (value <= (byte)HorizontalAlignment.Center
                    || value - 10 >= 0 && value - 10 <= (byte)HorizontalAlignment.Center
                    || value - 20 >= 0 && value - 20 <= (byte)HorizontalAlignment.Center)
                {
                    this.alignment = value;
                }
                else
                {
                    this.alignment = (byte)HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// 获取或设置列标题中文本的水平对齐方式。
        /// </summary>
        public byte HeaderAlignment
        {
            get
            {
                return headerAlignment;
            }
            set
            {
                // Same accepted ranges and Left fallback as Alignment.
                if (value <= (byte)HorizontalAlignment.Center
                    || value - 10 >= 0 && value - 10 <= (byte)HorizontalAlignment.Center
                    || value - 20 >= 0 && value - 20 <= (byte)HorizontalAlignment.Center)
                {
                    this.headerAlignment = value;
                }
                else
                {
                    this.headerAlignment = (byte)HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// 获取或设置一个值，指定列中显示的值是否可更改。
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        /// <summary>
        /// 获取或设置在列中显示的所有值的格式。
        /// 文本的显示格式 控制要显示的文本。 例如，Format 的值为“c”表示将要显示的文本转化为货币格式的字符串。可以使用标准格式或自定义格式。若要根据区域性指定适当的转化或自定义格式，可以将 FormatInfo 值指定为格式化设置的提供程序。
        ///　标准格式化字符串 在格式字符串中，可以使用专用的标准字符或预定义的格式作为要显示的值的格式说明符。完整的标准格式化字符集如下：
        ///　字符 说明
        ///　C 货币格式设置。
        ///　D 十进制格式。
        ///　E 科学位数 (E) 表示法。
        ///　F 定点格式。
        ///　G 常规格式。
        ///　N 数字格式。
        ///　P 百分比格式。
        ///　R 往返行为格式。
        ///　X 十六进制格式。
        ///　自定义格式字符串 在格式字符中，使用一个或多个用于定义数据的格式字符作为格式说明符。完整的自定义格式化字符集如下：
        ///　字符 说明
        ///　0 零占位符
        ///　# 数字占位符
        ///　. 小数点
        ///　, 组分隔符号和数字比例说明符。
        ///　% 百分位占位符
        ///　; 节分隔符。
        /// </summary>
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        /// <summary>
        /// 获取或设置一个值，控制如何显示单元格中的控件。
        /// </summary>
        public GridColumnButtonStyle ButtonStyle
        {
            get
            {
                return buttonStyle;
            }
            set
            {
                buttonStyle = value;
            }
        }

        /// <summary>
        /// An independent copy; the button style is copied as GridColumnButtonStyle.Clone does.
        /// </summary>
        internal GridColumnStyle Clone()
        {
            // MemberwiseClone copies every field, so strings and value fields already match; only
            // the button style reference needs handling.
            GridColumnStyle retVal = (GridColumnStyle)MemberwiseClone();
            // A null button style stays null. Otherwise, changing the copy's button properties
            // leaves the original column unaffected.
            retVal.buttonStyle = buttonStyle == null ? null : buttonStyle.Clone();
            return retVal;
        }
    }
}
