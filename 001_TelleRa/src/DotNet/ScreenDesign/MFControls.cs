using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// The elements of a page view, or of a group box. Names are looked up without regard to case
	/// and include the elements inside group boxes.
	/// </summary>
	public unsafe class MFControls : MFISerialize
	{
		/// <summary>
		/// Native controls pointer, stored as given; this wrapper does not allocate or free it.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFControls* controls;
		private List<MFControl> list = new List<MFControl>();

		internal unsafe MFControls(TelleRa.ScreenDesign.MFControls* Controls)
		{
			this.controls = Controls;
		}

		internal MFControls(List<MFControl> Controls)
		{
			list = new List<MFControl>(Controls);
		}

		public uint Count
		{
			get { return (uint)list.Count; }
		}

		public MFControl GetControlByIndex(uint Index)
		{
			return list[(int)Index];
		}

		public MFControl GetControlByName(string Name)
		{
			foreach (MFControl control in list)
			{
				if (string.Equals(control.Name, Name, StringComparison.OrdinalIgnoreCase))
					return control;
				MFControl child = control.ChildControls == null ? null : control.ChildControls.GetControlByName(Name);
				if (child != null)
					return child;
			}
			return null;
		}

		public bool HasControl(string Name)
		{
			return GetControlByName(Name) != null;
		}

		/// <summary>
		/// Adds the element and returns the name it was added under: its own, or when that is
		/// taken, its own followed by the first number that makes it unique.
		/// </summary>
		public string Add(MFControl Control)
		{
			if (HasControl(Control.Name))
				Control.Name = GetUniqueControlName(Control.Name, Control.ControlType);
			list.Add(Control);
			return Control.Name;
		}

		/// <summary>
		/// The base name followed by the first number from 1 that no element here has, e.g.
		/// "Shape3". Names are unique whatever the kind of element.
		/// </summary>
		public string GetUniqueControlName(string BaseName, TelleRa.ScreenDesign.ControlType ControlType)
		{
			int i = 1;
			while (HasControl(BaseName + i))
				i++;
			return BaseName + i;
		}

		public void RemoveAt(uint Index)
		{
			list.RemoveAt((int)Index);
		}

		/// <summary>
		/// Removes the element of that name, wherever it is.
		/// </summary>
		public void Remove(string Name)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (string.Equals(list[i].Name, Name, StringComparison.OrdinalIgnoreCase))
				{
					list.RemoveAt(i);
					return;
				}
				if (list[i].ChildControls != null && list[i].ChildControls.HasControl(Name))
				{
					list[i].ChildControls.Remove(Name);
					return;
				}
			}
		}

		/// <summary>
		/// The elements whose property controller is the named step.
		/// </summary>
		public List<MFControl> GetControlsUsingPropertyController(string StepName)
		{
			List<MFControl> found = new List<MFControl>();
			foreach (MFControl control in list)
			{
				if (string.Equals(control.PropertyController, StepName, StringComparison.OrdinalIgnoreCase))
					found.Add(control);
				if (control.ChildControls != null)
					found.AddRange(control.ChildControls.GetControlsUsingPropertyController(StepName));
			}
			return found;
		}

		internal List<string> AllNames
		{
			get
			{
				List<string> names = new List<string>();
				foreach (MFControl control in list)
				{
					names.Add(control.Name);
					if (control.ChildControls != null)
						names.AddRange(control.ChildControls.AllNames);
				}
				return names;
			}
		}

		internal MFControls Clone()
		{
			List<MFControl> copies = new List<MFControl>();
			foreach (MFControl control in list)
				copies.Add(control.Clone());
			return new MFControls(copies);
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushListSequentially(list);
		}

		internal MFControls(MFSerializer Serializer)
		{
			list = Serializer.GetListSequentially<MFControl>();
		}
	}
}
