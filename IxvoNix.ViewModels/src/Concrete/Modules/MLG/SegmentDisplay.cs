using System;
using System.Collections.Generic;
using System.Windows.Media;

using IxvoNix.Core.ConcreteModels.MLG.AWZ;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.AWZ;
using Common.Library;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
	/// <summary>
	/// Two-digit display with eight inputs and seven usable outputs; colour and text are set from
	/// the packet in HandleData.
	/// </summary>
	public class SegmentDisplay : ViewModelBase
	{

		#region The Auto-properties

		private SafeObservableCollection<TrackViewModel> inputs;
		public SafeObservableCollection<TrackViewModel> Inputs
		{
			get
			{
				return inputs;
			}
			set
			{
				SetProperty(ref inputs, value);
			}
		}

		private SafeObservableCollection<TrackViewModel> outputs;
		public SafeObservableCollection<TrackViewModel> Outputs
		{
			get
			{
				return outputs;
			}
			set
			{
				SetProperty(ref outputs, value);
			}
		}

		private string displayString; 
		public string DisplayString
		{
			get
			{
				return displayString;
			}
			set
			{
				SetProperty(ref displayString, value);
			}
		}

		/// <summary>
		/// The color of the font
		/// </summary>
		private Brush fontColor;
		public Brush FontColor
		{
			get
			{
				return fontColor;
			}
			set
			{
				SetProperty(ref fontColor, value);
			}
		}


		/// <summary>
		/// Parent of this segment display in the overall data structure
		/// </summary>
		private AWZViewModel parent;
		public AWZViewModel Parent
		{
			get
			{
				return parent;
			}
			set
			{
				SetProperty(ref parent, value);
			}
		}

		#endregion //The Auto-properties


		private AWZ_MLG ConfObj;

		/// <summary>
		/// Segment Display Constructor, creates inputs and outputs.
		/// </summary>
		public SegmentDisplay(AWZViewModel _parent)
		{
			Parent = _parent;
			// The cast through object compiles for any type and only fails at run time, with
			// InvalidCastException, if ConfObj is not an AWZ_MLG.
			ConfObj = (AWZ_MLG)(object)Parent.ConfObj; 
			//2. Initializing all underlying data structures
			Inputs = new SafeObservableCollection<TrackViewModel>();
			Outputs = new SafeObservableCollection<TrackViewModel>();
			//2.1. Adding 8 inputs and 8 outputs
			for (int i = 1; i < 9; i++)
			{
				// Labels are off by one from the track byte: i = 1 gives byte 1 but the label "Tor
				// 2".
				Inputs.Add(new TrackViewModel(new Track(null, "Tor " + (i + 1).ToString(), (byte)i)));
				Outputs.Add(new TrackViewModel(new Track(null, "Tor " + (i + 1).ToString(), (byte)i)));
			}
			//2.2. The last output slot is not used
			Outputs[Outputs.Count-1] = null;
		}

		/// <summary>
		///     Function that communicated the linker with the SegmentDisplay,
		///     delivers a packet of information that gets parsed once it reaches the
		///     right module.
		/// </summary>
		/// <param name="data"></param>
		public void HandleData(List<byte[]> data)
		{
			//Inputs
			System.Collections.BitArray inputBits = new System.Collections.BitArray(new byte[1] { data[0][9] });
			// The input byte gives eight bits for eight inputs; bit 0 is the lowest bit of
			// data[0][9].
			for(int i = 0; i < inputBits.Count; i++)
			{
				Inputs[i].BufferActive = inputBits[i];
			}
			//Outpputs
			System.Collections.BitArray outputBits = new System.Collections.BitArray(new byte[1] { data[0][10] });
			// Only seven output bits are read; bit 7 would land on the null eighth slot.
			for (int i = 0; i < outputBits.Count - 1; i++)
			{
				Outputs[i].BufferActive = outputBits[i];
			}

			// Shown in decimal with two digits, so 7 becomes "07" and 200 becomes "200".
			byte hex = (data[0][4]);

			//The font color data:
			System.Collections.BitArray fontSettings = new System.Collections.BitArray( new byte[1]{ data[0][7]});
			// The order of the checks sets priority: warnings come before limits, so bit 0 wins
			// over bit 1, and an error shows only when bits 0 to 3 are clear.
			if (fontSettings[0])
			{
				//Warning Under Min
				FontColor = GetBrush(ConfObj.WarningColorMin);
			}
			else if(fontSettings[2])
			{
				//Warning Over Max
				FontColor = GetBrush(ConfObj.WarningColorMax);
			}
			else if(fontSettings[1])
			{
				//Limit Under Min
				FontColor = GetBrush(ConfObj.LimitColorMin);
			}
			else if(fontSettings[3])
			{
				//Limit Over Max
				FontColor = GetBrush(ConfObj.LimitColorMax);
			}
			else if(fontSettings[4])
			{
				//Error 01
				FontColor = Brushes.Red;
			}
			else
			{
				//Default case, no message and/or limits breached.
				FontColor = GetBrush(ConfObj.MainDisplayColor);
			}

			//General output:
			if (fontSettings[4])
				DisplayString = "E1";
			else
				DisplayString = hex.ToString("00");
		}

		/// <summary>
		/// Disable all the input and output values and reset the display
		/// </summary>
		public void Disable()
		{
			// Inputs has no null slot, so the whole list is cleared.
			for (int i = 0; i < Inputs.Count; i++)
			{
				Inputs[i].BufferActive = false;
			}
			// Stops at Count - 1 to skip the null last output slot.
			for (int i = 0; i < Outputs.Count - 1; i++)
			{
				Outputs[i].BufferActive = false;
			}
			DisplayString = "--";
			FontColor = Brushes.Red;
		}

		//Maps out existing colors to the defined colors in IxvoNix.2
		private Brush GetBrush(DisplayColor color)
		{
			// Throws for any DisplayColor not listed, so a new colour value needs a case added
			// here.
			switch (color)
			{
				case DisplayColor.Biały:
					return Brushes.White;
				case DisplayColor.Błękitny:
					return Brushes.SkyBlue;
				case DisplayColor.Czerwony:
					return Brushes.Red;
				case DisplayColor.Fioletowy:
					return Brushes.Violet;
				case DisplayColor.Niebieski:
					return Brushes.Blue;
				case DisplayColor.Zielony:
					return Brushes.Green;
				case DisplayColor.Żółty:
					return Brushes.Yellow;
				default:
					throw new ArgumentException();
			}
		}
	}
}
