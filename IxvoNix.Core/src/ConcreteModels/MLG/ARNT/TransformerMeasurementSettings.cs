/*
 * Holds four integer transformer measurement settings, each written through ObservableModel's
 * SetProperty with its property name. Nothing is validated or derived, so any int, including a
 * negative one, is accepted.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
	public class TransformerMeasurementSettings : ObservableModel
	{
		private int delta;

		private int voltageBigger;

		private int voltageSmaller;

		private int currentBigger;

		public int Delta
		{
			get
			{
				return delta;
			}
			set
			{
				SetProperty(ref delta, value, "Delta");
			}
		}

		public int VoltageBigger
		{
			get
			{
				return voltageBigger;
			}
			set
			{
				SetProperty(ref voltageBigger, value, "VoltageBigger");
			}
		}

		public int VoltageSmaller
		{
			get
			{
				return voltageSmaller;
			}
			set
			{
				SetProperty(ref voltageSmaller, value, "VoltageSmaller");
			}
		}

		public int CurrentBigger
		{
			get
			{
				return currentBigger;
			}
			set
			{
				SetProperty(ref currentBigger, value, "CurrentBigger");
			}
		}

		public TransformerMeasurementSettings()
		{
		}
	}
}
