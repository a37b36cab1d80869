/*
 * Keeps a bounded list of colors with a parallel list of optional labels, both guarded by a lock
 * on the color list. In recent mode the newest color goes first; otherwise colors are appended.
 * Serialization writes a version byte of 2, then the capacity, mode, count, colors and labels. The
 * deserializing constructor also accepts version-1 data without labels. CustomColors switches to
 * append mode with a capacity of 100 and adds saving to and loading from a file.
 */
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Drawing;
using TelleRa.DotNet.Serialization;
using System.IO;

namespace TelleRa.DotNet.Controls
{
    public class RecentColors : MFISerialize, IEnumerable<Color> 
    {
        internal int maxColors = 10;
        private List<Color> colors = new List<Color>();
        private List<string> colorLabels = new List<string>();
        internal bool RecentList = true;

        public RecentColors() { }

        /// <summary>
        /// An unlabeled color already in the list has its old entry removed, so it moves to the
        /// front in recent mode. Otherwise entries are trimmed from the end while Count &gt;=
        /// maxColors-1. Example: maxColors 10 with 9 entries trims to 8, and the insert brings it
        /// back to 9. A labeled color is always added as a new entry, even if the same color is
        /// already present.
        /// </summary>
        public void Add(Color UsedColor, string ColorLabel)
        {
            lock (colors)
            {
                if (colors.Contains(UsedColor) && string.IsNullOrEmpty(ColorLabel))
                {
                    int index = colors.IndexOf(UsedColor);
                    colors.RemoveAt(index);
                    colorLabels.RemoveAt(index);
                }
                else
                    while (colors.Count >= maxColors - 1)
                    {
                        colors.RemoveAt(colors.Count - 1);
                        colorLabels.RemoveAt(colorLabels.Count - 1);
                    }
                if (RecentList)
                {
                    colors.Insert(0, UsedColor);
                    // Empty labels are stored as null.
                    colorLabels.Insert(0, string.IsNullOrEmpty(ColorLabel) ? null : ColorLabel);
                }
                else
                {
                    colors.Add(UsedColor);
                    colorLabels.Add(string.IsNullOrEmpty(ColorLabel) ? null : ColorLabel);
                }
            }
        }

        /// <summary>
        /// The indexer locks; Count and MaxColors read without locking.
        /// </summary>
        public Color this[int ColorIndex] { get { lock (colors) { return colors[ColorIndex]; } } }
        public int Count { get { return colors.Count; } }
        public int MaxColors { get { return maxColors; } }

        public void ChangeUserLabel(int ColorIndex, string NewLabel)
        {
            lock (colors)
            {
                // Indexes past the end are ignored; a negative index throws from List.
                if (ColorIndex < colors.Count)
                {
                    colorLabels[ColorIndex] = NewLabel;
                }
            }
        }

        /// <summary>
        /// Returns null for an unlabeled entry or an index past the end.
        /// </summary>
        public string GetUserLabel(int ColorIndex)
        {
            lock (colors)
            {
                if (ColorIndex < colors.Count)
                {
                    return colorLabels[ColorIndex];
                }
            }
            return null;
        }

        #region IEnumerable<Color> Members

        /// <summary>
        /// Enumerates the live list, not a copy.
        /// </summary>
        public IEnumerator<Color> GetEnumerator()
        {
            return colors.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return colors.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The field order must match the deserializing constructor. All labels follow all colors,
        /// and a null label is written as "".
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2);
            Serializer.PushInt32(maxColors);
            Serializer.PushBoolean(RecentList);
            Serializer.PushInt32(colors.Count);
            foreach (Color c in colors)
                Serializer.PushColor(c);
            foreach (string s in colorLabels)
                Serializer.PushString(s == null ? "" : s);
        }

        public RecentColors(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            maxColors = Serializer.GetInt32();
            RecentList = Serializer.GetBoolean();
            int numColors = Serializer.GetInt32();
            colors = new List<Color>();
            for (int i = 0; i < numColors; i++)
            {
                colors.Add(Serializer.GetColor());
            }
            // Version 2 and later read labels back, turning "" into null. Version 1 has no labels,
            // so it fills nulls and raises an append-mode capacity of 25 to 100.
            if (version > 1)
            {
                for (int i = 0; i < numColors; i++)
                {
                    string s = Serializer.GetString();
                    colorLabels.Add(s.Length == 0 ? null : s);
                }
            }
            else
            {
                for (int i = 0; i < numColors; i++)
                    colorLabels.Add(null);
                if (maxColors == 25 && !RecentList)
                    maxColors = 100;
            }
        }
    }

    public class CustomColors : RecentColors, MFISerialize
    {
        /// <summary>
        /// Append mode with a capacity of 100.
        /// </summary>
        public CustomColors() {
            maxColors = 100;
            RecentList = false;
        }

        public void SaveToFile(string FilePath)
        {
            byte[] processedConfig = MFSerializer.Serialize(this);
            // FileMode.Create overwrites any existing file.
            using (FileStream fileOut = new FileStream(FilePath, FileMode.Create))
            {
                fileOut.Write(processedConfig, 0, processedConfig.Length);
            }
        }

        public static CustomColors LoadFromFile(string FilePath)
        {
            byte[] processedConfig = File.ReadAllBytes(FilePath);
            CustomColors mcc = MFSerializer.Deserialize<CustomColors>(processedConfig);
            return mcc;
        }

        /// <summary>
        /// Calls only the base deserializing constructor, so the stored capacity and mode apply,
        /// not the defaults of 100 and append mode.
        /// </summary>
        public CustomColors(MFSerializer Serializer) : base(Serializer) { }
    }
}
